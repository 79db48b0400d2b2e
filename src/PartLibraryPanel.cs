/*
 * Lists, under each body-part type header, the DNA pools in the player's library and their parts,
 * naming equipped parts and showing "????" for the rest. UpdateParts destroys the rows added by
 * the previous call, then calls FillPartsByDna for every DNA code under each type. That method
 * inserts cloned Text rows at siblingIndex and advances the index. The template texts dnaName and
 * partName serve as the first rows instead of being cloned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;

public class PartLibraryPanel : MonoBehaviour
{
    public List<BodyPartType> types;
	public List<Transform> typeHeaders;
    public Text dnaName;
    public Text partName;
    protected Transform firstElement;
    protected List<Transform> addedElements;
    /// <summary>
    /// Next child position under firstElement's parent where a row is inserted.
    /// </summary>
    protected int siblingIndex = -1;
    protected PartLibrary partLibrary;

    protected void CleanPreviousContent()
    {
        if(addedElements == null || addedElements.Count == 0)
            return;

        foreach(Transform element in addedElements)
        {
            Destroy(element.gameObject);
        }
        addedElements.Clear();
    }
    public void UpdateParts(Player player)
    {
        CleanPreviousContent();
        if(addedElements == null)
        {
            addedElements = new List<Transform>();
        }
        partLibrary = player.Library;
        
        firstElement = partName.transform;
        // Rows for the first type start at partName's position; rows for each later type start
        // just after that type's header.
        siblingIndex = firstElement.GetSiblingIndex();
        
		for(int j = 0; j < types.Count; ++j)
		{
			if(j > 0)
			{
				siblingIndex = typeHeaders[j].GetSiblingIndex() + 1;
			}
			
			foreach(string dnaCode in partLibrary.dnaCodes)
			{
				FillPartsByDna(dnaCode, types[j]);
			}
		}
    }

    public void FillPartsByDna(string dnaCode, BodyPartType type)
    {
        Hashtable dnaData = DNAFactory.Instance.GetDNAData(dnaCode);
        List<Hashtable> partsData = DNAFactory.Instance.GetBodyParts(dnaCode, type);
        // A DNA code with no parts of this type adds no pool row.
        if(partsData.Count == 0)
            return;
        
        string poolName = (string)dnaData["poolName"];

        // While insertion is still at partName's position, the dnaName template is reused without
        // moving siblingIndex, so the first part row then overwrites the partName template.
        if(siblingIndex == firstElement.GetSiblingIndex())
        {   
            dnaName.text = "       " + poolName;
        }
        else
        {
            Text nameText = Instantiate(dnaName, firstElement.parent);
            nameText.text = "       " + poolName;
            nameText.transform.SetSiblingIndex(siblingIndex);
            // Tracked so the next UpdateParts can destroy it.
            addedElements.Add(nameText.transform);
            ++siblingIndex;
        }

        // Equipped parts are listed by name in data order, and unequipped ones are counted and
        // added after them as "????" rows. For example, 4 parts with 1 equipped give one named row
        // and three "????" rows.
        int missingPartsCount = 0;
        foreach(Hashtable part in partsData){

            string itemName = (string)part["itemName"];
            string itemCode = (string)part["itemCode"];
            if(!partLibrary.partsEquipped.Contains(itemCode))
            {
                ++missingPartsCount;
            }
            else if(siblingIndex == firstElement.GetSiblingIndex())
            {
                partName.text =  "            • " + itemName;
                ++siblingIndex;
            }
            else
            {
                Text partText = Instantiate(partName, firstElement.parent);
                partText.text = "            • " + itemName;
                partText.transform.SetSiblingIndex(siblingIndex);
                addedElements.Add(partText.transform);
                ++siblingIndex;
            }
        }

        for(int i = 0; i < missingPartsCount; ++i)
        {
            if(siblingIndex == firstElement.GetSiblingIndex())
            {
                partName.text =  "            • ????";
                ++siblingIndex;
            }
            else
            {
                Text partText = Instantiate(partName, firstElement.parent);
                partText.text = "            • ????";
                partText.transform.SetSiblingIndex(siblingIndex);
                addedElements.Add(partText.transform);
                ++siblingIndex;
            }
        }
    }
}
