/*
 * Plays the queen bee boss fight in its arena through the intro, walks, stings, swarm, retry, kill
 * and an already-beaten load. Fight loads the arena and overwrites the queen's idle and sting odds
 * for each phase, so a test can force walks, stings or swarms. It then enters the trigger and
 * presses Submit twice to get through the intro. RunUntil waits for an animation or a swarm size
 * in place of fixed times. KillPlayerWith, followed by a 1.1 s run, forces a retry whose resets
 * are then asserted.
 */
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using Xunit;

public class QueenBeeTests : BossFightTest
{
    QueenBeeBehavior queen;
    /// <summary>
    /// Counts only sources playing the buzz clip at this moment, so a stopped buzz reads 0 even if
    /// its source remains.
    /// </summary>
    int Buzzing => Object.FindObjectsOfType<AudioSource>().Count(s => s.clip == queen.buzzSfx && s.isPlaying);
    /// <summary>
    /// The boss sequence singleton is cast to the queen's own sequence type to reach its stage
    /// block.
    /// </summary>
    GameObject StageBlock => ((QueenBeeSequence)CGSingleton<BossSequence>.Instance).stageBlock;
    QueenBeeSwarmMover Mover => queen.GetComponent<QueenBeeSwarm>().swarmMover;

    /// <summary>
    /// Loads the arena with these odds in both phases (idle, sting), walks into the trigger and reads the intro.
    /// </summary>
    void Fight(float idle, float sting)
    {
        Load(Scenes.QueenBeeArena);
        queen = Object.FindObjectOfType<QueenBeeBehavior>();
        queen.idleProbs = new() { idle, idle };
        // Index 0 is phase 0 and index 1 is phase 1. The phase 1 sting odds are always 0 here, so
        // only phase 0 can roll a sting.
        queen.stingProbs = new() { sting, 0 };
        Trigger();
        Press("Submit");
        Press("Submit");
    }

