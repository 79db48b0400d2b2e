/*
 * Checks that the game's persistent state survives a restart. SavePlayer and the SaveManager calls
 * write the player's DNA, parts and points along with the per-level boss, dialogue, pedestal,
 * cache and checkpoint records, and FrameLoop.Reset followed by a fresh Load reads them back.
 * Further tests cover respawning at a checkpoint saved before travelling away and back, when the
 * main save file gets written at all, the upgrade of an old-format save, deletion back to the
 * default unlocked levels, and the switch to new game plus. Where the disk contents matter, the
 * tests read the JSON files directly.
 */
using System.Collections.Generic;
using System.IO;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
    [Fact]
    public void ThePlayerAndTheLevelStateRoundTripThroughTheSaveFiles()
    {
        Load(Scenes.Level0);
        Player player = EvoManager.Instance.player;
        SaveManager saveManager = SaveManager.Instance;
        // "0-0" is not added here yet is expected first after the reload, so the player already
        // holds it when Level0 is loaded fresh.
        player.AddDna("1-0");
        player.AddAcquiredPart("arm2");
        player.AddNewPart(BodyPartFactory.Instance.GetBodyPartData("arm2"));
        player.AddEvoPoint(37);
        saveManager.SaveKilledBoss("boss1");
        saveManager.SaveDialogue("talk1");
        saveManager.SavePedestalActivated("pedestal1");
        // Checkpoint 1 of Level0 is asserted after the reload to put the player at x 20 facing
        // left.
        saveManager.SaveCheckPoint(1, Character.FacingDirections.Left);
        // One point of damage is expected back as a cache health of 4 with its crack2 child shown,
        // so the cache state comes from the level save rather than being reset.
        Object.FindObjectOfType<EvoCache>().GetComponent<EvoHealth>().Damage(1, player.gameObject, 0, 0);
        // The reload below sees only what has been written to disk by this point.
        player.SavePlayer();

        // A new start of the game reads everything back from the files.
        FrameLoop.Reset();
        Load(Scenes.Level0);
        // Both singletons are fetched again, since the references taken before the reset belong to
        // the earlier run.
        player = EvoManager.Instance.player;
        saveManager = SaveManager.Instance;
        Assert.Equal(37, player.evolvePoints);
        // Assert.Equal compares the lists in order, so the DNA must come back in the order it was
        // gained.
        Assert.Equal(new List<string> { "0-0", "1-0" }, player.dnaList);
        Assert.Equal(new List<string> { "arm2" }, player.addedPartsList);
        Assert.Equal(new List<string> { "arm2" }, player.NewParts[BodyPartType.ARM]);
        Assert.Contains("arm2", player.Library.partsAcquired);
        Assert.True(saveManager.IsBossKilled("boss1"));
        Assert.True(saveManager.IsDialogueTriggered("talk1"));
        Assert.True(saveManager.IsPedestalActivated("pedestal1"));
        EvoCache cache = Object.FindObjectOfType<EvoCache>();
        Assert.Equal(4, cache.CurrentHealth);
        Assert.True(cache.transform.Find("evoegg_crack2").gameObject.activeSelf);
        Assert.Equal(20, player.transform.position.x, 3);
        Assert.False(player.Monster.CharacterRef.IsFacingRight);
    }

    [Fact]
    public void TravellingBackToALevelWithASavedCheckpointRespawnsThePlayerThere()
    {
        Load(Scenes.Level1);
        // Checkpoint 1 of Level1 is saved before leaving, so the later death has to find it again
        // after two scene changes.
        SaveManager.Instance.SaveCheckPoint(1, Character.FacingDirections.Left);
        Player.SavePlayer();
        // Button 0 leads away from Level1 and button 1 leads back, as the scene check after the
        // second trip shows; each trip gets 0.5 s to load.
        Interact<TravelShrine>();
        UI.travelWindow.buttons[0].onClick.Invoke();
        Run(0.5f);
        Player.SavePlayer();
        Interact<TravelShrine>();
        UI.travelWindow.buttons[1].onClick.Invoke();
        Run(0.5f);
        Assert.Equal(Scenes.Level1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        // 100 damage kills the player; 1.5 s later the player must be active again at the
        // checkpoint's x 20, facing left.
        Player.GetComponent<Health>().Damage(100, null, 0, 0);
        Run(1.5f);
        Assert.True(Player.gameObject.activeSelf);
        Assert.Equal(20, Player.transform.position.x, 3);
        Assert.False(Player.Monster.CharacterRef.IsFacingRight);
    }

    [Fact]
    public void SavesAreWrittenOnlyWithPlayerDataAndSavingOnAndOldSavesAreUpgraded()
    {
        Load(Scenes.Level0);
        SaveManager saveManager = SaveManager.Instance;
        // With no player data saved yet, WriteData leaves no main save file.
        saveManager.WriteData();
        Assert.False(File.Exists(SaveFile(SaveManager.SAVE_FILENAME)));

        // With saving off, SavePlayer writes nothing either; once saving is back on, WriteData
        // does write, and the only difference from the first call is this SavePlayer.
        EvoManager.Instance.enableSave = false;
        EvoManager.Instance.player.SavePlayer();
        Assert.False(File.Exists(SaveFile(SaveManager.SAVE_FILENAME)));
        EvoManager.Instance.enableSave = true;
        saveManager.WriteData();
        Assert.True(File.Exists(SaveFile(SaveManager.SAVE_FILENAME)));

        // A version 1.0 save listing display names; ReadData must map them to the scene names
        // Level0, Level2 and Level3 and raise the version to 1.1.
        File.WriteAllText(SaveFile(SaveManager.SAVE_FILENAME), "{\"dataVersion\":\"1.0\",\"unlockedLevels\":[\"Grassy Foot\",\"LEVEL2_NAME\",\"Misty Basin\"]}");
        saveManager.ReadData();
        Assert.Equal(new List<string> { "Level0", "Level2", "Level3" }, saveManager.saveData.unlockedLevels);
        Assert.Equal("1.1", saveManager.saveData.dataVersion);

        // DeleteData removes every .sav file in the save folder and resets the in-memory data to
        // the default unlocked levels.
        saveManager.DeleteData();
        Assert.Empty(Directory.GetFiles(saveFolder, "*.sav"));
        Assert.False(saveManager.HasSaveFile);
        Assert.Equal(new List<string> { "The Safe Garden", "Level0" }, saveManager.saveData.unlockedLevels);
    }

    [Fact]
    public void NewGamePlusKeepsPointsLanguageAndVolumesAndTheDemoEndClearsTheLevel()
    {
        Load(Scenes.Level0);
        Player player = EvoManager.Instance.player;
        SaveManager saveManager = SaveManager.Instance;
        saveManager.SaveKilledBoss("boss1");
        saveManager.SaveDialogue("talk1");
        saveManager.SaveCheckPoint(1, Character.FacingDirections.Right);
        Object.FindObjectOfType<EvoCache>().GetComponent<EvoHealth>().Damage(1, player.gameObject, 0, 0);
        player.SavePlayer();
        // PostDemo clears the killed bosses and cache IDs in Level0.sav and sets its checkpoint to
        // -1, but keeps its dialogue IDs.
        saveManager.PostDemo();
        SceneData level = JsonUtility.FromJson<SceneData>(File.ReadAllText(SaveFile("Level0.sav")));
        Assert.Empty(level.killedBosses);
        Assert.Empty(level.cacheIDs);
        Assert.Equal(-1, level.checkpointIndex);
        Assert.Equal(new List<string> { "talk1" }, level.dialogueIds);

        player.AddEvoPoint(120);
        // The volume only reaches the file through SaveSoundData, and the language only through
        // the SavePlayer that follows.
        SoundManager.Instance.MusicVolume = 0.3f;
        saveManager.SaveSoundData();
        StringsFactory.currentLanguage = SystemLanguage.French;
        player.SavePlayer();
        // MarkNewGamePlus deletes the level save and keeps points, volume and language in the main
        // save with its part codes emptied. The finished run, parts included, goes to the separate
        // new game plus file.
        saveManager.MarkNewGamePlus();

        Assert.False(File.Exists(SaveFile("Level0.sav")));
        SaveData data = JsonUtility.FromJson<SaveData>(File.ReadAllText(SaveFile(SaveManager.SAVE_FILENAME)));
        Assert.True(data.newGamePlus);
        Assert.Equal(120, data.playerEvoPoint);
        Assert.Equal(0.3f, data.musicVolume);
        Assert.Equal(SystemLanguage.French, data.gameLanguage);
        Assert.Empty(data.partCodes);
        SaveData finishedRun = JsonUtility.FromJson<SaveData>(File.ReadAllText(SaveFile(SaveManager.NGPLUS_FILENAME)));
        Assert.Contains("arm1", finishedRun.partCodes);

        // The new run keeps only the points: the parts come from the start.
        FrameLoop.Reset();
        Load(Scenes.Level0);
        // After the restart the front arm is arm1 again while the 120 points remain.
        Assert.Equal(120, EvoManager.Instance.player.evolvePoints);
        Assert.Equal("arm1", EvoManager.Instance.player.Monster.parts[BodyPartSlot.FRONT_ARM].itemCode);
    }
}
