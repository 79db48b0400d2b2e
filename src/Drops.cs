using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pickups a boss leaves: its parts and food, popped out of the game's poolers where this object stands.
/// </summary>
public class Drops : MonoBehaviour
{
    public List<string> partCodes = new List<string>();
    public int foodCount;

    public void DropItems()
    {
        foreach (string partCode in partCodes)
        {
            EvoPartItem item = CGSingleton<EvoManager>.Instance.SpawnPartItem(transform.position);
            item.itemCode = partCode;
        }
        for (int i = 0; i < foodCount; i++)
        {
            CGSingleton<EvoManager>.Instance.SpawnFood(transform.position);
        }
    }
}
