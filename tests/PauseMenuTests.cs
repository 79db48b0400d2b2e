/*
 * Opens the pause menu in Level0 and checks what pausing changes and gives back: the pause flag,
 * the camera zoom, the HUD, the input link, and each tab with its panel. Pause loads the level
 * only when no player is cached. A test can therefore load and set up the player first and then
 * pause, or pause a second time in the same scene. QuickEvolve builds on Pause: it saves a player
 * with DNA and points and buys the second row of a slot's shop. Buttons are driven through Press,
 * PressKey and direct onClick calls. Played counts audio sources by clip name to tell a purchase
 * from an error.
 */
using System.IO;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PauseMenuTests : GameTest
{
    /// <summary>
    /// The player is cached between Pause calls within one test; null means the level has not been
    /// loaded yet.
    /// </summary>
    Player player;

    /// <summary>Plays Level0 a moment and presses the pause button, so the menu opens and the camera zooms in.</summary>
    PauseWindow Pause()
    {
        // Skipping the load when a player exists keeps the setup a test made before pausing.
        if (player == null)
        {
            Load(Scenes.Level0);
            player = EvoManager.Instance.player;
        }
        Press("Pause");
        // 1.1 s of frames lets the camera zoom settle before the caller reads positions.
        Run(1.1f);
        return Object.FindObjectOfType<PauseWindow>();
    }

    /// <summary>Pauses a saved game with the given DNA and 20 points, and buys the second part in the slot's shop.</summary>
    PauseWindow QuickEvolve(string dna, BodyPartType slot)
    {
        Load(Scenes.Level0);
        player = EvoManager.Instance.player;
        // The DNA decides which parts the torso can swap in, and 20 points cover the purchase.
        player.AddDna(dna);
        player.evolvePoints = 20;
        player.SavePlayer();
        PauseWindow window = Pause();
        window.evolvePanel.GetButton(slot).onClick.Invoke();
        // Row 1 is the second part listed for the slot. In the leg-shop test row 0 is the equipped
        // part and can't be clicked, so row 1 is the one bought.
        window.evolvePanel.partShop.GetComponentsInChildren<PartShopButton>()[1].Button.onClick.Invoke();
        // 1.1 s covers the swap and the panel coming back, which the shop test times at 0.3 s and
        // a further 0.8 s.
        Run(1.1f);
        return window;
    }

    static int Played(string clip)
    {
        // Sources with no clip are skipped before their name is read.
        return Object.FindObjectsOfType<AudioSource>().Count(s => s.clip != null && s.clip.name == clip);
    }

    [Fact]
    public void PausingZoomsOnThePlayerAndCancelGivesEverythingBack()
    {
        Load(Scenes.Level0);
        player = EvoManager.Instance.player;
        // 1234 points show as "1,234", so the panel formats the number with a thousands separator.
        player.evolvePoints = 1234;
        // With the player at x 10, the paused camera lands at (6, 2) with orthographic size 5 and
        // keeps its own z.
        player.transform.position = new Vector3(10, 0, 0);
        Camera camera = Object.FindObjectOfType<Camera>();
        Vector3 cameraStart = camera.transform.position;
        GameObject hud = GUIManager.Instance.HUD;

        PauseWindow window = Pause();
        Assert.True(window.gameObject.activeSelf);
        Assert.True(GameManager.Instance.Paused);
        Assert.Equal("1,234", window.evolvePanel.evoPointsValue.text);
        Assert.Equal(new Vector3(6, 2, cameraStart.z), camera.transform.position);
        Assert.Equal(5, camera.orthographicSize);
        // While paused, the HUD is hidden and the character's input manager is unlinked, so game
        // input does not move the monster.
        Assert.False(hud.activeSelf);
        Assert.Null(player.GetComponent<Character>().LinkedInputManager);

        // Cancel restores the pause flag, the HUD, the input link and the Normal condition before
        // any frame runs.
        Press("Cancel");
        Assert.False(window.gameObject.activeSelf);
        Assert.False(GameManager.Instance.Paused);
        Assert.True(hud.activeSelf);
        Assert.NotNull(player.GetComponent<Character>().LinkedInputManager);
        Assert.Equal(CharacterStates.CharacterConditions.Normal, player.GetComponent<Character>().ConditionState.CurrentState);
        // Only the camera returns over time; after 0.6 s it is back exactly at its start.
        Run(0.6f);
        Assert.Equal(cameraStart, camera.transform.position);

        // Paused again, the unpause button closes it too.
        window = Pause();
        Assert.True(window.gameObject.activeSelf);
        window.transform.Find("UnpauseButton").GetComponent<Button>().onClick.Invoke();
        Assert.False(window.gameObject.activeSelf);
        Assert.False(GameManager.Instance.Paused);
    }

    [Fact]
    public void PauseAgainClosesTheMenu()
    {
        PauseWindow window = Pause();
        // Pressing Pause while the menu is open closes it, unpauses and links the input again.
        Press("Pause");
        Assert.False(window.gameObject.activeSelf);
        Assert.False(GameManager.Instance.Paused);
        Assert.NotNull(player.GetComponent<Character>().LinkedInputManager);
    }

    [Fact]
    public void EachTabShowsItsPanelAloneAndHighlightsItself()
    {
        PauseWindow window = Pause();
        GameObject[] panels = { window.evolvePanel.gameObject, window.statPanel.gameObject, window.settingsPanel.gameObject, window.exitPanel };
        Button[] tabs = { window.evolveButton, window.statButton, window.settingsButton, window.exitButton };
        // When the menu opens, the evolve tab is the selected UI element.
        Assert.Equal(window.evolveButton.gameObject, EventSystem.current.currentSelectedGameObject);
        // Going from the last tab back to the first makes each click switch away from the panel
        // opened just before. It ends on the evolve tab, which was open from the start, so that
        // click is checked too.
        for (int i = tabs.Length - 1; i >= 0; i--)
        {
            tabs[i].onClick.Invoke();
            for (int j = 0; j < tabs.Length; j++)
            {
                // For every click, only the matching panel is active, and only its tab uses
                // highlightColor as its normal colour.
                Assert.Equal(i == j, panels[j].activeSelf);
                Assert.Equal(i == j ? window.highlightColor : window.normalColor, tabs[j].colors.normalColor);
            }
        }
    }

    [Fact]
    public void StatPageShowsThePlayersStatsAndLocalisedSkills()
    {
        Load(Scenes.Level0);
        player = EvoManager.Instance.player;
        // Swapping wing0 for wing1 and refreshing the parts adds the flight passive that the page
        // names "Flight".
        player.partCodes[player.partCodes.IndexOf("wing0")] = "wing1";
        player.RefreshParts();
        PauseWindow window = Pause();
        window.statButton.onClick.Invoke();
        StatPausePanel stats = window.statPanel;

        // Health 2+3+1+1+4+1, stamina 1+2+1+1+1, speed 6+0.5, jump 3+0.5+1, attack 2+2+1.
        Assert.Equal(0.12f, stats.hpSlider.value, 3);
        Assert.Equal(0.06f, stats.staminaSlider.value, 3);
        // Speed 6.5 fills 7 orbs with the seventh a half block, and orb index 7 is hidden. Jump
        // 4.5 shows 5 orbs, and attack 5 fills 5.
        Assert.Equal(7, stats.speedFillSlot.Count);
        Assert.Equal(stats.speedFillSlot.halfBlock, stats.speedFillSlot.orbs[6].sprite);
        Assert.False(stats.speedFillSlot.orbs[7].gameObject.activeSelf);
        Assert.Equal(5, stats.jumpFillSlot.Count);
        Assert.Equal(5, stats.attackFillSlot.Count);
        Assert.Equal("Health", stats.hpLabel.text);
        Assert.Equal("Main attack:", stats.mainAtkLabel.text);
        Assert.Equal(StringsFactory.Instance.GetString((string)player.characterSkill.mainSkillData["skillCode"]), stats.mainAtackText.text);
        // These parts give no special attack, so its text is empty.
        Assert.Equal("", stats.specialAttackText.text);
        Assert.Equal("Flight", stats.passiveText.text);
    }

    [Fact]
    public void QuickEvolveBuysAPartFromTheShopKeepingTheHealthRatio()
    {
        Load(Scenes.Level0);
        player = EvoManager.Instance.player;
        player.AddDna("1-0");
        // Adding leg2 as a new part gives the leg shop a second row and marks the legs slot New.
        player.AddNewPart(BodyPartFactory.Instance.GetBodyPartData("leg2"));
        player.evolvePoints = 20;
        // Current health is set to 6 so the purchase can be seen to keep it at 6 while the maximum
        // rises to 13.
        player.Monster.healthRef.CurrentHealth = 6;
        PauseWindow window = Pause();
        EvolvePausePanel panel = window.evolvePanel;
        Assert.Equal("Paw", panel.legsPartLabel.text);
        Assert.True(panel.legsButton.transform.Find("New").gameObject.activeSelf);

        // With the legs button selected, pressing D opens its shop just as a click would.
        EventSystem.current.SetSelectedGameObject(panel.legsButton.gameObject);
        PressKey(KeyCode.D);
        PartShopButton[] rows = panel.partShop.GetComponentsInChildren<PartShopButton>();
        Assert.Equal("Leg Parts", panel.partShop.headerLabel.text);
        Assert.Equal(new[] { "Paw", "Hoof" }, rows.Select(r => r.partName.text));
        // Row 0 is the equipped Paw and can't be clicked; row 1 is the Hoof at a cost of 8.
        Assert.Equal("Equipped", rows[0].statusLabel.text);
        Assert.False(rows[0].Button.interactable);
        Assert.Equal("8", rows[1].costLabel.text);
        Assert.Equal("HP+4,SPD+7,JMP+2.5", rows[1].statLabel.text);
        // The row is selected at once, which clears its new mark and the slot's.
        Assert.Equal(rows[1].gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.False(rows[1].newLabel.gameObject.activeSelf);
        Assert.False(panel.legsButton.transform.Find("New").gameObject.activeSelf);
        // A verticalNormalizedPosition of 0 is the bottom of a ScrollRect, so the list is scrolled
        // to its end, where the selected row sits.
        Assert.Equal(0f, panel.partShop.scroller.mScrollRect.verticalNormalizedPosition);

        // With 7 points against a cost of 8 the buy fails: the Error sound plays once, the points
        // stay 7 and the shop stays open.
        player.evolvePoints = 7;
        rows[1].Button.onClick.Invoke();
        Assert.Equal(1, Played("Error"));
        Assert.Equal(7, player.evolvePoints);
        Assert.True(panel.partShop.gameObject.activeSelf);

        player.evolvePoints = 20;
        // With 20 points the buy succeeds, 20 - 8 = 12, and the panel hides while the part is
        // swapped.
        rows[1].Button.onClick.Invoke();
        Assert.Equal(1, Played("Purchase"));
        Assert.Equal("12", panel.evoPointsValue.text);
        Assert.False(panel.gameObject.activeSelf);
        Run(0.3f);
        // After 0.3 s leg2 is the player's second part code, the maximum health is 13, and the
        // current health is still 6.
        Assert.Equal(1, player.partCodes.IndexOf("leg2"));
        Assert.Equal(13, player.Monster.healthRef.MaximumHealth);
        Assert.Equal(6, player.Monster.healthRef.CurrentHealth);
        // After another 0.8 s the panel and shop come back, with the Hoof now listed first as the
        // equipped leg.
        Run(0.8f);
        Assert.True(panel.gameObject.activeSelf);
        Assert.True(panel.partShop.gameObject.activeSelf);
        Assert.Equal("Hoof", panel.legsPartLabel.text);
        Assert.Equal("Hoof", panel.partShop.GetComponentsInChildren<PartShopButton>()[0].partName.text);
    }

    [Fact]
    public void AfterAQuickEvolveTheStatTabShowsTheNewStatsAndNamesThePartsTheTorsoSwappedInTheLibrary()
    {
        // The Long Head brings the Long Torso, which swaps the Paw for the Hoof.
        PauseWindow window = QuickEvolve("2-0", BodyPartType.HEAD);
        window.statButton.onClick.Invoke();
        // Once the Hoof is on, speed fills 8 orbs.
        Assert.Equal(8, window.statPanel.speedFillSlot.Count);
        // The part library lists the swapped-in part as "• Hoof"; Trim drops the padding around
        // each entry, and GetComponentsInChildren(true) includes inactive texts.
        Assert.Contains("• Hoof", window.statPanel.transform.Find("PartLibrary").GetComponentsInChildren<Text>(true).Select(t => t.text.Trim()));
    }

    [Fact]
    public void SettingsChangeTheVolumesAndTheControlsHelpClosesOnEscape()
    {
        PauseWindow window = Pause();
        window.settingsButton.onClick.Invoke();
        Run(0.05f);
        SettingsPanel settings = window.settingsPanel;
        Assert.Equal("Sound", settings.soundLabel.text);

        // Setting a slider's value fires its handler at once, so the sound manager and the save
        // data change with no frames run.
        settings.soundSlider.value = 0.3f;
        settings.musicSlider.value = 0.6f;
        Assert.Equal(0.3f, SoundManager.Instance.SfxVolume);
        Assert.Equal(0.3f, SaveManager.Instance.saveData.soundVolume);
        Assert.Equal(0.6f, SoundManager.Instance.MusicVolume);
        Assert.Equal(0.6f, SaveManager.Instance.saveData.musicVolume);

        settings.controlButton.onClick.Invoke();
        InstructionsWindow help = settings.instructionsPanel.GetComponent<InstructionsWindow>();
        Assert.True(help.gameObject.activeSelf);
        // With no joystick connected, the keyboard page shows, and no UI element stays selected
        // while help is open.
        Assert.True(help.keyboardModePanels[0].gameObject.activeSelf);
        Assert.False(help.controllerModePanels[0].gameObject.activeSelf);
        Assert.Null(EventSystem.current.currentSelectedGameObject);

        // Escape closes the help and its close button, gives the selection back to the control
        // button and leaves the pause menu open.
        PressKey(KeyCode.Escape);
        Assert.False(help.gameObject.activeSelf);
        Assert.False(settings.closeControlsButton.gameObject.activeSelf);
        Assert.Equal(settings.controlButton.gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.True(window.gameObject.activeSelf);
    }

    [Fact]
    public void WithAControllerConnectedTheControlsHelpShowsTheControllerPage()
    {
        // A joystick is connected before the pause, so the help opens on the controller page.
        FrameLoop.ConnectJoystick("Gamepad");
        PauseWindow window = Pause();
        window.settingsButton.onClick.Invoke();
        window.settingsPanel.controlButton.onClick.Invoke();
        InstructionsWindow help = window.settingsPanel.instructionsPanel.GetComponent<InstructionsWindow>();
        Assert.True(help.controllerModePanels[0].gameObject.activeSelf);
        Assert.False(help.keyboardModePanels[0].gameObject.activeSelf);
    }

    [Fact]
    public void ExitToTitleSavesAQuickEvolveUnpausesAndLoadsTheTitleAfterTheFadeAndNoClosesTheMenu()
    {
        PauseWindow window = QuickEvolve("1-0", BodyPartType.LEG);
        window.exitButton.onClick.Invoke();
        // No closes the whole menu, not only the exit panel, and unpauses the game.
        window.exitPanel.transform.Find("NoButton").GetComponent<Button>().onClick.Invoke();
        Assert.False(window.gameObject.activeSelf);
        Assert.False(GameManager.Instance.Paused);

        // The window Pause returns is ignored; the one found earlier is reused.
        Pause();
        window.exitButton.onClick.Invoke();
        // Confirming writes the save at once: leg2 is the second part code and 12 points remain
        // after the cost of 8.
        window.confirmExitButton.onClick.Invoke();
        SaveData saved = JsonUtility.FromJson<SaveData>(File.ReadAllText(SaveFile(SaveManager.SAVE_FILENAME)));
        Assert.Equal(("leg2", 12), (saved.partCodes[1], saved.playerEvoPoint));
        Assert.False(GameManager.Instance.Paused);
        Assert.False(window.gameObject.activeSelf);
        // The scene changes only after the fade: it is still Level0 at 1.4 s and Title by 1.6 s.
        Run(1.4f);
        Assert.Equal(Scenes.Level0, SceneManager.GetActiveScene().name);
        Run(0.2f);
        Assert.Equal(Scenes.Title, SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CancelClosesAnOpenPartShopAloneThenTheMenu()
    {
        Load(Scenes.Level0);
        player = EvoManager.Instance.player;
        player.AddNewPart(BodyPartFactory.Instance.GetBodyPartData("arm2"));
        PauseWindow window = Pause();
        EvolvePausePanel panel = window.evolvePanel;
        // Only a slot button opens a shop.
        PressKey(KeyCode.RightArrow);
        Assert.False(panel.partShop.gameObject.activeSelf);
        EventSystem.current.SetSelectedGameObject(panel.armsButton.gameObject);
        PressKey(KeyCode.RightArrow);
        Assert.True(panel.partShop.gameObject.activeSelf);

        // The first Cancel closes only the shop, clears the arm slot's new parts and returns the
        // selection to the arms button; the second Cancel closes the menu.
        Press("Cancel");
        Assert.False(panel.partShop.gameObject.activeSelf);
        Assert.True(window.gameObject.activeSelf);
        Assert.False(player.HasNewParts(BodyPartType.ARM));
        Assert.Equal(panel.armsButton.gameObject, EventSystem.current.currentSelectedGameObject);
        Press("Cancel");
        Assert.False(window.gameObject.activeSelf);
    }
}
