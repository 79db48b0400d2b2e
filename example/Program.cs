/*
 * Drives the game from start to save: Main registers the scenes, loads the title scene and
 * advances simulated frames with Run between steps so objects can wake and react. It reads the
 * labels off the title screen. It clicks Continue when that button is shown and New Game
 * otherwise. It then prints the player's equipped parts and stats and fakes a coin touch. Finally
 * it returns to the title so a save is written, and reads that JSON back.
 */
using System;
using System.IO;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The start: opens the title screen, continues the saved game (or starts a new one), plays a little of the first level,
/// picks up a coin and leaves the level so the game saves, printing what the game shows.
/// </summary>
public static class Program
{
    /// <summary>
    /// One step of a 60-frames-per-second clock; Run splits every wait into steps of this size.
    /// </summary>
    const float FrameTime = 1f / 60f;

    public static void Main()
    {
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.Title);
        Run(0.1f);

        TitleScreen title = Object.FindObjectOfType<TitleScreen>();
        Console.WriteLine("== Title screen");
        Console.WriteLine("  " + title.newGameLabel.text + " | " + (title.continueButton.gameObject.activeSelf ? title.continueLabel.text + " | " : "") + title.languageLabel.text);
        // Continue is chosen only when its button is active, the same test that decided whether
        // its label was printed just above.
        Button(title.continueButton.gameObject.activeSelf ? title.continueButton : title.newGameButton);
        Run(1f);

        Player player = EvoManager.Instance.player;
        Monster monster = player.Monster;
        Console.WriteLine("== " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        foreach (BodyPartType type in Enum.GetValues(typeof(BodyPartType)))
        {
            PartTemplate part = monster.GetEquipped(type);
            if (part != null)
            {
                Console.WriteLine("  " + type + ": " + StringsFactory.Instance.GetString(part.itemCode) + " (" + part.itemCode + ")");
            }
        }
        Console.WriteLine("  Torso: " + monster.torso.itemName + " (" + monster.torso.itemCode + ")");
        Console.WriteLine("  Health " + monster.healthRef.CurrentHealth + "/" + monster.healthRef.MaximumHealth + ", attack " + monster.attack
            + ", speed " + monster.speed + ", jump " + monster.jump + ", main skill " + player.characterSkill.mainSkillData["skillName"]);
        Console.WriteLine("  Evolve points: " + player.evolvePoints);

        EvoCoin coin = Object.FindObjectOfType<EvoCoin>();
        // Instead of walking the player onto the coin, the coin's trigger handler is called
        // directly with the player's collider, as a physics contact would call it.
        FrameLoop.SendMessage(coin.gameObject, "OnTriggerEnter2D", player.GetComponent<Collider2D>());
        Run(0.5f);
        Console.WriteLine("  Picked up a coin. Evolve points: " + player.evolvePoints);

        // Leaving the level is what makes the game write the save file read below; the short run
        // gives it frames to do so.
        LevelManager.Instance.GotoLevel(Scenes.Title);
        Run(0.1f);
        string saveFile = Path.Combine(Application.persistentDataPath, SaveManager.SAVE_FILENAME);
        Console.WriteLine("== Saved to " + saveFile);
        SaveData saved = JsonUtility.FromJson<SaveData>(File.ReadAllText(saveFile));
        Console.WriteLine("  Scene " + saved.sceneName + ", parts " + string.Join(", ", saved.partCodes) + ", evolve points " + saved.playerEvoPoint);
    }

    static void Button(UnityEngine.UI.Button button)
    {
        Console.WriteLine("  > " + button.GetComponentInChildren<UnityEngine.UI.Text>().text);
        button.onClick.Invoke();
    }

    static void Run(float seconds)
    {
        // Steps while t is under seconds, so Run(0.1f) gives about 6 frames and Run(1f) about 60;
        // the float sum can land just short of the limit and add one more step.
        for (float t = 0; t < seconds; t += FrameTime)
        {
            FrameLoop.Step(FrameTime);
        }
    }
}
