using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the part shop's focused row in view. The rows stand in the content (mContent) in list order, so a row is
/// centred by scrolling to its place in the list: the first row at the top, the last at the bottom.
/// </summary>
public class ScrollRectEnsureVisible : MonoBehaviour
{
    public ScrollRect mScrollRect;
    public RectTransform mContent;

    protected List<PartShopButton> items = new List<PartShopButton>();

    public void RefreshItems(List<PartShopButton> items)
    {
        this.items = items;
    }

    public void CenterOnItem(RectTransform target)
    {
        int index = items.FindIndex(item => item.transform == target);
        // A single row is the whole list, shown from the top.
        mScrollRect.verticalNormalizedPosition = items.Count > 1 ? 1f - (float)index / (items.Count - 1) : 1f;
    }
}
