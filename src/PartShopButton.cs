/*
 * One row in the part shop list. SetItem with a cost makes an interactable row for purchase and
 * flags new parts; SetItem with a status makes a disabled row that shows the status instead of a
 * price. Selecting a row clears its new flag on the player and refreshes the panel indicator.
 * Evolve charges the cost and asks the panel to replace origPartCode with this part, and GetStats
 * builds the stat line for both kinds of row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

public class PartShopButton : MonoBehaviour, ISelectHandler
{
    public EvolvePausePanel evolvePanel;
    public ScrollRectEnsureVisible scroller;
	public Text partName;
	public Text costLabel;
	public Text statusLabel;
	public Text statLabel;
    public Text newLabel;

	/// <summary>
	/// Cached by SetItem, so SetItem must run before ScrollToObject or the Button property is used.
	/// </summary>
	protected RectTransform rectTransform;
	protected string origPartCode;
	protected Hashtable partData;
    protected int cost;
	protected Button button;

	public void SetItem(Hashtable partData, int cost, string origPartCode)
	{
		this.partData = partData;
        BodyPartType type = (BodyPartType)this.partData["type"];
        string itemName = (string)this.partData["itemName"];
        string itemCode = (string)this.partData["itemCode"];
        
        bool isNew = evolvePanel.Player.IsNewPart(type, itemCode);
        newLabel.gameObject.SetActive(isNew);

        partName.text = PersistentSingleton<StringsFactory>.Instance.GetString(itemCode);
		costLabel.text = cost.ToString();
        statusLabel.gameObject.SetActive(false);
        costLabel.gameObject.SetActive(true);
		
        rectTransform = GetComponent<RectTransform>();
		button = GetComponent<Button>();
		button.interactable = true;
		this.cost = cost;
		this.origPartCode = origPartCode;
		
		statLabel.text = GetStats(partData);
	}

	public void SetItem(Hashtable partData, string status, Color statusColor, string origPartCode)
	{
		this.partData = partData;
		partName.text = (string)this.partData["itemName"];
		statusLabel.text = status;
		statusLabel.color = statusColor;
        statusLabel.gameObject.SetActive(true);
        costLabel.gameObject.SetActive(false);
		
        rectTransform = GetComponent<RectTransform>();
		button = GetComponent<Button>();
		// Status rows cannot be clicked.
		button.interactable = false;
		this.origPartCode = origPartCode;

		statLabel.text = GetStats(partData);
        newLabel.gameObject.SetActive(false);
	}

    public void OnSelect(BaseEventData eventData)
    {
        // Acts only while the new label is showing, so each row removes the player's new-part
        // record once.
        if(newLabel.gameObject.activeSelf){
            BodyPartType type = (BodyPartType)partData["type"];
            string itemCode = (string)partData["itemCode"];
            evolvePanel.Player.RemoveNewPart(type, itemCode);
            newLabel.gameObject.SetActive(false);
            evolvePanel.UpdateNewIndicator(type);
        }
    }

	public void Evolve()
	{
		if(evolvePanel.Player.evolvePoints < cost)
		{
			((EvoUIManager)EvoUIManager.Instance).PlayErrorSfx();
			return;
		}

		((EvoUIManager)EvoUIManager.Instance).PlayPurchaseSfx();
		evolvePanel.Player.SubtractEvoPoint(cost);
		// "N0" adds thousands separators, so 12345 shows as 12,345 in an English locale.
		evolvePanel.evoPointsValue.text = evolvePanel.Player.evolvePoints.ToString("N0");
		evolvePanel.Evolve(origPartCode, (string)partData["itemCode"]);
	}

	public string GetStats(Hashtable partData)
	{
		// Joins positive stats with commas in the order HP, ATK, SPD, JMP, then adds up to two
		// skill names. Health must be stored as an int and speed as a float for the casts to work.
		// For example, health 10, attack 0, speed 1.5 and jump 0 give "HP+10,SPD+1.5".
		string statStr = "";
		
		int val = (int)partData["health"];
		if(val > 0)
		{
			statStr += "HP+" + val.ToString();
		}

		val = (int)partData["attack"];
		if(val > 0)
		{
			if(!string.IsNullOrEmpty(statStr))
				statStr += ",";
			statStr += "ATK+" + val.ToString();
		}

		float val2 = (float)partData["speed"];
		if(val2 > 0f)
		{
			if(!string.IsNullOrEmpty(statStr))
				statStr += ",";
			statStr += "SPD+" + val2.ToString();
		}

		val2 = (float)partData["jump"];
		if(val2 > 0f)
		{
			if(!string.IsNullOrEmpty(statStr))
				statStr += ",";
			statStr += "JMP+" + val2.ToString();
		}

		string skillStr = (string)partData["skill1"];
		if(!string.IsNullOrEmpty(skillStr)){
			Hashtable skillData = SkillFactory.Instance.GetSkillData(skillStr);
			string abilityType = (string)skillData["abilityType"];
			// A skill is left out when the text so far already contains its abilityType. For
			// example, an abilityType of "SPD" is dropped once "SPD+" is present. The second skill
			// is also checked against the first skill's name.
			if(!statStr.Contains(abilityType)){
				if(!string.IsNullOrEmpty(statStr))
					statStr += ",";
				statStr += PersistentSingleton<StringsFactory>.Instance.GetString(skillStr);
			}
		}
		skillStr = (string)partData["skill2"];
		if(!string.IsNullOrEmpty(skillStr)){
			Hashtable skillData = SkillFactory.Instance.GetSkillData(skillStr);
			string abilityType = (string)skillData["abilityType"];
			if(!statStr.Contains(abilityType)){
				if(!string.IsNullOrEmpty(statStr))
					statStr += ",";
				statStr += PersistentSingleton<StringsFactory>.Instance.GetString(skillStr);
			}
		}

		return statStr;
	}

    public Button Button{
        get { return button; }
    }

	public void ScrollToObject()
	{
		// Scrolls the list so this row is centred.
		scroller.CenterOnItem(rectTransform);
	}

    /// <summary>
    /// This overload takes no arguments and is separate from the ISelectHandler callback; it only
    /// plays the click sound.
    /// </summary>
    public void OnSelect()
    {
        ((EvoUIManager)EvoUIManager.Instance).PlayClickSfx();
    }
}
