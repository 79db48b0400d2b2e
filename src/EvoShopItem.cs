/*
 * Shows one shop offer read from ShopUIManager by index. On activation it asks that manager's
 * message box to confirm the purchase if the player has enough evolvePoints; otherwise only an
 * error sound plays. While the prompt shows, the labels grey out for an offer the player can't
 * afford.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

public class EvoShopItem : EvoButtonActivated
{
	public int index;
	public Text costText;
	public Text nameText;
	protected ShopUIManager shopUI;
	protected Hashtable dna;
	protected int cost;
	protected Color nameColor;
	protected Color costColor;
	
	public virtual void Start()
	{
		shopUI = GameObject.FindGameObjectWithTag("ShopUI").GetComponent<ShopUIManager>();
		dna = shopUI.GetDna(index);
		// No data for this index hides the item, leaving cost and the cached colours unset.
		if (dna == null)
		{
			gameObject.SetActive(false);
			return;
		}
		cost = (int)dna["shopPrice"];
		nameText.text = (string)dna["poolName"];
		costText.text = cost.ToString();
		// The inspector colours are cached here so ShowPrompt can restore them after greying.
		nameColor = nameText.color;
		costColor = costText.color;
	}
	
	public override void TriggerButtonAction()
	{
		if (!CheckNumberOfUses()) return;

		if (player.evolvePoints < cost)
		{
			((EvoUIManager)GUIManager.Instance).PlayErrorSfx();
			return;
		}

		// show msg box
		PromptGameobjectOverride.SetActive(false);
		var promptStrings = new List<string>();
		promptStrings.Add("Buy <b>"+(string)dna["poolName"]+"</b> for");
		promptStrings.Add(cost.ToString());
		shopUI.ShowMessageBox(this, promptStrings);

		ZoneActivated();
	}

	public override void ShowPrompt()
	{
		if (player.evolvePoints < cost)
		{
			// Greys out the labels when the player can't afford the item; otherwise they get their
			// own colours back.
			nameText.color = new Color32(0x5E, 0x5E,0x5E,0xFF);
			costText.color = new Color32(0x5E, 0x5E,0x5E,0xFF);
		}
		else
		{
			nameText.color = nameColor;
			costText.color = costColor;
		}

		base.ShowPrompt();
	}


}
