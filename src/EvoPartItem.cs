/*
 * Grants a body part when activated. The part code is recorded, its data is built into the
 * player's body, the player is saved and a localized notification names the part. After that the
 * icon is hidden and the zone is marked used.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

public class EvoPartItem : EvoButtonActivated {
	public string itemCode;
	public GameObject partIcon;
	public AudioClip activationSfx;
	
	protected virtual void AddPart()
	{
        player.AddAcquiredPart(itemCode);

        var partData = CGSingleton<BodyPartFactory>.Instance.GetBodyPartData(itemCode);
        player.AddNewPart(partData);

        player.SavePlayer();

        var partName = PersistentSingleton<StringsFactory>.Instance.GetString(itemCode);
        var notifStr = PersistentSingleton<StringsFactory>.Instance.GetString("NOTIF_PART_ACQUIRED", partName);
        ((EvoUIManager)GUIManager.Instance).ShowNotif(notifStr);
    }
	
	public override void TriggerButtonAction()
	{
		if (!CheckNumberOfUses()) return;

		// play sfx
		if (activationSfx != null)
		{
			// A temporary object at the item's position carries the sound and is destroyed one
			// second after the clip's length.
			var sfxGameObj = new GameObject();
			sfxGameObj.transform.position = this.transform.position;
			PersistentSingleton<MoreMountains.CorgiEngine.SoundManager>.Instance.PlaySound(activationSfx, sfxGameObj.transform, false );
			Destroy(sfxGameObj, activationSfx.length + 1);
		}
		
		// add part
		AddPart();
		partIcon.SetActive(false);

		// clear player reference after adding part
		player = null;

		ZoneActivated();
	}
	
}
