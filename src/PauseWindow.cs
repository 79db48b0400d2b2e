using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.MMInterface;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// Upon pause and unpause, this script is responsible for showing and destroying the Pause Panel.
public class PauseWindow : MonoBehaviour
{

    public float fadeDuration = 1.5f;

    // References to the pause panel and its child windows.
    public EvolvePausePanel evolvePanel;
    public StatPausePanel statPanel;
    public SettingsPanel settingsPanel;
    public GameObject exitPanel;

    // References to the labels inside the pause panel
    public Text menuLabel;
    public Text msgConfirmText;
    public Text exitYesLabel;
    public Text exitNoLabel;

    // Left navigation buttons
    public Button evolveButton;
    public Button statButton;
    public Button settingsButton;
    public Button exitButton;
    public Button confirmExitButton;
    public Slider soundSlider;

    // Color of the highlighted / dehighlighted buttons.
    public Color normalColor;
    public Color highlightColor;

    [Header("Camera Sequence")]
    public float targetOrthoSize = 5.0f;
    public float sequenceDuration = 1.0f;
    public float cameraXOffset = -4.0f;
    public float cameraYOffset = 2.0f;

    // Flags to see whether the navigation button is being currently navigated with joystick controls or not.
    protected bool navButtonSelected = true;

    // Information about the player in which the HUD needs to be updated with.
    protected Player player;

    // Details about the index of the button, which timer the controller input to make sure it isnt registered too fast, and the selected index of the navigation buttons.
    protected int index;
    protected CountdownTimer inputTimer;
    protected GameObject selectedObject;
    protected GameObject prevSelectedObject;

    // Buttons for input regulagtion
    protected MMInput.IMButton pauseButton;
    protected MMInput.IMButton cancelButton;
    protected bool prevControllerEnabled;

    /// <summary>
    /// Scene name loaded by LoadTitleScreen after the fade.
    /// </summary>
    protected string TITLE_SCENE_NAME = "TitleScreen";
    protected bool started = false;
    protected float INPUT_TIME = 0.5f;

    // Use this for initialization
    protected void Start()
    {
        menuLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_MENU");
        msgConfirmText.text = PersistentSingleton<StringsFactory>.Instance.GetString("PAUSE_EXIT_CONFIRM_MSG");
        exitYesLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("UI_YES");
        exitNoLabel.text = PersistentSingleton<StringsFactory>.Instance.GetString("UI_NO");
        // The player is looked up once; OnEnable runs before Start, so its earlier ZoomInToPlayer
        // returns early while player is null.
        player = FindObjectOfType<Player>();
        evolvePanel.evoPointsValue.text = player.evolvePoints.ToString("N0");
        pauseButton = InputManager.Instance.PauseButton;
        cancelButton = InputManager.Instance.CancelWindowButton;
        // Start zooms in itself because the first OnEnable came before player was found.
        ZoomInToPlayer();
        PreliminaryDisplay();
        // From now on each OnEnable resets the display to the evolve panel.
        started = true;
    }

    public void PreliminaryDisplay()
    {
        ShowEvolvePanel();
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(evolveButton.gameObject);
    }

    // Show the evolve panel when the evolve button is clicked
    public void OnEvolveButtonClicked()
    {
        PlayClickSfx();
        ShowEvolvePanel();
    }

    // Show the stat panel when the stat button is clicked
    public void OnStatButtonClicked()
    {
        PlayClickSfx();
        ShowStatPanel();
    }

    // Show the setting panel when the setting button is clicked
    public void OnSettingButtonClicked()
    {
        PlayClickSfx();
        ShowSettingPanel();
    }

    // Show the exit panel when the exit button is clicked
    public void OnExitButtonClicked()
    {
        PlayClickSfx();
        ShowExitPanel();
    }

