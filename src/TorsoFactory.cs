/*
 * Loads torso definitions from the CSV resource "InputFiles/TorsoParts" into a dictionary keyed by
 * item code, with each row stored as a Hashtable. Init must run before any lookup, because
 * torsoList is only created there. Optional trailing column pairs become three parallel
 * restriction lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using CsvHandler;
using UnityEngine;

/// <summary>
/// Torso List.
/// KEYS:
/// - "itemCode"
/// - "itemName"
/// - "skeletonData"
/// - "size"
/// - "pedalType"
/// - "slotSize"
/// - "typeRestrictions" (optional) - (List of BodyPartType)
/// - "slotSizeRestrictions" (optional) - (List of int)
/// - "compareRestrictions" (optional) - (List of CompareType)
/// </summary>
public class TorsoFactory : CGSingleton<TorsoFactory> {
	public Dictionary<string, Hashtable> torsoList;
    
    public void Init() {
        //CSV reader
        ParseTorsoList();
    }
    
    private void ParseTorsoList() {
        torsoList = new Dictionary<string, Hashtable>();
        
        //read through csv file
        CsvAssetReader reader = new CsvAssetReader( (Resources.Load("InputFiles/TorsoParts") as TextAsset).text );
		CsvRow rowData = new CsvRow();
        
        // The first row read is always treated as the header. After that, rows with a blank first
        // cell are skipped.
        bool isHeader = true;
		bool noData = true;
		while (reader.ReadRow(rowData)) {
			
            //header
			if (isHeader) {
				isHeader = false;
				continue;
			}
			
            //empty line
			if (String.IsNullOrEmpty(rowData[0].Trim())) {
				continue;
			}
			
            Hashtable ht = new Hashtable();
			ht.Add("itemCode", rowData[0]);
			ht.Add("itemName", rowData[1]);
			ht.Add("skeletonData", rowData[2]);
			// Enum.Parse and int.Parse throw on unknown names or non-numeric text, which aborts
			// the whole parse.
			ht.Add("size", Enum.Parse(typeof(BodyPartSize), rowData[3]));
			ht.Add("pedalType", Enum.Parse(typeof(BodyPartPedalType), rowData[4]));
			ht.Add("slotSize", int.Parse(rowData[5]));
			
            //restrictions if any
			if (rowData.Count > 6) {
				List<BodyPartType> typeRestrictions = new List<BodyPartType>();
				List<int> slotSizeRestrictions = new List<int>();
				List<CompareType> compareRestrictions = new List<CompareType>();

				// Restrictions come in (type, slotSize) column pairs from column 6 on; a last
				// column without its pair is ignored.
				for (int i = 6; i + 1 < rowData.Count; i += 2) {
					string tmpBodyTypeRestriction = rowData[i];
					string tmpSlotSizeRestriction = rowData[i + 1];

                    //no restrictions
					if (String.IsNullOrEmpty(tmpBodyTypeRestriction) || String.IsNullOrEmpty(tmpSlotSizeRestriction)) {
						continue;
					}

					BodyPartType tmpType = (BodyPartType)Enum.Parse(typeof(BodyPartType), rowData[i]);
					typeRestrictions.Add(tmpType);

					// A suffix chooses the comparison: "2+" means GREATER_THAN_OR_EQUAL, "2-"
					// means LESS_THAN_OR_EQUAL, and a plain "2" means EQUAL.
					if (tmpSlotSizeRestriction.EndsWith("+")) {
						compareRestrictions.Add(CompareType.GREATER_THAN_OR_EQUAL);
					}
					else if (tmpSlotSizeRestriction.EndsWith("-")) {
						compareRestrictions.Add(CompareType.LESS_THAN_OR_EQUAL);
					}
					else {
						compareRestrictions.Add(CompareType.EQUAL);
					}

					// Everything except digits, spaces and underscores is stripped, so "3+" parses
					// as 3.
					int tmpSlotSize = int.Parse(Regex.Replace(tmpSlotSizeRestriction, "[^0-9 _]",""));
					slotSizeRestrictions.Add(tmpSlotSize);
				}
			
				ht.Add("typeRestrictions", typeRestrictions);
				ht.Add("slotSizeRestrictions", slotSizeRestrictions);
				ht.Add("compareRestrictions", compareRestrictions);
            }
			
            // Dictionary.Add throws on a duplicate item code.
            torsoList.Add(rowData[0], ht);
            noData = false;
        }
        
        //check keys
		if (noData) {
            Debug.LogError("No data read for ParseTorsoList! Please check the file 'InputFiles/TorsoParts'.");
        }   
    }

    public Hashtable GetTorsoData(string itemCode){
        if(!torsoList.ContainsKey(itemCode)){
            // Unknown codes return null instead of throwing.
            return null;
        }

        return torsoList[itemCode];
    }

	/// <summary>
	/// All entries are scanned, so this returns whichever matching torso is enumerated last, or
	/// null if none match.
	/// </summary>
	public Hashtable GetTorsoDataBySize(BodyPartSize size) {
		Hashtable tmpHt = null;
		foreach (KeyValuePair<string, Hashtable> item in torsoList) {
			if ((BodyPartSize) item.Value["size"] == size) {
				tmpHt = item.Value;	
			}
		}

		return tmpHt;
	}
}
