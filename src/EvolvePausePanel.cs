/*
 * Drives the evolve page of the pause menu: one button and label per body part shows the equipped
 * part's localized name and a New marker, and choosing a button opens the part shop for that type.
 * Each Show*Shop call remembers itself and its button, so Evolve can close everything, play an
 * effect, swap the part in the player's part codes after 0.2 s and reopen the same shop after 1 s.
 * Init must run with a player before the shop or indicators are used, and a shop must have been
 * opened before Evolve.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class EvolvePausePanel : MonoBehaviour
{
    public Text titleLabel;

    public Button headButton;
    public Text headPartLabel;
    public Text headTitleLabel;

    public Button mouthButton;
    public Text mouthPartLabel;
    public Text mouthTitleLabel;

    public Button earsButton;
    public Text earsPartLabel;
    public Text earsTitleLabel;

    public Button hornsButton;
    public Text hornsPartLabel;
    public Text hornsTitleLabel;

    public Button armsButton;
    public Text armsPartLabel;
    public Text armsTitleLabel;

    public Button legsButton;
    public Text legsPartLabel;
    public Text legsTitleLabel;

    public Button wingsButton;
    public Text wingsPartLabel;
    public Text wingsTitleLabel;

    public Button tailButton;
    public Text tailPartLabel;
    public Text tailTitleLabel;

    public RectTransform marker;
    public PartShopPanel partShop;
    public Text evoPointsValue;

    protected Player player;
    /// <summary>
    /// Set by whichever Show*Shop ran last; Evolve calls it to reopen that shop.
    /// </summary>
    protected VoidDelegate prevShowDelegate;
    /// <summary>
    /// Button to refocus when returning from the shop, set alongside prevShowDelegate.
    /// </summary>
    protected GameObject prevFocusedObject;
    /// <summary>
    /// Only used inside UpdatePlayer to carry the health fraction across the part swap.
    /// </summary>
    protected float prevHealthPercentage;

    public void Init(Player player)
    {
        this.player = player;
        UpdateAllNewIndicators();
        InitStrings();
    }

    public void UpdateAllNewIndicators()
    {
        // The panel can be enabled before Init; without a player there is nothing to show.
        if (player == null)
        {
            return;
        }
        foreach (BodyPartSlot slot in Enum.GetValues(typeof(BodyPartSlot)))
        {
            BodyPartType type = BodyPartFactory.GetTypeBySlot(slot);
            // Each slot maps to a part type, and that type's label shows the localized item code
            // of the part worn in the slot.
            GetLabel(type).text = PersistentSingleton<StringsFactory>.Instance.GetString(player.Monster.parts[slot].itemCode);
            UpdateNewIndicator(type);
        }
    }

    public void InitStrings()
    {
        titleLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EVOLVE_TITLE");
        headTitleLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EVOLVE_HEAD") + ":";
        mouthTitleLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EVOLVE_MOUTH") + ":";
        earsTitleLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EVOLVE_EARS") + ":";
        hornsTitleLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EVOLVE_HORNS") + ":";
        armsTitleLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EVOLVE_ARMS") + ":";
        legsTitleLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EVOLVE_LEGS")+ ":";
        wingsTitleLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EVOLVE_WINGS") + ":";
        tailTitleLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EVOLVE_TAIL") + ":";
    }

    public void UpdateNewIndicator(BodyPartType type)
    {
        // Expects a child named New under each part button; it is shown only when the player has
        // new parts of this type.
        Transform newIndicator = GetButton(type).transform.Find("New");
        newIndicator.GetComponent<Text>().text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EVOLVE_NEW");
        bool newIndicatorActive = player.HasNewParts(type);
        newIndicator.gameObject.SetActive(newIndicatorActive);
    }

    protected void Update()
    {
        if (Input.GetKeyDown(KeyCode.D))
        {
            ShowShop();
        }
        if (Input.GetKeyDown(KeyCode.RightArrow))
        {
            ShowShop();
        }
        // The raw axis is checked every frame it is held, so ShowShop runs again on each such
        // frame; each Show*Shop hides an open shop before reinitializing it.
        if (Input.GetAxisRaw(InputManager.Instance._axisHorizontal) > 0f)
        {
            ShowShop();
        }
    }

    public Text GetLabel(BodyPartType type)
    {
        Text label = null;
        // Types not listed give null; GetButton below uses the same mapping.
        switch (type)
        {
            case BodyPartType.ARM: label = armsPartLabel; break;
            case BodyPartType.EARS: label = earsPartLabel; break;
            case BodyPartType.HEAD: label = headPartLabel; break;
            case BodyPartType.HORNS: label = hornsPartLabel; break;
            case BodyPartType.LEG: label = legsPartLabel; break;
            case BodyPartType.WING: label = wingsPartLabel; break;
            case BodyPartType.MOUTH: label = mouthPartLabel; break;
            case BodyPartType.TAIL: label = tailPartLabel; break;
        }
        return label;
    }

    public Button GetButton(BodyPartType type)
    {
        Button button = null;
        switch (type)
        {
            case BodyPartType.ARM: button = armsButton; break;
            case BodyPartType.EARS: button = earsButton; break;
            case BodyPartType.HEAD: button = headButton; break;
            case BodyPartType.HORNS: button = hornsButton; break;
            case BodyPartType.LEG: button = legsButton; break;
            case BodyPartType.WING: button = wingsButton; break;
            case BodyPartType.MOUTH: button = mouthButton; break;
            case BodyPartType.TAIL: button = tailButton; break;
        }
        return button;
    }

    public void MoveMarker(Transform parent)
    {
        marker.transform.SetParent(parent);
        // Keeps x but zeroes y, so the marker sits level with the new parent's anchor.
        marker.anchoredPosition = new Vector2(marker.anchoredPosition.x, 0);
        (GUIManager.Instance as EvoUIManager).PlayClickSfx();
    }

    public void InitPartShop(BodyPartType type)
    {
        partShop.Init(player, type);
        partShop.gameObject.SetActive(true);
        // The layout of the shop's scroll content is rebuilt in this frame, before navigation is
        // wired and focus is set, so those steps see the new entries in place.
        LayoutRebuilder.ForceRebuildLayoutImmediate(partShop.scroller.mContent);
        partShop.UpdateButtonNav();
        partShop.SetFocusedObject();
    }

    public void ShowArmShop()
    {
        if (partShop.gameObject.activeSelf)
        {
            partShop.HideWindow();
        }
        (GUIManager.Instance as EvoUIManager).PlayClickSfx();
        InitPartShop(BodyPartType.ARM);
        // Recorded so Evolve can reopen this same shop and FocusOnPrevObject can return to the
        // arms button.
        prevShowDelegate = ShowArmShop;
        prevFocusedObject = armsButton.gameObject;
    }

    public void ShowEarShop()
    {
        if (partShop.gameObject.activeSelf)
        {
            partShop.HideWindow();
        }
        (GUIManager.Instance as EvoUIManager).PlayClickSfx();
        InitPartShop(BodyPartType.EARS);
        prevShowDelegate = ShowEarShop;
        prevFocusedObject = earsButton.gameObject;
    }

    public void ShowHeadShop()
    {
        if (partShop.gameObject.activeSelf)
        {
            partShop.HideWindow();
        }
        (GUIManager.Instance as EvoUIManager).PlayClickSfx();
        InitPartShop(BodyPartType.HEAD);
        prevShowDelegate = ShowHeadShop;
        prevFocusedObject = headButton.gameObject;
    }

    public void ShowHornShop()
    {
        if (partShop.gameObject.activeSelf)
        {
            partShop.HideWindow();
        }
        (GUIManager.Instance as EvoUIManager).PlayClickSfx();
        InitPartShop(BodyPartType.HORNS);
        prevShowDelegate = ShowHornShop;
        prevFocusedObject = hornsButton.gameObject;
    }

    public void ShowLegShop()
    {
        if (partShop.gameObject.activeSelf)
        {
            partShop.HideWindow();
        }
        (GUIManager.Instance as EvoUIManager).PlayClickSfx();
        InitPartShop(BodyPartType.LEG);
        prevShowDelegate = ShowLegShop;
        prevFocusedObject = legsButton.gameObject;
    }

    public void ShowMouthShop()
    {
        if (partShop.gameObject.activeSelf)
        {
            partShop.HideWindow();
        }
        (GUIManager.Instance as EvoUIManager).PlayClickSfx();
        InitPartShop(BodyPartType.MOUTH);
        prevShowDelegate = ShowMouthShop;
        prevFocusedObject = mouthButton.gameObject;
    }

    public void ShowTailShop()
    {
        if (partShop.gameObject.activeSelf)
        {
            partShop.HideWindow();
        }
        (GUIManager.Instance as EvoUIManager).PlayClickSfx();
        InitPartShop(BodyPartType.TAIL);
        prevShowDelegate = ShowTailShop;
        prevFocusedObject = tailButton.gameObject;
    }

    public void ShowWingShop()
    {
        if (partShop.gameObject.activeSelf)
        {
            partShop.HideWindow();
        }
        (GUIManager.Instance as EvoUIManager).PlayClickSfx();
        InitPartShop(BodyPartType.WING);
        prevShowDelegate = ShowWingShop;
        prevFocusedObject = wingsButton.gameObject;
    }

    public void ShowShop()
    {
        // Opens the shop matching the selected button; with nothing or another object selected,
        // nothing happens.
        GameObject curObject = EventSystem.current.currentSelectedGameObject;
        if (curObject == armsButton.gameObject)
        {
            ShowArmShop();
        } else if (curObject == earsButton.gameObject)
        {
            ShowEarShop();
        } else if (curObject == headButton.gameObject)
        {
            ShowHeadShop();
        }
        else if (curObject == hornsButton.gameObject)
        {
            ShowHornShop();
        }
        else if (curObject == legsButton.gameObject)
        {
            ShowLegShop();
        }
        else if (curObject == mouthButton.gameObject)
        {
            ShowMouthShop();
        }
        else if (curObject == tailButton.gameObject)
        {
            ShowTailShop();
        }
        else if (curObject == wingsButton.gameObject)
        {
            ShowWingShop();
        }
    }

    public void Evolve(string origPartName, string newPartName)
    {
        // Panel and shop are hidden at once; the effect is destroyed after 0.833 s, the part swap
        // runs after 0.2 s, and the panel and the last shop return after 1 s.
        partShop.gameObject.SetActive(false);
        gameObject.SetActive(false);
        GameObject vfx = Instantiate(Resources.Load("Prefabs/QuickEvolveVFX"), player.transform.position, Quaternion.identity) as GameObject;
        Destroy(vfx, 0.833f);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => UpdatePlayer(origPartName, newPartName), 0.2f));
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => 
        { 
            gameObject.SetActive(true);
            // Needs a Show*Shop to have run first, as that is what sets prevShowDelegate.
            prevShowDelegate();
        }, 1f));
    }

    public void UpdatePlayer(string origPartName, string newPartName)
    {
        Health playerHealth = player.Monster.healthRef;
        // Health fraction before the swap, kept so that the new maximum can be scaled to it.
        prevHealthPercentage = (float)playerHealth.CurrentHealth / (float)playerHealth.MaximumHealth;
        int partIndex = player.partCodes.IndexOf(origPartName);
        // The code is replaced in place at the same index; origPartName must be in partCodes,
        // since IndexOf gives -1 otherwise.
        player.partCodes.RemoveAt(partIndex);
        player.partCodes.Insert(partIndex, newPartName);
        player.RefreshParts();
        player.MarkWornPartsAsEquipped();
        // The amount to take away is the new maximum minus the old fraction of it, truncated; e.g.
        // max 100 at 50 before and max 120 after gives 120 - 60 = 60, and with a max of 99 the
        // 49.5 truncates to 49, so 50 is taken.
        int healthUpdate = playerHealth.MaximumHealth - (int)(playerHealth.MaximumHealth * prevHealthPercentage);
        playerHealth.GetHealth(-healthUpdate, this.gameObject);
        // The new parts go into the save data, as the points already have.
        CGSingleton<SaveManager>.Instance.SavePlayer(player);
        // Re-running Init refreshes the labels and New markers for the swapped part.
        Init(player);
    }

    public void FocusOnPrevObject()
    {
        if (prevFocusedObject != null)
        {
            // Clearing first makes the reselect count as a change, since the event system skips
            // setting an object that is already selected.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(prevFocusedObject);
        }
    }

    public Player Player
    {
        get
        {
            return player;
        }
    }
}