    // Allows shortcut keys to close the entire panel
    public void Update()
    {
        // Pause and Cancel both close the whole menu, but only while no part-shop or instructions
        // sub-window is open, so those can handle the key themselves.
        if (pauseButton.State.CurrentState == MMInput.ButtonStates.ButtonDown || cancelButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
        {
            if (GameManager.Instance.Paused && !evolvePanel.partShop.gameObject.activeSelf && !settingsPanel.instructionsPanel.activeSelf)
            {
                ((EvoUIManager)GUIManager.Instance).PlayCancelSfx();
                // Sends the engine UnPause event rather than turning this object off directly.
                MMEventManager.TriggerEvent(new CorgiEngineEvent(CorgiEngineEventTypes.UnPause));
                if (pauseButton.State.CurrentState == MMInput.ButtonStates.ButtonDown)
                {
                    // The press is spent here, or the player's pause ability, which has the input back within this
                    // frame, pauses again.
                    pauseButton.State.ChangeState(MMInput.ButtonStates.ButtonPressed);
                }
            }
        }
    }

    // Instantly closes the menu
    public void ForceHide()
    {
        evolvePanel.partShop.gameObject.SetActive(false);
        settingsPanel.instructionsPanel.SetActive(false);
        MMEventManager.TriggerEvent(new CorgiEngineEvent(CorgiEngineEventTypes.UnPause));
    }

    // Observes when the currently selected navigation button has changed.
    public void OnButtonNavigated()
    {
        GameObject current = EventSystem.current.currentSelectedGameObject;
        if (current == evolveButton.gameObject) { ShowEvolvePanel(); PlayClickSfx(); }
        else if (current == statButton.gameObject) { ShowStatPanel(); PlayClickSfx(); }
        else if (current == settingsButton.gameObject) { ShowSettingPanel(); PlayClickSfx(); }
        else if (current == exitButton.gameObject) { ShowExitPanel(); PlayClickSfx(); }
        else { navButtonSelected = false; }
    }

    // Play the window-open sfx
    public void PlayClickSfx()
    {
        ((EvoUIManager)GUIManager.Instance).PlayClickSfx();
    }

    // Shifts the camera to focus on the player.
    public void ZoomInToPlayer()
    {
        if (player == null) { return; }

        // Update the camera to move to the player
        statPanel.UpdateStats(player, false);
        // Saved so ZoomOutFromPlayer can put the camera controller back in the same state.
        prevControllerEnabled = CGSingleton<CameraSequencer>.Instance.ControllerEnabled;
        // The camera target is offset from the player, by default 4 left and 2 up, moving the
        // player to one side of the frame.
        CGSingleton<CameraSequencer>.Instance.LockToPos((Vector2)player.transform.position + new Vector2(cameraXOffset, cameraYOffset), targetOrthoSize, sequenceDuration);
        player.Monster.StopMovement();
        // Removes player control while the menu is open; ZoomOutFromPlayer undoes this.
        player.UnmarkAsPlayer();
        GUIManager.Instance.HUD.SetActive(false);
    }

    // Shifts the camera to hover back at the player.
    public void ZoomOutFromPlayer()
    {
        if (player == null) { return; }
        // Zooming back out takes half as long as zooming in, e.g. 0.5 s for a 1 s sequence.
        CGSingleton<CameraSequencer>.Instance.Revert(sequenceDuration / 2f, prevControllerEnabled);
        player.MarkAsPlayer();
        player.Monster.PauseRef.UnPauseCharacter();
        GUIManager.Instance.HUD.SetActive(true);
    }

    // Change the color pallete of the given button to a highlight, or no highlight mode.
    public void HighlightButton(Button button)
    {
        ColorBlock block = button.colors;
        block.normalColor = highlightColor;
        button.colors = block;
    }
    public void UnhighlightButton(Button button)
    {
        ColorBlock block = button.colors;
        block.normalColor = normalColor;
        button.colors = block;
    }

    // Functionality of the actual panel, such as enabling and disabling corresponding panels on the pause window
    public void ShowEvolvePanel()
    {
        // Only this panel is rebuilt each time it is shown, so it always shows the player's
        // current parts.
        evolvePanel.Init(player);
        HighlightButton(evolveButton);
        UnhighlightButton(statButton);
        UnhighlightButton(settingsButton);
        UnhighlightButton(exitButton);

        statPanel.gameObject.SetActive(false);
        settingsPanel.gameObject.SetActive(false);
        exitPanel.SetActive(false);
        evolvePanel.gameObject.SetActive(true);

        // Tab order 0 to 3 is evolve, stats, settings, exit, matching the Show methods below.
        index = 0;
        selectedObject = evolveButton.gameObject;
    }
    public void ShowStatPanel()
    {
        statPanel.UpdateStats(player, false);
        UnhighlightButton(evolveButton);
        HighlightButton(statButton);
        UnhighlightButton(settingsButton);
        UnhighlightButton(exitButton);

        evolvePanel.gameObject.SetActive(false);
        settingsPanel.gameObject.SetActive(false);
        exitPanel.SetActive(false);
        statPanel.gameObject.SetActive(true);

        index = 1;
        selectedObject = statButton.gameObject;
    }
    public void ShowSettingPanel()
    {
        UnhighlightButton(evolveButton);
        UnhighlightButton(statButton);
        HighlightButton(settingsButton);
        UnhighlightButton(exitButton);

        statPanel.gameObject.SetActive(false);
        evolvePanel.gameObject.SetActive(false);
        exitPanel.SetActive(false);
        settingsPanel.gameObject.SetActive(true);

        index = 2;
        selectedObject = settingsButton.gameObject;
    }
    public void ShowExitPanel()
    {
        UnhighlightButton(statButton);
        UnhighlightButton(evolveButton);
        UnhighlightButton(settingsButton);
        HighlightButton(exitButton);

        statPanel.gameObject.SetActive(false);
        evolvePanel.gameObject.SetActive(false);
        settingsPanel.gameObject.SetActive(false);
        exitPanel.SetActive(true);

        index = 3;
        selectedObject = exitButton.gameObject;
    }
    public void LoadTitleScreen()
    {
        // Data is saved before the fade and scene load, so progress is kept when leaving to the
        // title screen.
        CGSingleton<SaveManager>.Instance.WriteData();
        Unpause();
        MMEventManager.TriggerEvent(new MMFadeInEvent(fadeDuration));
        // Runs after the fade ends; all tweens are killed first so none can act on objects
        // destroyed by the scene change.
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate () { DOTween.KillAll(false); LoadingSceneManager.LoadScene(TITLE_SCENE_NAME); }, fadeDuration));
        ((EvoUIManager)GUIManager.Instance).PlayConfirmSfx();
    }
    public void Unpause()
    {
        // Sends the engine's Pause event.
        MMEventManager.TriggerEvent(new CorgiEngineEvent(CorgiEngineEventTypes.Pause));
    }
    public void OnUnpauseButtonClicked()
    {
        ((EvoUIManager)GUIManager.Instance).PlayCancelSfx();
        Unpause();
    }

    protected void OnEnable()
    {
        ZoomInToPlayer();
        PlayClickSfx();
        // Brings back the selection saved by OnDisable, used only once and then cleared.
        if (prevSelectedObject != null)
        {
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(prevSelectedObject);
            prevSelectedObject = null;
        }
        if (player != null)
        {
            evolvePanel.evoPointsValue.text = player.evolvePoints.ToString("N0");
            evolvePanel.UpdateAllNewIndicators();
        }
        if (started)
        {
            // Skipped on the first enable because Start also calls PreliminaryDisplay.
            PreliminaryDisplay();
        }
    }
    protected void OnDisable()
    {
        // Keeps the active nav button so it can be selected again when the menu reopens.
        prevSelectedObject = selectedObject;
        selectedObject = null;
        navButtonSelected = true;
        ZoomOutFromPlayer();
    }
}
