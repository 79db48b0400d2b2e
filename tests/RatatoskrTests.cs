/*
 * Drives the Ratatoskr and Ratatoskr Prime fights frame by frame and checks their attacks, deaths,
 * rewards, resets and falls. Each test calls StartFight, which writes the scene save, loads the
 * arena, fixes the walk and idle values, and applies a setup callback that may override them. It
 * then fires the boss trigger and pages through the intro. Tests then step time with Run, RunUntil
 * or FrameLoop.Step and assert on the boss's position, animation name, components and spawned
 * objects. Helpers such as SlamThenWallSlam, PrimeOdds and LongWalk are written to be passed as
 * that setup callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The fights of Ratatoskr and Ratatoskr Prime in their arenas, as the example builds them.
/// </summary>
public class RatatoskrTests : BossFightTest
{
    /// <summary>
    /// Looked up again on every access, so after a scene reload it returns the new instance, or
    /// null when none is active.
    /// </summary>
    static RatatoskrBehavior Rat => Object.FindObjectOfType<RatatoskrBehavior>();
    static RatatoskrPrimeBehavior Prime => Object.FindObjectOfType<RatatoskrPrimeBehavior>();

    /// <summary>
    /// Compares with a tolerance of 0.01 units of distance, since positions reached through stepped
    /// physics rarely match exactly; the failure message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual);
    }

    /// <summary>
    /// Builds the per-phase list the boss fields take: element 0 is used in phase 0, element 1 in
    /// phase 1.
    /// </summary>
    static List<float> Two(float phase0, float phase1)
    {
        return new List<float> { phase0, phase1 };
    }

    /// <summary>
    /// Loads the arena with the level's save holding what is given, sets the boss up, walks into the trigger and reads
    /// the intro (two lines; a claimed drop skips it), so that the boss walks half a second between attacks.
    /// </summary>
    void StartFight<T>(string scene, Action<T> setup, List<string> killed = null, List<string> claimed = null) where T : MonoBehaviour
    {
        WriteSceneSave(scene, killed, claimed);
        Load(scene);
        // dynamic lets one method serve both boss types; the shared field names below are bound at
        // run time, so a type without them fails only when this runs.
        dynamic boss = Object.FindObjectOfType<T>();
        // A boss saved as killed is absent at load, so the method returns and leaves the test to
        // check the scene as loaded.
        if (boss == null)
        {
            return;
        }
        // Fixed 0.5 s walks with zero idle odds keep the time between attacks the same on every
        // run; setup runs after this so a test can replace them.
        boss.minWalkTimes = boss.maxWalkTimes = Two(0.5f, 0.5f);
        boss.idleProbs = Two(0, 0);
        setup?.Invoke(boss);
        // The trigger message is sent straight to the trigger with the player's collider instead
        // of waiting for a physics contact.
        FrameLoop.SendMessage(Find("BossTrigger"), "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Press("Submit");
        Press("Submit");
        // Runs 1.1 s so the fight is under way before the test's first assertion.
        Run(1.1f);
    }

    /// <summary>
    /// Slams in phase 0; wall slams from phase 1 on.
    /// </summary>
    static void SlamThenWallSlam(RatatoskrBehavior rat)
    {
        // Only the slam list differs between phases, so crossing the phase cutoff alone moves the
        // boss from slamming to wall slamming.
        rat.slamProbs = Two(1, 2);
        rat.wallSlamProbs = Two(1, 1);
        rat.acornTossProbs = Two(1, 1);
    }

    [Fact]
    public void RatatoskrWalksThenSlamsAtThePlayerLandingWithTheSlamEffectAndAShakeThenWalksAgain()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, SlamThenWallSlam);
        Assert.True(Rat.enabled);
        Assert.True(UI.bossHealthBar.gameObject.activeSelf);
        // Only the size of the horizontal speed is checked, because the walking direction depends
        // on where the boss stands.
        Assert.Equal(4, Mathf.Abs(Rat.GetComponent<CorgiController>().Speed.x));

        RunUntil(() => Anim == "slam");
        // The boss starts at x 20 and the player stands at 0, so turning to the player means
        // facing left.
        Assert.False(Rat.GetComponent<Character>().IsFacingRight);
        GameObject damage = Rat.GetComponent<RatatoskrSlam>().damageTouch.gameObject;
        Assert.True(damage.activeSelf);
        Transform camera = Camera.main.transform;
        // The camera shake is a DOTween tween on the main camera's transform, so its start marks
        // the moment of landing.
        RunUntil(() => DOTween.IsTweening(camera));
        Vector3 landing = Rat.transform.position;
        Assert.Equal(0, landing.y);
        Run(0.1f);
        // The slam effect, spawned 0.1 s after landing, must sit within 0.01 of the landing point.
        Near(landing, Object.FindObjectOfType<VFXSlam>().transform.position);

        // Half a second after the landing the damage touch is off and the walk has resumed at its
        // usual speed.
        Run(0.4f);
        Assert.False(damage.activeSelf);
        Assert.True(Rat.GetComponent<CorgiController>().enabled);
        Assert.Equal(4, Mathf.Abs(Rat.GetComponent<CorgiController>().Speed.x));
    }

    /// <summary>
    /// The boss's jump from where it takes off to where it dives, read by its animation.
    /// </summary>
    static float JumpLength(Func<Transform> boss)
    {
        float from = 0;
        // Until the jump animation starts, the lambda keeps overwriting from with the current x;
        // once Anim is "jump" it keeps the old value, so from holds the last position before
        // takeoff.
        RunUntil(() => { from = Anim == "jump" ? from : boss().position.x; return Anim == "jump"; });
        RunUntil(() => Anim == "slam");
        return boss().position.x - from;
    }

    [Fact]
    public void WithNoTreeInViewTheSlamAndThePogoSlamStillJumpTheirWholeWayTowardThePlayer()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, rat =>
        {
            SlamThenWallSlam(rat);
            // A view distance of 1 keeps every tree out of view for the slam's jump.
            rat.GetComponent<RatatoskrSlam>().viewDistance = 1;
        });
        // Expects 3 units toward the player on the left, to two decimal places.
        Assert.Equal(-3, JumpLength(() => Rat.transform), 2);

        // A second StartFight in the same test reloads into the Prime arena; Prime resolves to the
        // new scene's boss.
        StartFight<RatatoskrPrimeBehavior>(Scenes.RatatoskrPrimeArena, prime =>
        {
            PrimeOdds(2, 1, 2)(prime);
            prime.GetComponent<RatatoskrPogoSlam>().viewDistance = 1;
        });
        Assert.Equal(-3, JumpLength(() => Prime.transform), 2);
    }

    [Fact]
    public void BelowTheCutoffRatatoskrTurnsToTheWallSlamRunningToTheTreeClimbingAndDivingTowardThePlayer()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, SlamThenWallSlam);
        // 60 of the boss's 100 health leaves 40, shown as a 0.4 fill, and crosses into phase 1,
        // where SlamThenWallSlam makes the wall slam the attack.
        Rat.GetComponent<Health>().Damage(60, Player.gameObject, 0f, 0f);
        Assert.Equal(0.4f, UI.bossHealthBar.progressBar.foregroundBar
            .GetComponent<UnityEngine.UI.Image>().fillAmount);

        RunUntil(() => Anim == "run");
        // The tree's right side is at 4.5, the boss half a unit wide.
        RunUntil(() => Rat.transform.position.y > 0);
        // The tree's right side at 4.5 plus half the boss's width puts it at x 5 on the first
        // frame above the ground.
        Assert.Equal(5, Rat.transform.position.x, 1);
        RunUntil(() => Anim == "jump");
        // The dive begins from height 4, with the boss turned right, away from the tree.
        Assert.Equal(4, Rat.transform.position.y, 2);
        Assert.True(Rat.GetComponent<Character>().IsFacingRight);
        RunUntil(() => Anim == "slam");
        // The player stands at 0, so the jump goes the least distance out: 3.
        Near(new Vector3(8, 5, 0), Rat.transform.position);
        Assert.True(Find("WallSlamDamage").activeSelf);
        RunUntil(() => DOTween.IsTweening(Camera.main.transform));
        // The boss lands straight below its dive start, at x 8, with its rotation cleared.
        Near(new Vector3(8, 0, 0), Rat.transform.position);
        Assert.Equal(Vector3.zero, Rat.transform.localEulerAngles);
    }

    [Fact]
    public void KilledWhileFadingUpTheTreeTheWallSlammingRatatoskrComesBackIntoSight()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, rat =>
        {
            SlamThenWallSlam(rat);
            // Setting invisible makes the wall slam fade the boss while it climbs.
            rat.GetComponent<RatatoskrWallSlam>().invisible = true;
        });
        Spine.Skeleton skeleton = Rat.GetComponent<Monster>().torso.spineAnim.Skeleton;
        // The starting skeleton color is kept to compare with the color after death.
        Color color = skeleton.GetColor();
        Rat.GetComponent<Health>().Damage(60, Player.gameObject, 0f, 0f);
        RunUntil(() => Rat.transform.position.y > 1);
        Assert.True(skeleton.GetColor().a < 1);

        // These 40 points bring the total to 100, killing the boss mid-climb.
        Rat.GetComponent<Health>().Damage(40, Player.gameObject, 0f, 0f);
        RunUntil(() => Object.FindObjectOfType<DialogueWindow>() != null);
        // By the time the death dialogue opens, the color, alpha included, must be back to the
        // starting one.
        Assert.Equal(color, skeleton.GetColor());
    }

    [Fact]
    public void TheAcornTossGoesBackToTheStartAndThrowsAnAcornThatHurtsThePlayerWhereItLandsThenTheWalkGoesOn()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, rat =>
        {
            // Slam and wall slam lists at 2 and the acorn toss at 1 in both phases make every
            // attack a toss, which the toss tests below rely on.
            rat.slamProbs = rat.wallSlamProbs = Two(2, 2);
            rat.acornTossProbs = Two(1, 1);
        });
        AcornBombProjectile acorn = null;
        // The assignment inside the condition keeps the acorn as soon as it spawns, for the checks
        // that follow.
        RunUntil(() => (acorn = Object.FindObjectOfType<AcornBombProjectile>()) != null);
        // Going back to the start means the boss stands exactly at (20, 0, 0) when the acorn
        // appears.
        Assert.Equal(new Vector3(20, 0, 0), Rat.transform.position);
        Assert.Equal("toss", Anim);

        // Once the acorn is within 0.5 of the player, the hit is sent straight to its damage touch
        // so the result does not depend on collision timing.
        RunUntil(() => (acorn.transform.position - Player.transform.position).magnitude < 0.5f);
        Health health = Player.GetComponent<Health>();
        int before = health.CurrentHealth;
        FrameLoop.SendMessage(acorn.GetComponentInChildren<MonsterDamageOnTouch>().gameObject, "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        // The damage taken equals the boss's Monster attack value.
        Assert.Equal(before - Rat.GetComponent<Monster>().attack, health.CurrentHealth);

        // The walk resumes 0.1 s after the acorn deactivates.
        RunUntil(() => !acorn.gameObject.activeSelf);
        Run(0.1f);
        Assert.True(Rat.GetComponent<CorgiController>().enabled);
        Assert.Equal(4, Mathf.Abs(Rat.GetComponent<CorgiController>().Speed.x));
    }

    [Fact]
    public void AnAcornTossBegunAtTheStartFacingLeftAsEachTossLeavesItThrowsFromThereInsteadOfWalkingOff()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, rat =>
        {
            rat.slamProbs = rat.wallSlamProbs = Two(2, 2);
            rat.acornTossProbs = Two(1, 1);
            // Zero walk time makes each toss follow the last at once, so the boss never leaves the
            // start between tosses.
            rat.minWalkTimes = rat.maxWalkTimes = Two(0, 0);
        });
        for (int toss = 0; toss < 2; toss++)
        {
            RunUntil(() => Object.FindObjectOfType<AcornBombProjectile>() != null);
            Assert.Equal(new Vector3(20, 0, 0), Rat.transform.position);
            Assert.False(Rat.GetComponent<Character>().IsFacingRight);
            // Waits until the acorn object is gone before looking for the next toss.
            RunUntil(() => Object.FindObjectOfType<AcornBombProjectile>() == null);
        }
    }

    [Fact]
    public void KilledAsItReadiesTheTossRatatoskrThrowsNothingAndStaysIdleForItsLastWords()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, rat =>
        {
            rat.slamProbs = rat.wallSlamProbs = Two(2, 2);
            rat.acornTossProbs = Two(1, 1);
        });
        // The jump back to the start followed by idle marks the moment the boss readies its throw;
        // the kill lands then.
        RunUntil(() => Anim == "jump");
        RunUntil(() => Anim == "idle");
        Rat.GetComponent<Health>().Damage(100, Player.gameObject, 0f, 0f);
        // Stepping one frame at a time for a full second checks every frame, not only the end.
        for (float t = 0; t < 1; t += FrameTime)
        {
            FrameLoop.Step(FrameTime);
            Assert.Equal("idle", Anim);
            Assert.Null(Object.FindObjectOfType<AcornBombProjectile>());
        }
        Assert.Equal("Enough! I'm off up the tree!", Object.FindObjectOfType<DialogueWindow>().dialogueText.text);
    }

    [Fact]
    public void AClawHitInTheWalkAfterATossThrowsNoStrayAcornAndTheWalkRunsItsTime()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, rat =>
        {
            rat.slamProbs = rat.wallSlamProbs = Two(2, 2);
            rat.acornTossProbs = Two(1, 1);
            // A 3 s walk leaves room to see that the next toss does not start early.
            rat.minWalkTimes = rat.maxWalkTimes = Two(3, 3);
        });
        RunUntil(() => Object.FindObjectOfType<AcornBombProjectile>() != null);
        // After the acorn is gone, and 0.1 s more, the animation is still "toss" while the boss
        // walks on.
        RunUntil(() => Object.FindObjectOfType<AcornBombProjectile>() == null);
        Run(0.1f);
        Assert.Equal("toss", Anim);

        Hit(Rat, 0f);
        // No acorn flies, and the next toss's run back waits for the end of the 3 s walk.
        for (float t = 0; t < 2.5f; t += FrameTime)
        {
            FrameLoop.Step(FrameTime);
            Assert.Null(Object.FindObjectOfType<AcornBombProjectile>());
            Assert.NotEqual("run", Anim);
        }
    }

    /// <summary>
    /// The Prime slams, pogo slams, rains acorns or wall slams by the lowest of the thresholds given.
    /// </summary>
    static Action<RatatoskrPrimeBehavior> PrimeOdds(float slam, float pogo, float rain, float wall = 2)
    {
        return prime =>
        {
            // Each list holds the same value in both phases, so damage that changes the phase does
            // not change the attack choice.
            prime.slamProbs = Two(slam, slam);
            prime.pogoSlamProbs = Two(pogo, pogo);
            prime.acornSlamProbs = Two(rain, rain);
            prime.wallSlamProbs = Two(wall, wall);
        };
    }

    [Fact]
    public void ThePogoSlamJumpsAndDivesAtThePlayerItsRolledNumberOfTimes()
    {
        StartFight<RatatoskrPrimeBehavior>(Scenes.RatatoskrPrimeArena, prime =>
        {
            PrimeOdds(2, 1, 2)(prime);
            prime.minWalkTimes = prime.maxWalkTimes = Two(2, 2);
            // The jump count may range from 2 to 3; the test expects exactly 2 dives.
            prime.GetComponent<RatatoskrPogoSlam>().minjumpCount = 2;
            prime.GetComponent<RatatoskrPogoSlam>().maxjumpCount = 3;
        });
        int dives = 0;
        string last = Anim;
        RunUntil(() =>
        {
            // Counts only frames where the animation turns into "slam", so a dive that lasts many
            // frames counts once.
            dives += Anim == "slam" && last != "slam" ? 1 : 0;
            last = Anim;
            // Stops once at least one dive has happened and the controller is enabled again,
            // meaning the pogo slam is over.
            return dives > 0 && Prime.GetComponent<CorgiController>().enabled;
        });
        Assert.Equal(2, dives);
        Assert.Equal(0, Prime.transform.position.y);
    }

    [Fact]
    public void TheAcornRainDropsItsAcornsFromTheTreeAndTheLastOneBringsThePrimeDownThenNoSecondRainFollows()
    {
        // T is inferred from the Action PrimeOdds returns.
        StartFight(Scenes.RatatoskrPrimeArena, PrimeOdds(2, 0, 1));
        RunUntil(() => Object.FindObjectOfType<AcornBomb>() != null);
        List<AcornBomb> acorns = Object.FindObjectsOfType<AcornBomb>().ToList();
        // The rain drops between 6 and 8 acorns, each dealing 3 damage, while the Prime waits at
        // (5, 4, 0) up the tree.
        Assert.InRange(acorns.Count, 6, 8);
        Assert.All(acorns, acorn => Assert.Equal(3, acorn.damageTouch.DamageCaused));
        Near(new Vector3(5, 4, 0), Prime.transform.position);

        // While one acorn is still falling, the lowest acorn has reached y 0 and the Prime has not
        // left height 4.
        RunUntil(() => acorns.Count(acorn => acorn.gameObject.activeSelf) == 1);
        Assert.Equal(0, acorns.Select(acorn => acorn.transform.position.y).Min());
        Assert.Equal(4, Prime.transform.position.y);
        RunUntil(() => Prime.transform.position.y == 0);
        // By the time the Prime reaches the ground, every acorn is inactive.
        Assert.DoesNotContain(acorns, acorn => acorn.gameObject.activeSelf);
        RunUntil(() => Prime.GetComponent<CorgiController>().enabled);
        // The Prime lands between x 6.4 and 6.6 before walking on.
        Assert.InRange(Prime.transform.position.x, 6.4f, 6.6f);
        // A second rain is swapped for the only other attack with odds: the slam.
        RunUntil(() => Anim == "jump");
    }

    [Fact]
    public void KilledDuringItsAcornRainThePrimeStaysWhereItFellWhileTheLastAcornsLand()
    {
        StartFight(Scenes.RatatoskrPrimeArena, PrimeOdds(2, 0, 1));
        RunUntil(() => Object.FindObjectOfType<AcornBomb>() != null);
        List<AcornBomb> acorns = Object.FindObjectsOfType<AcornBomb>().ToList();
        // Down to its last point, it dies of a hit up the tree.
        Prime.GetComponent<Health>().CurrentHealth = 1;
        Hit(Prime, 0.1f);
        RunUntil(() => Object.FindObjectOfType<DialogueWindow>() != null);
        Assert.Equal("The tree... is yours...", Object.FindObjectOfType<DialogueWindow>().dialogueText.text);
        // Position and facing are recorded when the death dialogue opens, to compare after the
        // remaining acorns land.
        Vector3 fellAt = Prime.transform.position;
        bool facingRight = Prime.GetComponent<Character>().IsFacingRight;

        RunUntil(() => acorns.All(acorn => !acorn.gameObject.activeSelf));
        // Two more seconds after the last acorn lands, so any later movement or turning would
        // show.
        Run(2f);
        Assert.Equal(fellAt, Prime.transform.position);
        Assert.Equal(facingRight, Prime.GetComponent<Character>().IsFacingRight);
    }

    [Fact]
    public void ThePrimesWalkSoundPlaysOnceAStepAfterManyWalks()
    {
        // Only the wall slam list is set to 1, and the long run covers many walks between attacks.
        StartFight(Scenes.RatatoskrPrimeArena, PrimeOdds(2, 2, 2, 1));
        var heard = new HashSet<AudioSource>();
        int most = 0;
        for (float t = 0; t < 8; t += FrameTime)
        {
            FrameLoop.Step(FrameTime);
            // Count checks the clip first and calls heard.Add only for walk-sound sources; Add
            // returns true only for a source not seen before. Each frame thus counts newly
            // appeared walk sources, and most keeps the largest count of any frame. The assertion
            // of 1 means no frame starts two at once.
            most = Math.Max(most, Object.FindObjectsOfType<AudioSource>().Count(s => s.clip == Prime.walkSfx && heard.Add(s)));
        }
        Assert.Equal(1, most);
    }

    /// <summary>
    /// A 9 s walk keeps any attack from starting while these tests act.
    /// </summary>
    static void LongWalk(dynamic boss)
    {
        boss.minWalkTimes = boss.maxWalkTimes = Two(9, 9);
    }

    [Fact]
    public void BeatenRatatoskrSaysItsLastLineGivesTheRewardsOnceClimbsOutOverTheTreeAndOpensTheWay()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, LongWalk);
        RatatoskrSequence sequence = Object.FindObjectOfType<RatatoskrSequence>();
        // References are taken before the kill, since the boss object later deactivates and Rat
        // then stops finding it.
        GameObject rat = Rat.gameObject, block = Rat.nextLevelBlock, checkPoint = Rat.checkPoint, npc = Rat.ratatoskrNpc;
        rat.GetComponent<Health>().Damage(100, Player.gameObject, 0f, 0f);
        Assert.False(UI.bossHealthBar.gameObject.activeSelf);
        Assert.False(sequence.gameObject.activeSelf);
        Assert.False(sequence.stageBlock.activeSelf);
        Assert.True(sequence.postBattleBgmPlayer.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Enough! I'm off up the tree!", Object.FindObjectOfType<DialogueWindow>().dialogueText.text);

        // Closing the last line hands out the rewards: 5 coins, the tail1 part and DNA "1-0". The
        // drop is marked claimed at once, while the kill is saved only once the boss is gone, and
        // input stays off until then.
        Press("Submit");
        Assert.Equal(5, Object.FindObjectsOfType<EvoCoin>().Length);
        Assert.Equal("tail1", Object.FindObjectOfType<EvoPartItem>().itemCode);
        Assert.Contains("1-0", Player.dnaList);
        Assert.True(SaveManager.Instance.IsBossDropClaimed("rat1"));
        Assert.False(InputManager.Instance.InputDetectionActive);
        Assert.False(SaveManager.Instance.IsBossKilled("rat1"));

        float right = 0, top = 0;
        // Tracks the highest x and y the boss reaches until it deactivates.
        RunUntil(() =>
        {
            right = Mathf.Max(right, rat.transform.position.x);
            top = Mathf.Max(top, rat.transform.position.y);
            return !rat.activeSelf;
        });
        // The right tree's left side is at 25.5: the boss walks on 2 into it, then climbs 12.
        Assert.Equal(27, right, 0);
        // Once the boss is gone the block is off, the checkpoint and NPC are on, the kill is saved
        // and input is back.
        Assert.Equal(12, top, 0);
        Assert.False(block.activeSelf);
        Assert.True(checkPoint.activeSelf);
        Assert.True(npc.activeSelf);
        Assert.True(SaveManager.Instance.IsBossKilled("rat1"));
        Assert.True(InputManager.Instance.InputDetectionActive);
    }

    [Fact]
    public void ABeatenRatatoskrStaysOffAtLoadWithTheWayOpen()
    {
        // The killed list puts "rat1" in the save, so the boss is absent at load and StartFight
        // returns early.
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, null, killed: new List<string> { "rat1" });
        Assert.Null(Rat);
        Assert.Null(Object.FindObjectOfType<RatatoskrSequence>());
        Assert.Null(Find("NextLevelBlock"));
        Assert.NotNull(Find("BossCheckPoint"));
        Assert.NotNull(Find("RatatoskrNpc"));
    }

    [Fact]
    public void AKnownPrimeFightsAfterTheCameraHoldWithoutTheIntroAndGivesNoSecondRewards()
    {
        // With "rat2" already claimed, the fight starts without the intro.
        StartFight<RatatoskrPrimeBehavior>(Scenes.RatatoskrPrimeArena, LongWalk, claimed: new List<string> { "rat2" });
        Assert.True(Prime.enabled);
        Prime.GetComponent<Health>().Damage(200, Player.gameObject, 0f, 0f);
        Assert.Equal("The tree... is yours...", Object.FindObjectOfType<DialogueWindow>().dialogueText.text);

        Press("Submit");
        GameObject prime = Prime.gameObject;
        RunUntil(() => !prime.activeSelf);
        Assert.True(SaveManager.Instance.IsBossKilled("rat2"));
        // A claimed drop yields no coins and no part on a second win.
        Assert.Empty(Object.FindObjectsOfType<EvoCoin>());
        Assert.Null(Object.FindObjectOfType<EvoPartItem>());
    }

    [Fact]
    public void ThePlayersDeathResetsRatatoskrToFullHealthAtItsStartAndTheNextTriggerSkipsTheIntro()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, SlamThenWallSlam);
        RatatoskrSequence sequence = Object.FindObjectOfType<RatatoskrSequence>();
        // 30 damage first, so the reset to full health can be seen.
        Rat.GetComponent<Health>().Damage(30, Player.gameObject, 0f, 0f);
        RunUntil(() => Anim == "slam");
        KillPlayerWith(Rat.GetComponent<RatatoskrSlam>().damageTouch);
        // 1.1 s after the player dies, the boss is disabled, back at full health, near x 20 and
        // facing left, with the stage block off.
        Run(1.1f);
        Assert.False(Rat.enabled);
        Assert.False(sequence.stageBlock.activeSelf);
        Assert.Equal(100, Rat.GetComponent<Health>().CurrentHealth);
        Assert.Equal(20, Rat.transform.position.x, 0);
        Assert.False(Rat.GetComponent<Character>().IsFacingRight);

        // The second trigger opens no dialogue, and 1.1 s later the boss is enabled again.
        FrameLoop.SendMessage(Find("BossTrigger"), "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Assert.Null(Object.FindObjectOfType<DialogueWindow>());
        Run(1.1f);
        Assert.True(Rat.enabled);
    }

    [Fact]
    public void FallingOutOfTheArenaFadesAndReloadsTheScene()
    {
        StartFight<RatatoskrBehavior>(Scenes.RatatoskrArena, SlamThenWallSlam);
        RatatoskrBehavior rat = Rat;
        // Placing the boss at y -3, below the arena, is enough; one frame later it is disabled.
        rat.transform.position = new Vector3(15, -3, 0);
        FrameLoop.Step(FrameTime);
        Assert.False(rat.enabled);
        Run(1.1f);
        // Unity's overloaded == reports a destroyed object as null, so this shows the old boss was
        // destroyed by the reload.
        Assert.True(rat == null);
        // The reloaded scene holds a new, disabled boss at its start.
        Near(new Vector3(20, 0, 0), Rat.transform.position);
        Assert.False(Rat.enabled);
    }
}
