/*
 * Opens the evolve window for the activating player and marks the zone as activated; the UI
 * manager is cached during Initialization.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

public class Shrine : EvoButtonActivated {

    EvoUIManager uiManager;

    public override void Initialization()
    {
        uiManager = (EvoUIManager)GUIManager.Instance;

        base.Initialization();
    }


    public override void TriggerButtonAction()
    {
        uiManager.ShowEvolveWindow(player);
        ZoneActivated();
    }

}
