using System;
using System.Collections;
using System.Collections.Generic;
using CsvHandler;
using UnityEngine;

/// <summary>
/// DNA pools read from InputFiles/DNA (poolCode, poolName, shopPrice, evolveCost) with their icon prefab
/// (Prefabs/DNAIcons/poolCode), and the parts of each pool, which BodyPartFactory adds while it reads the part table. Init
/// must run before BodyPartFactory.Init.
/// </summary>
public class DNAFactory : CGSingleton<DNAFactory>
{
    public Dictionary<string, Hashtable> dnaList;
    public Dictionary<string, List<Hashtable>> partList;

    public void Init()
    {
        dnaList = new Dictionary<string, Hashtable>();
        partList = new Dictionary<string, List<Hashtable>>();

        CsvAssetReader reader = new CsvAssetReader((Resources.Load("InputFiles/DNA") as TextAsset).text);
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
            ht.Add("poolCode", row[0]);
            ht.Add("poolName", row[1]);
            ht.Add("shopPrice", int.Parse(row[2]));
            ht.Add("evolveCost", int.Parse(row[3]));
            ht.Add("icon", Resources.Load<GameObject>("Prefabs/DNAIcons/" + row[0]));
            dnaList.Add(row[0], ht);
            partList.Add(row[0], new List<Hashtable>());
        }
    }

    public void AddPart(string dnaCode, Hashtable part)
    {
        if (!partList.ContainsKey(dnaCode))
        {
            partList.Add(dnaCode, new List<Hashtable>());
        }
        partList[dnaCode].Add(part);
    }

    public Hashtable GetDNAData(string dnaCode)
    {
        if (!dnaList.ContainsKey(dnaCode))
        {
            return null;
        }
        return dnaList[dnaCode];
    }

    /// <summary>
    /// The pool's parts of one type; an empty list when it has none.
    /// </summary>
    public List<Hashtable> GetBodyParts(string dnaCode, BodyPartType type)
    {
        if (!partList.ContainsKey(dnaCode))
        {
            return new List<Hashtable>();
        }
        return partList[dnaCode].FindAll(part => (BodyPartType)part["type"] == type);
    }

    /// <summary>
    /// A random part of the type from the pool, or null when it has none.
    /// </summary>
    public Hashtable GetBodyPart(string dnaCode, BodyPartType type)
    {
        List<Hashtable> parts = GetBodyParts(dnaCode, type);
        if (parts.Count == 0)
        {
            return null;
        }
        return parts[UnityEngine.Random.Range(0, parts.Count)];
    }
}
