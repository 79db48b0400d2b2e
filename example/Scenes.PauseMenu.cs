/*
 * Builds the pause menu in code under the GUI manager and wires every button to methods on the
 * panels it creates. BuildPauseMenu makes the pause window, sets it as the manager's PauseScreen,
 * and adds the tab and unpause buttons. It then attaches the evolve, stat and settings panels and
 * an exit confirmation. EvolvePausePanel adds eight slot buttons and a part shop whose first row
 * is the template for the rest. StatPausePanel and Orbs lay out labels, sliders and orb rows, and
 * SettingsPanel adds the volume sliders and the controls help. Every panel, and finally the
 * window, is left inactive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pause menu under the GUI manager, as the level's scene holds it: the HUD it hides, the tab buttons, the evolve panel
/// with its part shop and the shop's row template, the stat page, the settings with the controls help, and the exit panel.
/// </summary>
public static partial class Scenes
{
    static void BuildPauseMenu(EvoUIManager ui)
    {
        ui.purchaseSfx = new AudioClip { name = "Purchase", length = 0.5f };

        var pause = UI<PauseWindow>("PauseWindow", ui.transform);
        ui.PauseScreen = pause.gameObject;
        pause.normalColor = new Color(1f, 1f, 1f);
        pause.highlightColor = new Color(1f, 0.8f, 0.2f);
        pause.menuLabel = UI<Text>("MenuLabel", pause.transform);
        // Each listener is bound to this pause instance, so these buttons act on this window only.
        pause.evolveButton = UIButton("EvolveButton", pause.transform, pause.OnEvolveButtonClicked);
        pause.statButton = UIButton("StatButton", pause.transform, pause.OnStatButtonClicked);
        pause.settingsButton = UIButton("SettingsButton", pause.transform, pause.OnSettingButtonClicked);
        pause.exitButton = UIButton("ExitButton", pause.transform, pause.OnExitButtonClicked);
        // The unpause button is not stored; its listener is its only link to the window.
        UIButton("UnpauseButton", pause.transform, pause.OnUnpauseButtonClicked);

        pause.evolvePanel = EvolvePausePanel(pause.transform);
        pause.statPanel = StatPausePanel(pause.transform);
        pause.settingsPanel = SettingsPanel(pause.transform);

        pause.exitPanel = UI<RectTransform>("ExitPanel", pause.transform).gameObject;
        pause.msgConfirmText = UI<Text>("ConfirmText", pause.exitPanel.transform);
        // Yes goes through LoadTitleScreen, while No runs the same handler as the unpause button.
        pause.confirmExitButton = UIButton("YesButton", pause.exitPanel.transform, pause.LoadTitleScreen);
        pause.exitYesLabel = UI<Text>("Label", pause.confirmExitButton.transform);
        pause.exitNoLabel = UI<Text>("Label", UIButton("NoButton", pause.exitPanel.transform, pause.OnUnpauseButtonClicked).transform);
        // The whole window starts off; its children keep their own active states for when it is
        // turned on.
        pause.gameObject.SetActive(false);
    }

    static Button UIButton(string name, Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var button = UI<Button>(name, parent);
        // The listener is added at run time, alongside any the button already has.
        button.onClick.AddListener(onClick);
        return button;
    }

    static EvolvePausePanel EvolvePausePanel(Transform parent)
    {
        var panel = UI<EvolvePausePanel>("EvolvePanel", parent);
        panel.titleLabel = UI<Text>("Title", panel.transform);
        panel.evoPointsValue = UI<Text>("EvoPoints", panel.transform);
        panel.marker = UI<RectTransform>("Marker", panel.transform);
        (panel.headButton, panel.headTitleLabel, panel.headPartLabel) = SlotButton("Head", panel, panel.ShowHeadShop);
        (panel.mouthButton, panel.mouthTitleLabel, panel.mouthPartLabel) = SlotButton("Mouth", panel, panel.ShowMouthShop);
        (panel.earsButton, panel.earsTitleLabel, panel.earsPartLabel) = SlotButton("Ears", panel, panel.ShowEarShop);
        (panel.hornsButton, panel.hornsTitleLabel, panel.hornsPartLabel) = SlotButton("Horns", panel, panel.ShowHornShop);
        (panel.armsButton, panel.armsTitleLabel, panel.armsPartLabel) = SlotButton("Arms", panel, panel.ShowArmShop);
        (panel.legsButton, panel.legsTitleLabel, panel.legsPartLabel) = SlotButton("Legs", panel, panel.ShowLegShop);
        (panel.wingsButton, panel.wingsTitleLabel, panel.wingsPartLabel) = SlotButton("Wings", panel, panel.ShowWingShop);
        (panel.tailButton, panel.tailTitleLabel, panel.tailPartLabel) = SlotButton("Tail", panel, panel.ShowTailShop);

        var shop = UI<PartShopPanel>("PartShop", panel.transform);
        panel.partShop = shop;
        // The panel and the shop reference each other, and the row below gets the panel and the
        // scroller as well.
        shop.evolvePanel = panel;
        shop.headerLabel = UI<Text>("Header", shop.transform);
        shop.scroller = UI<ScrollRectEnsureVisible>("Scroll", shop.transform);
        // ScrollRectEnsureVisible is given the ScrollRect on its own object and a Content child as
        // the parent of the rows.
        shop.scroller.mScrollRect = shop.scroller.gameObject.AddComponent<ScrollRect>();
        shop.scroller.mContent = UI<RectTransform>("Content", shop.scroller.transform);

        // The row template, the first row of the content; the shop clones it for each part on sale.
        var row = UI<PartShopButton>("PartRow", shop.scroller.mContent);
        // A click on the row runs the row's own Evolve.
        row.gameObject.AddComponent<Button>().onClick.AddListener(row.Evolve);
        row.evolvePanel = panel;
        row.scroller = shop.scroller;
        row.partName = UI<Text>("Name", row.transform);
        row.costLabel = UI<Text>("Cost", row.transform);
        row.statusLabel = UI<Text>("Status", row.transform);
        row.statLabel = UI<Text>("Stats", row.transform);
        row.newLabel = UI<Text>("New", row.transform);
        shop.baseButton = row;
        // The shop starts hidden; a slot button's click is what opens it.
        shop.gameObject.SetActive(false);
        return panel;
    }

    /// <summary>A body slot's button, with its title and part labels and the "New" mark; a click opens the slot's shop.</summary>
    static (Button, Text, Text) SlotButton(string name, EvolvePausePanel panel, UnityEngine.Events.UnityAction onClick)
    {
        var button = UIButton(name + "Button", panel.transform, onClick);
        // The New mark is created first of the three Text children made here and is not returned.
        UI<Text>("New", button.transform);
        return (button, UI<Text>("Title", button.transform), UI<Text>("Part", button.transform));
    }

    static StatPausePanel StatPausePanel(Transform parent)
    {
        var panel = UI<StatPausePanel>("StatPanel", parent);
        var labels = new List<Text>();
        // Eleven labels are made in order and picked out by index: 0 is the title, 1 to 4 are hp,
        // speed, jump and attack, 5 to 7 are the skill headings, and 8 to 10 are their texts.
        for (int i = 0; i < 11; i++)
        {
            labels.Add(UI<Text>("Label" + i, panel.transform));
        }
        panel.titleLabel = labels[0];
        panel.hpLabel = labels[1];
        panel.spdLabel = labels[2];
        panel.jmpLabel = labels[3];
        panel.atkLabel = labels[4];
        panel.mainAtkLabel = labels[5];
        panel.spAtkLabel = labels[6];
        panel.passiveLabel = labels[7];
        panel.mainAtackText = labels[8];
        panel.specialAttackText = labels[9];
        panel.passiveText = labels[10];
        panel.hpSlider = UI<Slider>("HpSlider", panel.transform);
        // Both sliders top out at 2.
        panel.hpSlider.maxValue = 2f;
        panel.staminaSlider = UI<Slider>("StaminaSlider", panel.transform);
        panel.staminaSlider.maxValue = 2f;
        panel.attackFillSlot = Orbs("AttackOrbs", panel.transform);
        panel.speedFillSlot = Orbs("SpeedOrbs", panel.transform);
        panel.jumpFillSlot = Orbs("JumpOrbs", panel.transform);
        panel.gameObject.SetActive(false);
        return panel;
    }

    /// <summary>
    /// These two sprites are created once and shared by every orb row.
    /// </summary>
    static readonly Sprite fullOrb = new Sprite { name = "OrbFull" };
    static readonly Sprite halfOrb = new Sprite { name = "OrbHalf" };

    static FillSlots Orbs(string name, Transform parent)
    {
        var slots = UI<FillSlots>(name, parent);
        slots.fullBlock = fullOrb;
        slots.halfBlock = halfOrb;
        slots.orbColor = new Color(0.3f, 0.9f, 1f);
        // Ten orb images are appended to the row's existing orbs list, so a second call on the
        // same row would add ten more.
        for (int i = 0; i < 10; i++)
        {
            slots.orbs.Add(UI<Image>("Orb" + i, slots.transform));
        }
        return slots;
    }

    static SettingsPanel SettingsPanel(Transform parent)
    {
        var panel = UI<SettingsPanel>("SettingsPanel", parent);
        panel.titleLabel = UI<Text>("Title", panel.transform);
        panel.resolutionLabel = UI<Text>("Resolution", panel.transform);
        panel.windowedLabel = UI<Text>("Windowed", panel.transform);
        panel.musicLabel = UI<Text>("Music", panel.transform);
        panel.soundLabel = UI<Text>("Sound", panel.transform);
        panel.soundSlider = UI<Slider>("SoundSlider", panel.transform);
        // The listeners drop the slider value and call the panel's adjust methods, which take no
        // argument.
        panel.soundSlider.onValueChanged.AddListener(value => panel.AdjustSoundVolume());
        panel.musicSlider = UI<Slider>("MusicSlider", panel.transform);
        panel.musicSlider.onValueChanged.AddListener(value => panel.AdjustMusicVolume());
        panel.controlButton = UIButton("ControlsButton", panel.transform, panel.ShowControlsPanel);
        panel.controlButtonLabel = UI<Text>("Label", panel.controlButton.transform);
        panel.closeControlsButton = UIButton("CloseControlsButton", panel.transform, panel.HideControlsPanel);
        // The close button starts hidden while the controls button shows.
        panel.closeControlsButton.gameObject.SetActive(false);

        var instructions = UI<InstructionsWindow>("Instructions", panel.transform);
        // Adds to lists the instructions window already holds: one keyboard panel and one
        // controller panel.
        instructions.keyboardModePanels.Add(UI<RectTransform>("KeyboardControls", instructions.transform));
        instructions.controllerModePanels.Add(UI<RectTransform>("ControllerControls", instructions.transform));
        panel.instructionsPanel = instructions.gameObject;
        panel.instructionsPanel.SetActive(false);
        panel.gameObject.SetActive(false);
        return panel;
    }
}
