/*
 * Replaces each listed label's text, used as a key, with its localized string at Start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StringLocalizer : MonoBehaviour
{
    public List<Text> labels;

    protected void Start()
    {
        foreach (Text label in labels)
        {
            label.text = StringsFactory.Instance.GetString(label.text);
        }
    }
}
