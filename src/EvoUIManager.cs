/*
 * Runs the game's windows, notifications and UI sounds on top of the kit's GUIManager. The evolve,
 * shop and wild-evolve windows all open through ShowSubWindow, which records one window and one
 * player, so HideSubWindowRoutine must run to bring the HUD and control back. The travel window is
 * the exception and skips that record. Notifications hide themselves through a single timed
 * function. Each Play…Sfx method plays a fixed clip through the SoundManager at this object's
 * transform.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's GUI manager: notifications, the windows (evolve, travel, wild evolve prompt, message box) and the UI sounds.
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

        // The previous hide timer is cancelled before a new one starts, so an older message's
        // timer cannot close this one early. For example, with notifDuration 2, a message at 0 s
        // and another at 1.5 s keep the window up until 3.5 s.
        CGSingleton<TimedFunctionManager>.Instance.RemoveFunction(hideNotifFunction);
        hideNotifFunction = new TimedFunction(delegate
        {
            notifWindow.SetActive(false);
        }, notifDuration);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(hideNotifFunction);
    }

    [Header("Windows")]
    public EvolveWindow evolveWindow;
    public TravelWindow travelWindow;
    public MessageBox messageBox;

    [Header("Sounds")]
    public AudioClip clickSfx;
    public AudioClip cancelSfx;
    public AudioClip confirmSfx;
    public AudioClip errorSfx;
    public AudioClip purchaseSfx;
    public AudioClip progressSfx;

    /// <summary>
    /// These hold the window and player from the last ShowSubWindow. There is only one record, so a
    /// second ShowSubWindow before closing replaces the first, and only the newer window is turned
    /// off later.
    /// </summary>
    protected GameObject subWindow;
    protected Player subWindowPlayer;

    /// <summary>
    /// The HUD goes and the player stands still while the window is open; HideSubWindowRoutine gives both back.
    /// </summary>
    protected void ShowSubWindow(GameObject window, Player player)
    {
        subWindow = window;
        subWindowPlayer = player;
        HUD.SetActive(false);
        player.Monster.StopMovement();
    }

    public void HideSubWindowRoutine()
    {
        // The null checks let this run with nothing recorded, such as on a second call, which then
        // only turns the HUD back on. The recorded player needs a CharacterPause, or the null from
        // GetComponent throws.
        if (subWindow != null)
        {
            subWindow.SetActive(false);
        }
        if (subWindowPlayer != null)
        {
            subWindowPlayer.GetComponent<CharacterPause>().UnPauseCharacter();
        }
        subWindow = null;
        subWindowPlayer = null;
        HUD.SetActive(true);
    }

    public void ShowEvolveWindow(Player player)
    {
        ShowSubWindow(evolveWindow.gameObject, player);
        evolveWindow.Show(player);
    }

    public void HideEvolveWindow()
    {
        // The window's own Hide runs first, then the shared routine deactivates the same object
        // and returns the HUD and control.
        evolveWindow.Hide();
        HideSubWindowRoutine();
    }

    /// <summary>
    /// The travel window closes itself (TravelWindow.HideWindow) or leaves the stage, so it keeps the HUD and control as
    /// they are.
    /// </summary>
    public void ShowTravelWindow(Player player)
    {
        travelWindow.ShowWindow(player);
    }

    /// <summary>
    /// postRoutine goes to the prompt unchanged; when it runs is left to WildEvolvePrompt.
    /// </summary>
    public void ShowWildEvolvePrompt(Player player, VoidDelegate postRoutine)
    {
        ShowSubWindow(wildEvolvePrompt.gameObject, player);
        wildEvolvePrompt.Setup(player, postRoutine);
    }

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

    public void PlayProgressSfx()
    {
        SoundManager.Instance.PlaySound(progressSfx, transform);
    }

    public ShopWindow shopWindow;
    public AudioClip pickupItemSfx;

    public void ShowShopWindow(Player player, List<string> dnaCodes)
    {
        ShowSubWindow(shopWindow.gameObject, player);
        shopWindow.Show(player, dnaCodes);
    }

    /// <summary>
    /// Unlike the other sounds, this one plays at the given transform instead of this manager's.
    /// </summary>
    public void PlayPickupItemSfx(Transform parent)
    {
        SoundManager.Instance.PlaySound(pickupItemSfx, parent);
    }

    [Header("Boss")]
    public BossEvoProgressBar bossHealthBar;

    public void ShowBossHealthBar(Boss boss)
    {
        bossHealthBar.SetBoss(boss);
        bossHealthBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// This only hides the bar; the boss it was given stays set until the next ShowBossHealthBar.
    /// </summary>
    public void HideBossHealthBar()
    {
        bossHealthBar.gameObject.SetActive(false);
    }
}
