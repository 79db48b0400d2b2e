/*
 * Lets the player pick one of four languages from toggles opened over the title screen. Start sets
 * each toggle from the current language, wires its change event to SetLanguage, and only then sets
 * started, so the toggle changes made during setup do not switch the language. Choosing a language
 * reloads the strings, refreshes the title screen and closes the panel. Escape or Cancel close it
 * without a change, and focus always goes back to the title screen's language button.
 */
using UnityEngine;
using MoreMountains.Tools;
using UnityEngine.UI;

using UnityEngine.EventSystems;
using UnityEngine.Events;

public class LanguagePanel : MonoBehaviour
{
    public TitleScreen titleScreen;
    public Toggle englishButton;
    public Toggle frenchButton;
    public Toggle germanButton;
    public Toggle russianButton;

    /// <summary>
    /// Becomes true only at the end of Start; SetLanguage ignores toggle events until then.
    /// </summary>
    protected bool started;

    protected void Start()
    {
        // NOTE: Attach SetLanguage to onValueChange event of the toggles
        englishButton.isOn = (StringsFactory.currentLanguage == SystemLanguage.English);
        englishButton.onValueChanged.AddListener((bool changed) => { SetLanguage(englishButton); });

        frenchButton.isOn = (StringsFactory.currentLanguage == SystemLanguage.French);
        frenchButton.onValueChanged.AddListener((bool changed) => { SetLanguage(frenchButton); });
        
        germanButton.isOn = (StringsFactory.currentLanguage == SystemLanguage.German);
        germanButton.onValueChanged.AddListener((bool changed) => { SetLanguage(germanButton); });
        
        russianButton.isOn = (StringsFactory.currentLanguage == SystemLanguage.Russian);
        russianButton.onValueChanged.AddListener((bool changed) => { SetLanguage(russianButton); });

        SelectOn();
        started = true;
    }

    protected void Update()
    { 
        // GetKey is true on every frame the key is held. Closing deactivates the object, which
        // stops Update after the first such frame.
        if(Input.GetKey(KeyCode.Escape))
        {
            ClosePanel();
            return;
        }

        if(Input.GetButtonDown("Cancel"))
        {
            ClosePanel();
            return;
        }
    }

    public void SetLanguage(Toggle changed)
    {
        // Always do language swap after start codes are complete
        if(!started || !changed.isOn) return;

        // The language comes from whichever toggle is on, checked in the order English, French,
        // German, Russian, not from the changed argument.
        if(englishButton.isOn)
        {
            StringsFactory.currentLanguage = SystemLanguage.English;
        }
        else if(frenchButton.isOn)
        {
            StringsFactory.currentLanguage = SystemLanguage.French;
        }
        else if(germanButton.isOn)
        {
            StringsFactory.currentLanguage = SystemLanguage.German;
        }
        else if(russianButton.isOn)
        {
            StringsFactory.currentLanguage = SystemLanguage.Russian;
        }
        
        // Strings are reloaded before the title screen reads them.
        PersistentSingleton<StringsFactory>.Instance.InitStrings();
        titleScreen.UpdateStrings();
        ClosePanel();
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(titleScreen.languageButton.gameObject);
    }

    /// <summary>
    /// Focuses the checked toggle. If no toggle is on, the selection is left as it is.
    /// </summary>
    protected void SelectOn()
    {
        // Always re-select to fix flickering of highlight color when onselect
        if(englishButton.isOn)
        {
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(englishButton.gameObject);
        }
        else if(frenchButton.isOn)
        {
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(frenchButton.gameObject);
        }
        else if(germanButton.isOn)
        {
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(germanButton.gameObject);
        }
		else if(russianButton.isOn)
        {
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(russianButton.gameObject);
        }
    }

    protected void OnEnable()
    {
        // Runs each time the panel is reopened, so focus starts on the current language.
        SelectOn();
    }
}
