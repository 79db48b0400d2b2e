/*
 * Holds a player's saved progress, options and character state as plain serializable fields. The
 * constructor creates every list empty and pre-unlocks the hub and the first level, and Clone
 * gives a shallow copy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class SaveData : ICloneable
{
    public string dataVersion = "1.1";

    // level
    public string sceneName = "";
    public List<string> dnaList; // "0-0"
    public List<string> addedPartsList; // "<type>-<index>"

    // Level 3
    public List<string> partCodes; // part's network code
    public List<string> partDna; // "<type>-<rarity>"

    // Level 4
    public List<string> unlockedLevels;

    // options
    public float musicVolume = 1;
    public float soundVolume = 1;
    public SystemLanguage gameLanguage = SystemLanguage.English;

    // quest
    public List<Color> skinColors; // max 5 elements. colors are (_Color, _Color2, _Color3, _Color4, _SkullColor). these also follow same player part order
    public string skinDeco; // skin decoration
    public Color decoColor;

    public List<string> equippedLibrary;
    public List<string> killedBosses;
    public List<BodyPartType> newPartTypes;
    public List<string> newPartCodes;

    /// <summary>
    /// Allocating every list here means a freshly built save never has null lists, so callers can
    /// add to them right away.
    /// </summary>
    public SaveData()
    {
        dnaList = new List<string>();
        addedPartsList = new List<string>();

        partCodes = new List<string>();
        partDna = new List<string>();

        skinColors = new List<Color>();
        equippedLibrary = new List<string>();
        killedBosses = new List<string>();
        newPartTypes = new List<BodyPartType>();
        newPartCodes = new List<string>();

        unlockedLevels = new List<string>();
        // A new save therefore starts with exactly two unlocked levels, the hub first and then the
        // first level.
        unlockedLevels.Add(LEVEL_HUB);
        unlockedLevels.Add(FIRST_LEVEL);
    }

    // character
    public string torsoCode;
    public int playerHealth;
    public int playerEvoPoint;

    public int health;
    public int attack;
    public float speed;
    public float jump;
    public string mainSkillName;
    public string specialSkillName;
    public bool demoEnded;
    public bool newGamePlus;


    #region Level Names
    /// <summary>
    /// Consts are implicitly static, so the constructor can use them even though they are declared
    /// below it.
    /// </summary>
    private const string LEVEL_HUB = "The Safe Garden";
    private const string FIRST_LEVEL = "Level0";
    #endregion

    /// <summary>
    /// MemberwiseClone copies fields shallowly: the clone shares the same List instances, so
    /// changing a list through the copy also changes the original.
    /// </summary>
    public object Clone()
    {
        return MemberwiseClone();
    }
}
