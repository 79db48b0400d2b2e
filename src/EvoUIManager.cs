using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's GUI manager: notifications and the wild evolve prompt.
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
}
