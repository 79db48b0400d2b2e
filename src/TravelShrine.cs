/*
 * Opens the travel window for the activating player, plays the activation sound at the shrine and
 * marks the zone as activated.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

public class TravelShrine : EvoButtonActivated {
    
    public AudioClip activationSfx;

	public override void TriggerButtonAction()
	{
        ((EvoUIManager)GUIManager.Instance).ShowTravelWindow(player);

		// play sfx
		PersistentSingleton<SoundManager>.Instance.PlaySound(activationSfx, transform);

		ZoneActivated();
    }

}
