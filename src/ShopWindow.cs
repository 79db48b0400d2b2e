/*
 * A DNA shop panel with one button per offered code. Show copies the codes, stores the player and
 * calls Init. Init fills each button from DNAFactory data, hides buttons for DNA the player owns,
 * and disables them all when points are below 50. BuyDNA charges, adds, saves and refreshes
 * through Init.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopWindow : MonoBehaviour
{
    public List<Button> buttons;

    List<string> dnaCodes;
    Player player;
    const int DNA_COST = 50;

    public void Init()
    {
        // Button i shows dnaCodes[i], so buttons must hold at least as many entries as the list
        // passed to Show.
        for (var i = 0; i < dnaCodes.Count; i++)
        {
            var dnaData = CGSingleton<DNAFactory>.Instance.GetDNAData(dnaCodes[i]);
            
            var displayName = buttons[i].transform.Find("DNAName").GetComponent<Text>();
            displayName.text = (string)dnaData["poolName"];

            var price = buttons[i].transform.Find("Cost").GetComponent<Text>();
            // The cost label shows current points over the cost, for example 30/50.
            price.text = player.evolvePoints.ToString() + "/" + DNA_COST.ToString();

            buttons[i].gameObject.SetActive(true);
            buttons[i].interactable = true;
            if (player.dnaList.Contains((string)dnaData["poolCode"]))
            {
                buttons[i].gameObject.SetActive(false);
            }

            if (player.evolvePoints < DNA_COST)
            {
                buttons[i].interactable = false;
            }
        }

        // Just disable unused slots
        for (var i = dnaCodes.Count; i < buttons.Count; i++)
        {
            buttons[i].gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        player = null;
        gameObject.SetActive(false);
    }

    public void Show(Player player, List<string> dnaCodes)
    {
        this.dnaCodes = new List<string>();
        for (var i = 0; i < dnaCodes.Count; i++)
        {
            this.dnaCodes.Add(dnaCodes[i]);
        }

        this.player = player;

        gameObject.SetActive(true);

        Init();
    }

    public void BuyDNA(int index)
    {
        player.SubtractEvoPoint(DNA_COST);
        player.AddDna(dnaCodes[index]);
        player.SavePlayer();
        Init();
    }
}
