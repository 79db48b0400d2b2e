/*
 * Tracks collected DNA codes and the item codes of the parts they unlock, listed by DNAFactory.
 * The two methods keep each item code in at most one of partsAcquired and partsEquipped.
 */
using System.Collections;
using System.Collections.Generic;

public class PartLibrary
{
    public List<string> dnaCodes;
    public List<string> partsAcquired;
    public List<string> partsEquipped;

    public PartLibrary()
    {
        dnaCodes = new List<string>();
        partsAcquired = new List<string>();
        partsEquipped = new List<string>();
    }

    /// <summary>
    /// A repeated DNA code is ignored. Parts already acquired or equipped are not added again.
    /// </summary>
    public void AddDnaCode(string dnaCode)
    {
        if (dnaCodes.Contains(dnaCode))
        {
            return;
        }

        dnaCodes.Add(dnaCode);

        var dnaParts = DNAFactory.Instance.partList[dnaCode];

        foreach (Hashtable part in dnaParts)
        {
            var itemCode = (string)part["itemCode"];
            if (partsAcquired.Contains(itemCode) || partsEquipped.Contains(itemCode))
            {
                continue;
            }

            partsAcquired.Add(itemCode);
        }
    }

    /// <summary>
    /// Moves a code only if it is acquired and not yet equipped; any other code is a no-op.
    /// </summary>
    public void MarkAsEquipped(string itemCode)
    {
        if (partsAcquired.Contains(itemCode) && !partsEquipped.Contains(itemCode))
        {
            partsEquipped.Add(itemCode);
            partsAcquired.Remove(itemCode);
        }
    }
}
