/*
 * Base for the game's tests: the constructor resets the frame loop, sets English, points the save
 * folder variable at a fresh temporary folder and registers the scenes, and Dispose resets the
 * loop again and deletes that folder. The helpers drive the game only by stepping FrameLoop at a
 * fixed 60 frames a second. A press holds a button or key for 0.05 s and then releases it for 0.05
 * s. Interacting sends a trigger entry to the zone before the press.
 */
using System;
using System.IO;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each test starts from an empty engine, English, the example's scenes and a save folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const float FrameTime = 1f / 60f;
    /// <summary>
    /// A new GUID for each test instance gives every test its own folder, so save files written by
    /// one test are not seen by another.
    /// </summary>
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "evo-tests", Guid.NewGuid().ToString("N"));

    protected static Player Player => EvoManager.Instance.player;
    protected static EvoUIManager UI => (EvoUIManager)GUIManager.Instance;

    protected GameTest()
    {
        FrameLoop.Reset();
        StringsFactory.currentLanguage = SystemLanguage.English;
        // The variable named by Application.SaveFolderVariable now points at saveFolder, under
        // which SaveFile builds its paths.
        Environment.SetEnvironmentVariable(Application.SaveFolderVariable, saveFolder);
        Scenes.Register();
    }

    public void Dispose()
    {
        FrameLoop.Reset();
        if (Directory.Exists(saveFolder))
        {
            Directory.Delete(saveFolder, true);
        }
    }

    protected static void Run(float seconds)
    {
        // Steps in whole frames, about seconds times 60 of them, rounded up. Float addition can
        // shift the count by one where seconds is an exact multiple of a frame.
        for (float t = 0; t < seconds; t += FrameTime)
        {
            FrameLoop.Step(FrameTime);
        }
    }

    protected static void Press(string button)
    {
        FrameLoop.SetButton(button, true);
        // The button is held for a few frames and then released for a few more, so the game sees
        // both the press and the release.
        Run(0.05f);
        FrameLoop.SetButton(button, false);
        Run(0.05f);
    }

    protected static void PressKey(KeyCode key)
    {
        FrameLoop.SetKey(key, true);
        Run(0.05f);
        FrameLoop.SetKey(key, false);
        Run(0.05f);
    }

    /// <summary>
    /// Walks into the zone and presses interact.
    /// </summary>
    protected static void Interact(GameObject zone)
    {
        // The trigger message is sent straight to the zone instead of moving the player, so the
        // zone registers the player wherever both stand.
        FrameLoop.SendMessage(zone, "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Press("Interact");
    }

    protected static void Interact<T>() where T : Component
    {
        Interact(UnityEngine.Object.FindObjectOfType<T>().gameObject);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        // Half a second of frames lets the loaded scene's objects start before the test inspects
        // them.
        Run(0.5f);
    }

    protected string SaveFile(string name)
    {
        return Path.Combine(saveFolder, name);
    }
}
