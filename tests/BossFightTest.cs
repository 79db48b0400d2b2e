using System;
using System.Collections.Generic;
using System.IO;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

/// <summary>
/// A boss fight as the player sees it: the trigger, the dialogue, the boss's animation.
/// </summary>
public abstract class BossFightTest : GameTest
{
    protected static Health BossHealth => CGSingleton<BossSequence>.Instance.boss.GetComponent<Health>();
    protected static string Anim => CGSingleton<BossSequence>.Instance.boss.Monster.torso.spineAnim.AnimationName;

    protected static void RunUntil(Func<bool> done)
    {
        for (float t = 0; !done(); t += FrameTime)
        {
            Assert.True(t < 20, "timed out");
            FrameLoop.Step(FrameTime);
        }
    }

    /// <summary>
    /// A hit of the player's main weapon on target, and in the same frame after it on each of alsoTouched, then a run
    /// of the given seconds.
    /// </summary>
    protected static void Hit(Component target, float after = 1f, params Component[] alsoTouched)
    {
        FrameLoop.SetButton("Shoot", true);
        Run(0.05f);
        GameObject weapon = Player.characterSkill.mainWeapon.GetComponentInChildren<MonsterDamageOnTouch>().gameObject;
        FrameLoop.SendMessage(weapon, "OnTriggerEnter2D", target.GetComponent<Collider2D>());
        foreach (Component touched in alsoTouched)
        {
            FrameLoop.SendMessage(weapon, "OnTriggerEnter2D", touched.GetComponent<Collider2D>());
        }
        FrameLoop.SetButton("Shoot", false);
        Run(after);
    }

    /// <summary>
    /// Walks into the boss trigger and presses interact.
    /// </summary>
    protected static void Trigger()
    {
        Interact<BossTrigger>();
    }

    /// <summary>
    /// Writes the level's save file of scene, holding the bosses killed and the drops claimed.
    /// </summary>
    protected void WriteSceneSave(string scene, List<string> killed = null, List<string> claimed = null)
    {
        Directory.CreateDirectory(saveFolder);
        File.WriteAllText(SaveFile(scene + ".sav"), JsonUtility.ToJson(new SceneData
        {
            killedBosses = killed ?? new List<string>(), claimedBossDrops = claimed ?? new List<string>()
        }, false));
    }

    /// <summary>
    /// Loads the arena with its boss killed in the level's save: the sequence with its trigger, the boss, the stage block
    /// and the bar stay off.
    /// </summary>
    protected void LoadBeaten(string scene, string enemyCode, Func<GameObject> stageBlock)
    {
        WriteSceneSave(scene, new List<string> { enemyCode });
        Load(scene);
        BossSequence sequence = CGSingleton<BossSequence>.Instance;
        Assert.False(sequence.gameObject.activeSelf);
        Assert.Null(Find("BossTrigger"));
        Assert.False(sequence.boss.gameObject.activeSelf);
        Assert.False(stageBlock().activeSelf);
        Assert.False(UI.bossHealthBar.gameObject.activeSelf);
    }

    /// <summary>
    /// After the killing hit the bar and the stage block are off and the ending line shows; once it is read the kill and
    /// the claimed drop are saved, and the boss's DNA and three coins are granted.
    /// </summary>
    protected static void ReadEnding(string line, GameObject stageBlock, string enemyCode, string dnaCode)
    {
        Assert.False(UI.bossHealthBar.gameObject.activeSelf);
        Assert.False(stageBlock.activeSelf);
        Assert.Equal(line, UI.GetComponentInChildren<DialogueWindow>().dialogueText.text);
        Press("Submit");
        SaveManager save = CGSingleton<SaveManager>.Instance;
        Assert.True(save.IsBossKilled(enemyCode));
        Assert.True(save.IsBossDropClaimed(enemyCode));
        Assert.Contains(dnaCode, Player.dnaList);
        Assert.Equal(3, Active<EvoCoin>());
    }

    /// <summary>
    /// The player, brought down to 1 health, is hit by the hitbox and dies.
    /// </summary>
    protected static void KillPlayerWith(Component hitbox)
    {
        Player.GetComponent<Health>().CurrentHealth = 1;
        FrameLoop.SendMessage(hitbox.gameObject, "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Assert.False(Player.gameObject.activeSelf);
    }

    protected static int Active<T>() where T : Component => Array.FindAll(UnityEngine.Object.FindObjectsOfType<T>(), c => c.gameObject.activeInHierarchy).Length;

    protected static GameObject Find(string name)
    {
        return Array.Find(UnityEngine.Object.FindObjectsOfType<Transform>(), t => t.name == name)?.gameObject;
    }
}
