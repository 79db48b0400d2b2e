/*
 * Exercises Sahagin's fight: the tongue lash, the mist wall, the cave attack, its death, the
 * player's death and retry, falling out, and the beaten state at load. StartFight loads the arena
 * and fixes walks at 0.5 s with no idling. It writes the three attack lists from a phase 0 array
 * and an optional phase 1 array, fires the trigger and presses Submit once. Tests then step time
 * and assert on animation names, positions, colliders and the SahaginMist and SahaginProjectile
 * objects present. The boss is found again through Sahagin on every use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

/// <summary>
/// Sahagin's fight in its arena as the example builds it: its three attacks, its defeat, the retry and the fall.
/// </summary>
public class SahaginTests : BossFightTest
{
    /// <summary>
    /// Looked up on every access, so after a reload it returns the new instance.
    /// </summary>
    static SahaginBehavior Sahagin => UnityEngine.Object.FindObjectOfType<SahaginBehavior>();

    /// <summary>
    /// Loads the arena, lets Sahagin walk 0.5 s each time and attack only as attack says in phase 0 (lash, mist, cave in)
    /// and phase 1, then starts the fight past its intro.
    /// </summary>
    void StartFight(float[] attack, float[] phase1 = null)
    {
        Load(Scenes.SahaginArena);
        // With no phase 1 array, both phases use the same attack odds.
        phase1 = phase1 ?? attack;
        Sahagin.minWalkTimes = Sahagin.maxWalkTimes = new List<float> { 0.5f, 0.5f };
        Sahagin.idleProbs = new List<float> { 0f, 0f };
        // The arrays are ordered lash, mist, cave in. Element 0 of each list serves phase 0 and
        // element 1 serves phase 1.
        Sahagin.lashProbs = new List<float> { attack[0], phase1[0] };
        Sahagin.mistProbs = new List<float> { attack[1], phase1[1] };
        Sahagin.caveProbs = new List<float> { attack[2], phase1[2] };
        Trigger();
        Press("Submit");
    }

    [Fact]
    public void TheTongueLashFacesThePlayerAndHurtsOnlyInItsShortWindowThenTheWalkGoesOn()
    {
        StartFight(new[] { 1f, 0f, 0f });
        RunUntil(() => Anim == "attack_tongue");
        // During the lash Sahagin faces left and its controller is off.
        Assert.False(Sahagin.GetComponent<Character>().IsFacingRight);
        Assert.False(Sahagin.GetComponent<CorgiController>().enabled);
        MonsterDamageOnTouch tongue = Sahagin.GetComponent<SahaginTongueLash>().damageOnTouch;
        // Timeline from the lash's start: the tongue is off at 0.45 s and on at 0.6 s, dealing the
        // Monster attack value. It is off again by 0.9 s, and the walk resumes by 1.05 s.
        Run(0.45f);
        Assert.False(tongue.gameObject.activeSelf);
        Run(0.15f);
        Assert.True(tongue.gameObject.activeSelf);
        Assert.Equal(Sahagin.GetComponent<Monster>().attack, tongue.DamageCaused);
        Run(0.3f);
        Assert.False(tongue.gameObject.activeSelf);
        Run(0.15f);
        Assert.True(Sahagin.GetComponent<CorgiController>().enabled);
    }

    [Fact]
    public void AHitDuringTheTongueLashPausesItOnlyAMomentAndTheWalkGoesOn()
    {
        StartFight(new[] { 1f, 0f, 0f });
        RunUntil(() => Anim == "attack_tongue");
        // A hit during the lash must lower health and must not stop the walk from coming back.
        Hit(Sahagin);
        Assert.True(BossHealth.CurrentHealth < 100);
        RunUntil(() => Sahagin.GetComponent<CorgiController>().enabled);
    }

    [Fact]
    public void KilledBeforeItsTongueLashHurtsTheTongueStaysOff()
    {
        StartFight(new[] { 1f, 0f, 0f });
        RunUntil(() => Anim == "attack_tongue");
        // Killed as the lash begins; 0.6 s later, when a live lash would already have its tongue
        // out, it stays off.
        BossHealth.Damage(100, Player.gameObject, 0f, 0f);
        Run(0.6f);
        Assert.False(Sahagin.GetComponent<SahaginTongueLash>().damageOnTouch.gameObject.activeSelf);
    }

    [Fact]
    public void TheMistWallRunsToTheNearerWallRaisesThreeMistsOneAfterAnotherAndTheLastOneEndsTheAttack()
    {
        StartFight(new[] { 0f, 1f, 0f });
        RunUntil(() => Anim == "run");
        float x = Sahagin.transform.position.x;
        // The walls' inner faces are at -5.5 and 13.5, the boss half a unit wide; it stops 0.3 short.
        float target = x > 4 ? 12.7f : -4.7f;
        RunUntil(() => Anim == "attack_mist");
        Assert.Equal(target, Sahagin.transform.position.x, 1);
        // Sorting by distance from where Sahagin stops gives the order the mists rise in: 1, 3 and
        // 5 units away.
        List<SahaginMist> mists = UnityEngine.Object.FindObjectsOfType<SahaginMist>().OrderBy(m => Math.Abs(m.transform.position.x - target)).ToList();
        Assert.Equal(new[] { 1f, 3f, 5f }, mists.Select(m => (float)Math.Round(Math.Abs(m.transform.position.x - target), 1)));
        // They rise in front of it, away from the wall it turned its back on.
        Assert.All(mists, m => Assert.InRange(m.transform.position.x, -5.5f, 13.5f));
        // The first rises at once from the same resting pose as the others.
        Assert.All(mists, m => Assert.Equal(1f, m.colliderTransform.localScale.x));
        // The third mist deals the Monster attack value.
        Assert.Equal(Sahagin.GetComponent<Monster>().attack, mists[2].damageOnTouch.DamageCaused);
        // They rise 0.3 s one after another.
        Run(0.65f);
        // 0.65 s in, each mist's collider is taller than the next by more than 0.3, matching their
        // staggered start.
        Assert.True(mists[0].colliderTransform.localScale.y > mists[1].colliderTransform.localScale.y + 0.3f);
        Assert.True(mists[1].colliderTransform.localScale.y > mists[2].colliderTransform.localScale.y + 0.3f);
        // At 2.15 s two mists remain and Sahagin still stands; at 2.75 s all are gone and the walk
        // resumes.
        Run(1.5f);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<SahaginMist>().Length);
        Assert.False(Sahagin.GetComponent<CorgiController>().enabled);
        Run(0.6f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<SahaginMist>());
        Assert.True(Sahagin.GetComponent<CorgiController>().enabled);
    }

    [Fact]
    public void TheMistWallFromMidwayBetweenTheWallsFacingRightRunsToTheRightWall()
    {
        StartFight(new[] { 0f, 1f, 0f });
        // Idle odds of 1 make it wait before its attack, so it can be moved in place while
        // standing.
        Sahagin.idleProbs = new List<float> { 1f, 1f };
        // Past the patrol's left end it walks right, then waits before its attack, placed midway between the walls.
        Sahagin.transform.position = new Vector3(-3, 0, 0);
        RunUntil(() => Sahagin.GetComponent<Character>().IsFacingRight);
        Run(0.6f);
        // x 4 is exactly midway between the walls; facing right then picks the right wall at 12.7.
        Sahagin.transform.position = new Vector3(4, 0, 0);
        RunUntil(() => Anim == "attack_mist");
        Assert.Equal(12.7f, Sahagin.transform.position.x, 1);
    }

    [Fact]
    public void TheCaveInHidesInTheNearestCaveComesOutOfAnotherFiresRingsThatFlyAndExpireAndLandsBack()
    {
        StartFight(new[] { 0f, 0f, 1f });
        RunUntil(() => Anim == "jump");
        List<Vector3> caves = Sahagin.GetComponent<SahaginCaveAttack>().caves.Select(c => c.position).ToList();
        // The nearest cave is measured at the jump, since Sahagin must come out of a different
        // one.
        Vector3 nearest = caves.OrderBy(c => Vector2.Distance(c, Sahagin.transform.position)).First();
        // The box collider stays off while Sahagin is hidden.
        Assert.False(Sahagin.GetComponent<BoxCollider2D>().enabled);
        Run(0.85f);
        Assert.Contains(Sahagin.transform.position, caves);
        Assert.NotEqual(nearest, Sahagin.transform.position);
        // 3.25 s after the jump a ring of 8 shots has fired, one every 45 degrees.
        Run(2.4f);
        List<SahaginProjectile> ring = UnityEngine.Object.FindObjectsOfType<SahaginProjectile>().ToList();
        Assert.Equal(8, ring.Count);
        Assert.Equal(Enumerable.Range(0, 8).Select(i => i * 45f), ring.Select(p => (float)Math.Round(p.transform.localEulerAngles.z)).OrderBy(z => z));
        Assert.Equal(Sahagin.GetComponent<Monster>().attack, ring[0].damageOnTouch.DamageCaused);
        Vector3 from = ring[0].transform.position;
        Run(0.5f);
        // Each shot travels 5 units in 0.5 s.
        Assert.Equal(5f, Vector2.Distance(from, ring[0].transform.position), 1);
        Run(0.6f);
        // A second ring joins the first, making 16, before the first expires.
        Assert.Equal(16, UnityEngine.Object.FindObjectsOfType<SahaginProjectile>().Length);
        Run(1.9f);
        // Sahagin is back on the ground with its collider on, and 2.2 s later only the second ring
        // remains.
        Assert.Equal(0f, Sahagin.transform.position.y);
        Assert.True(Sahagin.GetComponent<BoxCollider2D>().enabled);
        Run(2.2f);
        Assert.Equal(8, UnityEngine.Object.FindObjectsOfType<SahaginProjectile>().Length);
    }

    [Fact]
    public void KilledInTheCaveItLandsSaysItsLastLineAndOnceDoneSavesTheKillDropsItsRewardsWhereItFellAndGoes()
    {
        StartFight(new[] { 0f, 0f, 1f });
        // It waits before the attack, so it has stopped walking.
        Sahagin.idleProbs = new List<float> { 1f, 1f };
        RunUntil(() => Anim == "jump");
        // Past the reveal, while it readies its first ring.
        Run(2.3f);
        // Killed while readying its first ring: it turns idle at once. Within 1.2 s no ring
        // exists, it stands on the ground, its last line shows and the stage block is gone.
        BossHealth.Damage(100, Player.gameObject, 0f, 0f);
        Assert.Equal("idle", Anim);
        Run(1.2f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<SahaginProjectile>());
        Assert.Equal(0f, Sahagin.transform.position.y);
        DialogueWindow window = UnityEngine.Object.FindObjectOfType<DialogueWindow>();
        Assert.Equal("The mist... lifts...", window.dialogueText.text);
        Assert.Null(Find("StageBlock"));

        Vector3 fellAt = Sahagin.transform.position;
        GameObject sahagin = Sahagin.gameObject;
        // Closing the dialogue saves both the kill and the claimed drop, drops 4 coins, the arm2
        // part and DNA "1-0", and frees DeathVfx at Sahagin's x.
        Press("Submit");
        Assert.True(SaveManager.Instance.IsBossKilled("SAHAGIN"));
        Assert.True(SaveManager.Instance.IsBossDropClaimed("SAHAGIN"));
        Assert.Equal(4, UnityEngine.Object.FindObjectsOfType<EvoCoin>().Length);
        Assert.Equal("arm2", UnityEngine.Object.FindObjectOfType<EvoPartItem>().itemCode);
        Assert.Contains("1-0", Player.dnaList);
        GameObject vfx = Find("DeathVfx");
        Assert.Null(vfx.transform.parent);
        Assert.Equal(fellAt.x, vfx.transform.position.x);
        Assert.True(sahagin.activeSelf);
        // Sahagin stays active for the effect and is off 2 s later.
        Run(2f);
        Assert.False(sahagin.activeSelf);
    }

    [Fact]
    public void KilledWhileWalkingItsStepsFallSilentDuringItsLastLine()
    {
        StartFight(new[] { 1f, 0f, 0f });
        Run(0.2f);
        BossHealth.Damage(100, Player.gameObject, 0f, 0f);
        Assert.Equal("The mist... lifts...", UnityEngine.Object.FindObjectOfType<DialogueWindow>().dialogueText.text);
        Run(1.1f);
        // No AudioSource may still hold the walk clip once the last line is up.
        Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<AudioSource>(), s => s.clip == Sahagin.walkSfx);
    }

    [Fact]
    public void ThePlayersDeathResetsSahaginAndTheRetryStartsAgainInItsFirstPhase()
    {
        // Phase 0 only lashes and phase 1 only raises mists, so the first attack after the retry
        // shows which phase is running.
        StartFight(new[] { 1f, 0f, 0f }, phase1: new[] { 0f, 1f, 0f });
        Run(0.2f);
        // 60 damage moves the fight into phase 1, where the mist wall follows.
        BossHealth.Damage(60, Player.gameObject, 0f, 0f);
        RunUntil(() => Active<SahaginMist>() > 0);
        KillPlayerWith(UnityEngine.Object.FindObjectsOfType<SahaginMist>().First(m => m.gameObject.activeInHierarchy).damageOnTouch);
        Run(1.1f);
        Assert.False(Sahagin.enabled);
        Assert.Null(Find("StageBlock"));
        // The reset restores 100 health, returns Sahagin near x 8 facing left, and puts
        // StartingPlatform back on the Platforms layer.
        Assert.Equal(100, BossHealth.CurrentHealth);
        Assert.Equal(8f, Sahagin.transform.position.x, 0);
        Assert.False(Sahagin.GetComponent<Character>().IsFacingRight);
        Assert.Equal(LayerMask.NameToLayer("Platforms"), Find("StartingPlatform").layer);

        Trigger();
        // The second trigger skips the intro.
        Assert.Null(UnityEngine.Object.FindObjectOfType<DialogueWindow>());
        Run(1f);
        Assert.True(Sahagin.enabled);
        // The run is what opens the mist wall, so seeing the tongue lash first proves the retry
        // began in phase 0.
        RunUntil(() => Anim == "attack_tongue" || Anim == "run");
        Assert.Equal("attack_tongue", Anim);
    }

    [Fact]
    public void FallingOutOfTheArenaStopsTheFightAndReloadsTheScene()
    {
        StartFight(new[] { 1f, 0f, 0f });
        SahaginBehavior fallen = Sahagin;
        // y -1 is below the arena; one frame later the fight stops.
        fallen.transform.position = new Vector3(8, -1, 0);
        Run(FrameTime);
        Assert.False(fallen.enabled);
        Run(1f);
        // Unity's overloaded == reports the destroyed boss as null after the reload, while the new
        // one stands at (8, 0, 0), disabled.
        Assert.True(fallen == null);
        Assert.Equal(new Vector3(8, 0, 0), Sahagin.transform.position);
        Assert.False(Sahagin.enabled);
    }

    [Fact]
    public void ABeatenSahaginStaysOffAtLoad()
    {
        // The stage block is passed as a lambda, so it is read from the BossSequence singleton
        // only when LoadBeaten calls it.
        LoadBeaten(Scenes.SahaginArena, "SAHAGIN", () => ((SahaginSequence)CGSingleton<BossSequence>.Instance).stageBlock);
    }
}
