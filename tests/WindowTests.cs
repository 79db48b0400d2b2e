/*
 * Covers the game's windows and prompts: the evolve shrine with its costs, evolution, revert and
 * stat reveal, the stat range panel, the travel window, the elder's dialogue, the shared message
 * box and the wild gem prompt. OpenShrine prepares the common evolve setup with Grassland and
 * Woodland owned and a chosen point total. The tests advance time with Run to follow the timed
 * animations. Assertions check UI labels, selected objects, sounds via Played, player parts and
 * stats, and the save files on disk.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class WindowTests : GameTest
{
    /// <summary>
    /// True when any audio source in the scene has the clip assigned; whether the source is playing
    /// is not checked.
    /// </summary>
    static bool Played(AudioClip clip)
    {
        return Object.FindObjectsOfType<AudioSource>().Any(s => s.clip == clip);
    }

    /// <summary>
    /// Opens the shrine with the Woodland DNA owned and picks it for the given part types.
    /// </summary>
    static EvolveWindow OpenShrine(int points, params BodyPartType[] woodland)
    {
        // Each call starts from a freshly loaded Level0.
        Load(Scenes.Level0);
        Player.AddDna("1-0");
        Player.evolvePoints = points;
        Interact<Shrine>();
        EvolveWindow window = UI.evolveWindow;
        foreach (BodyPartType type in woodland)
        {
            // One click moves a part type's choice from Grassland to Woodland, the only other DNA
            // owned.
            window.selectors.Find(s => s.type == type).button.onClick.Invoke();
        }
        return window;
    }

    [Fact]
    public void TheShrineListsOwnedDnaPerPartAndEvolvesWithEnoughPointsAndSavesAfterTheCost()
    {
        EvolveWindow window = OpenShrine(100);
        EvolvePartSelector legs = window.selectors.Find(s => s.type == BodyPartType.LEG);
        EvolvePartSelector head = window.selectors.Find(s => s.type == BodyPartType.HEAD);
        Assert.True(window.gameObject.activeSelf);
        Assert.Same(window.selectors[0].button.gameObject, EventSystem.current.currentSelectedGameObject);
        // All parts start on Grassland: the legs cost 5 and the total is 40.
        Assert.Equal(new[] { "LEG", "Grassland", "5" }, new[] { legs.partLabel.text, legs.dnaNameLabel.text, legs.dnaCostLabel.text });
        Assert.Equal("40", window.totalCostLabel.text);
        Assert.Equal("100", window.evoPointLabel.text);

        // Woodland has legs but no head: the head's choice wraps back to Grassland.
        legs.button.onClick.Invoke();
        head.button.onClick.Invoke();
        // Legs now cost 8, raising the total to 40 - 5 + 8 = 43.
        Assert.Equal(new[] { "Woodland", "8" }, new[] { legs.dnaNameLabel.text, legs.dnaCostLabel.text });
        Assert.Equal("Grassland", head.dnaNameLabel.text);
        Assert.Equal("43", window.totalCostLabel.text);

        // The parts change 2.3 s in and the accept button appears after 5.1 s in all.
        window.evolveButton.onClick.Invoke();
        Assert.True(Played(UI.progressSfx));
        Run(2.3f);
        Assert.Equal("leg2", Player.Monster.parts[BodyPartSlot.FRONT_LEG].itemCode);
        Assert.Equal("1-0", Player.Monster.parts[BodyPartSlot.BACK_LEG].dnaCode);
        Assert.Equal("head1", Player.Monster.parts[BodyPartSlot.HEAD].itemCode);
        Run(2.8f);
        Assert.True(window.acceptButton.gameObject.activeSelf);

        // Points are only taken on accept: 100 - 43 = 57; the window closes and the new parts and
        // points are saved.
        window.acceptButton.onClick.Invoke();
        Assert.Equal(57, Player.evolvePoints);
        Assert.False(window.gameObject.activeSelf);
        SaveData saved = JsonUtility.FromJson<SaveData>(File.ReadAllText(SaveFile(SaveManager.SAVE_FILENAME)));
        // Slot 1 of the saved part codes holds the front leg, leg2.
        Assert.Equal(("leg2", 57), (saved.partCodes[1], saved.playerEvoPoint));
        Assert.Contains("leg2", Player.Library.partsEquipped);
    }

    [Fact]
    public void RevertingCostsHalfAndBringsTheOldPartsBackTooFewPointsOnlyBeepAndCloseLeaves()
    {
        EvolveWindow window = OpenShrine(100, BodyPartType.LEG, BodyPartType.WING);
        // Evolving without accepting spends nothing, so the revert below starts from 100 points.
        window.evolveButton.onClick.Invoke();
        Run(5.1f);
        Assert.Equal("wing1", Player.Monster.parts[BodyPartSlot.FRONT_WING].itemCode);

        // A cost of 46 takes 23 at once; the old parts and their DNA come back 0.2 s later.
        window.devolveButton.onClick.Invoke();
        Assert.Equal(77, Player.evolvePoints);
        Run(0.3f);
        Assert.Equal("leg1", Player.Monster.parts[BodyPartSlot.FRONT_LEG].itemCode);
        Assert.Equal("0-0", Player.Monster.parts[BodyPartSlot.FRONT_LEG].dnaCode);
        Assert.Equal("wing0", Player.Monster.parts[BodyPartSlot.BACK_WING].itemCode);
        // The Grassland parts bring maximum health back to 12, and the selectors are shown again.
        Assert.Equal(12, Player.Monster.healthRef.MaximumHealth);
        Assert.True(window.selectorsParent.gameObject.activeSelf);

        // 45 is one short of the 46 total, so evolving only plays the error sound and changes
        // nothing.
        Player.evolvePoints = 45;
        window.evolveButton.onClick.Invoke();
        Assert.True(Played(UI.errorSfx));
        Assert.False(Played(UI.progressSfx));
        Assert.True(window.selectorsParent.gameObject.activeSelf);
        Run(2.5f);
        Assert.Equal("leg1", Player.Monster.parts[BodyPartSlot.FRONT_LEG].itemCode);
        Assert.Equal(45, Player.evolvePoints);

        // Closing hides the window and brings the HUD back.
        window.closeButton.onClick.Invoke();
        Assert.False(window.gameObject.activeSelf);
        Assert.True(UI.HUD.activeSelf);
    }

    [Fact]
    public void AfterAnEvolutionTheStatPanelRevealsOldAndNewStats()
    {
        EvolveWindow window = OpenShrine(100, BodyPartType.LEG, BodyPartType.EARS, BodyPartType.MOUTH, BodyPartType.WING);
        StatPanel stats = window.statPanel;
        window.evolveButton.onClick.Invoke();
        // The stat panel appears 2.6 s after evolving.
        Run(2.6f);
        Assert.True(stats.gameObject.activeSelf);
        // The sliders show a stat over 100: 12 health reads 0.12 and the +1 brings it to 0.13;
        // stamina goes from 0.05 to 0.08.
        Assert.Equal(0.12f, stats.hpSlider.value, 3);
        // Speed shows 7 orbs with the last a half block before the +1.5 change, and 8 full orbs
        // after.
        Assert.Equal(7, stats.speedFillSlot.Count);
        Assert.Same(stats.speedFillSlot.halfBlock, stats.speedFillSlot.orbs[6].sprite);

        // Stamina (5 to 8) starts rising after its 0.3 s delay, so it is still on its way 0.8 s after the reveal.
        Run(0.7f);
        Assert.InRange(stats.staminaSlider.value, 0.051f, 0.079f);

        Run(1.4f);
        Assert.Equal(0.13f, stats.hpSlider.value, 3);
        Assert.Equal(0.08f, stats.staminaSlider.value, 3);
        Assert.Equal(8, stats.speedFillSlot.Count);
        // Unchanged stats read "--", and a loss is coloured red.
        Assert.Equal(new[] { "+1", "+1.5", "--", "-1" }, new[] { stats.hpChange, stats.speedChange, stats.jumpChange, stats.attackChange }.Select(t => t.text));
        Assert.Equal(Color.red, stats.attackChange.color);
        Assert.Equal(new[] { "Claw Swipe", "Spit", "Flight" }, new[] { stats.mainAtackText, stats.specialAttackText, stats.passiveText }.Select(t => t.text));
    }

    [Fact]
    public void TheStatRangeSumsEachChosenDnaLowestAndHighestPart()
    {
        Load(Scenes.Level0);
        StatRangePanel range = UI.evolveWindow.GetComponentInChildren<StatRangePanel>(true);
        range.Init();
        range.UpdateRange();
        // With no DNA chosen, every range reads 0 - 0.
        Assert.Equal("0 - 0", range.hpValue.text);

        // Cavern legs are Paw (3 hp, 6 speed, jump 3) and Hoof (4 hp, 7 speed, jump 2.5, charge 1); its head is Long Head.
        range.SetDnaCode(BodyPartType.LEG, "0-0");
        // The second leg choice replaces the first, so only Cavern counts for legs.
        range.SetDnaCode(BodyPartType.LEG, "2-0");
        range.SetDnaCode(BodyPartType.HEAD, "2-0");
        range.UpdateRange();
        // Speed 6 - 7 comes from Paw and Hoof; charge 0 - 1 comes from Hoof's 1 against Paw's
        // none.
        Assert.Equal(new[] { "8 - 9", "3 - 3", "6 - 7", "2 - 3", "1 - 1", "0 - 1" },
            new[] { range.hpValue, range.staminaValue, range.speedValue, range.jumpValue, range.attackValue, range.chargeValue }.Select(t => t.text));
    }

    [Fact]
    public void TravelListsUnlockedStagesSavesThisOneAndGoesToTheChosenStage()
    {
        Load(Scenes.Level1);
        // Opening the travel shrine saves the current level name into the main save, which the
        // file check below looks for.
        Player.SavePlayer();
        Interact<TravelShrine>();
        TravelWindow travel = UI.travelWindow;
        Assert.True(travel.gameObject.activeSelf);
        Assert.Equal("Travel", travel.headerLabel.text);
        Assert.Contains("\"Level1\"", File.ReadAllText(SaveFile(SaveManager.SAVE_FILENAME)));
        // Unlocked stages are listed with the current one marked and not selectable; selection
        // starts on the first button.
        Assert.Equal(new[] { "Hatching Grounds", " ♠ Whisper Woods ♠ " }, travel.texts.Select(t => t.text));
        Assert.Equal(new[] { true, false }, travel.buttons.Select(b => b.interactable));
        Assert.Same(travel.buttons[0].gameObject, EventSystem.current.currentSelectedGameObject);

        travel.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
        Assert.False(travel.gameObject.activeSelf);
        Interact<TravelShrine>();
        // Choosing Hatching Grounds stores one point of entry, Level0 index 0 facing right, before
        // the 0.5 s load.
        travel.buttons[0].onClick.Invoke();
        PointsOfEntryStorage entry = GameManager.Instance.PointsOfEntry.Single();
        Assert.Equal(("Level0", 0, Character.FacingDirections.Right), (entry.LevelName, entry.PointOfEntryIndex, entry.FacingDirection));
        Run(0.5f);
        Assert.Equal(Scenes.Level0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheElderSpeaksLineByLineAndIsNotReplayedOnTheNextLoad()
    {
        Load(Scenes.Level0);
        Interact<DialogueTrigger>();
        DialogueWindow window = Object.FindObjectOfType<DialogueWindow>();
        GameObject gate = Object.FindObjectsOfType<Transform>().First(t => t.name == "ElderGate").gameObject;
        GameObject portrait = window.portraits[0];
        Assert.Equal(("Elder:", "Little one, the shrines change your body, the gems change it wildly."), (window.nameText.text, window.dialogueText.text));
        Assert.True(portrait.activeSelf);
        // The speaker's portrait sits at (-300, 0), and the player is paused while the dialogue
        // runs.
        Assert.Equal(new Vector2(-300, 0), portrait.GetComponent<RectTransform>().anchoredPosition);
        Assert.Equal(CharacterStates.CharacterConditions.Paused, Player.Monster.CharacterRef.ConditionState.CurrentState);

        // A mouse press held for 0.05 s advances to the player's line and hides the elder's
        // portrait.
        FrameLoop.SetKey(KeyCode.Mouse0, true);
        Run(0.05f);
        FrameLoop.SetKey(KeyCode.Mouse0, false);
        Assert.Equal(("You:", "I will remember that."), (window.nameText.text, window.dialogueText.text));
        Assert.False(portrait.activeSelf);

        // Submit on the last line closes the window, destroys the portrait, opens the gate and
        // gives control back; Unity's overloaded equality reports the destroyed portrait as null.
        Press("Submit");
        Assert.False(window.gameObject.activeSelf);
        Assert.True(portrait == null);
        Assert.False(gate.activeSelf);
        Assert.Equal(CharacterStates.CharacterConditions.Normal, Player.Monster.CharacterRef.ConditionState.CurrentState);
        // Saving records the dialogue so the reload can switch it off.
        Player.SavePlayer();

        FrameLoop.Reset();
        Load(Scenes.Level0);
        // The trigger and the gate are switched off at load.
        Assert.Null(Object.FindObjectOfType<DialogueTrigger>());
        // FindObjectsOfType returns active objects only, so a null result is all that can be
        // checked for an inactive gate.
        Assert.Null(Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == "ElderGate"));
    }

    [Fact]
    public void TheMessageBoxShowsItsTextsAndConfirmOrCancelCallsItsHandlerOnceAndCloses()
    {
        Load(Scenes.Level0);
        MessageBox box = UI.messageBox;
        int confirmed = 0, cancelled = 0;
        // Two texts are set, so the third text slot stays hidden; the gold icon is off.
        box.SetMessage(new List<string> { "Recolour?", "10" }, false);
        box.confirmDelegate = () => confirmed++;
        box.Show();
        Assert.True(box.gameObject.activeSelf);
        Assert.Same(box.yesButton.gameObject, EventSystem.current.currentSelectedGameObject);
        Assert.Equal(new[] { true, true, false }, box.textList.Select(t => t.gameObject.activeSelf));
        Assert.Equal("10", box.textList[1].text);
        Assert.False(box.goldIcon.gameObject.activeSelf);

        // Yes calls the confirm handler once, closes the box, clears the handler and plays the
        // confirm sound.
        box.yesButton.onClick.Invoke();
        Assert.Equal(1, confirmed);
        Assert.False(box.gameObject.activeSelf);
        Assert.Null(box.confirmDelegate);
        Assert.True(Played(UI.confirmSfx));

        // Without enough points the yes button is off and no starts selected; cancelling puts both back.
        box.yesButton.interactable = false;
        box.firstButton = box.noButton;
        box.cancelDelegate = () => cancelled++;
        box.Show();
        Assert.Same(box.noButton.gameObject, EventSystem.current.currentSelectedGameObject);
        // No calls the cancel handler once and restores both the yes button and the first button
        // to their defaults.
        box.noButton.onClick.Invoke();
        Assert.Equal((1, 1), (confirmed, cancelled));
        Assert.False(box.gameObject.activeSelf);
        Assert.True(box.yesButton.interactable);
        Assert.Same(box.yesButton, box.firstButton);
    }

    [Fact]
    public void EachSpaceOfTheWildGemRerollsThePlayerAndTheLastEndsTheDemo()
    {
        Load(Scenes.Level0);
        SaveManager.Instance.SaveKilledBoss("boss1");
        Player.SavePlayer();
        // A demo copy of the level record with boss2 and checkpoint 1 is written beside the level
        // save, so its clearing can be seen.
        File.WriteAllText(SaveFile("Level0Demo.sav"), JsonUtility.ToJson(new SceneData { killedBosses = new List<string> { "boss2" }, checkpointIndex = 1 }, false));
        WildEvolveItem gem = Object.FindObjectOfType<WildEvolveItem>();
        // The gem opens its prompt with 3 charges and hides its item and the HUD.
        Interact<WildEvolveItem>();
        WildEvolvePrompt prompt = UI.wildEvolvePrompt;
        Assert.True(prompt.gameObject.activeSelf);
        Assert.Contains("<color=#ffff00>3</color> charges", prompt.evolveCountText.text);
        Assert.False(gem.itemObj.activeSelf);
        Assert.False(UI.HUD.activeSelf);

        for (int left = 2; left >= 0; left--)
        {
            // Each Space spends one charge: 2, then 1, then 0.
            PressKey(KeyCode.Space);
            Assert.Equal(left, Player.wildEvolveCount);
        }
        // The last charge ends the demo: the prompt closes, the end message shows, the door block
        // opens and both level records lose their bosses and checkpoint.
        Assert.False(prompt.gameObject.activeSelf);
        Assert.True(prompt.endMessageWindow.activeSelf);
        Assert.False(gem.doorBlock.activeSelf);
        Assert.True(SaveManager.Instance.IsDemoDone());
        SceneData level = JsonUtility.FromJson<SceneData>(File.ReadAllText(SaveFile("Level0.sav")));
        SceneData demo = JsonUtility.FromJson<SceneData>(File.ReadAllText(SaveFile("Level0Demo.sav")));
        Assert.Equal((0, -1, 0, -1), (level.killedBosses.Count, level.checkpointIndex, demo.killedBosses.Count, demo.checkpointIndex));

        // 1.6 s on, the HUD is still hidden while the player is back to normal.
        Run(1.6f);
        Assert.False(UI.HUD.activeSelf);
        Assert.Equal(CharacterStates.CharacterConditions.Normal, Player.Monster.CharacterRef.ConditionState.CurrentState);
    }
}
