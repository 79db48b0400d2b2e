/*
 * Checks the title screen: a new game with no save builds the starting player in Level0, Continue
 * appears once there is progress and returns to it, and the language panel switches the language
 * and the title's labels.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    [Fact]
    public void NewGameBuildsThePlayerFromTheDataAndContinueReturnsToIt()
    {
        Load(Scenes.Title);
        TitleScreen title = Object.FindObjectOfType<TitleScreen>();
        Assert.Equal("New Game", title.newGameLabel.text);
        Assert.Equal("Language", title.languageLabel.text);
        // With no save yet the continue button is hidden.
        Assert.False(title.continueButton.gameObject.activeSelf);

        title.newGameButton.onClick.Invoke();
        Run(0.5f);
        Assert.Equal(Scenes.Level0, SceneManager.GetActiveScene().name);
        Player player = EvoManager.Instance.player;
        // The new player is built from the start data: back arm arm1, torso tS, 12 maximum health.
        Assert.Equal("arm1", player.Monster.parts[BodyPartSlot.BACK_ARM].itemCode);
        Assert.Equal("tS", player.Monster.torso.itemCode);
        Assert.Equal(12, player.Monster.healthRef.MaximumHealth);
        // No save call is made here, yet Continue is expected to bring these 7 points back.
        player.AddEvoPoint(7);

        LevelManager.Instance.GotoLevel(Scenes.Title);
        Run(0.1f);
        title = Object.FindObjectOfType<TitleScreen>();
        Assert.True(title.continueButton.gameObject.activeSelf);
        title.continueButton.onClick.Invoke();
        Run(0.5f);
        Assert.Equal(Scenes.Level0, SceneManager.GetActiveScene().name);
        Assert.Equal(7, EvoManager.Instance.player.evolvePoints);
    }

    [Fact]
    public void ALanguageToggleChangesTheLanguageAndTheTitle()
    {
        Load(Scenes.Title);
        TitleScreen title = Object.FindObjectOfType<TitleScreen>();
        title.languageButton.onClick.Invoke();
        Run(0.1f);
        LanguagePanel panel = title.languagePanel.GetComponent<LanguagePanel>();
        Assert.True(panel.englishButton.isOn);

        panel.englishButton.isOn = false;
        // Turning French on switches the language at once, relabels the title, closes the panel
        // and returns the selection to the language button.
        panel.frenchButton.isOn = true;
        Assert.Equal(SystemLanguage.French, StringsFactory.currentLanguage);
        Assert.Equal("Nouvelle partie", title.newGameLabel.text);
        Assert.False(title.languagePanel.activeSelf);
        Assert.Same(title.languageButton.gameObject, EventSystem.current.currentSelectedGameObject);
    }
}
