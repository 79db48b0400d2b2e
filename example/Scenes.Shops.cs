/*
 * Adds the first level's shopping pieces to a stage that already holds the UI manager. These are a
 * hidden shop window with three DNA buttons wired to BuyDNA, and a merchant zone. A shop manager's
 * icon slots pair by index with two shop item zones. The DNA and recolour shrine zones are placed,
 * and a part library is built inside the pause menu's stat panel. The pause screen must already
 * carry a PauseWindow with a stat panel and a stat button when this runs.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first level's shops and DNA: the merchant with its DNA window, the world shop (its manager, items and icon slots),
/// the DNA shrine, the recolour shrine, and the part library on the pause menu's stat page.
/// </summary>
public static partial class Scenes
{
    static void BuildLevel0Shops(EvoUIManager ui)
    {
        ui.pickupItemSfx = new AudioClip { name = "Pickup", length = 0.5f };

        ShopWindow window = Add<ShopWindow>("ShopWindow", ui.transform);
        window.buttons = new List<Button>();
        for (int i = 0; i < 3; i++)
        {
            // The loop variable is copied so each listener keeps its own value. If i were captured
            // directly, every button would call BuyDNA with 3, the value i holds once the loop
            // ends.
            int index = i;
            Button button = Add<Button>("Dna" + i, window.transform);
            Add<Text>("DNAName", button.transform);
            Add<Text>("Cost", button.transform);
            button.onClick.AddListener(() => window.BuyDNA(index));
            window.buttons.Add(button);
        }
        Button close = Add<Button>("Close", window.transform);
        close.onClick.AddListener(window.Hide);
        // Both listeners run on one click, in the order they were added: the window hides, then
        // the UI manager's sub-window routine runs.
        close.onClick.AddListener(ui.HideSubWindowRoutine);
        window.gameObject.SetActive(false);
        ui.shopWindow = window;
        Zone<Merchant>("Merchant", new Vector3(-14, 0, 0)).dnaCodes = new List<string> { "1-0", "2-0" };

        ShopUIManager shop = Add<ShopUIManager>("ShopUI");
        shop.gameObject.tag = "ShopUI";
        shop.dnaCodes = new List<string> { "0-0", "1-0", "2-0" };
        shop.iconParents = new List<GameObject>();
        for (int i = 0; i < 2; i++)
        {
            GameObject slot = Child("IconSlot" + i, shop.transform);
            // Slot i and item i share x = 14 + 2i, so i = 0 puts both at x 14 and i = 1 at x 16,
            // with the icon slot one unit above its item.
            slot.transform.position = new Vector3(14 + 2 * i, 1, 0);
            shop.iconParents.Add(slot);
            EvoShopItem item = Zone<EvoShopItem>("ShopItem" + i, new Vector3(14 + 2 * i, 0, 0));
            item.index = i;
            item.nameText = Add<Text>("Name", item.transform);
            item.costText = Add<Text>("Cost", item.transform);
            item.PromptGameobjectOverride = Child("Prompt", item.transform, false);
        }

        GameObject altar = Child("DnaAltar", null);
        altar.transform.position = new Vector3(-17, 0, 0);
        EvoDNAItem dnaShrine = Zone<EvoDNAItem>("DnaShrine", new Vector3(-17, 0, 0), false);
        // SetParent keeps the world position here, so the shrine stays at x -17 and sits at its
        // altar's origin.
        dnaShrine.transform.SetParent(altar.transform);
        dnaShrine.dnaCode = "2-0";
        dnaShrine.DNAIcon = Child("DnaIcon", altar.transform);
        dnaShrine.activationSfx = new AudioClip { name = "DnaShrine", length = 1f };
        dnaShrine.shrineAmbient = Child("Ambient", dnaShrine.transform).AddComponent<AudioSource>();

        ColorTrigger recolour = Zone<ColorTrigger>("ColorShrine", new Vector3(-20, 0, 0));
        recolour.cost = 10;
        recolour.activationSfx = new AudioClip { name = "Recolour", length = 0.5f };

        PauseWindow pause = ui.PauseScreen.GetComponent<PauseWindow>();
        PartLibraryPanel library = UI<PartLibraryPanel>("PartLibrary", pause.statPanel.transform);
        library.types = new List<BodyPartType> { BodyPartType.ARM, BodyPartType.LEG };
        library.typeHeaders = new List<Transform> { UI<Text>("ArmHeader", library.transform).transform };
        library.dnaName = UI<Text>("DnaName", library.transform);
        library.partName = UI<Text>("PartName", library.transform);
        // The leg header is appended after the name texts but still lands at index 1 of
        // typeHeaders, matching LEG at index 1 of types.
        library.typeHeaders.Add(UI<Text>("LegHeader", library.transform).transform);
        // The player is looked up on each click, not when the scene is built.
        pause.statButton.onClick.AddListener(() => library.UpdateParts(EvoManager.Instance.player));
    }
}
