/*
 * Checks the Level0 pickups: coins, food, part items and the EvoCache. A touch by the player is
 * faked by sending OnTriggerEnter2D with the player's collider. A hit by the player goes through
 * Hit, which starts the main attack and sends the target's touch to its damage area. Runs between
 * the steps let spawned objects settle and timed effects finish before the asserts.
 */
using System.IO;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PickupTests : GameTest
{
    /// <summary>
    /// Presses shoot, so the main attack's damage area comes on, and sends it the touch of the collider.
    /// </summary>
    static void Hit(Player player, Collider2D target)
    {
        Collider2D area = player.characterSkill.mainWeapon.GetComponentInChildren<MonsterDamageOnTouch>().GetComponent<Collider2D>();
        // A 0.05 s press turns the damage area on before the message arrives, so the hit is
        // counted.
        FrameLoop.SetButton("Shoot", true);
        Run(0.05f);
        FrameLoop.SetButton("Shoot", false);
        FrameLoop.SendMessage(area.gameObject, "OnTriggerEnter2D", target);
    }

    [Fact]
    public void CoinsFoodAndPartItemsRewardThePlayer()
    {
        Load(Scenes.Level0);
        Player player = EvoManager.Instance.player;
        Collider2D playerCollider = player.GetComponent<Collider2D>();

        EvoCoin coin = Object.FindObjectOfType<EvoCoin>();
        // One coin gives one evolve point, and the coin is deactivated, not destroyed.
        FrameLoop.SendMessage(coin.gameObject, "OnTriggerEnter2D", playerCollider);
        Assert.Equal(1, player.evolvePoints);
        Assert.False(coin.gameObject.activeSelf);

        // Eating food (killing it with an attack) heals the eater and records its health.
        player.Monster.healthRef.CurrentHealth = 5;
        EvoFood food = EvoManager.Instance.SpawnFood(new Vector3(1, 0, 0));
        // Food spawned at x 1 gets 0.6 s before it is hit.
        Run(0.6f);
        Hit(player, food.GetComponent<Collider2D>());
        // Eating heals 3 here, from 5 to 8, and writes the new health into the save data.
        Assert.Equal(8, player.Monster.healthRef.CurrentHealth);
        Assert.Equal(8, SaveManager.Instance.saveData.playerHealth);
        Assert.False(food.gameObject.activeSelf);

        EvoPartItem item = EvoManager.Instance.SpawnPartItem(new Vector3(1, 0, 0));
        // The item's code is set after spawning, so it gives arm2 whatever it spawned with.
        item.itemCode = "arm2";
        Run(0.8f);
        FrameLoop.SendMessage(item.gameObject, "OnTriggerEnter2D", playerCollider);
        // Touching the item is not enough on its own; holding Interact for a frame picks it up.
        FrameLoop.SetButton("Interact", true);
        Run(0.05f);
        Assert.Contains("arm2", player.addedPartsList);
        Assert.Contains("arm2", player.NewParts[BodyPartType.ARM]);
        EvoUIManager ui = (EvoUIManager)GUIManager.Instance;
        Assert.True(ui.notifWindow.activeSelf);
        Assert.Equal("New part: Talon", ui.notifText.text);
        Assert.False(item.partIcon.activeSelf);
        // The pickup is written to disk right away, so the save file's text contains the code.
        Assert.Contains("arm2", File.ReadAllText(SaveFile(SaveManager.SAVE_FILENAME)));
        // The notification hides by itself within 2.5 s.
        Run(2.5f);
        Assert.False(ui.notifWindow.activeSelf);
    }

    [Fact]
    public void AFoodTakenFromThePoolAgainCanBeEaten()
    {
        Load(Scenes.Level0);
        Player player = EvoManager.Instance.player;
        player.Monster.healthRef.CurrentHealth = 5;
        EvoFood first = EvoManager.Instance.SpawnFood(new Vector3(1, 0, 0));
        Run(0.6f);
        Hit(player, first.GetComponent<Collider2D>());
        Run(0.5f);

        EvoFood again = EvoManager.Instance.SpawnFood(new Vector3(1, 0, 0));
        // SpawnFood hands back the same pooled object eaten before, active again.
        Assert.Same(first, again);
        Run(0.6f);
        Hit(player, again.GetComponent<Collider2D>());
        // Each meal heals 3: 5 to 8, then 8 to 11.
        Assert.Equal(11, player.Monster.healthRef.CurrentHealth);
        Assert.False(again.gameObject.activeSelf);
    }

    [Fact]
    public void AnEvolveCacheCracksAndDropsCoinsWhenHit()
    {
        Load(Scenes.Level0);
        Player player = EvoManager.Instance.player;
        EvoCache cache = Object.FindObjectOfType<EvoCache>();
        // Coins already active in the level are counted first, so only the dropped coins are
        // compared.
        int activeCoins = Object.FindObjectsOfType<EvoCoin>().Length;

        Hit(player, cache.GetComponent<Collider2D>());
        Run(0.1f);
        // One hit takes the cache from 5 to 2, shows both crack objects and drops one coin.
        Assert.Equal(2, cache.CurrentHealth);
        Assert.True(cache.transform.Find("evoegg_crack2").gameObject.activeSelf);
        Assert.True(cache.transform.Find("evoegg_crack1").gameObject.activeSelf);
        Assert.Equal(activeCoins + 1, Object.FindObjectsOfType<EvoCoin>().Length);

        Run(1.5f);
        Hit(player, cache.GetComponent<Collider2D>());
        Run(0.5f);
        Assert.Equal(0, cache.CurrentHealth);
        // The second hit breaks it: health 0, every child but evoegg_nest gone, and six more
        // coins, seven in all. Skip(1) drops the cache's own transform, which
        // GetComponentsInChildren lists first.
        Assert.Equal(new[] { "evoegg_nest" }, cache.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name).ToArray());
        Assert.Equal(activeCoins + 7, Object.FindObjectsOfType<EvoCoin>().Length);
    }
}
