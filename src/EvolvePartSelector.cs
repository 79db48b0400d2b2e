/*
 * Lets the player cycle through the DNA codes they own that provide a part of this selector's
 * type, showing each one's name, evolve cost and icon. Init builds the option list and picks the
 * equipped part's code on the first call; NextChoice and PrevChoice wrap around that list and
 * redraw, and SelectedDnaCode and GetDnaData read the current choice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class EvolvePartSelector : MonoBehaviour
{
    public Text partLabel;
    public Text dnaNameLabel;
    public Text dnaCostLabel;
    public BodyPartType type;
    public Color normalColor;
    public Color highlightedColor;
    public Button button;
    public GameObject dnaIcon;

    private int dnaSelectedIndex = -1;
    private List<string> dnaOptions;

    public void Init(Player player, BodyPartSlot slot)
    {
        dnaOptions = new List<string>();
        foreach (string dnaCode in player.dnaList)
        {
            if (DNAFactory.Instance.GetBodyPart(dnaCode, type) != null)
            {
                dnaOptions.Add(dnaCode);
            }
        }
        // Only the first Init picks the equipped part; later calls keep the last choice, which
        // must still fit the rebuilt list.
        if (dnaSelectedIndex == -1)
        {
            dnaSelectedIndex = dnaOptions.IndexOf(player.Monster.parts[slot].dnaCode);
        }
        UpdatePartDisplay();
    }

    public void UpdatePartDisplay()
    {
        partLabel.text = type.ToString();
        Hashtable data = DNAFactory.Instance.GetDNAData(dnaOptions[dnaSelectedIndex]);
        dnaNameLabel.text = (string)data["poolName"];
        dnaCostLabel.text = ((int)data["evolveCost"]).ToString();
        // The old icon is destroyed before the new one is made under the button, so only one
        // shows.
        Destroy(dnaIcon);
        dnaIcon = Instantiate((GameObject)data["icon"], button.transform);
    }

    public Hashtable GetDnaData()
    {
        return DNAFactory.Instance.GetDNAData(dnaOptions[dnaSelectedIndex]);
    }

    public void NextChoice()
    {
        int nextIndex = dnaSelectedIndex + 1;
        // Wraps at the ends: with 3 options, index 2 goes to 0, and PrevChoice takes 0 to 2.
        if (nextIndex >= dnaOptions.Count)
        {
            nextIndex = 0;
        }
        dnaSelectedIndex = nextIndex;
        UpdatePartDisplay();
    }

    public void PrevChoice()
    {
        int prevIndex = (dnaSelectedIndex - 1);
        if (prevIndex < 0)
        {
            prevIndex = dnaOptions.Count - 1;
        }
        dnaSelectedIndex = prevIndex;
        UpdatePartDisplay();
    }

    public string SelectedDnaCode
    {
        get
        {
            return dnaOptions[dnaSelectedIndex];
        }
    }

    public void Highlight()
    {
        // ColorBlock is a struct, so it is copied, changed and assigned back for the button to
        // pick it up.
        ColorBlock colorBlock = button.colors;
        colorBlock.normalColor = highlightedColor;
        button.colors = colorBlock;
    }

    public void Unhighlight()
    {
        ColorBlock colorBlock = button.colors;
        colorBlock.normalColor = normalColor;
        button.colors = colorBlock;
    }
}
