/*
 * Persists game progress as JSON files in Application.persistentDataPath: one global SaveData
 * file, a New Game Plus copy, and one SceneData file per scene named after that scene. ReadData
 * loads the global file, then the active scene's file through ReadSceneData, then applies version
 * patches. Gameplay code records progress in memory through the Save and Is methods, and WriteData
 * flushes the current scene data and then the global data to disk. A "Save" game event calls
 * WriteData, a "Load" event switches sceneData to the newly active scene, and quitting writes too
 * except on the title screen. The busy flag makes ReadData, WriteData and CreateNewGameSaveData
 * return early while one of them is running.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;
using MoreMountains.Tools;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using UnityEngine.SceneManagement;

public class SaveManager : CGSingleton<SaveManager>, MMEventListener<MMGameEvent>
{
    public SaveData saveData;
    /// <summary>
    /// Snapshot of a finished run written to the New Game Plus file; ReadData replaces it only when
    /// that file exists.
    /// </summary>
    public SaveData newGameSaveData;
    /// <summary>
    /// Progress for the scene named in saveData.sceneName; it is an empty instance whenever that
    /// scene was not active when read or had no file.
    /// </summary>
    protected SceneData sceneData;
    /// <summary>
    /// When ReadSceneData loads a scene file, true registers the saved checkpoint with GameManager
    /// as the entry point, and false clears all entry points instead.
    /// </summary>
    public bool startOnCheckpoint = true; 
    
    public const string SAVE_FILENAME = "EvoData.sav";
    public const string NGPLUS_FILENAME = "NewGamePlus.sav"; 
    /// <summary>
    /// Scratch file that each global write goes through before it is copied over the real file.
    /// </summary>
    public const string TEMP_FILENAME = "Temp.sav";
    public const string FIRST_SCENE = "Level0";

    protected bool busy;
    /// <summary>
    /// True only when ReadData found the main save file; CanLoad and LoadCache depend on it.
    /// </summary>
    protected bool hasSaveFile;
    /// <summary>
    /// WriteData and CreateNewGameSaveData write nothing while this is false; ReadData finding a
    /// file, SavePlayer and MarkNewGamePlus set it.
    /// </summary>
    protected bool hasPlayerData;

    /// <summary>
    /// With no main file, saveData becomes a new SaveData and both flags stay false, so nothing is
    /// written until player data is saved.
    /// </summary>
    public void ReadData()
    {
        if (busy)
            return;

        busy = true;

        string path = Path.Combine(Application.persistentDataPath, SAVE_FILENAME);

        if (File.Exists(path))
        {
            string fileContents = File.ReadAllText(path);
            saveData = JsonUtility.FromJson<SaveData>(fileContents);
            
            // Volumes are pushed to SoundManager only when a file was read.
            LoadSoundData();
            hasSaveFile = true;
            hasPlayerData = true;
        }
        else
        {
            hasSaveFile = false;
            hasPlayerData = false;
            saveData = new SaveData();
        }

        // The saved scene's file is loaded only if that scene is the active one.
        ReadSceneData(saveData.sceneName);

        path = Path.Combine(Application.persistentDataPath, NGPLUS_FILENAME);
        if (File.Exists(path))
        {
            string fileContents = File.ReadAllText(path);
            newGameSaveData = JsonUtility.FromJson<SaveData>(fileContents);
        }

        // Patching runs before busy is cleared and only changes memory; upgraded data reaches disk
        // on the next WriteData.
        PatchSave();

        busy = false;
    }
    
    /// <summary>
    /// When another scene is active, sceneData becomes an empty SceneData even if this scene's file
    /// exists.
    /// </summary>
    public void ReadSceneData(string sceneName)
    {
        string activeScene = SceneManager.GetActiveScene().name;
        string path = Path.Combine(Application.persistentDataPath, sceneName+".sav");

        if (activeScene == sceneName && File.Exists(path))
        {
            string fileContents = File.ReadAllText(path);
            sceneData = JsonUtility.FromJson<SceneData>(fileContents);

            if (startOnCheckpoint)
                LoadCheckPoint();
            else
                ClearCheckPoint();
        }
        else
        {
            sceneData = new SceneData();
        }
    }
    
    /// <summary>
    /// Copies the player's state into saveData without touching disk; WriteData must follow for it
    /// to persist. partCodes and partDna are parallel lists, so index i of one pairs with index i
    /// of the other.
    /// </summary>
    public void SavePlayer(Player player)
    {
        saveData.partCodes.Clear();//add data
        saveData.partDna.Clear();
        foreach (var part in player.Monster.parts)
        {
            // A repeated item code is stored once, with the DNA of its first part, which keeps the
            // two lists aligned.
            if (!saveData.partCodes.Contains(part.Value.itemCode))
            {
                saveData.partCodes.Add(part.Value.itemCode);
                saveData.partDna.Add(part.Value.dnaCode);
            }
        }
        
        saveData.dnaList.Clear();
        foreach (var dna in player.dnaList)
            saveData.dnaList.Add(dna);
        
        saveData.addedPartsList.Clear();
        foreach (var code in player.addedPartsList)
            saveData.addedPartsList.Add(code);
        
        saveData.skinColors.Clear();
        foreach (var color in player.Monster.skinColors)
            saveData.skinColors.Add(color);

        saveData.equippedLibrary.Clear();
        foreach (var code in player.Library.partsEquipped)
            saveData.equippedLibrary.Add(code);
        
        saveData.newPartTypes.Clear();
        saveData.newPartCodes.Clear();
        // Flattens the type-to-codes map into two parallel lists, because JsonUtility does not
        // serialize dictionaries; for example {t1:[x,y], t2:[z]} becomes types [t1,t1,t2] and
        // codes [x,y,z].
        foreach (var npair in player.NewParts)
        {
            foreach (var code in npair.Value)
            {
                saveData.newPartTypes.Add(npair.Key);
                saveData.newPartCodes.Add(code);
            }
        }
        
        saveData.skinDeco = player.Monster.skinDeco;
        saveData.decoColor = player.Monster.decoColor;
        
        saveData.torsoCode = player.Monster.torso.itemCode; 
        saveData.playerHealth = player.Monster.healthRef.CurrentHealth;
        saveData.playerEvoPoint = player.evolvePoints;

        saveData.health = player.Monster.health; 
        saveData.attack = player.Monster.attack; 
        saveData.speed = player.Monster.speed; 
        saveData.jump = player.Monster.jump;

        // mainSkillData must hold "skillCode"; when specialSkillData is null the previous special
        // skill name stays in saveData.
        saveData.mainSkillName = (string)player.characterSkill.mainSkillData["skillCode"];
        if (player.characterSkill.specialSkillData != null)
        {
            saveData.specialSkillName = (string)player.characterSkill.specialSkillData["skillCode"];
        }

        saveData.gameLanguage = StringsFactory.currentLanguage;
        
        hasPlayerData = true;
    }
    
    /// <summary>
    /// Only updates saveData; the values reach disk on the next WriteData.
    /// </summary>
    public void SaveSoundData()
    {
        saveData.musicVolume = SoundManager.Instance.MusicVolume;
        saveData.soundVolume = SoundManager.Instance.SfxVolume;
    }
    
    /// <summary>
    /// A New Game Plus save with no parts, as MarkNewGamePlus writes it, carries only evolve
    /// points. They are copied first because CanLoad is false in that case and the method returns
    /// right after.
    /// </summary>
    public void LoadPlayer(Player player)
    {
        if (IsNewGamePlus() && saveData.partCodes.Count == 0)
        {
            player.evolvePoints = saveData.playerEvoPoint;
        }
        
        if (!CanLoad())
            return;

        if (IsNewGamePlus() && saveData.partCodes.Count == 0)
            return;
        
        player.partCodes.Clear();//load data
        foreach (var code in saveData.partCodes)
            player.partCodes.Add(code);
        
        player.dnaList.Clear();
        foreach (var dna in saveData.dnaList)
            player.AddDna(dna);

        player.addedPartsList.Clear();
        foreach (var code in saveData.addedPartsList)
            player.AddAcquiredPart(code);
        
        player.Monster.skinColors.Clear();
        foreach (var color in saveData.skinColors)
            player.Monster.skinColors.Add(color);

        // Equipped marks are added without clearing marks already in the library.
        foreach (var code in saveData.equippedLibrary)
            player.Library.MarkAsEquipped(code);
        
        var newParts = player.NewParts;
        newParts.Clear();
        // Rebuilds NewParts from the parallel lists; newPartCodes needs at least as many entries
        // as newPartTypes.
        for (int i = 0; i < saveData.newPartTypes.Count; i++)
        {
            var type = saveData.newPartTypes[i];
            var code = saveData.newPartCodes[i];
            if (!newParts.ContainsKey(type))
            {
                player.NewParts.Add(type, new List<string>());
            }
            
            player.NewParts[type].Add(code);
        }

        // An empty decoration name leaves the monster's own decoration and color.
        if (!string.IsNullOrEmpty(saveData.skinDeco))
        {
            player.Monster.skinDeco = saveData.skinDeco;
            player.Monster.decoColor = saveData.decoColor;
        }
        
        player.Monster.forcedTorsoCode = saveData.torsoCode;

        // A stored health of 0 or below restores to full: 0 gives MaximumHealth, 35 gives 35.
        player.Monster.healthRef.CurrentHealth = saveData.playerHealth > 0 ? saveData.playerHealth : player.Monster.healthRef.MaximumHealth;
        player.evolvePoints = saveData.playerEvoPoint;
    }
    
    public void LoadSoundData()
    {
        SoundManager.Instance.MusicVolume = saveData.musicVolume;
        SoundManager.Instance.SfxVolume = saveData.soundVolume;
    }
    
    public void SavePlayerHealth(int currentHealth)
    {
        saveData.playerHealth = currentHealth;
    }
    
    /// <summary>
    /// Uses the same fallback to MaximumHealth, but zeroes current health and passes the amount to
    /// GetHealth instead of assigning it.
    /// </summary>
    public void LoadPlayerHealth(Player player)
    {
        if (!CanLoad())
            return;

        int savedHealth = saveData.playerHealth > 0 ? saveData.playerHealth : player.Monster.healthRef.MaximumHealth;
        var health = player.Monster.healthRef;
        health.CurrentHealth = 0;
        health.GetHealth(savedHealth, null);
    }
    
    public void SavePlayerEvoPoint(int evoPoint)
    {
        saveData.playerEvoPoint = evoPoint;
    }
    
    /// <summary>
    /// Finds each part's item code in partCodes and takes the DNA at the same index in partDna, so
    /// each part's code must be in the saved list.
    /// </summary>
    public void LoadPlayerPartDna(Player player)
    {
        if (!CanLoad())
            return;
        
        foreach (var part in player.Monster.parts)
        {
            var index = saveData.partCodes.IndexOf(part.Value.itemCode);

            part.Value.dnaCode = saveData.partDna[index];
        }
    }

    /// <summary>
    /// cacheIDs and cacheHealth are parallel lists: an unseen ID is appended with its health, and a
    /// known one has its health overwritten in place.
    /// </summary>
    public void SaveCache(EvoCache cache)
    {
        int cacheIndex = sceneData.cacheIDs.IndexOf(cache.cacheID);
        
        if(cacheIndex == -1)
        {
            sceneData.cacheIDs.Add(cache.cacheID);
            sceneData.cacheHealth.Add(cache.CurrentHealth);
        }
        else
        {
            sceneData.cacheHealth[cacheIndex] = cache.CurrentHealth;
        }
    }
    
    /// <summary>
    /// Restores only when a main save file was read; an ID with no record leaves the cache as it
    /// is.
    /// </summary>
    public void LoadCache(EvoCache cache)
    {
        if (!hasSaveFile)
            return;

        int cacheIndex = sceneData.cacheIDs.IndexOf(cache.cacheID);

        if (cacheIndex >= 0)
        {
            cache.CurrentHealth = sceneData.cacheHealth[cacheIndex];
            cache.UpdateDisplay(false);
        }
    }
    
    public void ClearCache()
    {
        sceneData.cacheIDs.Clear();
        sceneData.cacheHealth.Clear();
    }
    
    /// <summary>
    /// Kept in sceneData only; it persists on the next WriteData or WriteSceneData.
    /// </summary>
    public void SaveCheckPoint(int index, Character.FacingDirections facingDirection)
    {
        sceneData.checkpointIndex = index;
        sceneData.facingDirection = facingDirection;
    }

    public void LoadCheckPoint()
    {
        // A checkpointIndex of -1 means none was saved, so nothing is registered.
        if(sceneData.checkpointIndex != -1)
        {
            GameManager.Instance.StorePointsOfEntry(SceneManager.GetActiveScene().name, sceneData.checkpointIndex, sceneData.facingDirection);
        }
    }
    
    public void ClearCheckPoint()
    {
        if (sceneData.checkpointIndex != -1)
        {
            GameManager.Instance.ClearAllPointsOfEntry();
        }
    }
    
    /// <summary>
    /// Writes to disk right away, but only the first time a scene is unlocked.
    /// </summary>
    public void SaveStage(string sceneName)
    {
        if (saveData.unlockedLevels.Contains(sceneName))
            return;

        saveData.unlockedLevels.Add(sceneName);
        WriteData();
    }

    /// <summary>
    /// Recorded both per scene and globally, so IsBossKilled can answer for either scope.
    /// </summary>
    public void SaveKilledBoss(string bossCode)
    {
        if(!sceneData.killedBosses.Contains(bossCode))
            sceneData.killedBosses.Add(bossCode);
        
        if(!saveData.killedBosses.Contains(bossCode))
            saveData.killedBosses.Add(bossCode);
    }

    public bool IsBossKilled(string bossCode, bool fromScene = true)
    {
        if (fromScene)
            return sceneData.killedBosses.Contains(bossCode);

        return saveData.killedBosses.Contains(bossCode);
    }

    public void SavePedestalActivated(string pedestalCode)
    {
        if (sceneData.pedestalIds.Contains(pedestalCode))
            return;

        sceneData.pedestalIds.Add(pedestalCode);
    }

    public bool IsPedestalActivated(string pedestalCode)
    {
        return sceneData.pedestalIds.Contains(pedestalCode);
    }
    
    public void SaveClaimedBossDrop(string bossCode)
    {
        sceneData.claimedBossDrops.Add(bossCode);
    }

    public bool IsBossDropClaimed(string bossCode)
    {
        return sceneData.claimedBossDrops.Contains(bossCode);
    }
    
    /// <summary>
    /// Null or empty IDs are not recorded.
    /// </summary>
    public void SaveDialogue(string triggerId)
    {
        if(!string.IsNullOrEmpty(triggerId))
            sceneData.dialogueIds.Add(triggerId);
    }
    
    public bool IsDialogueTriggered(string triggerId)
    {
        if (sceneData == null)
            return false;

        return sceneData.dialogueIds.Contains(triggerId);
    }
    
    /// <summary>
    /// Keeps a copy of the finished run, deletes every .sav file, then rebuilds saveData with only
    /// evolve points, language and volumes. DeleteData's ReadData finds no files, so saveData
    /// becomes a new SaveData while newGameSaveData keeps the copy made here. hasPlayerData is
    /// forced true so the two writes that follow run.
    /// </summary>
    public void MarkNewGamePlus()
    {
        this.newGameSaveData = (SaveData)saveData.Clone();

        var evopoint = saveData.playerEvoPoint;
        var language = saveData.gameLanguage;
        var soundVolume = saveData.soundVolume;
        var musicVolume = saveData.musicVolume;
        DeleteData();
        saveData.newGamePlus = true;
        saveData.playerEvoPoint = evopoint;
        saveData.gameLanguage = language;
        saveData.musicVolume = musicVolume;
        saveData.soundVolume = soundVolume;
        hasPlayerData = true;
        WriteData();
        CreateNewGameSaveData();
    }
    
    public bool IsNewGamePlus()
    {
        return saveData.newGamePlus;
    }
    
    public void MarkDemoEnd()
    {
        saveData.demoEnded = true;
    }
    
    public bool IsDemoDone()
    {
        return saveData.demoEnded;
    }
    
    /// <summary>
    /// Clears the saved scene's data and writes it, then does the same to the "Level0Demo" file if
    /// it exists.
    /// </summary>
    public void PostDemo()
    {
        string sceneName = saveData.sceneName;
        PostDemoClearData(sceneName);
        // Held so sceneData can point back to the current scene after the other file is loaded
        // into it.
        SceneData currentSceneData = sceneData;

        sceneName = "Level0Demo";
        string path = Path.Combine(Application.persistentDataPath, sceneName+".sav");

        if (File.Exists(path))
        {
            string fileContents = File.ReadAllText(path);
            sceneData = JsonUtility.FromJson<SceneData>(fileContents);

            PostDemoClearData(sceneName);
            // Back to the current scene's data, which a later WriteData stores in its file.
            sceneData = currentSceneData;
        }
        
    }

    /// <summary>
    /// Resets bosses, caches and checkpoint in whatever sceneData holds and writes it under
    /// sceneName; dialogue, pedestal and claimed-drop records are kept.
    /// </summary>
    public void PostDemoClearData(string sceneName)
    {
        sceneData.killedBosses.Clear();
        sceneData.cacheIDs.Clear();
        sceneData.cacheHealth.Clear();

        sceneData.checkpointIndex = -1;
        
        WriteSceneData(sceneName);
    }
    
    /// <summary>
    /// Skipped while busy, before any player data exists, or when EvoManager has saving disabled;
    /// otherwise the scene data is written first, then the global data.
    /// </summary>
    public void WriteData()
    {
        if (busy || !hasPlayerData || !CGSingleton<EvoManager>.Instance.enableSave)
            return;

        busy = true;

        WriteSceneData(saveData.sceneName);

        string path = Path.Combine(Application.persistentDataPath, SAVE_FILENAME);
        var tempFile = Path.Combine(Application.persistentDataPath, TEMP_FILENAME);
        // The delete comes before the copy because File.Copy without overwrite throws when the
        // destination exists.
        File.WriteAllText(tempFile, JsonUtility.ToJson(saveData, true));
        File.Delete(path);
        File.Copy(tempFile, path);
        File.Delete(tempFile);

        busy = false;
    }
    
    /// <summary>
    /// Same conditions and temp-file sequence as WriteData, applied to newGameSaveData and the New
    /// Game Plus file.
    /// </summary>
    public void CreateNewGameSaveData()
    {
        if (busy || !hasPlayerData || !CGSingleton<EvoManager>.Instance.enableSave)
            return;

        busy = true;

        string path = Path.Combine(Application.persistentDataPath, NGPLUS_FILENAME);
        var tempFile = Path.Combine(Application.persistentDataPath, TEMP_FILENAME);
        File.WriteAllText(tempFile, JsonUtility.ToJson(newGameSaveData, true));
        File.Delete(path);
        File.Copy(tempFile, path);
        File.Delete(tempFile);

        busy = false;
    }
    
    /// <summary>
    /// Ignores busy, hasPlayerData and enableSave; an empty scene name writes nothing. The temp
    /// name carries the scene name, for example "Level1Temp.sav", so it differs from TEMP_FILENAME.
    /// </summary>
    public void WriteSceneData(string sceneName)
    {
        if (string.IsNullOrEmpty(sceneName))
            return;

        string path = Path.Combine(Application.persistentDataPath, sceneName+".sav");
        string tempFile = Path.Combine(Application.persistentDataPath, sceneName+TEMP_FILENAME);
        File.WriteAllText(tempFile, JsonUtility.ToJson(sceneData, true));
        File.Delete(path);
        File.Copy(tempFile, path);
        File.Delete(tempFile);
    }
    
    public void DeleteData()
    {
        // The Where keeps only files whose extension is exactly ".sav", since the search pattern
        // alone can also match longer extensions.
        FileInfo[] files = new DirectoryInfo(Application.persistentDataPath).GetFiles("*.sav")
            .Where(p => p.Extension == ".sav").ToArray();

        foreach (FileInfo file in files)
            try
            {
                // Clearing attributes lets read-only files be deleted; a file that still fails is
                // logged and skipped.
                file.Attributes = FileAttributes.Normal;
                File.Delete(file.FullName);
            }
            catch
            {
                Debug.LogWarning("Cannot delete save file!");
            }
        
        // Reloads so the in-memory state matches the emptied folder.
        ReadData();
    }
    
    public virtual void LoadScene()
    {
        // Falls back to FIRST_SCENE when no scene has been recorded.
        SceneManager.LoadScene(string.IsNullOrEmpty(saveData.sceneName) ? FIRST_SCENE : saveData.sceneName);
    }

    public bool HasPlayer
    {
        get {return hasPlayerData; }
    }

    public bool HasSaveFile
    {
        get { return hasSaveFile; }
    }
    
    protected virtual void OnEnable()
    {
        this.MMEventStartListening<MMGameEvent>();
    }

    protected virtual void OnDisable()
    {
        this.MMEventStopListening<MMGameEvent>();
    }

    public virtual void OnMMEvent(MMGameEvent gameEvent)
    {
        if (gameEvent.EventName == "Save")
        {
            WriteData();
        }
        else if (gameEvent.EventName == "Load")
        {
            // A scene other than the recorded one gets its own data loaded, from its file if
            // present or empty otherwise; the recorded scene keeps its in-memory data. The active
            // scene then becomes the saved scene name.
            string activeScene = SceneManager.GetActiveScene().name;
            
            if (activeScene != saveData.sceneName)
            {
                ReadSceneData(activeScene);
            }

            saveData.sceneName = activeScene;
        }
    }
    
    protected virtual void OnApplicationQuit()
    {
        if (SceneManager.GetActiveScene().name == "TitleScreen")
            return;

        WriteData();
    }
    
    /// <summary>
    /// New Game Plus saves without parts count as not loadable; LoadPlayer uses only their evolve
    /// points.
    /// </summary>
    public bool CanLoad()
    {
        return hasSaveFile && (!IsNewGamePlus() || saveData.partCodes.Count > 0);
    }
    
    /// <summary>
    /// Each patch step sets the next version and calls back here, so chained steps run in order
    /// until no case matches.
    /// </summary>
    public void PatchSave()
    {
        if (saveData.dataVersion == "1.0")
        {
            PatchTo1_1();
        }
    }

    public void PatchTo1_1()
    {
        // RemoveAt followed by Insert at the same index keeps the count and order, so i stays
        // valid; for example ["Misty Basin", "Level1"] becomes ["Level3", "Level1"].
        for (int i = 0; i < saveData.unlockedLevels.Count; i++)
        {
            string levelKey = saveData.unlockedLevels[i];

            if (levelKey == "LEVEL0_NAME" || levelKey == "Grassy Foot")
            {
                saveData.unlockedLevels.RemoveAt(i);
                saveData.unlockedLevels.Insert(i, FIRST_SCENE);
            }
            else if (levelKey == "LEVEL1_NAME" || levelKey == "The Glowing Inside")
            {
                saveData.unlockedLevels.RemoveAt(i);
                saveData.unlockedLevels.Insert(i, "Level1");
            }
            else if (levelKey == "LEVEL2_NAME" || levelKey == "Lush Branches")
            {
                saveData.unlockedLevels.RemoveAt(i);
                saveData.unlockedLevels.Insert(i, "Level2");
            }
            else if (levelKey == "LEVEL3_NAME" || levelKey == "Misty Basin")
            {
                saveData.unlockedLevels.RemoveAt(i);
                saveData.unlockedLevels.Insert(i, "Level3");
            }
            else if (levelKey == "LEVEL4_NAME" || levelKey == "Lantern Corridors")
            {
                saveData.unlockedLevels.RemoveAt(i);
                saveData.unlockedLevels.Insert(i, "Level4");
            }
            else if (levelKey == "LEVEL5_NAME" || levelKey == "The Sun Scorched")
            {
                saveData.unlockedLevels.RemoveAt(i);
                saveData.unlockedLevels.Insert(i, "Level5");
            }
            else if (levelKey == "LEVEL6_NAME" || levelKey == "Twilight Grave")
            {
                saveData.unlockedLevels.RemoveAt(i);
                saveData.unlockedLevels.Insert(i, "Level6");
            }
        }

        saveData.dataVersion = "1.1";
        PatchSave();
    }
}

/// <summary>
/// Per-scene progress; cacheIDs and cacheHealth are parallel lists, and a checkpointIndex of -1
/// means no checkpoint was saved.
/// </summary>
public class SceneData
{
    public List<string> cacheIDs;
    public List<int> cacheHealth;
    public List<string> killedBosses;
    public List<string> claimedBossDrops;
    public List<string> dialogueIds;
    public List<string> pedestalIds;
    public int checkpointIndex = -1;
    public Character.FacingDirections facingDirection;
    
    /// <summary>
    /// Every list starts empty so a fresh instance can be recorded into straight away.
    /// </summary>
    public SceneData()
    {
        cacheIDs = new List<string>();
        cacheHealth = new List<int>();
        killedBosses = new List<string>();
        claimedBossDrops = new List<string>();
        dialogueIds = new List<string>();
        pedestalIds = new List<string>();
    }
}
