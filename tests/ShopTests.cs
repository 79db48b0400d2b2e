/*
 * Exercises the ways the player gains DNA or spends evolve points outside the evolve shrine: the
 * merchant's shop window, the priced shop items in the level, the one-off DNA shrine, the part
 * library on the pause menu and the recolour shrine. Each test loads Level0, sets the player's
 * points directly and interacts with a named scene object. It then checks the UI texts, the point
 * total and the save file on disk. Saved rereads the main save file, so those checks see what was
 * written rather than what is in memory.
 */
using System.IO;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Finds inactive objects too, as the activeSelf checks on its results show; First throws when
    /// no object has the name.
    /// </summary>
    static GameObject Find(string name)
    {
        return FrameLoop.SceneObjects().First(go => go.name == name);
    }

    /// <summary>
    /// Reads the Text on the named child of a shop button; the merchant's buttons hold DNAName and
    /// Cost children.
    /// </summary>
    static string Text(Button button, string child)
    {
        return button.transform.Find(child).GetComponent<Text>().text;
    }

    SaveData Saved()
    {
        return JsonUtility.FromJson<SaveData>(File.ReadAllText(SaveFile(SaveManager.SAVE_FILENAME)));
    }

    /// <summary>
    /// The player counts as controllable while its Character has an input manager linked; an open
    /// message box unlinks it.
    /// </summary>
    static bool Controllable => Player.GetComponent<Character>().LinkedInputManager != null;

    [Fact]
    public void TheMerchantSellsUnownedDnaForFiftyPointsAndOffersItAgainOncePointsAreBack()
    {
        Load(Scenes.Level0);
        Player.evolvePoints = 60;
        Interact(Find("Merchant"));
        ShopWindow window = UI.shopWindow;
        Assert.True(window.gameObject.activeSelf);
        // The cost reads as current points over price, so 60 points against a price of 50 shows
        // 60/50; only two DNA are offered, so the third button stays hidden.
        Assert.Equal(new[] { "Woodland", "60/50", "Cavern", "60/50" },
            new[] { Text(window.buttons[0], "DNAName"), Text(window.buttons[0], "Cost"), Text(window.buttons[1], "DNAName"), Text(window.buttons[1], "Cost") });
        Assert.False(window.buttons[2].gameObject.activeSelf);

        // Buying Woodland leaves 60 - 50 = 10 points, saves "1-0", hides its button and greys the
        // Cavern button, whose cost now reads 10/50.
        window.buttons[0].onClick.Invoke();
        Assert.Equal(10, Player.evolvePoints);
        Assert.Contains("1-0", Saved().dnaList);
        Assert.False(window.buttons[0].gameObject.activeSelf);
        Assert.False(window.buttons[1].interactable);
        Assert.Equal("10/50", Text(window.buttons[1], "Cost"));

        // Closed and opened again with enough points, the greyed button can be bought.
        window.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
        Assert.False(window.gameObject.activeSelf);
        Assert.True(UI.HUD.activeSelf);
        // At exactly 50 points the price is met, so reopening makes the Cavern button usable
        // again.
        Player.evolvePoints = 50;
        Interact(Find("Merchant"));
        Assert.True(window.buttons[1].interactable);
        Assert.False(window.buttons[0].gameObject.activeSelf);
    }

    [Fact]
    public void TheWorldShopAsksBeforeSellingItsNextUnownedDna()
    {
        Load(Scenes.Level0);
        EvoShopItem woodland = Find("ShopItem0").GetComponent<EvoShopItem>();
        EvoShopItem cavern = Find("ShopItem1").GetComponent<EvoShopItem>();
        // Shop items show only the price: Woodland at 40, Cavern at 50.
        Assert.Equal(new[] { "Woodland", "40", "Cavern", "50" }, new[] { woodland.nameText.text, woodland.costText.text, cavern.nameText.text, cavern.costText.text });
        Player.evolvePoints = 45;

        // 45 points are short of Cavern's 50, so only the error sound plays and no message box
        // opens.
        Interact(Find("ShopItem1"));
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == UI.errorSfx);
        Assert.False(UI.messageBox.gameObject.activeSelf);

        Interact(Find("ShopItem0"));
        Assert.True(UI.messageBox.gameObject.activeSelf);
        Assert.Equal(new[] { "Buy <b>Woodland</b> for", "40" }, UI.messageBox.textList.Take(2).Select(t => t.text));
        Assert.False(Controllable);
        // Declining restores control, shows the item's prompt again and spends nothing.
        UI.messageBox.noButton.onClick.Invoke();
        Assert.True(Controllable);
        Assert.True(woodland.PromptGameobjectOverride.activeSelf);
        Assert.Equal(45, Player.evolvePoints);
        Assert.DoesNotContain("1-0", Player.dnaList);

        Interact(Find("ShopItem0"));
        // Accepting leaves 45 - 40 = 5 points, saves "1-0" and turns the item's collider and icon
        // slot off.
        UI.messageBox.yesButton.onClick.Invoke();
        Assert.True(Controllable);
        Assert.Equal(5, Player.evolvePoints);
        Assert.Contains("1-0", Saved().dnaList);
        Assert.False(woodland.GetComponent<BoxCollider2D>().enabled);
        Assert.False(Find("IconSlot0").activeSelf);
        Assert.Equal("Acquired Woodland!", UI.notifText.text);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == UI.purchaseSfx);

        // Next time the owned DNA is skipped: the first slot offers the next one and the slot left over goes.
        Load(Scenes.Level0);
        Assert.Equal("Cavern", Find("ShopItem0").GetComponent<EvoShopItem>().nameText.text);
        Assert.False(Find("ShopItem1").activeSelf);
    }

    [Fact]
    public void TheDnaShrineGivesItsDnaOnceAndIsGoneAfterwards()
    {
        Load(Scenes.Level0);
        // The shrine saves "2-0", marks arm3 and leg1 as new parts and hides its icon and ambient
        // object; after a reload the shrine itself is inactive.
        Interact(Find("DnaShrine"));
        Assert.Contains("2-0", Saved().dnaList);
        Assert.True(Player.IsNewPart(BodyPartType.ARM, "arm3"));
        Assert.True(Player.IsNewPart(BodyPartType.LEG, "leg1"));
        Assert.Equal("New DNA: Cavern DNA", UI.notifText.text);
        Assert.False(Find("DnaIcon").activeSelf);
        Assert.False(Find("Ambient").activeSelf);

        Load(Scenes.Level0);
        Assert.False(Find("DnaShrine").activeSelf);
    }

    [Fact]
    public void ThePartLibraryNamesTheWornPartsPerTypeAndDnaAndHidesTheRestAlsoAfterALoad()
    {
        // With Woodland owned, each of the two part groups names the Grassland part worn and shows
        // Woodland's as unknown; the same lines are expected after a save and reload.
        string[] expected = { "", "Grassland", "• Claw", "Woodland", "• ????", "", "Grassland", "• Paw", "Woodland", "• ????" };
        Load(Scenes.Level0);
        Player.AddDna("1-0");
        Assert.Equal(expected, LibraryLines());
        Player.SavePlayer();
        Load(Scenes.Level0);
        Assert.Equal(expected, LibraryLines());
    }

    /// <summary>The part library's lines on the pause menu's stat page, shown twice over.</summary>
    static string[] LibraryLines()
    {
        Press("Pause");
        PauseWindow pause = UI.PauseScreen.GetComponent<PauseWindow>();
        pause.statButton.onClick.Invoke();
        pause.statButton.onClick.Invoke();
        Transform library = pause.statPanel.transform.Find("PartLibrary");
        // Inactive texts are included and sorted by sibling index, so hidden lines keep their
        // places; each text is trimmed before comparison.
        string[] lines = library.GetComponentsInChildren<Text>(true).OrderBy(t => t.transform.GetSiblingIndex()).Select(t => t.text.Trim()).ToArray();
        // Pressing Pause again closes the menu, so the next call opens it from the same state.
        Press("Pause");
        return lines;
    }

    [Fact]
    public void TheRecolourShrineRecoloursForItsCostOrOnlyOffersNoWhenPointsAreShort()
    {
        Load(Scenes.Level0);
        Player.evolvePoints = 25;
        Color[] before = Player.Monster.skinColors.ToArray();
        Interact(Find("ColorShrine"));
        Assert.Equal(new[] { "Change your colours for", "10" }, UI.messageBox.textList.Take(2).Select(t => t.text));
        // Accepting takes the cost of 10 from 25, leaving 15; 0.3 s is run before the colours and
        // the save are checked.
        UI.messageBox.yesButton.onClick.Invoke();
        Run(0.3f);
        Assert.Equal(15, Player.evolvePoints);
        Assert.NotEqual(before, Player.Monster.skinColors);
        Assert.Equal(Player.Monster.skinColors, Saved().skinColors);
        Assert.True(Controllable);

        // 5 points are short of 10, so the yes button is disabled and selection starts on no,
        // which leaves the points untouched.
        Player.evolvePoints = 5;
        Interact(Find("ColorShrine"));
        Assert.False(UI.messageBox.yesButton.interactable);
        Assert.Same(UI.messageBox.noButton, UI.messageBox.firstButton);
        UI.messageBox.noButton.onClick.Invoke();
        Assert.Equal(5, Player.evolvePoints);
        Assert.True(Controllable);
    }
}
