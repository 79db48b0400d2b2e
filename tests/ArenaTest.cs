using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// A test of a boss arena: finding its objects, walking the player into a zone, pressing a button and waiting for what
/// the fight does next.
/// </summary>
public abstract class ArenaTest : GameTest
{
    protected static Player Player => EvoManager.Instance.player;

    /// <summary>
    /// Loads the arena with its level file holding the killed boss, if any.
    /// </summary>
    protected void LoadArena(string scene, string killed)
    {
        Directory.CreateDirectory(saveFolder);
        File.WriteAllText(SaveFile(scene + ".sav"), JsonUtility.ToJson(new SceneData
        {
            killedBosses = killed == null ? new List<string>() : new List<string> { killed }
        }, false));
        Load(scene);
    }

    protected static GameObject Find(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;
    }

    protected static void Enter(string zone)
    {
        FrameLoop.SendMessage(Find(zone), "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
    }

    protected static void Press(string button)
    {
        FrameLoop.SetButton(button, true);
        Run(0.05f);
        FrameLoop.SetButton(button, false);
        Run(0.05f);
    }

    /// <summary>
    /// Runs frames until done, for 20 seconds at most.
    /// </summary>
    protected static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1200 && !done(); i++)
        {
            Run(FrameTime);
        }
    }
}
