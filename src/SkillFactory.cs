using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using CsvHandler;
using UnityEngine;

/// <summary>
/// Skills read from InputFiles/Skills: skillCode, skillName, attackType (the weapon a part gets for it: BITE, STRIKE, SPIT or
/// NONE), attackScript (DASH, HOP, PROJECTILE), abilityType (FLY), then distance, force, vertPush and delay.
/// </summary>
public class SkillFactory : CGSingleton<SkillFactory>
{
    protected Dictionary<string, Hashtable> skills;

    public void Init()
    {
        skills = new Dictionary<string, Hashtable>();

        CsvAssetReader reader = new CsvAssetReader((Resources.Load("InputFiles/Skills") as TextAsset).text);
        CsvRow row = new CsvRow();
        bool isHeader = true;
        while (reader.ReadRow(row))
        {
            if (isHeader)
            {
                isHeader = false;
                continue;
            }
            if (String.IsNullOrEmpty(row[0].Trim()))
            {
                continue;
            }

            Hashtable ht = new Hashtable();
            ht.Add("skillCode", row[0]);
            ht.Add("skillName", row[1]);
            ht.Add("attackType", Enum.Parse(typeof(MonsterAttackType), row[2]));
            ht.Add("attackScript", row[3]);
            ht.Add("abilityType", row[4]);
            ht.Add("distance", float.Parse(row[5], CultureInfo.InvariantCulture));
            ht.Add("force", float.Parse(row[6], CultureInfo.InvariantCulture));
            ht.Add("vertPush", float.Parse(row[7], CultureInfo.InvariantCulture));
            ht.Add("delay", float.Parse(row[8], CultureInfo.InvariantCulture));
            skills.Add(row[0], ht);
        }
    }

    public Hashtable GetSkillData(string skillCode)
    {
        if (!skills.ContainsKey(skillCode))
        {
            return null;
        }
        return skills[skillCode];
    }

    /// <summary>
    /// NONE for a skill that brings no weapon, or an unknown one.
    /// </summary>
    public MonsterAttackType GetAttackType(string skillCode)
    {
        Hashtable ht = GetSkillData(skillCode);
        return ht == null ? MonsterAttackType.NONE : (MonsterAttackType)ht["attackType"];
    }
}
