using System;
using System.Collections;
using System.Collections.Generic;
using CsvHandler;
using UnityEngine;

/// <summary>
/// Boss stats read from InputFiles/Bosses (enemyCode, health, attack, dnaCode: the DNA pool the boss grants).
/// </summary>
public class BossFactory : CGSingleton<BossFactory>
{
    public Dictionary<string, Hashtable> bossList;

    public void Init()
    {
        bossList = new Dictionary<string, Hashtable>();

        CsvAssetReader reader = new CsvAssetReader((Resources.Load("InputFiles/Bosses") as TextAsset).text);
        CsvRow row = new CsvRow();
        // The first row is the header.
        reader.ReadRow(row);
        while (reader.ReadRow(row))
        {
            if (!String.IsNullOrEmpty(row[0].Trim()))
            {
                Hashtable ht = new Hashtable();
                ht.Add("health", int.Parse(row[1]));
                ht.Add("attack", int.Parse(row[2]));
                ht.Add("dnaCode", row[3]);
                bossList.Add(row[0], ht);
            }
        }
    }

    public Hashtable GetBossData(string enemyCode)
    {
        return bossList[enemyCode];
    }
}
