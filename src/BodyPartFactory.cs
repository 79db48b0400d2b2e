/*
 * Reads body-part definitions from a CSV text resource into a dictionary of hashtables keyed by
 * item code, and registers each part with DNAFactory under every DNA code in its row. Query
 * methods then return a part by code, pick random parts filtered by type, DNA pools, a ban list or
 * slot size, and read evolve costs. They cast back the keys ParseBodyParts writes ("type",
 * "slotSize", "dnaPools", "itemCode"). Init must run before any instance query, because it builds
 * both the deco list and the parts table. Static helpers map between slots and part types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class BodyPartFactory : CGSingleton<BodyPartFactory>
{
    /// <summary>
    /// Filled only by ParseBodyParts and keyed by the item-code cell exactly as read. Optional keys
    /// such as "sortingLayer2", "dnaPools", "skill1", "skill2" and "rotateBone" are present only
    /// when their CSV cells held a value.
    /// </summary>
    public Dictionary<string, Hashtable> parts;
    public const string DECO_ATTACHMENT_PREFIX = "decor_";
    public const string DECO_SLOT_PREFIX = "decor";
    public const string DECO_ATTACHMENT_EMPTY = "empty";
    public const string DECO_ATTACHMENT_STRIPES = "stripes";
    public const string DECO_ATTACHMENT_SCALES = "scales";
    public const string DECO_ATTACHMENT_SPOTS = "spots";

    public const float DECO_COLOR_OFFSET = 0.1f;
    public const int DEFAULT_ITEM_COST = 5;

    /// <summary>
    /// Holds four names: "empty" and the three prefixed names, such as "decor_scales", which
    /// GetRandomDeco picks from.
    /// </summary>
    protected List<string> decoSlots;

    /// <summary>
    /// Must be called before any other instance method. Calling it again replaces both the deco
    /// list and the parts table.
    /// </summary>
    public void Init()
    {
        decoSlots = new List<string>();

        // Unlike the other entries, "empty" takes no prefix; it matches the name
        // PartTemplate.GetAttachment compares against.
        decoSlots.Add(DECO_ATTACHMENT_EMPTY);
        decoSlots.Add(DECO_ATTACHMENT_PREFIX + DECO_ATTACHMENT_SCALES);
        decoSlots.Add(DECO_ATTACHMENT_PREFIX + DECO_ATTACHMENT_STRIPES);
        decoSlots.Add(DECO_ATTACHMENT_PREFIX + DECO_ATTACHMENT_SPOTS);

        ParseBodyParts();
    }

    private void ParseBodyParts()
    {
        parts = new Dictionary<string, Hashtable>();

        // The asset must exist at this Resources path, since its text is read directly.
        var dataAsset = Resources.Load("InputFiles/BodyParts2") as TextAsset;
        var reader = new CsvHandler.CsvAssetReader(dataAsset.text); 
        var row = new CsvHandler.CsvRow(); 

        // The first row read is the header, and it is skipped.
        var isHeader = true;
        var hasData = false;

        while (reader.ReadRow(row)) { 
            if (isHeader)
            {
                isHeader = false;
                continue;
            }

            // Rows whose item-code cell is blank or whitespace are skipped entirely, so spacer
            // rows are allowed.
            if (String.IsNullOrEmpty(row[(int) BodyPartValues.ITEM_CODE].Trim())) continue;

            var ht = new Hashtable();
            ht.Add("itemCode", row[(int) BodyPartValues.ITEM_CODE]);
            ht.Add("itemName", row[(int) BodyPartValues.ITEM_NAME]);
            // Required cells must parse: Enum.Parse throws on an unknown name, and int.Parse
            // throws on a blank or non-numeric cell, which aborts the whole load.
            ht.Add("type", Enum.Parse(typeof(BodyPartType), row[(int) BodyPartValues.TYPE]));
            ht.Add("health", int.Parse(row[(int) BodyPartValues.HEALTH]));
            ht.Add("stamina", int.Parse(row[(int) BodyPartValues.STAMINA]));
            // Floats parse with the invariant culture, so "1.5" reads the same on every device
            // locale; the int cells use the current culture.
            ht.Add("speed", float.Parse(row[(int) BodyPartValues.SPEED], CultureInfo.InvariantCulture));
            ht.Add("jump", float.Parse(row[(int) BodyPartValues.JUMP], CultureInfo.InvariantCulture));
            ht.Add("attack", int.Parse(row[(int) BodyPartValues.ATTACK]));
            ht.Add("charge", int.Parse(row[(int) BodyPartValues.CHARGE]));
            ht.Add("size", Enum.Parse(typeof(BodyPartSize), row[(int) BodyPartValues.SIZE]));
            ht.Add("pedalType", Enum.Parse(typeof(BodyPartPedalType), row[(int) BodyPartValues.PEDAL_TYPE]));
            ht.Add("skeletonData1", row[(int) BodyPartValues.SKELETON_DATA_1]);
            ht.Add("skeletonData2", row[(int) BodyPartValues.SKELETON_DATA_2]);
            ht.Add("slotSize", int.Parse(row[(int) BodyPartValues.SLOT_SIZE]));
            ht.Add("sortingLayer1", int.Parse(row[(int) BodyPartValues.SORTING_LAYER_1]));
            if (!string.IsNullOrEmpty(row[(int)BodyPartValues.SORTING_LAYER_2].Trim()))
            {
                ht.Add("sortingLayer2", int.Parse(row[(int)BodyPartValues.SORTING_LAYER_2]));
            }

            var dnaPools = new List<string>();

            // Walks the columns from DNA_CODE_1 through DNA_CODE_3 inclusive, which relies on
            // those enum values being consecutive.
            for (var i = (int) BodyPartValues.DNA_CODE_1; i <= (int) BodyPartValues.DNA_CODE_3; i++)
            {
                if (!string.IsNullOrEmpty(row[i].Trim()))
                {
                    DNAFactory.Instance.AddPart(row[i], ht);

                    dnaPools.Add(row[i]);
                }
            }

            // The key is stored only when at least one DNA code exists; GetCompatibleBodyPart and
            // BelongsToDna treat a missing key as belonging to no pool.
            if (dnaPools.Count > 0)
            {
                ht.Add("dnaPools", dnaPools);
            }

            if (!string.IsNullOrEmpty(row[(int)BodyPartValues.SKILL_1].Trim()))
            {
                ht.Add("skill1", row[(int)BodyPartValues.SKILL_1]);
            }

            if (!string.IsNullOrEmpty(row[(int)BodyPartValues.SKILL_2].Trim()))
            {
                ht.Add("skill2", row[(int)BodyPartValues.SKILL_2]);
            }

            var rotateBone = row[(int)BodyPartValues.ROTATE_BONE];
            // Only "1" and "0" set the flag; a blank or any other value leaves "rotateBone"
            // absent.
            switch (rotateBone)
            {
                case "1":
                    ht.Add("rotateBone", true);
                    break;
                case "0":
                    ht.Add("rotateBone", false);
                    break;
            }

            // Dictionary.Add throws if the same item code appears on two rows.
            parts.Add(row[(int) BodyPartValues.ITEM_CODE], ht);

            hasData = true;
        }

        // Reached when the file has only a header, or only rows with blank item codes.
        if (!hasData)
        {
            Debug.LogError("No data read for ParseBodyParts! Please check the file 'InputFiles/BodyParts2'.");
        }
    }

    /// <summary>
    /// Returns null for an unknown code. A null itemCode makes ContainsKey throw.
    /// </summary>
    public Hashtable GetBodyPartData(string itemCode)
    {
        if (!parts.ContainsKey(itemCode))
        {
            return null;
        }

        return parts[itemCode];
    }
    
    /// <summary>
    /// Keeps parts of the requested type that share at least one pool with dnaPools (when it is
    /// given) and are not in bannedParts, then returns one at random, or null if none remain. For
    /// example, dnaPools ["A"] accepts a part with pools ["B","A"]. A non-null empty dnaPools list
    /// rejects every part.
    /// </summary>
    public Hashtable GetCompatibleBodyPart(BodyPartType type, List<string> dnaPools = null, List<string> bannedParts = null)
    {
        var availParts = new List<Hashtable>();

        foreach (var kvp in parts)
        {
            var partType = (BodyPartType)kvp.Value["type"];

            if (type == partType)
            {
                // With a pool filter, parts that have no DNA codes are excluded outright.
                if (dnaPools != null && !kvp.Value.ContainsKey("dnaPools")) continue;

                if (dnaPools != null)
                {
                    var isCompatible = false;
                    var partDnaPools = (List<string>) kvp.Value["dnaPools"];

                    foreach (var dnaPool in dnaPools)
                    {
                        if (partDnaPools.Contains(dnaPool))
                        {
                            isCompatible = true;
                            break;
                        }
                    }

                    if (!isCompatible) continue;
                }

                if (bannedParts != null && bannedParts.Contains((string) kvp.Value["itemCode"])) continue;

                availParts.Add(kvp.Value);
            }
        }

        if (availParts.Count > 0)
        {
            // The integer overload of Random.Range excludes its upper bound, so idx falls between
            // 0 and Count - 1.
            var idx = UnityEngine.Random.Range(0, availParts.Count);

            return availParts[idx];
        }

        return null;
    }

    /// <summary>
    /// A part is a candidate when its type matches and MathUtil.Compare returns false for its
    /// slotSize against slotSize. Candidates in dnaPools are collected and one is picked at random.
    /// Until the first pool match, the factory also tracks the non-pool candidate whose item code
    /// gives the smallest MathUtil.ExtractInt value; that candidate is returned only when no pool
    /// match exists, and null when no candidate exists.
    /// </summary>
    public Hashtable GetBodyPartBySlotSize(List<string> dnaPools, BodyPartType partType, int slotSize, CompareType compareType)
    {
        // This local list shadows the field, which is why the loop reads this.parts.
        var parts = new List<Hashtable>();

        Hashtable smallPartData = null;
        int smallPartCode = 0;

        foreach (var kvp in this.parts)
        {
            if (partType == (BodyPartType)kvp.Value["type"] && !MathUtil.Compare((int)kvp.Value["slotSize"], slotSize, compareType))
            {
                if (BelongsToDna(dnaPools, kvp.Value))
                {
                    parts.Add(kvp.Value);
                }
                else if (parts.Count <= 0)
                {
                    if (smallPartData == null)
                    {
                        smallPartData = kvp.Value;
                        smallPartCode = MathUtil.ExtractInt((string)kvp.Value["itemCode"]);
                    }
                    else
                    {
                        var partCode = MathUtil.ExtractInt((string)kvp.Value["itemCode"]);

                        // The strict comparison means that on equal extracted numbers, the
                        // candidate met first in dictionary enumeration stays.
                        if (partCode < smallPartCode)
                        {
                            smallPartData = kvp.Value;
                            smallPartCode = partCode;
                        }
                    }
                }
            }
        }

        // A pool match wins; the fallback is used only when no candidate matches a pool.
        if (parts.Count > 0)
        {
            var idx = UnityEngine.Random.Range(0, parts.Count);

            return parts[idx];
        }

        return smallPartData;
    }

    /// <summary>
    /// Returns false for a null list or a part without DNA codes, and true as soon as any code in
    /// dnaList appears in the part's pools. This is the same test GetCompatibleBodyPart applies
    /// inline.
    /// </summary>
    public bool BelongsToDna(List<string> dnaList, Hashtable partData)
    {
        if (dnaList == null || !partData.ContainsKey("dnaPools"))
        {
            return false;
        }

        var ret = false;

        var belongsToDnaList = (List<string>)partData["dnaPools"];

        foreach (var dna in dnaList)
        {
            if (belongsToDnaList.Contains(dna))
            {
                ret = true;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Requires Init; each of the four entries is equally likely.
    /// </summary>
    public string GetRandomDeco()
    {
        var idx = UnityEngine.Random.Range(0, decoSlots.Count);

        return decoSlots[idx];
    }

    /// <summary>
    /// Front and back slots collapse to one type. Any slot not listed yields NONE.
    /// </summary>
    public static BodyPartType GetTypeBySlot(BodyPartSlot slot)
    {
        var type = BodyPartType.NONE;

        switch (slot)
        {
            case BodyPartSlot.FRONT_ARM:
            case BodyPartSlot.BACK_ARM:
                type = BodyPartType.ARM;
                break;
            case BodyPartSlot.FRONT_EAR:
            case BodyPartSlot.BACK_EAR:
                type = BodyPartType.EARS;
                break;
            case BodyPartSlot.HEAD:
                type = BodyPartType.HEAD;
                break;
            case BodyPartSlot.HORNS:
                type = BodyPartType.HORNS;
                break;
            case BodyPartSlot.FRONT_LEG:
            case BodyPartSlot.BACK_LEG:
                type = BodyPartType.LEG;
                break;
            case BodyPartSlot.MOUTH:
                type = BodyPartType.MOUTH;
                break;
            case BodyPartSlot.TAIL:
                type = BodyPartType.TAIL;
                break;
            case BodyPartSlot.FRONT_WING:
            case BodyPartSlot.BACK_WING:
                type = BodyPartType.WING;
                break;
        }

        return type;
    }

    /// <summary>
    /// The inverse of GetTypeBySlot: paired types return the front slot then the back slot, and
    /// NONE or an unlisted type returns an empty list.
    /// </summary>
    public static List<BodyPartSlot> GetSlotsByType(BodyPartType type)
    {
        var slots = new List<BodyPartSlot>();

        switch (type)
        {
            case BodyPartType.ARM:
                slots.Add(BodyPartSlot.FRONT_ARM);
                slots.Add(BodyPartSlot.BACK_ARM);
                break;
            case BodyPartType.EARS:
                slots.Add(BodyPartSlot.FRONT_EAR);
                slots.Add(BodyPartSlot.BACK_EAR);
                break;
            case BodyPartType.HEAD:
                slots.Add(BodyPartSlot.HEAD);
                break;
            case BodyPartType.HORNS:
                slots.Add(BodyPartSlot.HORNS);
                break;
            case BodyPartType.LEG:
                slots.Add(BodyPartSlot.FRONT_LEG);
                slots.Add(BodyPartSlot.BACK_LEG);
                break;
            case BodyPartType.MOUTH:
                slots.Add(BodyPartSlot.MOUTH);
                break;
            case BodyPartType.TAIL:
                slots.Add(BodyPartSlot.TAIL);
                break;
            case BodyPartType.WING:
                slots.Add(BodyPartSlot.FRONT_WING);
                slots.Add(BodyPartSlot.BACK_WING);
                break;
        }

        return slots;
    }

    /// <summary>
    /// Indexing a Hashtable with a missing key gives null, so a part with no DNA codes costs
    /// DEFAULT_ITEM_COST (5), and an empty list costs 0. Otherwise only the first pool counts:
    /// pools ["X","Y"] use X's "evolveCost". An unknown itemCode makes GetBodyPartData return null,
    /// which then throws when indexed.
    /// </summary>
    public int GetEvolveCost(string itemCode)
    {
        var dnaList = (List<string>)GetBodyPartData(itemCode)["dnaPools"];
        if (dnaList == null)
        {
            return DEFAULT_ITEM_COST;
        }

        if (dnaList.Count == 0)
        {
            return 0;
        }

        return (int)DNAFactory.Instance.GetDNAData(dnaList[0])["evolveCost"];
    }
}
