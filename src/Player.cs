using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// The player's monster: its part codes, DNA, part library, new parts and evolve points. It registers itself as
/// EvoManager.player, loads its saved state at level start, equips its parts, and hands its state to the save when the
/// level ends.
/// </summary>
public class Player : MonoBehaviour, MMEventListener<CorgiEngineEvent>
{
    [Header("Parts")]
    public List<string> partCodes;
    public List<string> dnaList;
    public List<string> addedPartsList;

    [Header("Points")]
    public int evolvePoints;
    public int wildEvolveCount;

    [ReadOnly] public CharacterSkill characterSkill;

    protected Monster monster;
    protected PartLibrary library;
    protected Dictionary<BodyPartType, List<string>> newParts;

    protected void Awake()
    {
        monster = GetComponent<Monster>();
        characterSkill = GetComponent<CharacterSkill>();
        library = new PartLibrary();
        newParts = new Dictionary<BodyPartType, List<string>>();

        monster.SetDnaList(dnaList);
        // Each front or single part hands its skills over once its weapons exist.
        monster.postWeaponCreateRoutine = delegate (BodyPartSlot slot, PartTemplate part)
        {
            characterSkill.SetSkill((BodyPart)part);
        };

        CGSingleton<EvoManager>.Instance.player = this;
    }

    /// <summary>
    /// The starting DNA goes through AddDna so the library knows it; a save then replaces the starting state. Health comes
    /// back from the save after the parts have set the maximum.
    /// </summary>
    protected void Start()
    {
        List<string> startingDna = new List<string>(dnaList);
        dnaList.Clear();
        foreach (string dna in startingDna)
        {
            AddDna(dna);
        }

        SaveManager saveManager = CGSingleton<SaveManager>.Instance;
        saveManager.LoadPlayer(this);
        RefreshParts();
        MarkWornPartsAsEquipped();
        saveManager.LoadPlayerPartDna(this);
        saveManager.LoadPlayerHealth(this);
    }

    protected void OnEnable()
    {
        this.MMEventStartListening<CorgiEngineEvent>();
    }

    protected void OnDisable()
    {
        this.MMEventStopListening<CorgiEngineEvent>();
    }

    /// <summary>
    /// At the level's end the player's state goes into the save data, which the "Save" event that follows writes.
    /// </summary>
    public void OnMMEvent(CorgiEngineEvent corgiEvent)
    {
        if (corgiEvent.EventType == CorgiEngineEventTypes.LevelEnd)
        {
            CGSingleton<SaveManager>.Instance.SavePlayer(this);
        }
    }

    /// <summary>
    /// Equips the parts of partCodes again, with fresh weapons and skills, and sets the stats they give (health full).
    /// </summary>
    public void RefreshParts()
    {
        characterSkill.ClearSkills();
        monster.UnequipWeapons();
        monster.LoadBodyParts(partCodes);
        ApplyStatPoints();
        monster.ResetStats();
    }

    /// <summary>
    /// The library names every part the monster wears, the ones its torso swapped in included.
    /// </summary>
    public void MarkWornPartsAsEquipped()
    {
        foreach (KeyValuePair<BodyPartSlot, BodyPart> part in monster.parts)
        {
            library.MarkAsEquipped(part.Value.itemCode);
        }
    }

    /// <summary>
    /// The monster's stats are the sums of its equipped parts' stat points, a paired part counting once.
    /// </summary>
    public void ApplyStatPoints()
    {
        monster.health = 0;
        monster.stamina = 0;
        monster.speed = 0;
        monster.jump = 0;
        monster.attack = 0;
        monster.charge = 0;

        foreach (BodyPartType type in System.Enum.GetValues(typeof(BodyPartType)))
        {
            PartTemplate part = monster.GetEquipped(type);
            if (part == null)
            {
                continue;
            }
            monster.health += part.healthStatPoint;
            monster.stamina += part.staminaStatPoint;
            monster.speed += part.speedStatPoint;
            monster.jump += part.jumpStatPoint;
            monster.attack += part.attackStatPoint;
            monster.charge += part.chargeStatPoint;
        }
    }

    /// <summary>
    /// Spends one wild evolve charge: a random part type turns into a random other part of that type, whatever its DNA.
    /// </summary>
    public void WildEvolve()
    {
        if (wildEvolveCount <= 0)
        {
            return;
        }
        wildEvolveCount--;

        BodyPartType type = (BodyPartType)Random.Range(0, (int)BodyPartType.NONE);
        string oldCode = monster.GetEquipped(type).itemCode;
        Hashtable newPart = CGSingleton<BodyPartFactory>.Instance.GetCompatibleBodyPart(type, null, new List<string> { oldCode });
        if (newPart == null)
        {
            return;
        }

        ReplacePartCode(oldCode, (string)newPart["itemCode"]);
        // The torso follows the new parts.
        monster.forcedTorsoCode = null;
        RefreshParts();
    }

