/*
 * Shows a value as a row of orb images, one per whole or partial unit, with a half sprite when the
 * remainder for an orb is at most 0.5.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class FillSlots : MonoBehaviour
{
    public Sprite fullBlock;
	public Sprite halfBlock;
	public List<Image> orbs;
    public Color orbColor;
	/// <summary>
	/// Number of orbs lit by the last Fill call.
	/// </summary>
	private int count;
	public int Count{
		get { return count; }
	}

    public void Fill(float val, bool showEmpty)
    { 
		// Example: val 2.3 with 5 orbs gives count 3. Orbs 0 and 1 are full (val 2.3, then 1.3),
		// orb 2 is half (val 0.3), and orbs 3 and 4 are cleared or hidden. Values of 0 or less
		// light no orbs.
		int countCeil = Mathf.CeilToInt(val);
		count = 0;
        if (countCeil > count)
        {
            count = (countCeil < orbs.Count) ? countCeil : orbs.Count;
        }
        for (int i = 0; i < count; ++i)
        {
			orbs[i].sprite = (val > 0.5f) ? fullBlock : halfBlock;
            orbs[i].color = orbColor;
			orbs[i].gameObject.SetActive(true);
			val--;
        }

        for (int i = count; i < orbs.Count; ++i)
        {
            if (showEmpty) orbs[i].color = Color.clear;
            else orbs[i].gameObject.SetActive(false);
        }
    }
}
