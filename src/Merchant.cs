/*
 * Opens the shop window for the activating player with this merchant's list of DNA codes. The UI
 * manager is cached during Initialization before the base setup runs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

public class Merchant : EvoButtonActivated {
	public List<string> dnaCodes;

    EvoUIManager uiManager;

    public override void Initialization()
    {
        uiManager = (EvoUIManager)GUIManager.Instance;

        base.Initialization();
    }

	public override void TriggerButtonAction()
	{
        uiManager.ShowShopWindow(player, dnaCodes);
        ZoneActivated();
    }

}
