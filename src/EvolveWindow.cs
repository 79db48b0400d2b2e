/*
 * Drives the evolve screen. Show moves the camera, stores the player and calls Init, which binds a
 * selector to each body part and totals the cost; NextChoice cycles a selector and recomputes that
 * total. PreviewEvolve checks the total against the player's evolve points, hides the selection
 * controls and schedules timed steps that rebuild the player through EquipEvolveParts and then
 * show the stat panel and the accept and devolve buttons. EquipEvolveParts first snapshots the old
 * body into the prev fields, which RevertEvolve reads back; AcceptEvolve keeps the new body and
 * charges the full cost.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Spine;
using Spine.Unity;
using UnityEngine.EventSystems;

public class EvolveWindow : MonoBehaviour
{
    /// <summary>
    /// Matched to body parts by type in Init. Show and ResetDefaultState focus the button of entry
    /// 0, so the list must not be empty.
    /// </summary>
    public List<EvolvePartSelector> selectors;
    /// <summary>
    /// Indexed by HighlightPart and UnhighlightPart, so an index must be below partImages.Count.
    /// </summary>
    public List<Image> partImages;
	public Text totalCostLabel;
	public Text evoPointLabel;
	public Text titleLabel;
	public Button evolveButton;
	public Button devolveButton;
	public Button acceptButton;
	public Button closeButton;
	public RectTransform selectorsParent;
	public GameObject vfxPrefab;
	public StatPanel statPanel;
	public Color normalColor;
	public Color highlightColor;

    /// <summary>
    /// Show locks the camera onto the player position shifted by these offsets, at this
    /// orthographic size, over sequenceDuration seconds.
    /// </summary>
    [Header("Camera Sequence")]  
    public float targetOrthoSize = 5f;
    public float sequenceDuration = 1f;  
    public float cameraXOffset = -4f;
    public float cameraYOffset = 2f;

	/// <summary>
	/// Assigned by Show and cleared by Hide; nearly every other method reads it, so they only work
	/// while the window is shown.
	/// </summary>
	private Player player;
    /// <summary>
    /// Sum of every selector's evolveCost. The full sum is charged on accept and half of it on
    /// revert.
    /// </summary>
    private int totalCost;
    /// <summary>
    /// Snapshot of the body taken just before the last evolve, read back by RevertEvolve. Each item
    /// code appears once, even when several slots share it.
    /// </summary>
    private List<string> prevPartCodes;
    private Dictionary<BodyPartSlot, string> prevPartDnaCodes;
	/// <summary>
	/// Max health, max stamina, and speed, jump and attack points from before the evolve, passed to
	/// the stat panel for comparison.
	/// </summary>
	private Dictionary<string, float> prevStats;
	private List<Color> prevColors;
	private string prevTorsoCode;
	private string prevSkinDeco;

	public void Init()
	{
		foreach(KeyValuePair<BodyPartSlot, BodyPart> part in player.Monster.parts)
		{
			// First throws if no selector has the part's type. If two slots share a type, that
			// selector is initialised twice and stays bound to the slot iterated last.
			EvolvePartSelector selector = selectors.Where(s => s.type == part.Value.type)
															  .First();
            selector.Init(player, part.Key);
		}

		selectorsParent.gameObject.SetActive(true);
		statPanel.gameObject.SetActive(false);

		CalculateTotalCost();
	}
	public void OnCloseButtonClicked()

	{
		((EvoUIManager)EvoUIManager.Instance).HideEvolveWindow();
	}

	public void Hide()
    {
		player = null;
        gameObject.SetActive(false);
		// The camera returns over one second after the window is deactivated.
		CameraSequencer.Instance.Revert(1f, true);
    }

	public void Show(Player player)
	{
		CameraSequencer.Instance.LockToPos((Vector2)player.transform.position + new Vector2(cameraXOffset, cameraYOffset), targetOrthoSize, sequenceDuration);
        
		this.player = player;
        gameObject.SetActive(true);

        // Clearing the selection first makes the first selector's button selected again, even if
        // it was selected already.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(selectors[0].button.gameObject);
		
		// Init runs after player is assigned because it reads player.
		Init();
	}

	/// <summary>
	/// Tints every skeleton slot whose name begins with slotPrefix. For example, the prefix "arm"
	/// matches "arm_l" and "arm_r" but not "leftarm".
	/// </summary>
	public void CopyColor(SkeletonGraphic spineAnim, string slotPrefix, Color skinColor)
	{
		foreach(Slot slot in spineAnim.Skeleton.Slots)
		{
			if(slot.Data.Name.StartsWith(slotPrefix)){
				slot.SetColor(skinColor);
			}
		}
	}

    public void CalculateTotalCost()
    {
        totalCost = 0;
        for(int i = 0; i < selectors.Count; ++i)
        {
            Hashtable data = selectors[i].GetDnaData();  
            // Each selector's data must hold an int under evolveCost, or the cast throws. Costs of
            // 3, 0 and 5 give a total of 8.
            totalCost += (int)data["evolveCost"];
        }

        totalCostLabel.text = totalCost.ToString();
		evoPointLabel.text = player.evolvePoints.ToString();
    }

 	public void NextChoice(int index)
	{
		((EvoUIManager)EvoUIManager.Instance).PlayClickSfx();
		
		selectors[index].NextChoice();
		CalculateTotalCost();
	}

	public void PreviewEvolve()
	{
		EventSystem.current.SetSelectedGameObject(null);
		// When points fall short, only the error sound plays and the UI stays unchanged.
		if(player.evolvePoints < totalCost)
		{
			((EvoUIManager)EvoUIManager.Instance).PlayErrorSfx();
			return;
		}
		
		UnhighlightParts();
		evoPointLabel.gameObject.SetActive(false);
		selectorsParent.gameObject.SetActive(false);
		evolveButton.gameObject.SetActive(false);
		closeButton.gameObject.SetActive(false);
		
        GameObject vfx = GameObject.Instantiate(vfxPrefab, player.transform.position, Quaternion.identity);
		Destroy(vfx, 2.4f);
        // Timeline in seconds after the click: the player hides at 0.58, the effect is destroyed
        // at 2.4, the player returns with new parts at 2.16, the stat panel opens at 2.5, and the
        // buttons appear at 5.
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => {
            player.gameObject.SetActive(false);
		}, 0.58f));
		CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => {
            player.gameObject.SetActive(true);
			EquipEvolveParts();
		}, 2.16f));

		CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => {
			statPanel.gameObject.SetActive(true);
			// prevStats is filled by EquipEvolveParts at 2.16, so this step must stay after it.
			statPanel.EvaluateEvolution(player, prevStats, null);
		}, 2.5f));
		

		CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => {
            acceptButton.gameObject.SetActive(true);
		    devolveButton.gameObject.SetActive(true);
			EventSystem.current.SetSelectedGameObject(null);
        	EventSystem.current.SetSelectedGameObject(acceptButton.gameObject);
		}, 5f));

		((EvoUIManager)EvoUIManager.Instance).PlayProgressSfx();
	}

	public void EquipEvolveParts()
	{
		// Add throws if two selectors share a type.
		Dictionary<BodyPartType, string> dnaMap = new Dictionary<BodyPartType, string>();
		for(int i = 0; i < selectors.Count; ++i)
		{
			dnaMap.Add(selectors[i].type, selectors[i].SelectedDnaCode);
		}

		prevPartCodes = new List<string>();
		prevPartDnaCodes = new Dictionary<BodyPartSlot, string>();
		foreach(KeyValuePair<BodyPartSlot, BodyPart> bodyPart in player.Monster.parts)
		{
			prevPartDnaCodes.Add(bodyPart.Key, bodyPart.Value.dnaCode);
			// Several slots can hold the same item, so codes are kept once for the later
			// LoadBodyParts call.
			if(!prevPartCodes.Contains(bodyPart.Value.itemCode))
				prevPartCodes.Add(bodyPart.Value.itemCode);
		}
		prevTorsoCode = player.Monster.torso.itemCode;

		prevColors = new List<Color>();
		// Copied item by item so the snapshot stays a separate list from skinColors, which
		// RevertEvolve clears before refilling.
		foreach(Color skinColor in player.Monster.skinColors)
		{
			prevColors.Add(skinColor);
		}

		prevSkinDeco = player.Monster.skinDeco;
	
		prevStats = new Dictionary<string, float>();
		prevStats.Add("hp", player.Monster.healthRef.MaximumHealth);
		prevStats.Add("stamina", player.Monster.staminaRef.maxStamina);
		prevStats.Add("speed", player.speedStatPoint);
		prevStats.Add("jump", player.jumpStatPoint);
		prevStats.Add("attack", player.attackStatPoint);
		
		// Runs only after every snapshot is taken, since Evolve changes the values being recorded.
		player.Evolve(dnaMap);
	}

	public void AnimateStatChange()
	{
		// The buttons appear after delay times mult, which is 0.5 seconds.
		float delay = 0.5f;
		int mult = 1;

		CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => {
            acceptButton.gameObject.SetActive(true);
		    devolveButton.gameObject.SetActive(true);
		}, delay * mult));
	}

	public void AcceptEvolve()
	{
		player.MarkWornPartsAsEquipped();

		// The full cost is subtracted before saving, so the saved data includes the charge.
		player.SubtractEvoPoint(totalCost);
		player.SavePlayer();
		evoPointLabel.text = player.evolvePoints.ToString();
		
		((EvoUIManager)EvoUIManager.Instance).HideEvolveWindow();
		ResetDefaultState();

		((EvoUIManager)EvoUIManager.Instance).PlayConfirmSfx();
	}

	public void RevertEvolve()
	{
		GameObject vfx = GameObject.Instantiate(Resources.Load("Prefabs/QuickEvolveVFX"), player.transform.position, Quaternion.identity) as GameObject;
        Destroy(vfx, 0.833f);

		// The rebuild runs 0.2 seconds later, under the effect. Skills and weapons are cleared
		// first, and colors and decoration are restored before the parts reload.
		CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => {
			player.characterSkill.ClearSkills();
			player.Monster.UnequipWeapons();

			player.Monster.skinColors.Clear();
			foreach(Color skinColor in prevColors)
			{
				player.Monster.skinColors.Add(skinColor);
			}
			player.Monster.skinDeco = prevSkinDeco;

			// The torso code is forced only for this LoadBodyParts call and cleared right after.
			player.Monster.forcedTorsoCode = prevTorsoCode;
			player.Monster.LoadBodyParts(prevPartCodes);
			foreach(KeyValuePair<BodyPartSlot, BodyPart> bodyPart in player.Monster.parts)
			{
				// Indexing by slot throws if the reloaded body has a slot that was not in the
				// snapshot.
				bodyPart.Value.dnaCode = prevPartDnaCodes[bodyPart.Key];
			}
			player.Monster.forcedTorsoCode = null;

			player.ApplyStatPoints();
			player.Monster.ResetStats();
			
			ResetDefaultState();
		}, 0.2f));


		// Half the cost is charged at once, before the delayed rebuild runs. Integer division
		// rounds down, so a total of 7 costs 3.
		player.SubtractEvoPoint(totalCost / 2);
		evoPointLabel.text = player.evolvePoints.ToString();
	
		((EvoUIManager)EvoUIManager.Instance).PlayErrorSfx();
	}

	public void ResetDefaultState()
	{
		devolveButton.gameObject.SetActive(false);
		acceptButton.gameObject.SetActive(false);
		statPanel.gameObject.SetActive(false);
		selectorsParent.gameObject.SetActive(true);
		evolveButton.gameObject.SetActive(true);
		closeButton.gameObject.SetActive(true);

		evoPointLabel.gameObject.SetActive(true);

		// Focus returns to the first selector so controller navigation starts there again.
		EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(selectors[0].button.gameObject);
	}

	public void HighlightPart(int index)
	{
		partImages[index].color = highlightColor;
	}

	public void UnhighlightPart(int index)
	{
		partImages[index].color = normalColor;
	}

	public void HighlightParts()
	{
		// Does nothing while the evolve button is not interactable.
		if(!evolveButton.interactable) return;

		foreach(Image partImage in partImages)
		{
			partImage.color = highlightColor;
		}
	}

	public void UnhighlightParts()
	{
		foreach(Image partImage in partImages)
		{
			partImage.color = normalColor;
		}
	}
}