    public void AddEvoPoint(int points)
    {
        evolvePoints += points;
        CGSingleton<SaveManager>.Instance.SavePlayerEvoPoint(evolvePoints);
    }

    /// <summary>
    /// Adds the DNA once and records its parts in the library.
    /// </summary>
    public void AddDna(string dnaCode)
    {
        if (dnaList.Contains(dnaCode))
        {
            return;
        }
        dnaList.Add(dnaCode);
        library.AddDnaCode(dnaCode);
    }

    public void AddAcquiredPart(string itemCode)
    {
        if (!addedPartsList.Contains(itemCode))
        {
            addedPartsList.Add(itemCode);
        }
    }

    /// <summary>
    /// Flags the part as new under its type.
    /// </summary>
    public void AddNewPart(Hashtable partData)
    {
        BodyPartType type = (BodyPartType)partData["type"];
        string itemCode = (string)partData["itemCode"];
        if (!newParts.ContainsKey(type))
        {
            newParts.Add(type, new List<string>());
        }
        if (!newParts[type].Contains(itemCode))
        {
            newParts[type].Add(itemCode);
        }
    }

    /// <summary>
    /// Writes the player's state to the save file.
    /// </summary>
    public void SavePlayer()
    {
        CGSingleton<SaveManager>.Instance.SavePlayer(this);
        CGSingleton<SaveManager>.Instance.WriteData();
    }

    public Monster Monster
    {
        get { return monster; }
    }

    public PartLibrary Library
    {
        get { return library; }
    }

    public Dictionary<BodyPartType, List<string>> NewParts
    {
        get { return newParts; }
    }

    public void SubtractEvoPoint(int points)
    {
        evolvePoints -= points;
        CGSingleton<SaveManager>.Instance.SavePlayerEvoPoint(evolvePoints);
    }

    public bool HasNewParts(BodyPartType type)
    {
        return newParts.ContainsKey(type) && newParts[type].Count > 0;
    }

    public bool IsNewPart(BodyPartType type, string itemCode)
    {
        return newParts.ContainsKey(type) && newParts[type].Contains(itemCode);
    }

    public void RemoveNewPart(BodyPartType type, string itemCode)
    {
        if (newParts.ContainsKey(type))
        {
            newParts[type].Remove(itemCode);
        }
    }

    public void RemoveNewParts(BodyPartType type)
    {
        newParts.Remove(type);
    }

    /// <summary>
    /// Takes control away from the player while a window is open: nothing reads the input for the character until
    /// MarkAsPlayer gives it the input manager back.
    /// </summary>
    public void UnmarkAsPlayer()
    {
        monster.CharacterRef.SetInputManager(null);
    }

    public void MarkAsPlayer()
    {
        monster.CharacterRef.SetInputManager(InputManager.Instance);
    }

    /// <summary>
    /// The stat points that ApplyStatPoints summed from the equipped parts.
    /// </summary>
    public int attackStatPoint
    {
        get { return monster.attack; }
    }

    public float speedStatPoint
    {
        get { return monster.speed; }
    }

    public float jumpStatPoint
    {
        get { return monster.jump; }
    }

    /// <summary>
    /// Per part type, a random part of the chosen DNA replaces the equipped one and takes that DNA; the torso follows the
    /// new parts, and the stats are set anew (health full).
    /// </summary>
    public void Evolve(Dictionary<BodyPartType, string> dnaMap)
    {
        foreach (KeyValuePair<BodyPartType, string> entry in dnaMap)
        {
            Hashtable newPart = CGSingleton<DNAFactory>.Instance.GetBodyPart(entry.Value, entry.Key);
            ReplacePartCode(monster.GetEquipped(entry.Key).itemCode, (string)newPart["itemCode"]);
        }
        monster.forcedTorsoCode = null;
        RefreshParts();

        foreach (KeyValuePair<BodyPartSlot, BodyPart> part in monster.parts)
        {
            if (dnaMap.ContainsKey(part.Value.type))
            {
                part.Value.dnaCode = dnaMap[part.Value.type];
            }
        }
    }

    /// <summary>
    /// The new code takes the old one's place in partCodes, or is added when the old one is not there.
    /// </summary>
    protected void ReplacePartCode(string oldCode, string newCode)
    {
        int index = partCodes.IndexOf(oldCode);
        if (index < 0)
        {
            partCodes.Add(newCode);
        }
        else
        {
            partCodes[index] = newCode;
        }
    }

    /// <summary>
    /// Flags every part of the DNA as new.
    /// </summary>
    public void AddNewParts(string dnaCode)
    {
        foreach (Hashtable part in CGSingleton<DNAFactory>.Instance.partList[dnaCode])
        {
            AddNewPart(part);
        }
    }

    /// <summary>
    /// New skin colours, each picked by a random stat value (Monster.RandomizeColor).
    /// </summary>
    public void UpdateColorByStat()
    {
        monster.RandomizeColor();
    }
}
