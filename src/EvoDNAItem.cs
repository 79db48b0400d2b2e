/*
 * A DNA shrine that gives its DNA to the player once. Start hides the shrine, its icon and its
 * ambient sound when the save already lists the code. Use adds the DNA and new parts, saves the
 * player, shows a notification and hides the shrine's children.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class EvoDNAItem : EvoButtonActivated
{
    public string dnaCode;
    public GameObject DNAIcon;
    public AudioClip activationSfx;
    public AudioSource shrineAmbient;

    protected virtual void Start()
    {
        if (CGSingleton<SaveManager>.Instance.saveData.dnaList.Contains(dnaCode))
        {
            gameObject.SetActive(false);
            DNAIcon.SetActive(false);
            RemoveAmbient();
        }
    }

    protected void RemoveAmbient()
    {
        if (shrineAmbient != null)
        {
            shrineAmbient.Stop();
            // Stop halts playback, then Destroy removes the AudioSource component, not its
            // GameObject.
            Destroy(shrineAmbient);
        }
    }

    protected virtual void AddDna()
    {
        player.AddDna(dnaCode);
        player.AddNewParts(dnaCode);
        player.SavePlayer();

        EvoUIManager uiManager = (EvoUIManager)GUIManager.Instance;

        var dnaName = StringsFactory.Instance.GetString(dnaCode);
        string message = StringsFactory.Instance.GetString("NOTIF_DNA_ACQUIRED", new string[] { dnaName });
        uiManager.ShowNotif(message);
        uiManager.PlayPickupItemSfx(transform);
    }

    public override void TriggerButtonAction()
    {
        if (!CheckNumberOfUses())
        {
            return;
        }

        if (activationSfx != null)
        {
            PersistentSingleton<SoundManager>.Instance.PlaySound(activationSfx, transform.parent, false, 1f, true);
        }

        AddDna();
        RemoveAmbient();

        DNAIcon.SetActive(false);

        // Hide children
        foreach (Transform child in transform)
        {
            child.gameObject.SetActive(false);
        }

        // Forgetting the player here leaves the shrine with no Player reference once it has been
        // used.
        player = null;

        ZoneActivated();
    }
}
