/*
 * Builds the UI windows shared by the stages, and the first level's interactive zones.
 * BuildWindows gives the UI manager its UI sounds, the HUD, the evolve window, the travel window
 * and the message box. The evolve window is built by EvolveWindow with one selector and one image
 * per part type. Each window is left inactive once its children and listeners are in place.
 * BuildLevel0Windows calls BuildWindows, then places the shrine, travel shrine, elder dialogue and
 * wild evolve gem through Zone. Zone configures each zone while its object is inactive and only
 * then activates it.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The windows under the GUI manager (evolve, travel, dialogue, message box) with the UI sounds and the HUD, and what the
/// first level holds for them: a shrine, a travel shrine, the elder's dialogue and the wild evolve gem behind its door.
/// </summary>
public static partial class Scenes
{
    public const string Level1 = "Level1";

    /// <summary>
    /// The second stage, which travel reaches; it is laid out as the first.
    /// </summary>
    public static void BuildLevel1()
    {
        // Level1 runs the same builder as Level0, so both scenes get identical contents; only the
        // registered name differs.
        BuildLevel0();
    }

    /// <summary>
    /// The starting parts come from the first DNA.
    /// </summary>
    static void StartingDna(Player player)
    {
        // This needs partRefs already filled, which BuildMonster's call to BuildBody has done
        // before BuildPlayer gets here. The code set matches the player's dnaList entry.
        foreach (BodyPart part in player.GetComponent<Monster>().partRefs)
        {
            part.dnaCode = "0-0";
        }
    }

    static void BuildWindows(EvoUIManager ui)
    {
        ui.HUD = Child("HUD", ui.transform);
        ui.clickSfx = new AudioClip { name = "Click", length = 0.2f };
        ui.cancelSfx = new AudioClip { name = "Cancel", length = 0.2f };
        ui.confirmSfx = new AudioClip { name = "Confirm", length = 0.3f };
        ui.errorSfx = new AudioClip { name = "Error", length = 0.3f };
        ui.progressSfx = new AudioClip { name = "Progress", length = 2f };
        ui.evolveWindow = EvolveWindow(ui.transform);

        TravelWindow travel = Add<TravelWindow>("TravelWindow", ui.transform);
        travel.headerLabel = Add<Text>("Header", travel.transform);
        // sceneNames and stageNames are parallel lists: index 0 is Level0 with STAGE_LEVEL0, and
        // index 1 is Level1 with STAGE_LEVEL1.
        travel.sceneNames = new List<string> { Level0, Level1 };
        travel.stageNames = new List<string> { "STAGE_LEVEL0", "STAGE_LEVEL1" };
        travel.buttons = new List<Button>();
        travel.texts = new List<Text>();
        foreach (string scene in travel.sceneNames)
        {
            // The index is read before the button is added, so the first scene gets 0 and the
            // second gets 1. Each lambda keeps its own copy, and the text at the same index in
            // texts is that button's label.
            int index = travel.buttons.Count;
            Button button = UIButton(scene, travel.transform, () => travel.LoadScene(index));
            travel.buttons.Add(button);
            travel.texts.Add(Add<Text>("Label", button.transform));
        }
        UIButton("Close", travel.transform, travel.HideWindow);
        travel.gameObject.SetActive(false);
        ui.travelWindow = travel;

        MessageBox box = Add<MessageBox>("MessageBox", ui.transform);
        // The texts are stored in the order message, cost, note.
        box.textList = new List<Text> { Add<Text>("Message", box.transform), Add<Text>("Cost", box.transform), Add<Text>("Note", box.transform) };
        box.goldIcon = Add<Image>("GoldIcon", box.transform);
        // One button object fills two fields, serving as both the Yes button and the first button.
        box.yesButton = box.firstButton = Add<Button>("Yes", box.transform);
        box.noButton = Add<Button>("No", box.transform);
        box.yesButton.onClick.AddListener(box.OnConfirm);
        box.noButton.onClick.AddListener(box.OnCancel);
        box.gameObject.SetActive(false);
        ui.messageBox = box;
    }

    static EvolveWindow EvolveWindow(Transform parent)
    {
        EvolveWindow window = Add<EvolveWindow>("EvolveWindow", parent);
        window.titleLabel = Add<Text>("Title", window.transform);
        window.totalCostLabel = Add<Text>("TotalCost", window.transform);
        window.evoPointLabel = Add<Text>("EvoPoints", window.transform);
        window.selectorsParent = UI<RectTransform>("Selectors", window.transform);
        window.normalColor = new Color(1, 1, 1);
        window.highlightColor = new Color(1, 1, 0.5f);
        window.selectors = new List<EvolvePartSelector>();
        window.partImages = new List<Image>();
        // Eight part types, each given one selector and one image in the same pass. So
        // selectors[i] and partImages[i] always describe the same type; for example, index 4 is
        // ARM.
        foreach (BodyPartType type in new[] { BodyPartType.HEAD, BodyPartType.MOUTH, BodyPartType.EARS, BodyPartType.HORNS,
            BodyPartType.ARM, BodyPartType.LEG, BodyPartType.WING, BodyPartType.TAIL })
        {
            EvolvePartSelector selector = Add<EvolvePartSelector>(type + "Selector", window.selectorsParent);
            selector.type = type;
            selector.partLabel = Add<Text>("Part", selector.transform);
            selector.dnaNameLabel = Add<Text>("DnaName", selector.transform);
            selector.dnaCostLabel = Add<Text>("DnaCost", selector.transform);
            // The index is read before Add, so the HEAD selector gets index 0 and the TAIL
            // selector gets index 7.
            int index = window.selectors.Count;
            selector.button = UIButton("Button", selector.transform, () => window.NextChoice(index));
            selector.dnaIcon = Child("Icon", selector.button.transform);
            window.selectors.Add(selector);
            window.partImages.Add(Add<Image>(type + "Image", window.transform));
        }
        window.evolveButton = UIButton("Evolve", window.transform, window.PreviewEvolve);
        window.closeButton = UIButton("Close", window.transform, window.OnCloseButtonClicked);
        window.acceptButton = UIButton("Accept", window.transform, window.AcceptEvolve);
        // Accept and Revert start inactive, while Evolve and Close stay active.
        window.acceptButton.gameObject.SetActive(false);
        window.devolveButton = UIButton("Revert", window.transform, window.RevertEvolve);
        window.devolveButton.gameObject.SetActive(false);
        window.vfxPrefab = FrameLoop.CreatePrefab("EvolveVFX");

        StatPanel stats = Add<StatPanel>("StatPanel", window.transform);
        stats.hpSlider = Add<Slider>("HpSlider", stats.transform);
        stats.staminaSlider = Add<Slider>("StaminaSlider", stats.transform);
        stats.hpChange = Add<Text>("HpChange", stats.transform);
        stats.speedFillSlot = Orbs("SpeedOrbs", stats.transform);
        stats.jumpFillSlot = Orbs("JumpOrbs", stats.transform);
        stats.attackFillSlot = Orbs("AttackOrbs", stats.transform);
        stats.speedChange = Add<Text>("SpeedChange", stats.transform);
        stats.jumpChange = Add<Text>("JumpChange", stats.transform);
        stats.attackChange = Add<Text>("AttackChange", stats.transform);
        stats.mainAtackText = Add<Text>("MainAttack", stats.transform);
        stats.specialAttackText = Add<Text>("SpecialAttack", stats.transform);
        stats.passiveText = Add<Text>("Passive", stats.transform);
        stats.evoPointValue = Add<Text>("EvoPoints", stats.transform);
        // The stat panel starts inactive inside the window, while the stat range panel below is
        // left active.
        stats.gameObject.SetActive(false);
        window.statPanel = stats;

        StatRangePanel range = Add<StatRangePanel>("StatRangePanel", window.transform);
        range.hpValue = Add<Text>("Hp", range.transform);
        range.staminaValue = Add<Text>("Stamina", range.transform);
        range.speedValue = Add<Text>("Speed", range.transform);
        range.jumpValue = Add<Text>("Jump", range.transform);
        range.attackValue = Add<Text>("Attack", range.transform);
        range.chargeValue = Add<Text>("Charge", range.transform);

        // The window is turned off only after all its children and listeners have been set up.
        window.gameObject.SetActive(false);
        return window;
    }

    /// <summary>
    /// The windows, and the first level's shrine, travel shrine, elder and wild evolve gem.
    /// </summary>
    static void BuildLevel0Windows(EvoUIManager ui)
    {
        BuildWindows(ui);
        // The shrine and travel shrine use Zone's default, so they can be activated any number of
        // times.
        Zone<Shrine>("Shrine", new Vector3(-3, 0, 0));
        Zone<TravelShrine>("TravelShrine", new Vector3(-6, 0, 0)).activationSfx = new AudioClip { name = "Travel", length = 1f };

        DialogueWindow dialogueWindow = BuildDialogueWindow(ui);

        GameObject gate = Child("ElderGate", null);
        // The gate is a plain object at x -11, two units behind the elder at x -9, and it gets no
        // collider here.
        gate.transform.position = new Vector3(-11, 0, 0);
        // Passing false makes the elder a one-time zone.
        DialogueTrigger elder = Zone<DialogueTrigger>("Elder", new Vector3(-9, 0, 0), false);
        elder.triggerId = "elder_intro";
        DialogueSequence sequence = elder.gameObject.AddComponent<DialogueSequence>();
        sequence.dialogueWindow = dialogueWindow;
        // names, dialogues and prefabIndices hold one entry for each of the two lines, while
        // prefabNames, portraitOffsets and lineClips hold one entry each.
        sequence.names = new List<string> { "DLG_ELDER_NAME", "DLG_PLAYER_NAME" };
        sequence.dialogues = new List<string> { "DLG_ELDER_1", "DLG_ELDER_2" };
        sequence.prefabNames = new List<string> { "Elder" };
        sequence.portraitOffsets = new List<Vector2> { new Vector2(-300, 0) };
        sequence.prefabIndices = new List<int> { 0, -1 };
        sequence.lineClips = new List<AudioClip> { new AudioClip { name = "ElderVoice", length = 0.5f } };
        // When the dialogue finishes, this listener deactivates the gate, which the lambda
        // captures from this method.
        sequence.postDialogueEvent.AddListener(() => gate.SetActive(false));

        WildEvolveItem gem = Zone<WildEvolveItem>("WildEvolveGem", new Vector3(10, 0, 0), false);
        gem.itemObj = Child("Gem", gem.transform);
        // The door has no parent and sits in world space at x 12, two units past the gem.
        gem.doorBlock = Child("Door", null);
        gem.doorBlock.transform.position = new Vector3(12, 0, 0);
    }

    static DialogueWindow BuildDialogueWindow(EvoUIManager ui)
    {
        DialogueWindow dialogueWindow = Add<DialogueWindow>("DialogueWindow", ui.transform);
        dialogueWindow.nameText = Add<Text>("Name", dialogueWindow.transform);
        dialogueWindow.dialogueText = Add<Text>("Line", dialogueWindow.transform);
        // Every list starts empty, so the window holds no lines, portraits or clips until
        // something fills them.
        dialogueWindow.names = new List<string>();
        dialogueWindow.dialogues = new List<string>();
        dialogueWindow.prefabNames = new List<string>();
        dialogueWindow.prefabIndices = new List<int>();
        dialogueWindow.portraits = new List<GameObject>();
        dialogueWindow.lineClips = new List<AudioClip>();
        dialogueWindow.gameObject.SetActive(false);
        return dialogueWindow;
    }

    /// <summary>
    /// A zone that the player activates with the interact button; a one-time zone is spent after one use.
    /// </summary>
    static T Zone<T>(string name, Vector3 position, bool unlimited = true) where T : ButtonActivated
    {
        // The object starts inactive so that T's Awake and OnEnable, which Unity holds back on an
        // inactive object, run only after the activation fields below are set.
        GameObject go = Child(name, null, false);
        go.transform.position = position;
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        T zone = go.AddComponent<T>();
        zone.UnlimitedActivations = unlimited;
        zone.MaxNumberOfActivations = 1;
        go.SetActive(true);
        return zone;
    }
}
