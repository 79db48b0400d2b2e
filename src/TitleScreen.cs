using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The game's start: a new game, continue (shown when a save exists) and the language panel. The saved language is made
/// current here.
/// </summary>
public class TitleScreen : MonoBehaviour
{
    public Button newGameButton;
    public Button continueButton;
    public Button languageButton;
    public GameObject languagePanel;

    [Header("Labels")]
    public Text newGameLabel;
    public Text continueLabel;
    public Text languageLabel;

    protected void Start()
    {
        SaveManager saveManager = CGSingleton<SaveManager>.Instance;
        saveManager.ReadData();
        if (saveManager.HasSaveFile)
        {
            StringsFactory.currentLanguage = saveManager.saveData.gameLanguage;
            PersistentSingleton<StringsFactory>.Instance.InitStrings();
        }

        continueButton.gameObject.SetActive(saveManager.HasSaveFile);
        newGameButton.onClick.AddListener(NewGame);
        continueButton.onClick.AddListener(Continue);
        languageButton.onClick.AddListener(OpenLanguagePanel);
        UpdateStrings();
    }

    public void UpdateStrings()
    {
        StringsFactory strings = PersistentSingleton<StringsFactory>.Instance;
        newGameLabel.text = strings.GetString("TITLE_NEW_GAME");
        continueLabel.text = strings.GetString("TITLE_CONTINUE");
        languageLabel.text = strings.GetString("TITLE_LANGUAGE");
    }

    /// <summary>
    /// Every save file is deleted and the first level starts.
    /// </summary>
    public void NewGame()
    {
        CGSingleton<SaveManager>.Instance.DeleteData();
        SceneManager.LoadScene(SaveManager.FIRST_SCENE);
    }

    public void Continue()
    {
        CGSingleton<SaveManager>.Instance.LoadScene();
    }

    public void OpenLanguagePanel()
    {
        languagePanel.SetActive(true);
    }
}
