using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's GUI manager: notifications, the wild evolve prompt and the menus' sounds.
/// </summary>
public class EvoUIManager : GUIManager
{
    public WildEvolvePrompt wildEvolvePrompt;

    [Header("Notification")]
    public GameObject notifWindow;
    public Text notifText;
    public float notifDuration = 2f;

    protected TimedFunction hideNotifFunction;

    /// <summary>
    /// Shows the message for notifDuration seconds; a new message restarts the time.
    /// </summary>
    public void ShowNotif(string message)
    {
        notifText.text = message;
        notifWindow.SetActive(true);

        CGSingleton<TimedFunctionManager>.Instance.RemoveFunction(hideNotifFunction);
        hideNotifFunction = new TimedFunction(delegate
        {
            notifWindow.SetActive(false);
        }, notifDuration);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(hideNotifFunction);
    }

    [Header("Sounds")]
    public AudioClip clickSfx;
    public AudioClip cancelSfx;
    public AudioClip confirmSfx;
    public AudioClip errorSfx;
    public AudioClip purchaseSfx;

    public void PlayClickSfx()
    {
        SoundManager.Instance.PlaySound(clickSfx, transform);
    }

    public void PlayCancelSfx()
    {
        SoundManager.Instance.PlaySound(cancelSfx, transform);
    }

    public void PlayConfirmSfx()
    {
        SoundManager.Instance.PlaySound(confirmSfx, transform);
    }

    public void PlayErrorSfx()
    {
        SoundManager.Instance.PlaySound(errorSfx, transform);
    }

    public void PlayPurchaseSfx()
    {
        SoundManager.Instance.PlaySound(purchaseSfx, transform);
    }
}
