using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

// Manages the part selection window of the Evolution Panel
public class PartShopPanel : MonoBehaviour {
    /// <summary>
    /// Template button that always shows the equipped part; it stays at index 0 and is never
    /// destroyed, since other buttons are cloned from it.
    /// </summary>
    public PartShopButton baseButton;
    public EvolvePausePanel evolvePanel;
    public Text headerLabel;
    public ScrollRectEnsureVisible scroller;

    protected List<PartShopButton> buttons;
    protected Player player;
    protected BodyPartType type;

    // Initializes the Part Selection Window with all the child buttons.
    public void Init(Player player, BodyPartType type) {
        this.player = player;
        this.type = type;
        UpdateHeader(this.type);
        // Clears the clones of the previous Init before the list is replaced, otherwise they would
        // stay in the scene with no reference left to them.
        ClearButtons();
        buttons = new List<PartShopButton>();

        // Populate the window with a part button for each DNA the player has.
        PartTemplate part = this.player.Monster.GetEquipped(this.type);
        // The equipped part is looked up by its item code, so part must not be null for the chosen
        // type.
        Hashtable equippedPart = CGSingleton<BodyPartFactory>.Instance.GetBodyPartData(part.itemCode);
        baseButton.SetItem(equippedPart, "Equipped", new Color32(0, 207, 255, 132), part.itemCode); // Set the default button to the equipped part.
        buttons.Add(baseButton);
        List<string> addedCodes = new List<string>();
        // Seeding with the equipped code keeps the DNA loop and the bought-parts loop from adding
        // a second button for the part already worn.
        addedCodes.Add((string)equippedPart["itemCode"]);
        foreach (string dnaCode in this.player.dnaList) {
            foreach (Hashtable bodyPart in CGSingleton<DNAFactory>.Instance.GetBodyParts(dnaCode, this.type)) {
                string itemCode = (string)bodyPart["itemCode"];

                // Create a Shop Item button if the player has the corresponding DNA, and has not added it in the Part Selection Window yet.
                if (itemCode != part.itemName && !addedCodes.Contains(itemCode)) {
                    Hashtable dnaData = CGSingleton<DNAFactory>.Instance.GetDNAData(dnaCode);
                    addedCodes.Add(itemCode);
                    PartShopButton partShopButton = Instantiate(baseButton.gameObject, baseButton.transform.parent).GetComponent<PartShopButton>();
                    // Every part from one DNA costs that DNA's evolveCost, and the equipped code
                    // is passed to SetItem for each button.
                    partShopButton.SetItem(bodyPart, (int)dnaData["evolveCost"], part.itemCode);
                    buttons.Add(partShopButton);
                }
            }
        }

        // Populate the window with a part button for each part that the player bought from shops, but did not have the corresponding dna yet.
        foreach (string bodyPartCode in this.player.addedPartsList) {
            Hashtable bodyPart = CGSingleton<BodyPartFactory>.Instance.GetBodyPartData(bodyPartCode);
            // Bought parts of every type are stored together, so each one is filtered by its own
            // type.
            BodyPartType partType = (BodyPartType)bodyPart["type"];

            // Create a Shop Item button if it's a new part of the right type..
            if (bodyPartCode != part.itemCode && !addedCodes.Contains(bodyPartCode) && partType == type) {
                int evolveCost = CGSingleton<BodyPartFactory>.Instance.GetEvolveCost(bodyPartCode);
                addedCodes.Add(bodyPartCode);
                PartShopButton partShopButton = Instantiate<GameObject>(baseButton.gameObject, baseButton.transform.parent).GetComponent<PartShopButton>();
                partShopButton.SetItem(bodyPart, evolveCost, part.itemCode);
                buttons.Add(partShopButton);
            }
        }

        // Runs after both loops, so the scroller gets the full list with the equipped button
        // first.
        scroller.RefreshItems(buttons);
    }

