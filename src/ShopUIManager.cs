using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
 
// Manages the Part Shop UI panel when the player enters the trigger zone.
public class ShopUIManager : MonoBehaviour {
    public List<string> dnaCodes;
    public List<GameObject> iconParents;
    /// <summary>
    /// Holds DNA data the player does not own yet; an entry at position i appears in
    /// iconParents[i], and shop items refer to it by that same index.
    /// </summary>
    protected List<Hashtable> queuedDna;

    protected MessageBox messageBox;
    protected Player player;

    public virtual void Start() {
        messageBox = ((EvoUIManager)GUIManager.Instance).messageBox;
        player = GameObject.FindGameObjectWithTag("Player").GetComponent<Player>();
        queuedDna = new List<Hashtable>();
        for (int i = 0; i < dnaCodes.Count; i++) {
            // Owned DNA is skipped, so slots are filled in order with the remaining ones only, up
            // to the number of icon slots.
            if (!player.dnaList.Contains(dnaCodes[i])) { // Cache possible DNAs remaining for this shop so it displays the right one for purchase.
                Hashtable dnaData = CGSingleton<DNAFactory>.Instance.GetDNAData(dnaCodes[i]);
                GameObject icon = Instantiate((GameObject)dnaData["icon"], iconParents[queuedDna.Count].transform);
                icon.transform.localScale = new Vector3(0.025f, 0.025f, 0.025f);
                icon.transform.localPosition = Vector3.zero;
                queuedDna.Add(dnaData);
                // Stops once every icon slot has a DNA; any extra codes are not offered.
                if (queuedDna.Count == iconParents.Count) { break; }
            }
        }
    }

    // Display Purchase message to the player. If display item, disable the item's prompt while the warning message is open.
    public virtual void ShowMessageBox(EvoShopItem shopItem, List<string> textContents) {
        PausePlayer();
        messageBox.SetMessage(textContents, true);
        messageBox.cancelDelegate = () => { 
            // On cancel the prompt comes back so the player can try again.
            shopItem.PromptGameobjectOverride.SetActive(true);
            UnpausePlayer(); 
        };
        messageBox.confirmDelegate = () => {
            // On confirm the item's prompt and collider are turned off so it cannot be bought a
            // second time.
            shopItem.ShowPromptWhenColliding = false;
            shopItem.GetComponent<BoxCollider2D>().enabled = false;
            Purchase(shopItem.index);
            UnpausePlayer();
        };
        messageBox.Show();
    }
    public void PausePlayer() {
        player.UnmarkAsPlayer();
        player.Monster.StopMovement();
    }
    public void UnpausePlayer() {
        player.Monster.PauseRef.UnPauseCharacter();
        player.MarkAsPlayer();
    }

    // Commit the purchase if the player accepted the prompt.
    public virtual void Purchase(int index) {
        // Take off from the player's evolve points
        player.SubtractEvoPoint((int)queuedDna[index]["shopPrice"]);

        // Add the corresponding dna to the player's data saves
        player.AddDna((string)queuedDna[index]["poolCode"]);

        // Disable the corresponding item from the shop, and save the state of the game.
        iconParents[index].gameObject.SetActive(false);
        player.SavePlayer();

        // Post the notification that the item was bought.
        string purchaseMsg = PersistentSingleton<StringsFactory>.Instance.GetString("NOTIF_ACQUIRED", new string[] { (string)queuedDna[index]["poolName"] });
        ((EvoUIManager)GUIManager.Instance).ShowNotif(purchaseMsg);
        ((EvoUIManager)GUIManager.Instance).PlayPurchaseSfx();
    }

    // Fetch the Hashtable stored in queuedDna
    public Hashtable GetDna(int index) {
        // Returns null when index is past the queued DNA, such as when the player already owns all
        // of them.
        if (index < queuedDna.Count) { return queuedDna[index]; }
        return null;
    }
}
