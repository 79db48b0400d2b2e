using System.Collections;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// Marks a monster as a boss: its stats come from the boss table under enemyCode, the save keys its kill and drop by that
/// code, and at its death it grants its DNA and its coins.
/// </summary>
public class Boss : Enemy
{
    public string enemyCode;
    public AudioClip deathSfx;
    [ReadOnly] public Player targetPlayer;

    [Header("Coins")]
    [ReadOnly] public int dropValue;
    [ReadOnly] public Transform minCoinSpawnPos;
    [ReadOnly] public Transform maxCoinSpawnPos;
    [ReadOnly] public float coinHorzForceMultiplier;
    [ReadOnly] public float coinVertForceMultiplier;

    protected Hashtable bossData;

    protected new void Start()
    {
        bossData = CGSingleton<BossFactory>.Instance.GetBossData(enemyCode);
        monster.health = (int)bossData["health"];
        monster.attack = (int)bossData["attack"];
        monster.ResetStats();
    }

    /// <summary>
    /// The boss's DNA pool goes to the player, with a notification.
    /// </summary>
    public void GrantResource()
    {
        string dnaCode = (string)bossData["dnaCode"];
        targetPlayer.AddDna(dnaCode);
        string dnaName = (string)CGSingleton<DNAFactory>.Instance.GetDNAData(dnaCode)["poolName"];
        ((EvoUIManager)GUIManager.Instance).ShowNotif(PersistentSingleton<StringsFactory>.Instance.GetString("NOTIF_DNA_ACQUIRED", dnaName));
    }

    /// <summary>
    /// dropValue coins pop out at even steps between the two spawn points; a coin nearer one side is pushed harder to
    /// that side.
    /// </summary>
    public void GrantEvoCoins()
    {
        for (int i = 0; i < dropValue; i++)
        {
            float t = dropValue > 1 ? (float)i / (dropValue - 1) : 0.5f;
            Vector3 pos = minCoinSpawnPos.position + (maxCoinSpawnPos.position - minCoinSpawnPos.position) * t;
            CGSingleton<EvoManager>.Instance.SpawnCoin(pos, 1 - t, t, coinHorzForceMultiplier, coinVertForceMultiplier);
        }
    }
}