    // Update the navigation settings for all buttons in the window to allow vertical (up-down) navigtion within the window.
    public void UpdateButtonNav() {
        // Chains the buttons top to bottom in list order; the first has no up target and the last
        // no down target, so navigation stops at the ends.
        for (int i = 0; i < buttons.Count; i++) {
            Navigation nav = buttons[i].Button.navigation;
            if (i - 1 >= 0) { nav.selectOnUp = buttons[i - 1].Button; }
            else { nav.selectOnUp = null; }
            if (i + 1 < buttons.Count) { nav.selectOnDown = buttons[i + 1].Button; }
            else { nav.selectOnDown = null; }
            buttons[i].Button.navigation = nav;
        }
    }

    // Update the header label based on the body part type
    protected void UpdateHeader(BodyPartType type) {
        switch (type) {
            case BodyPartType.ARM:      headerLabel.text = "Arm Parts";   break;
            case BodyPartType.EARS:     headerLabel.text = "Ear Parts";   break;
            case BodyPartType.HEAD:     headerLabel.text = "Head Parts";  break;
            case BodyPartType.HORNS:    headerLabel.text = "Horn Parts";  break;
            case BodyPartType.LEG:      headerLabel.text = "Leg Parts";   break;
            case BodyPartType.WING:     headerLabel.text = "Wing Parts";  break;
            case BodyPartType.MOUTH:    headerLabel.text = "Mouth Parts"; break;
            case BodyPartType.TAIL:     headerLabel.text = "Tail Parts";  break;
        }
    }

    // Allow the controls pressed by the user to be able to close the window. 
    // This allows the Escape, Tab, left and Cancel inputs to close the partshop window.
    protected void Update() {
        // GetKey is true on every frame the key is held, so the window closes on the first frame
        // of any of these inputs.
        if (Input.GetKey(KeyCode.Escape)) { HideWindow(); return; }
        if (Input.GetKey(KeyCode.Tab)) { HideWindow(); return; }
        if (Input.GetKey(KeyCode.LeftArrow)) { HideWindow(); return; }
        if (Input.GetKey(KeyCode.A)) { HideWindow(); return; }
        if (Input.GetButton("Cancel")) { HideWindow(); return; }
        // A negative raw horizontal axis, such as stick or d-pad left, closes the window just like
        // the Left Arrow key.
        if (Input.GetAxisRaw(MoreMountains.CorgiEngine.InputManager.Instance._axisHorizontal) < 0f) { HideWindow(); }
    }

    // Destroys all the currently-instantiated parts buttons in the part selection window, if any.
    public void ClearButtons() {
        if (buttons == null) { return; }
        // Starts at 1 so the template button at index 0 is kept for later clones.
        for (int i = 1; i < buttons.Count; i++) {
            Destroy(buttons[i].gameObject);
        }
    }

    // Sets the navigated button to the first interactable button in the Part Selection Window.
    public void SetFocusedObject() {
        // Clearing the selection first makes the EventSystem treat the next selection as a change,
        // even when that object was already selected.
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(buttons[0].gameObject);
        int index = 0;
        // Goes to the first interactable shop button; if there is none, the equipped button at
        // index 0 stays selected.
        for (int i = 1; i < buttons.Count; i++) {
            if (buttons[i].Button.interactable) {
                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.SetSelectedGameObject(buttons[i].gameObject);
                index = i;
                break;
            }
        }
        // The scroll is delayed by 0.05 s, likely so layout can update after the selection change;
        // index is captured by the closure.
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate () { buttons[index].ScrollToObject(); },
            0.05f)); // Scroll to the selection after a short delay
    }

    // Closes the part selection window.
    public void HideWindow() {
        ((EvoUIManager)GUIManager.Instance).PlayCancelSfx();
        // Clears the new-part marks for this type before the evolve panel redraws its indicator.
        player.RemoveNewParts(type);
        evolvePanel.UpdateNewIndicator(type);
        evolvePanel.FocusOnPrevObject();
        gameObject.SetActive(false);
    }
}
