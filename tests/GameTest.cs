using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each test starts from an empty engine, English, the example's scenes and a save folder of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected const float FrameTime = 1f / 60f;
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "evo-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        FrameLoop.Reset();
        StringsFactory.currentLanguage = SystemLanguage.English;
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
        for (float t = 0; t < seconds; t += FrameTime)
        {
            FrameLoop.Step(FrameTime);
        }
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Run(0.5f);
    }

    protected string SaveFile(string name)
    {
        return Path.Combine(saveFolder, name);
    }
}