    [Fact]
    public void TheQueenLaunchesIntoTheArenaThenWalksIdlesOrAttacks()
    {
        Load(Scenes.QueenBeeArena);
        queen = Object.FindObjectOfType<QueenBeeBehavior>();
        queen.idleProbs = new() { 1, 1 };
        Trigger();
        Assert.True(StageBlock.activeSelf);
        Assert.Same(Player, queen.GetComponent<Boss>().targetPlayer);
        // Until the intro is read, the stage is blocked and the player is the target, but the
        // queen stays disabled.
        Assert.False(queen.enabled);
        Press("Submit");
        Press("Submit");
        Assert.True(queen.enabled);
        Assert.True(UI.bossHealthBar.gameObject.activeSelf);
        Assert.Equal("launch", Anim);
        RunUntil(() => queen.GetComponent<BossAIRandomFlyPatrol>().Initialized);
        // She starts with the launch animation and stands at (14, 4) once the patrol is
        // initialized.
        Assert.Equal(new Vector3(14, 4, 0), queen.transform.position);

        // The walk flies to a point of the box, with the buzz; then (idle odds 1) the queen waits before she attacks.
        Vector3 start = queen.transform.position;
        Run(0.5f);
        Assert.NotEqual(start, queen.transform.position);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == queen.buzzSfx && s.isPlaying);
        // The walk keeps her inside the box x 8..18, y 2..6.
        Assert.InRange(queen.transform.position.x, 8, 18);
        Assert.InRange(queen.transform.position.y, 2, 6);
        // Either a sting or a swarm ends the wait; which one comes depends on the roll.
        RunUntil(() => Anim == "fly_attack" || Mover.bebes.Count > 0);
    }

    [Fact]
    public void TheStingFliesToWhereThePlayerStoodWithItsHitboxOnOnlyWhileMoving()
    {
        Fight(0, 1);
        RunUntil(() => Anim == "fly_attack");
        GameObject hitbox = queen.GetComponent<QueenBeeSting>().damageOnTouch.gameObject;
        // The target is taken before the player is moved to x 4, so the sting goes where the
        // player stood.
        Vector3 target = Player.transform.position;
        Player.transform.position = new Vector3(4, 0, 0);
        Assert.False(hitbox.activeSelf);
        Run(0.6f);
        // The hitbox is off during the windup and on 0.6 s into the dash; one touch takes 2
        // health.
        Assert.True(hitbox.activeSelf);
        int health = Player.Monster.healthRef.CurrentHealth;
        FrameLoop.SendMessage(hitbox, "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
        Assert.Equal(health - 2, Player.Monster.healthRef.CurrentHealth);
        RunUntil(() => !hitbox.activeSelf);
        // The hitbox goes off as the dash ends, exactly at the old player position, still in
        // fly_attack.
        Assert.Equal(target, queen.transform.position);
        Assert.Equal("fly_attack", Anim);
    }

    [Fact]
    public void ARetryDuringTheStingsDashPutsItsHitboxAway()
    {
        Fight(0, 1);
        RunUntil(() => Anim == "fly_attack");
        GameObject hitbox = queen.GetComponent<QueenBeeSting>().damageOnTouch.gameObject;
        Run(0.6f);
        KillPlayerWith(hitbox.GetComponent<MonsterDamageOnTouch>());
        Run(1.1f);
        // Killing the player mid-dash starts a retry; after 1.1 s the queen is disabled and the
        // hitbox is put away.
        Assert.False(queen.enabled);
        Assert.False(hitbox.activeSelf);
    }

    [Fact]
    public void TheBuzzOfAWalkStopsWhenTheWalkEndsAndWhenTheQueenDies()
    {
        Fight(0, 1);
        RunUntil(() => Buzzing == 1);
        RunUntil(() => Anim == "fly_attack");
        // By the time the sting starts, the walk's buzz has stopped.
        Assert.Equal(0, Buzzing);

        // Down to her last point, she dies of a hit in her next walk.
        RunUntil(() => Buzzing == 1);
        BossHealth.CurrentHealth = 1;
        // At 1 health this hit kills her during a walk, and her buzz stops with her.
        Hit(queen, 0.1f);
        Assert.Equal(0, BossHealth.CurrentHealth);
        Assert.Equal(0, Buzzing);
    }

    [Fact]
    public void TheSwarmFillsUpWandersInItsBoxEmptiesWhenKilledAndAFullSwarmForcesTheSting()
    {
        Fight(0, 0);
        RunUntil(() => Mover.bebes.Count == 3);
        // While bees are out, the mover has no parent, so it does not follow the queen.
        Assert.Null(Mover.transform.parent);
        GameObject bee = Mover.bebes[0];
        Run(4.1f);
        // After 4.1 s the first bee is still inside x 6..20, y 1..5.
        Assert.InRange(bee.transform.position.x, 6, 20);
        Assert.InRange(bee.transform.position.y, 1, 5);
        RunUntil(() => Mover.bebes.Count == 5);
        // Five bees make a full swarm, which forces a sting even with sting odds 0.
        Assert.True(Mover.IsFullSwarm());

        // A full swarm stings whatever the roll.
        RunUntil(() => Anim == "fly_attack");
        // ToList copies the list, because each kill removes the bee from bebes and changing a List
        // during foreach throws.
        foreach (GameObject b in Mover.bebes.ToList())
        {
            b.GetComponent<Health>().Damage(3, Player.gameObject, 0, 0);
        }
        Assert.Empty(Mover.bebes);
        Assert.False(bee.activeSelf);
        // Once the swarm is empty, the mover is parented to the queen again at local zero.
        Assert.Same(queen.transform, Mover.transform.parent);
        Assert.Equal(Vector3.zero, Mover.transform.localPosition);
    }

    [Fact]
    public void PastTheCutoffThePhaseOddsApplyAndTheKillEndsWithTheDialogueAndOneTimeRewards()
    {
        Fight(0, 1);
        RunUntil(() => Anim == "fly_attack");
        // 200 of her 400 health halves the bar and crosses into phase 1, whose sting odds are 0,
        // so the next attack is a swarm.
        BossHealth.Damage(200, Player.gameObject, 0, 0);
        Assert.Equal(0.5f, UI.bossHealthBar.progressBar.foregroundBar.GetComponent<UnityEngine.UI.Image>().fillAmount);
        // Phase 1 never stings by the roll.
        RunUntil(() => Mover.bebes.Count > 0);

        BossHealth.Damage(200, Player.gameObject, 0, 0);
        // The second 200 kills her; her bees are gone at once, and she is deactivated 0.6 s later.
        ReadEnding("My hive... is yours now.", StageBlock, "QB", "1-0");
        Assert.Empty(Mover.bebes);
        Run(0.6f);
        Assert.False(queen.gameObject.activeSelf);
    }

    [Fact]
    public void ARetryPutsTheQueenBackWholeAndAMetQueenStartsAfterTheSequenceDuration()
    {
        Fight(0, 0);
        RunUntil(() => Mover.bebes.Count == 3);
        // 300 damage drops her to 100 before the retry, so the reset to 400 shows.
        BossHealth.Damage(300, Player.gameObject, 0, 0);
        RunUntil(() => Buzzing == 1);
        KillPlayerWith(Mover.bebes[0].GetComponentInChildren<MonsterDamageOnTouch>());
        Run(1.1f);
        Assert.False(queen.enabled);
        Assert.False(StageBlock.activeSelf);
        Assert.Equal(400, BossHealth.CurrentHealth);
        // The retry puts her back at (14, -4), below the launch point, with no bees and no buzz.
        Assert.Equal(new Vector3(14, -4, 0), queen.transform.position);
        Assert.Empty(Mover.bebes);
        Assert.Equal(0, Buzzing);

        // Entering the trigger again skips the dialogue for a queen already met; she is still
        // disabled at 0.8 s and starts with launch by 1.1 s.
        Trigger();
        Assert.False(UI.GetComponentInChildren<DialogueWindow>(true).gameObject.activeSelf);
        Run(0.8f);
        Assert.False(queen.enabled);
        Run(0.3f);
        Assert.True(queen.enabled);
        Assert.Equal("launch", Anim);
    }

    [Fact]
    public void TheBeesPutAwayByARetryStopFlying()
    {
        Fight(0, 0);
        RunUntil(() => Mover.bebes.Count == 5);
        // The bees are copied because the retry empties bebes.
        var bees = Mover.bebes.ToList();
        KillPlayerWith(bees[0].GetComponentInChildren<MonsterDamageOnTouch>());
        Run(1.1f);
        // Each bee must be inactive, with no DOTween tween still running on its transform.
        Assert.All(bees, b => Assert.False(b.activeSelf || DG.Tweening.DOTween.IsTweening(b.transform)));
    }

    [Fact]
    public void ABossKilledBeforeStaysOffAtLoad()
    {
        LoadBeaten(Scenes.QueenBeeArena, "QB", () => StageBlock);
    }
}
