/*
 * Exercises the Hellboy boss fight through the frame loop: the wake-up dialogue, each attack
 * (long-range volleys, lobbed scrub projectiles, flames), the prone window in which only the gem
 * takes damage, the phase odds past the health cutoff, the ending and rewards, and retries after
 * the player dies. Fight fixes the attack odds for both phases before the trigger, so each test
 * picks its attack. The tests expect a probability of 1 on an earlier attack to win: odds of 1,1,1
 * give the long range, 0,1,1 the scrub and 0,0,1 the flames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class HellboyTests : BossFightTest
{
    HellboyBehavior hellboy;
    /// <summary>
    /// Reads the stage block through the current boss sequence singleton cast to HellboySequence;
    /// the cast throws if another kind of sequence is current.
    /// </summary>
    GameObject StageBlock => ((HellboySequence)CGSingleton<BossSequence>.Instance).stageBlock;

    /// <summary>
    /// Loads the arena with these odds in both phases, walks into the trigger and reads the intro.
    /// </summary>
    void Fight(float longRange, float scrub, float flame)
    {
        Load(Scenes.HellboyArena);
        hellboy = UnityEngine.Object.FindObjectOfType<HellboyBehavior>();
        // Each list holds one probability per phase, at index 0 and index 1. Setting both keeps
        // the chosen attack the same after the phase change.
        hellboy.longRangeProbs = new() { longRange, longRange };
        hellboy.scrubProbs = new() { scrub, scrub };
        hellboy.flameProbs = new() { flame, flame };
        Trigger();
        // Two Submit presses read through the intro dialogue, and the wait then lasts until the
        // behaviour turns itself on.
        Press("Submit");
        Press("Submit");
        RunUntil(() => hellboy.enabled);
    }

    [Fact]
    public void TheArenaLoadsWithoutErrors()
    {
        // Console.Error is swapped for a StringWriter only around the load, so anything written to
        // it while the arena loads makes the captured text non-empty. The original writer is
        // restored before the assertion.
        TextWriter stderr = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        Load(Scenes.HellboyArena);
        Console.SetError(stderr);
        Assert.Equal("", log.ToString());
    }

    [Fact]
    public void TheFirstMeetingWakesHellboyAfterTheDialogueThenTheFightStarts()
    {
        Load(Scenes.HellboyArena);
        hellboy = UnityEngine.Object.FindObjectOfType<HellboyBehavior>();
        Trigger();
        // These checks run right after the trigger, before any dialogue is read: the blocker is
        // up, the boss targets the player and the boss music plays while Hellboy still sleeps.
        Assert.True(StageBlock.activeSelf);
        Assert.Same(Player, hellboy.GetComponent<Boss>().targetPlayer);
        Assert.True(CGSingleton<BossSequence>.Instance.bossBgmPlayer.GetComponent<AudioSource>().isPlaying);
        Assert.Equal("Who wakes me from my sleep? You will burn for it.", UI.GetComponentInChildren<DialogueWindow>().dialogueText.text);
        Assert.Equal("sleep", Anim);

        Press("Submit");
        Press("Submit");
        // After the second Submit the wake animation plays, but the behaviour stays off until
        // about a second has passed.
        Assert.Equal("sleep_to_idle", Anim);
        Assert.False(hellboy.enabled);
        Run(1f);
        Assert.True(hellboy.enabled);
        Assert.True(UI.bossHealthBar.gameObject.activeSelf);
        Assert.Equal("idle", Anim);
    }

    [Fact]
    public void TheCycleChargesARolledAttackThenLiesProneWithTheGemOpenAndKnocksBackAPlayerAtTheBlocker()
    {
        Fight(0, 1, 1);
        RunUntil(() => Anim == "attack_windup");
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip == hellboy.chargeSfx);
        RunUntil(() => Anim == "attack_winddown");
        // During the wind-down the power orb shows in the colour of the chosen attack, here the
        // scrub colour.
        Assert.True(hellboy.powerOrb.gameObject.activeSelf);
        Assert.Equal(hellboy.scrubOrbColor, hellboy.powerOrb.color);
        RunUntil(() => Anim == "prone");
        Assert.True(hellboy.gem.gameObject.activeSelf);
        Assert.False(hellboy.powerOrb.gameObject.activeSelf);
        Assert.Equal(hellboy.blockerEndPos, hellboy.blocker.localPosition);

        // The player's hits reach the boss only through the gem.
        Hit(hellboy);
        // 500 is the boss's full health, the same value a retry restores, so a hit on the body
        // leaves it untouched.
        Assert.Equal(500, BossHealth.CurrentHealth);
        Hit(hellboy.gem);
        Assert.True(BossHealth.CurrentHealth < 500);
        // The boss health follows the gem's own health value exactly.
        Assert.Equal(hellboy.gem.evoHealth.CurrentHealth, BossHealth.CurrentHealth);

        // Placing the player at x = 12.5, against the blocker, sets up the knockback as Hellboy
        // rises. 1.1 s later the player stands at 9.5, 3 units back, and the blocker has returned
        // to its start.
        Player.transform.position = new Vector3(12.5f, 0, 0);
        RunUntil(() => Anim == "prone_to_idle");
        Assert.False(hellboy.gem.gameObject.activeSelf);
        Run(1.1f);
        Assert.Equal(9.5f, Player.transform.position.x, 2);
        Assert.Equal(hellboy.blockerStartPos, hellboy.blocker.localPosition);
        // Control is given back to the player once the knockback is over.
        Assert.True(Player.Monster.ControllerRef.enabled);
        Assert.Equal("idle", Anim);
    }

    [Fact]
    public void AGemHitJustBeforeTheGemGoesOffLeavesItOpenToHitsAtTheNextProne()
    {
        Fight(0, 1, 1);
        RunUntil(() => Anim == "prone");
        // After a first hit's pause, a hit's invulnerability (1.1 s) outlasts what is left of the prone.
        Hit(hellboy.gem);
        // 2.2 s lets the first hit's pause and invulnerability run out, so the next hit can land.
        Run(2.2f);
        // This hit comes late in the prone, so its invulnerability is still on when the gem goes
        // off.
        Hit(hellboy.gem, 0);
        int health = BossHealth.CurrentHealth;
        RunUntil(() => !hellboy.gem.gameObject.activeSelf);
        Assert.True(hellboy.gem.evoHealth.Invulnerable);

        // At the next prone the gem must take damage again, so the leftover invulnerability must
        // not carry into it.
        RunUntil(() => Anim == "prone");
        Hit(hellboy.gem);
        Assert.True(BossHealth.CurrentHealth < health);
    }

    /// <summary>
    /// Collects the z rotations of the active long-range projectiles in ascending order, so the
    /// checks do not depend on spawn order.
    /// </summary>
    static float[] Angles() => UnityEngine.Object.FindObjectsOfType<SahaginProjectile>().Where(p => p.gameObject.activeInHierarchy)
        .Select(p => p.transform.localEulerAngles.z).OrderBy(a => a).ToArray();

    [Fact]
    public void TheLongRangeGroupsFireAtTheirAnglesAndDelays()
    {
        Fight(1, 1, 1);
        RunUntil(() => Anim == "attack_mist");
        Assert.Equal(new[] { 90f, 135f, 180f }, Angles());
        // The first group fires at 90, 135 and 180 degrees. By 0.41 s later the second group has
        // added 160, 205 and 250 between them.
        Run(0.41f);
        Assert.Equal(new[] { 90f, 135f, 160f, 180f, 205f, 250f }, Angles());
        // Each projectile found deals 3 damage on touch.
        Assert.All(UnityEngine.Object.FindObjectsOfType<SahaginProjectile>(), p => Assert.Equal(3, p.damageOnTouch.DamageCaused));
    }

    [Fact]
    public void TheScrubTossesItsProjectilesInArcsToTheirMarkersAndTheyFreezeInAHitPause()
    {
        Fight(0, 1, 1);
        RunUntil(() => Anim == "attack_mist");
        Run(0.1f);
        HellboyScrubProjectile first = UnityEngine.Object.FindObjectsOfType<HellboyScrubProjectile>().Single(p => p.gameObject.activeInHierarchy);
        // 0.1 s after the throw the projectile is still above y = 1, in the air, while its marker
        // already plays its entry animation at the landing spot.
        Assert.True(first.transform.position.y > 1f);
        Assert.Equal("entry", first.marker.state.GetCurrent(0).Animation.Name);
        Vector3 landing = first.marker.transform.position;
        // With the boss at x = 14, the landing lies 12 to 18 units to its left, between x = -4 and
        // 2. It must also fall between the stage block and the blocker.
        Assert.InRange(landing.x, 14 - 18, 14 - 12);
        Assert.InRange(landing.x, StageBlock.transform.position.x, hellboy.blocker.position.x);

        // Hitting the player with the projectile's hitbox starts a hit pause. The position sampled
        // 0.15 s later must not change over the next 0.2 s.
        FrameLoop.SendMessage(first.damageOnTouch.gameObject, "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Run(0.15f);
        Vector3 paused = first.transform.position;
        Run(0.2f);
        Assert.Equal(paused, first.transform.position);
        Run(1.5f);
        // 1.5 s later three scrubs are active, and the first has landed on its marker's x while
        // the marker loops.
        Assert.Equal(3, Active<HellboyScrubProjectile>());
        Assert.Equal(landing.x, first.transform.position.x, 3);
        Assert.Equal("loop", first.marker.state.GetCurrent(0).Animation.Name);
    }

    [Fact]
    public void ALandedScrubGoesOffWithItsMarkerAfterItsLifeTime()
    {
        Fight(0, 1, 1);
        RunUntil(() => Active<HellboyScrubProjectile>() == 1);
        HellboyScrubProjectile first = UnityEngine.Object.FindObjectsOfType<HellboyScrubProjectile>().Single(p => p.gameObject.activeInHierarchy);
        Spine.Unity.SkeletonAnimation marker = first.marker;
        // 2.9 s after the first scrub appears it is still there, and by 3.1 s it is off while its
        // marker plays exit. Its life therefore ends between those times, and the marker itself
        // turns off within 0.5 s more.
        Run(2.9f);
        Assert.True(first.gameObject.activeSelf);
        Assert.Equal("loop", marker.AnimationName);
        Run(0.2f);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal("exit", marker.AnimationName);
        Run(0.5f);
        Assert.False(marker.gameObject.activeSelf);
    }

    [Fact]
    public void TheFlamesBlazeWithTheBossAttackAndGoOutAfterTheAttackTime()
    {
        Fight(0, 0, 1);
        RunUntil(() => Anim == "attack_channeling");
        // flames[0] stays off at the start of the channelling. 1.1 s later its emission is on and
        // its hitbox has grown to full x scale.
        HellboyFlame flame = hellboy.GetComponent<HellboyFlamethrower>().flames[0];
        Assert.False(flame.gameObject.activeSelf);
        Run(1.1f);
        Assert.True(flame.flameParticle.emission.enabled);
        Assert.Equal(1f, flame.damageOnTouch.transform.localScale.x);
        int health = Player.Monster.healthRef.CurrentHealth;
        FrameLoop.SendMessage(flame.damageOnTouch.gameObject, "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        // A single touch costs the player 3 health.
        Assert.Equal(health - 3, Player.Monster.healthRef.CurrentHealth);

        RunUntil(() => Anim == "attack_winddown");
        Assert.True(flame.flameParticle.emission.enabled);
        // Emission lasts into the wind-down and has stopped by idle_to_prone, when the hitbox has
        // shrunk back to an x scale of 0.
        RunUntil(() => Anim == "idle_to_prone");
        Assert.False(flame.flameParticle.emission.enabled);
        Assert.Equal(0f, flame.damageOnTouch.transform.localScale.x);
    }

    /// <summary>
    /// Phase 0 always fires the long range, phase 1 always the flames.
    /// </summary>
    void FightWithPhaseOdds()
    {
        Fight(1, 1, 1);
        hellboy.longRangeProbs[1] = hellboy.scrubProbs[1] = 0;
        // Waiting for prone puts the gem in reach for the damage the callers deal next.
        RunUntil(() => Anim == "prone");
    }

    [Fact]
    public void PastTheCutoffThePhaseOddsApplyAndTheKillEndsWithTheDialogueAndOneTimeRewards()
    {
        FightWithPhaseOdds();
        // 250 of 500 brings the boss to half, which the bar shows as a fill of 0.5 and which takes
        // the fight past the phase cutoff.
        hellboy.gem.evoHealth.Damage(250, null, 0, 0);
        Assert.Equal(250, BossHealth.CurrentHealth);
        Assert.Equal(0.5f, UI.bossHealthBar.progressBar.foregroundBar.GetComponent<UnityEngine.UI.Image>().fillAmount);
        // Waits for either phase 1 candidate to start, attack_mist from the long range or
        // attack_channeling from the flames; with the odds set above, only the latter may come.
        RunUntil(() => Anim.StartsWith("attack_m") || Anim.StartsWith("attack_c"));
        Assert.Equal("attack_channeling", Anim);

        RunUntil(() => Anim == "prone");
        hellboy.gem.evoHealth.Damage(250, null, 0, 0);
        // The second 250 ends the fight. ReadEnding receives the closing line, the stage block and
        // the codes HB and 2-0 as they stand.
        ReadEnding("The fire... goes out... Take it, little one.", StageBlock, "HB", "2-0");
        // Exactly one part item is dropped, and 2.1 s later Hellboy himself is off.
        Assert.Equal(1, Active<EvoPartItem>());
        Run(2.1f);
        Assert.False(hellboy.gameObject.activeSelf);
    }

    [Fact]
    public void ARetryRestartsTheFightWholeWithPhase0OddsAndTheGemMeasuringFromFullHealth()
    {
        FightWithPhaseOdds();
        // 495 of 500 takes the fight into phase 1 but leaves 5 health, so the flames come next.
        hellboy.gem.evoHealth.Damage(495, null, 0, 0);
        HellboyFlame flame = hellboy.GetComponent<HellboyFlamethrower>().flames[0];
        RunUntil(() => flame.gameObject.activeInHierarchy);
        // The player dies to a flame's hitbox while the boss is hurt. 1.1 s later the retry has
        // put Hellboy back to sleep, lowered the block and refilled the health to 500.
        KillPlayerWith(flame.damageOnTouch);
        Run(1.1f);
        Assert.False(hellboy.enabled);
        Assert.False(StageBlock.activeSelf);
        Assert.Equal("sleep", Anim);
        Assert.Equal(500, BossHealth.CurrentHealth);

        // A boss met before skips the dialogue and wakes after the sequence's duration.
        Trigger();
        Assert.False(UI.GetComponentInChildren<DialogueWindow>(true).gameObject.activeSelf);
        RunUntil(() => hellboy.enabled);
        // After the retry the phase 0 odds apply again, so the first attack is the long range and
        // not the flames.
        RunUntil(() => Anim == "attack_mist" || Anim == "attack_channeling");
        Assert.Equal("attack_mist", Anim);
        RunUntil(() => Anim == "prone");
        // 30 damage leaves 470, counted from 500 and not from the 5 left before the death.
        hellboy.gem.evoHealth.Damage(30, null, 0, 0);
        Assert.Equal(470, BossHealth.CurrentHealth);
    }

    /// <summary>
    /// Counts the active long-range and scrub projectiles together, so the shots of either attack
    /// show up.
    /// </summary>
    static int Shots() => Active<SahaginProjectile>() + Active<HellboyScrubProjectile>();

    [Theory]
    [InlineData(1f, 1f)]
    [InlineData(0f, 1f)]
    [InlineData(0f, 0f)]
    public void ARetryDuringAnAttackLeavesHellboyAsleepWithNoMoreShotsOrFlamesPastTheAttackTime(float longRange, float scrub)
    {
        // The three data rows pick the long range, the scrub and the flames, since the flame odds
        // are always 1.
        Fight(longRange, scrub, 1);
        // Slow volleys and flames are still under way when the retry comes.
        hellboy.GetComponent<HellboyLongRange>().groupSpawnDelays = new() { 1.2f, 1.2f };
        hellboy.GetComponent<HellboyBallisticScrub>().shootDelays = new() { 0.8f, 0.8f };
        List<HellboyFlame> flames = hellboy.GetComponent<HellboyFlamethrower>().flames;
        // Flames take 2 s to scale their hitbox, so they are still growing when the player dies.
        flames.ForEach(f => f.colliderScaleDuration = 2f);
        MonsterDamageOnTouch hitbox = null;
        // Polls each frame for the first active hitbox with a positive x scale that targets the
        // Player layer. The bit test masks 1 shifted by that layer's index, and the assignment
        // inside the lambda keeps the hitbox that was found.
        RunUntil(() => (hitbox = UnityEngine.Object.FindObjectsOfType<MonsterDamageOnTouch>().FirstOrDefault(d =>
            d.gameObject.activeInHierarchy && d.transform.lossyScale.x > 0 && (d.TargetLayerMask & 1 << LayerMask.NameToLayer("Player")) != 0)) != null);
        KillPlayerWith(hitbox);
        Run(1.1f);
        Assert.Equal("sleep", Anim);
        Assert.All(flames, f => Assert.Equal(0f, f.damageOnTouch.transform.localScale.x));
        // After the retry the shot count is recorded and must not change over the next second, so
        // no pending volley or throw fires late.
        int shots = Shots();
        Run(1f);
        Assert.Equal(shots, Shots());
        // Another 2 s past the attack time, Hellboy must still be asleep.
        Run(2f);
        Assert.Equal("sleep", Anim);
    }

    [Fact]
    public void ARetryAsHellboyRisesFromProneLeavesHimAsleep()
    {
        Fight(1, 1, 1);
        // A short prone runs out in the pause after the player's death, so the retry comes as Hellboy rises.
        hellboy.proneDurations = new() { 0.2f, 0.2f };
        RunUntil(() => Anim == "prone");
        // Kills the player with an active long-range projectile, which odds of 1,1,1 have just
        // fired.
        KillPlayerWith(UnityEngine.Object.FindObjectsOfType<SahaginProjectile>().First(p => p.gameObject.activeInHierarchy).damageOnTouch);
        Run(1.1f);
        Assert.Equal("sleep", Anim);
        Run(3f);
        Assert.Equal("sleep", Anim);
    }

    [Fact]
    public void ABossKilledBeforeStaysOffAtLoad()
    {
        LoadBeaten(Scenes.HellboyArena, "HB", () => StageBlock);
    }
}
