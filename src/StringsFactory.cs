/*
 * Persistent singleton that loads a two-column key/value CSV for the static currentLanguage,
 * falling back to the English asset for unsupported languages. It answers key lookups, optionally
 * replacing {0}-style placeholders with given values. InitStrings must run, as Awake does, before
 * any lookup, because it creates the dictionary and reader.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StringsFactory : MoreMountains.Tools.PersistentSingleton<StringsFactory>
{
    /// <summary>
    /// Read only by InitStrings, so changing it has no effect until InitStrings is called again.
    /// </summary>
    public static SystemLanguage currentLanguage = SystemLanguage.English;
    public TextAsset stringsEn;
    public TextAsset stringsFr;
    public TextAsset stringsDe;
    public TextAsset stringsRu;

    /// <summary>
    /// The Language setter changes only this field; strings stay loaded for the old language until
    /// InitStrings runs.
    /// </summary>
    private SystemLanguage language;
    private Dictionary<string, string> strings;
    private CsvHandler.CsvAssetReader csvReader;

    protected override void Awake()
    {
        base.Awake();
        InitStrings();
    }

    public void InitStrings()
    {
        language = currentLanguage;
        strings = new Dictionary<string, string>();
        switch (language)
        {
            case SystemLanguage.English:
                csvReader = new CsvHandler.CsvAssetReader(stringsEn.text);
                break;
            case SystemLanguage.French:
                csvReader = new CsvHandler.CsvAssetReader(stringsFr.text);
                break;
            case SystemLanguage.German:
                csvReader = new CsvHandler.CsvAssetReader(stringsDe.text);
                break;
            case SystemLanguage.Russian:
                csvReader = new CsvHandler.CsvAssetReader(stringsRu.text);
                break;

            // For example, Spanish loads the English asset, but language still holds Spanish,
            // which missing-key warnings then print.
            default:
                csvReader = new CsvHandler.CsvAssetReader(stringsEn.text);
                break;
        }
        ReadFile();
    }

    public SystemLanguage Language
    {
        get { return language; }
        set { language = value; }
    }

    /// <summary>
    /// Rows that are empty or have a blank first column are skipped. Otherwise the trimmed first
    /// column is the key and the trimmed second column the value, with literal backslash-n turned
    /// into a newline. A repeated key makes Dictionary.Add throw.
    /// </summary>
    public void ReadFile()
    {
        CsvHandler.CsvRow row = new CsvHandler.CsvRow();
        while (csvReader.ReadRow(row))
        {
            if (row.Count == 0 || row[0].Trim() == "")
            {
                continue;
            }
            strings.Add(row[0].Trim(), row[1].Trim().Replace("\\n", "\n"));
        }
    }

    /// <summary>
    /// An unknown key logs a warning and returns an empty string instead of the key.
    /// </summary>
    public string GetString(string key)
    {
        if (strings.ContainsKey(key))
        {
            return strings[key].Replace("\\n", "\n");
        } 
        else
        {
            Debug.LogWarning("No string found: " + language + " " + key);
            return "";
        }
    }

    /// <summary>
    /// Each {i} is replaced with modifiers[i]: "Gain {0} of {1}" with "3" and "5" gives "Gain 3 of
    /// 5". Placeholders without a matching modifier stay as written.
    /// </summary>
    public string GetString(string key, params string[] modifiers)
    {
        if (strings.ContainsKey(key))
        {
            string output = strings[key].Replace("\\n", "\n");
            for (int i = 0; i < modifiers.Length; i++)
            {
                string tag = "{" + i + "}";
                output = output.Replace(tag, modifiers[i]);
            }
            return output;
        }
        else
        {
            Debug.LogWarning("No string found: " + language + " " + key);
            return "";
        }
    }
}
