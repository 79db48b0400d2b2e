/*
 * Drives the Sigrun boss fight frame by frame through the BossFightTest helpers, reading her
 * animation state through Anim and her health through BossHealth. StartFight fixes her random
 * choices so each wave arrives on a steady schedule. Hatch makes an egg land by calling its
 * OnTriggerEnter2D with the platform collider. Her 1000 health is split evenly among the
 * hatchlings and each kill takes its share: with three hatchlings that is 333 each, leaving 1
 * point that the ending test takes with a direct hit.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

/// <summary>
/// Sigrun's fight in her arena as the example builds it: the egg waves, her fall, the retry, and the ending that starts
/// the new game plus.
/// </summary>
public class SigrunTests : BossFightTest
{
    /// <summary>
    /// Searched afresh on every use, so after a reload it finds the new instance.
    /// </summary>
    static SigrunBehavior Sigrun => UnityEngine.Object.FindObjectOfType<SigrunBehavior>();

    /// <summary>
    /// Loads the arena with three hatchlings (or as many as given) in all, three a wave, and a flight of 0.5 s between
    /// waits, and starts the fight past its intro.
    /// </summary>
    void StartFight(int hatchlings = 3)
    {
        Load(Scenes.SigrunArena);
        // Set before Trigger so the fight starts with them: equal minimum and maximum fly times
        // make every flight last 0.5 s, and zero idle probabilities keep her from idling between
        // waves.
        Sigrun.totalMonsterNum = hatchlings;
        Sigrun.minFlyTimes = Sigrun.maxFlyTimes = new List<float> { 0.5f, 0.5f };
        Sigrun.idleProbs = new List<float> { 0f, 0f };
        Trigger();
        // Submit dismisses the intro so the fight proper begins.
        Press("Submit");
    }

    /// <summary>
    /// Waits for the next egg, lands it on the platform and kills what hatches from it.
    /// </summary>
    static void HatchAndKill()
    {
        Monster hatchling = Hatch();
        // Damage equal to current health kills in one call; the 0.1 s run lets the death count
        // against her health.
        hatchling.healthRef.Damage(hatchling.healthRef.CurrentHealth, Player.gameObject, 0f, 0f);
        Run(0.1f);
    }

    /// <summary>
    /// Waits for the next egg and lands it on the platform; gives what hatches from it.
    /// </summary>
    static Monster Hatch()
    {
        RunUntil(() => UnityEngine.Object.FindObjectOfType<SigrunEgg>() != null);
        SigrunEgg egg = UnityEngine.Object.FindObjectOfType<SigrunEgg>();
        // The platform contact is sent by hand, so the test does not depend on the egg's fall
        // reaching the platform.
        FrameLoop.SendMessage(egg.gameObject, "OnTriggerEnter2D", Find("Platform").GetComponent<Collider2D>());
        return egg.Monster;
    }

    [Fact]
    public void EggsFallAndHatchRandomHatchlingsEachKillTakesItsShareAndAfterTheLastSheDescendsAndLiesProne()
    {
        StartFight();
        Run(0.1f);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip == Sigrun.wingSpreadClip);
        // While she flies her hitbox has zero size, so she cannot be hit.
        Assert.Equal(Vector2.zero, Sigrun.boxCollider2D.size);
        RunUntil(() => Anim == "lay_egg");
        RunUntil(() => UnityEngine.Object.FindObjectOfType<SigrunEgg>() != null);
        SigrunEgg egg = UnityEngine.Object.FindObjectOfType<SigrunEgg>();
        float y = egg.transform.position.y;
        Run(0.1f);
        // In 0.1 s the egg must fall more than one unit.
        Assert.True(egg.transform.position.y < y - 1f);
        FrameLoop.SendMessage(egg.gameObject, "OnTriggerEnter2D", Find("Platform").GetComponent<Collider2D>());
        Assert.False(egg.gameObject.activeSelf);
        Monster hatchling = egg.Monster;
        Assert.True(hatchling.gameObject.activeSelf);
        // The hatchling appears at y 0.62 with 333 health, a third of her 1000 rounded down, and
        // attack 2.
        Assert.Equal(0.62f, hatchling.transform.position.y, 3);
        Assert.Equal((333, 2), (hatchling.healthRef.MaximumHealth, hatchling.attack));
        // The hatchling kind is random: a Clawling carries arm2 and the other kind carries wing1.
        BodyPartType type = hatchling.name.StartsWith("Clawling") ? BodyPartType.ARM : BodyPartType.WING;
        Assert.Equal(type == BodyPartType.ARM ? "arm2" : "wing1", ((BodyPart)hatchling.GetEquipped(type)).itemCode);
        Assert.True(hatchling.GetComponent<Enemy>().initialized);

        hatchling.healthRef.Damage(333, Player.gameObject, 0f, 0f);
        Run(0.1f);
        // Each kill takes 333: 1000 to 667, then 334, then 1.
        Assert.Equal(667, BossHealth.CurrentHealth);
        HatchAndKill();
        Assert.Equal(334, BossHealth.CurrentHealth);
        HatchAndKill();
        Assert.Equal(1, BossHealth.CurrentHealth);
        // After the last kill she idles, reaches y 0 within 2 s and lies prone 1.1 s later with a
        // 3 by 2 hitbox, her touch damage and light rays off.
        Assert.Equal("idle", Anim);
        Run(2f);
        Assert.Equal(0f, Sigrun.transform.position.y, 2);
        Run(1.1f);
        Assert.Equal("prone", Anim);
        Assert.Equal(new Vector2(3, 2), Sigrun.boxCollider2D.size);
        Assert.False(Sigrun.damageOnTouch.gameObject.activeSelf);
        Assert.False(Sigrun.lightRays.activeSelf);
    }

    [Fact]
    public void TwoKillsWithinASecondBothTakeTheirShare()
    {
        // 2 HP a hatchling, so that one hit of the player kills it.
        StartFight(500);
        // Both eggs are landed before either hatchling is hit, so the two kills fall close
        // together.
        List<Monster> hatchlings = new List<Monster>();
        for (int i = 0; i < 2; i++)
        {
            RunUntil(() => UnityEngine.Object.FindObjectOfType<SigrunEgg>() != null);
            SigrunEgg egg = UnityEngine.Object.FindObjectOfType<SigrunEgg>();
            FrameLoop.SendMessage(egg.gameObject, "OnTriggerEnter2D", Find("Platform").GetComponent<Collider2D>());
            hatchlings.Add(egg.Monster);
        }
        Hit(hatchlings[0], 0.5f);
        Hit(hatchlings[1], 0.1f);
        Assert.False(hatchlings[1].gameObject.activeSelf);
        // Two shares of 2 each from 1000 give 996, so neither kill is lost.
        Assert.Equal(996, BossHealth.CurrentHealth);
    }

    [Fact]
    public void KillsWhileHerLastEggIsDueLeaveHerDescentToTheLastHatchlingsKill()
    {
        StartFight();
        List<Monster> hatchlings = new List<Monster> { Hatch(), Hatch() };
        // Her last egg is laid 1 s after the second drops, and drops 1.8 s later.
        Run(1.5f);
        foreach (Monster hatchling in hatchlings)
        {
            // Setting health to 1 lets a single hit kill each one while her last egg is still
            // being laid.
            hatchling.healthRef.CurrentHealth = 1;
            Hit(hatchling, 0.1f);
        }
        // The two kills do not interrupt the laying; her descent waits for the third hatchling's
        // kill.
        Assert.Equal("lay_egg", Anim);
        HatchAndKill();
        Run(2f);
        Assert.Equal(0f, Sigrun.transform.position.y, 2);
        Run(1.1f);
        Assert.Equal("prone", Anim);
    }

    [Fact]
    public void ThePlayersDeathPutsHerBackToSleepAndTheRetryCanBeWonAgain()
    {
        StartFight();
        HatchAndKill();
        HatchAndKill();
        HatchAndKill();
        Run(2f);
        // The player dies after her descent; 1.1 s later she is disabled and asleep again at (10,
        // 0, 0) with full health, and the stage block is gone.
        KillPlayerWith(Sigrun.damageOnTouch);
        Run(1.1f);
        Assert.False(Sigrun.enabled);
        Assert.Equal(1000, BossHealth.CurrentHealth);
        Assert.Equal("sleep", Anim);
        Assert.Equal(new Vector3(10, 0, 0), Sigrun.transform.position);
        Assert.Null(Find("StageBlock"));

        // Triggering again wakes her after 1.1 s; 3.2 s after the third kill covers the 2 s
        // descent and the 1.1 s before prone.
        Trigger();
        Run(1.1f);
        Assert.True(Sigrun.enabled);
        Assert.True(Sigrun.damageOnTouch.gameObject.activeSelf);
        HatchAndKill();
        HatchAndKill();
        HatchAndKill();
        Run(3.2f);
        Assert.Equal("prone", Anim);
        Assert.Equal(0f, Sigrun.transform.position.y, 2);
    }

    [Fact]
    public void ThePlayersDeathWhileSheLaysLeavesNoEggBehind()
    {
        StartFight();
        RunUntil(() => Anim == "lay_egg");
        // Killing the player while she lays must leave no active egg 2 s later.
        KillPlayerWith(Sigrun.damageOnTouch);
        Run(2f);
        Assert.Equal(0, Active<SigrunEgg>());
    }

    /// <summary>
    /// At 0.5 s into her descent the move still runs at the reset; at 1.9 s it has ended and her landing waits to end.
    /// </summary>
    [Theory]
    [InlineData(0.5f)]
    [InlineData(1.9f)]
    public void ADeathOnHerDescentLeavesHerAsleepPastTheSleepsFirstLoop(float intoDescent)
    {
        StartFight();
        HatchAndKill();
        HatchAndKill();
        HatchAndKill();
        // HatchAndKill has already run 0.1 s past the last kill, so 0.1 s less places the death
        // exactly intoDescent into her descent: 0.4 s more for 0.5, 1.8 s more for 1.9.
        Run(intoDescent - 0.1f);
        KillPlayerWith(Sigrun.damageOnTouch);
        // In either case, 3 s later she must be asleep at her start position with a zero hitbox.
        Run(3f);
        Assert.Equal("sleep", Anim);
        Assert.Equal(new Vector3(10, 0, 0), Sigrun.transform.position);
        Assert.Equal(Vector2.zero, Sigrun.boxCollider2D.size);
    }

    [Fact]
    public void HerDefeatWalksThePlayerToTheEndingMovesTheCameraFadesTheMusicAndStartsTheNewGamePlus()
    {
        StartFight();
        SigrunSequence sequence = UnityEngine.Object.FindObjectOfType<SigrunSequence>();
        HatchAndKill();
        HatchAndKill();
        HatchAndKill();
        Run(3.2f);
        // Saved before the last hit, so the new game plus can be checked to carry these 7 points.
        Player.evolvePoints = 7;
        Player.SavePlayer();
        // The last point of health ends the fight: the boss music stops, the sequence object turns
        // off and her closing line shows.
        BossHealth.Damage(1, Player.gameObject, 0f, 0f);
        Assert.False(sequence.bossBgmPlayer.GetComponent<AudioSource>().isPlaying);
        Assert.False(sequence.gameObject.activeSelf);
        Assert.Equal("At last... I may rest...", UnityEngine.Object.FindObjectOfType<DialogueWindow>().dialogueText.text);
        GameObject sigrun = Sigrun.gameObject;
        // Submit closes the line and starts her death effect; 0.5 s later she, the input detection
        // and the GUI are all off.
        Press("Submit");
        Assert.True(Find("DeathVfx").activeSelf);
        Run(0.5f);
        Assert.False(sigrun.activeSelf);
        Assert.False(InputManager.Instance.InputDetectionActive);
        Assert.False(GUIManager.Instance.gameObject.activeSelf);

        // The player stands at x 0 here, then walks until x 16.
        Run(2.3f);
        Assert.Equal(0f, Player.transform.position.x, 1);
        RunUntil(() => Player.transform.position.x >= 16f);
        Assert.Equal(16f, Player.transform.position.x, 0);
        // 2.1 s later the camera sits at (16, 3, -10), the ending shows with the player parented
        // under its position, and the post-battle music plays.
        Run(2.1f);
        Assert.Equal(new Vector3(16, 3, -10), Camera.main.transform.position);
        Assert.True(sequence.ending.activeSelf);
        Assert.Equal(sequence.endingPlayerPos, Player.transform.parent);
        AudioSource music = sequence.postBattleBgmPlayer.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        // 58.5 s on, the music volume lies between 0.1 and 0.9, so it is fading; 1.5 s later the
        // title screen is up with new game plus marked.
        Run(58.5f);
        Assert.InRange(music.volume, 0.1f, 0.9f);
        Run(1.5f);
        TitleScreen title = UnityEngine.Object.FindObjectOfType<TitleScreen>();
        Assert.True(SaveManager.Instance.IsNewGamePlus());

        Run(0.1f);
        // Continue starts the new run in Level0 with the saved 7 points and no saved part codes.
        title.continueButton.onClick.Invoke();
        Run(0.5f);
        Assert.Equal(Scenes.Level0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(7, Player.evolvePoints);
        Assert.Empty(SaveManager.Instance.saveData.partCodes);
    }

    [Fact]
    public void ABeatenSigrunStaysOffAtLoad()
    {
        // LoadBeaten gets the boss key and a way to reach the stage block; once beaten, her hitbox
        // also has zero size.
        LoadBeaten(Scenes.SigrunArena, "SIGRUN", () => ((SigrunSequence)CGSingleton<BossSequence>.Instance).stageBlock);
        Assert.Equal(Vector2.zero, ((SigrunSequence)CGSingleton<BossSequence>.Instance).boss.GetComponent<BoxCollider2D>().size);
    }
}
