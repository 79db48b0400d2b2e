/*
 * Fills the settings labels with localized strings and sets the volume sliders from SoundManager
 * on Start. Each slider change is pushed to SoundManager and saved straight away.
 * ShowControlsPanel and HideControlsPanel open and close the instructions overlay and its close
 * button, and Update also closes the overlay on Escape, Tab or Cancel. PauseWindow reads
 * instructionsPanel to decide whether pause or cancel may unpause the game.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SettingsPanel : MonoBehaviour
{
    // Main setting panel labels in the left pane
    public Text titleLabel;
    public Text resolutionLabel;
    public Text windowedLabel;
    public Text musicLabel;
    public Text soundLabel;
    public Slider soundSlider;
    public Slider musicSlider;
    public Text controlButtonLabel;
    public Button controlButton;
    public Button closeControlsButton;

    // Right panel labels
    public GameObject instructionsPanel;

    protected void Start()
    {
        titleLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_SETTINGS_TITLE");
        resolutionLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_SETTINGS_RESOLUTION");
        windowedLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_SETTINGS_WINDOWED");
        musicLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_SETTINGS_MUSIC");
        soundLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_SETTINGS_SOUND");
        controlButtonLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("INSTRUCTION_TITLE");
        // Sets the sliders from the current volumes so they match the stored levels when the panel
        // first opens.
        soundSlider.value = MoreMountains.CorgiEngine.SoundManager.Instance.SfxVolume;
        musicSlider.value = MoreMountains.CorgiEngine.SoundManager.Instance.MusicVolume;
    }

    // Allow the controller to exit the control pane
    protected void Update()
    {
        // GetKey and GetButton stay true for as long as the key is held, so this calls
        // HideControlsPanel on many frames in a row; its activeSelf guard makes every call after
        // the first do nothing.
        if (instructionsPanel.activeSelf)
        {
            if (Input.GetKey(KeyCode.Escape)) { HideControlsPanel(); return; }
            if (Input.GetKey(KeyCode.Tab)) { HideControlsPanel(); return; }
            if (Input.GetButton("Cancel")) { HideControlsPanel(); }
        }
    }

    // Set the sound volume to the slider value
    public void AdjustSoundVolume()
    {
        MoreMountains.CorgiEngine.SoundManager.Instance.AdjustSfxVolume(soundSlider.value);
        // Saves on every slider change, so the volume is kept even if the game quits while paused.
        CGSingleton<SaveManager>.Instance.SaveSoundData();
    }
    public void AdjustMusicVolume()
    {
        MoreMountains.CorgiEngine.SoundManager.Instance.AdjustMusicVolume(musicSlider.value);
        CGSingleton<SaveManager>.Instance.SaveSoundData();
    }

    // Show the controls panel upon Button CLick
    public void ShowControlsPanel()
    {
        ((EvoUIManager)GUIManager.Instance).PlayClickSfx();
        // Clears the selection so no settings button behind the overlay stays selected.
        EventSystem.current.SetSelectedGameObject(null);
        instructionsPanel.SetActive(true);
        closeControlsButton.gameObject.SetActive(true);
    }
    public void HideControlsPanel()
    {
        // This guard also means the cancel sound plays once per close, not once per frame.
        if (instructionsPanel.activeSelf)
        {
            ((EvoUIManager)GUIManager.Instance).PlayCancelSfx();
            closeControlsButton.gameObject.SetActive(false);
            instructionsPanel.SetActive(false);
            EventSystem.current.SetSelectedGameObject(null);
            // Moves focus back to the button that opened the overlay, so controller navigation
            // starts again from there.
            EventSystem.current.SetSelectedGameObject(controlButton.gameObject);
        }
    }
}
