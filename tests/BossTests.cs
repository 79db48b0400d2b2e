/*
 * Runs the Desert Rose boss fight through the simulated frame loop. Each test builds the arena,
 * usually through StartFight: it writes the level's save before loading, walks the player into the
 * boss trigger and runs past the intro. The test then advances time with Run and sends trigger
 * contacts by hand with FrameLoop.SendMessage. The rose and its burrs are reached through the Rose
 * lookup, so every access sees the scene as it is at that moment. Checks read the rose's
 * animation, the boss bar's fill, health values and the save manager, and several tests reload the
 * arena to see what the save carries over.
 */
using System.Collections.Generic;
using System.Linq;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Desert Rose's fight in its arena, as the example builds it, and the boss framework it runs on.
/// </summary>
public class BossTests : BossFightTest
{
    /// <summary>
    /// Looked up on every access rather than cached, so it follows reloads. It is null when the
    /// arena loads without the boss, which ABeatenBossStaysOffAtLoad expects. A test that needs the
    /// rose after it is switched off keeps its own reference first.
    /// </summary>
    static DesertRoseBehavior Rose => Object.FindObjectOfType<DesertRoseBehavior>();
    /// <summary>
    /// The bar's fill is the rose's health over its maximum: 500 damage reads 0.5, and a single 30
    /// passed on reads 0.97.
    /// </summary>
    static float Bar => UI.bossHealthBar.progressBar.foregroundBar.GetComponent<Image>().fillAmount;

    /// <summary>
    /// Stands for the player walking into the named object, by sending its trigger message with the
    /// player's collider.
    /// </summary>
    static void Enter(string zone)
    {
        FrameLoop.SendMessage(Find(zone), "OnTriggerEnter2D", Player.GetComponent<Collider2D>());
    }

    /// <summary>
    /// Deals 30 to burr i, credited to the player. A hit that knocks a burr loose does not reach
    /// the rose. A hit that leaves it hanging does reach it, and so does a hit on a landed burr,
    /// each taking 30 off the rose.
    /// </summary>
    static void HitBurr(int i)
    {
        Rose.burrs[i].healthSyncher.evoHealth.Damage(30, Player.gameObject, 0f, 0f);
    }

    /// <summary>
    /// Hits the first burr off the rose and lands it on the platform.
    /// </summary>
    static DesertRoseBurr FellBurr()
    {
        DesertRoseBurr burr = Rose.burrs[0];
        Hit(burr, 0f);
        // The burr drops under the frame loop. The contact is sent only once it has reached
        // landOffsetY, the height AHitBurrStaysOnThePlatformItLandsOn expects it to keep.
        RunUntil(() => burr.transform.position.y <= burr.landOffsetY);
        Land(burr);
        return burr;
    }

    /// <summary>
    /// The platform's contact with the burr, as the engine sends it once a falling burr comes down onto it.
    /// </summary>
    static void Land(DesertRoseBurr burr)
    {
        FrameLoop.SendMessage(burr.gameObject, "OnTriggerEnter2D", Find("Platform").GetComponent<Collider2D>());
    }

    /// <summary>
    /// Loads the arena with the level's save file holding what is given, walks into the trigger and lets the intro run
    /// (the wake-up ends it at 2.5 s), with the rose idling waitTime seconds in each phase.
    /// </summary>
    void StartFight(float waitTime = 1f, List<string> killed = null, List<string> claimed = null)
    {
        // The save is written before the load so the arena reads it as it builds; killed and
        // claimed may be null for a fresh save.
        WriteSceneSave(Scenes.DesertRoseArena, killed, claimed);
        Load(Scenes.DesertRoseArena);
        // With the boss recorded as killed there is no rose to tune and no trigger to enter, so
        // the fight is not started; ABeatenBossStaysOffAtLoad relies on this.
        if (Rose == null)
        {
            return;
        }
        // Both names point at one list with an entry per phase, so min and max wait are equal and
        // the idle lasts exactly waitTime. Writing an entry through either name changes both.
        Rose.minWaitTimes = Rose.maxWaitTimes = new List<float> { waitTime, waitTime };
        Enter("BossTrigger");
        // 2.6 s is just past the 2.5 s wake-up, so the rose is already idling when the test takes
        // over.
        Run(2.6f);
    }

    [Fact]
    public void EnteringTheArenaBlocksItPlaysTheMusicAndTheIntroThenShowsTheBarAndStartsTheFight()
    {
        // Loaded without StartFight, so the fight starts from a fresh save and the intro plays.
        Load(Scenes.DesertRoseArena);
        DesertRoseSequence sequence = Object.FindObjectOfType<DesertRoseSequence>();
        Enter("BossTrigger");
        Assert.True(sequence.stageBlock.activeSelf);
        Assert.True(sequence.bossBgmPlayer.GetComponent<AudioSource>().isPlaying);
        DialogueWindow window = Object.FindObjectOfType<DialogueWindow>();
        Assert.Equal(("Desert Rose:", "Who treads on my sand?"), (window.nameText.text, window.dialogueText.text));
        Assert.False(UI.bossHealthBar.gameObject.activeSelf);

        // By now the dialogue has closed and the bar shows full health (fill 1).
        Run(2.6f);
        Assert.False(window.gameObject.activeSelf);
        Assert.True(UI.bossHealthBar.gameObject.activeSelf);
        Assert.Equal(1f, Bar);
        Assert.True(Rose.enabled);
        Assert.Equal("idle", Anim);
    }

    [Fact]
    public void TheRoseIdlesForItsWaitThenLashesWhileAllBurrsHangOnThenIdlesAgain()
    {
        StartFight();
        // The idle begins at the 2.5 s wake-up and lasts 1 s, so it ends at 3.5 s. The check at
        // 3.4 s still sees idle, and the one at 3.7 s sees the lash.
        Run(0.8f);
        Assert.Equal("idle", Anim);
        Run(0.3f);
        Assert.Equal("attack", Anim);
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == Rose.lashSfx);
        Run(1f);
        Assert.Equal("idle", Anim);
    }

    [Fact]
    public void ThePlayersHitsHurtTheRoseWithoutShovingIt()
    {
        // A 10 s wait keeps the rose from attacking while the hit lands.
        StartFight(waitTime: 10f);
        Hit(Rose);
        Assert.True(BossHealth.CurrentHealth < 1000);
        // The rose stands at x 10, and the hit leaves it there to three decimals.
        Assert.Equal(10f, Rose.transform.position.x, 3);
    }

    [Fact]
    public void HitBurrsFallOpenTheirFlorasPassLaterHitsToTheRoseAndLandOnThePlatform()
    {
        StartFight(waitTime: 10f);
        // The first burr falls at once. Its flora opens, and the next burr's attachCount goes from
        // 1 to 2.
        HitBurr(0);
        DesertRoseBurr burr = Rose.burrs[0];
        Assert.Equal(BurrState.FALLING, burr.CurrentState);
        Assert.Null(burr.transform.parent);
        Assert.True(Rose.floras[0].activeSelf);
        Assert.Equal(2, Rose.burrs[1].attachCount);

        // The other burrs take two hits; the first is passed on to the rose, the falling one is not.
        HitBurr(1);
        Assert.Equal(BurrState.ATTACHED, Rose.burrs[1].CurrentState);
        HitBurr(1);
        Assert.Equal(BurrState.FALLING, Rose.burrs[1].CurrentState);
        // The health and bar are read only after a short run.
        Run(0.1f);
        Assert.Equal(970, BossHealth.CurrentHealth);
        Assert.Equal(0.97f, Bar, 3);

        FrameLoop.SendMessage(burr.gameObject, "OnTriggerEnter2D", Find("Platform").GetComponent<Collider2D>());
        Assert.Equal(BurrState.PATROLLING, burr.CurrentState);
        // The landed burr sits at y 0.62 and switches to its run animation.
        Assert.Equal(0.62f, burr.transform.position.y, 3);
        Assert.Equal("run", burr.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName);
        // A hit on the landed burr is passed on in full: 970 - 30 = 940.
        HitBurr(0);
        Run(0.1f);
        Assert.Equal(940, BossHealth.CurrentHealth);
    }

    [Fact]
    public void AHitBurrStaysOnThePlatformItLandsOn()
    {
        StartFight(waitTime: 10f);
        DesertRoseBurr burr = FellBurr();
        // A second of running after the landing must not move the burr off its landing height.
        Run(1f);
        Assert.Equal(burr.landOffsetY, burr.transform.position.y, 3);
    }

    [Fact]
    public void WithEveryBurrFallenTheRoseShowersNeedlesAndEachOpenFloraShootsASpikeThatDiesAfterItsLifeSpan()
    {
        // Uses the default 1 s wait so the rose soon reaches its needle attack.
        StartFight();
        HitBurr(0);
        // Burr 0 falls on its first hit, and the rest take two hits each, so all four are down
        // after this loop.
        for (int i = 1; i < 4; i++)
        {
            HitBurr(i);
            HitBurr(i);
        }
        // Waits frame by frame for the needle attack, giving up after 300 frames so a rose that
        // never reaches it fails the checks instead of hanging.
        for (int i = 0; i < 300 && Anim != "attack2"; i++)
        {
            Run(FrameTime);
        }
        Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip == Rose.spitSfx);
        Run(1f);
        List<HomingProjectile> spikes = Object.FindObjectsOfType<HomingProjectile>().ToList();
        // One spike for each of the four open floras.
        Assert.Equal(4, spikes.Count);
        HomingProjectile spike = spikes[0];
        Vector3 toPlayer = Player.transform.position - spike.transform.position;
        Vector3 start = spike.transform.position;
        Run(0.5f);
        Vector3 moved = spike.transform.position - start;
        // It flies at 10 a second along its aim at the player.
        Assert.Equal(25f, moved.x * moved.x + moved.y * moved.y, 0);
        // The 2D cross product of the movement and the aim taken before it is zero when the two
        // are parallel.
        Assert.Equal(0f, moved.x * toPlayer.y - moved.y * toPlayer.x, 2);
        Assert.Equal(Rose.GetComponent<Monster>().attack, spike.damageCollider.DamageCaused);
        // By the end of this 4.6 s run the spike has been alive for more than 5 s.
        Run(4.6f);
        Assert.False(spike.gameObject.activeSelf);
    }

    [Fact]
    public void DamageMovesTheBarAndThePhaseAndDeathPlaysTheEndingSavesTheKillAndGivesTheRewardsOnce()
    {
        StartFight(waitTime: 2f);
        // Only phase 1's wait is cut to 0.5 s; phase 0 keeps the 2 s it was started with.
        Rose.minWaitTimes[1] = Rose.maxWaitTimes[1] = 0.5f;
        // Half of the rose's 1000 health, so the bar reads 0.5 and the fight moves to its second
        // phase.
        BossHealth.Damage(500, Player.gameObject, 0f, 0f);
        Assert.Equal(0.5f, Bar);
        // The phase-1 wait applies from the next idle, after the attack that ends the phase-0 wait.
        Run(3.1f);
        Assert.Equal("idle", Anim);
        Run(0.5f);
        Assert.Equal("attack", Anim);

        DesertRoseSequence sequence = Object.FindObjectOfType<DesertRoseSequence>();
        // The second 500 brings the rose to zero. The bar hides, the rose dies and the ending
        // dialogue opens.
        BossHealth.Damage(500, Player.gameObject, 0f, 0f);
        Assert.False(UI.bossHealthBar.gameObject.activeSelf);
        Assert.Equal("die", Anim);
        DialogueWindow window = Object.FindObjectOfType<DialogueWindow>();
        Assert.Equal("My petals... wither...", window.dialogueText.text);
        Assert.False(sequence.gameObject.activeSelf);
        Assert.False(sequence.stageBlock.activeSelf);
        Assert.True(sequence.postBattleBgmPlayer.GetComponent<AudioSource>().isPlaying);

        // Submit closes the dialogue, and only after that are the kill and the claimed drop saved
        // and the coins, part and DNA given.
        Press("Submit");
        Assert.True(SaveManager.Instance.IsBossKilled("DR"));
        Assert.True(SaveManager.Instance.IsBossDropClaimed("DR"));
        Assert.Equal(5, Object.FindObjectsOfType<EvoCoin>().Length);
        Assert.Equal("arm3", Object.FindObjectOfType<EvoPartItem>().itemCode);
        Assert.Contains("2-0", Player.dnaList);
        // Kept now because the Rose lookup will no longer find the rose once it is switched off.
        GameObject rose = Rose.gameObject;
        Run(0.6f);
        Assert.False(rose.activeSelf);
        Assert.True(Find("DeathVfx").activeSelf);

        // The dead rose hears no more damage: a cache of the next level still breaks.
        Load(Scenes.Level0);
        Object.FindObjectOfType<EvoCache>().GetComponent<Health>().Damage(5, Player.gameObject, 0f, 0f);
        Run(1f);
        // The level's own coin, the one a hit on the cache drops and the five of its breaking.
        Assert.Equal(7, Object.FindObjectsOfType<EvoCoin>().Length);
    }

    [Fact]
    public void TheRosesDeathEndsHerFallenBurrs()
    {
        StartFight(waitTime: 10f);
        DesertRoseBurr burr = FellBurr();
        // Health 1 makes the next hit the killing one.
        BossHealth.CurrentHealth = 1;
        // The killing bite touches the fallen burr too, after the rose.
        Hit(Rose, 1f, burr);
        // The landing contact is repeated only if the burr is at or below landOffsetY, the same
        // condition FellBurr waits for.
        if (burr.transform.position.y <= burr.landOffsetY)
        {
            Land(burr);
        }
        Run(4f);
        // Four seconds on, no spike is active and the fallen burr's walking sound is no longer
        // playing.
        Assert.DoesNotContain(Object.FindObjectsOfType<AudioSource>(), s => s.clip == burr.walkSfx && s.isPlaying);
        Assert.Equal(0, Active<HomingProjectile>());
        Press("Submit");
        // After the dialogue closes and 0.6 s pass, the burr is switched off along with the rose.
        Run(0.6f);
        Assert.False(burr.gameObject.activeInHierarchy);
    }

    [Fact]
    public void ARefightWithTheDropClaimedSkipsTheIntroAndGivesNoRewards()
    {
        // The drop is claimed but the kill is not recorded, so the rose still loads and fights.
        StartFight(waitTime: 10f, claimed: new List<string> { "DR" });
        // No dialogue window exists at all, so no intro was shown.
        Assert.False(Object.FindObjectOfType<DialogueWindow>() != null);
        Assert.True(Rose.enabled);
        BossHealth.Damage(1000, Player.gameObject, 0f, 0f);
        // Submit is pressed as in the rewarded fight, yet no coin or body part appears.
        Press("Submit");
        Assert.True(SaveManager.Instance.IsBossKilled("DR"));
        Assert.Empty(Object.FindObjectsOfType<EvoCoin>());
        Assert.Null(Object.FindObjectOfType<EvoPartItem>());
    }

    [Fact]
    public void ThePlayersDeathInTheFightResetsTheRoseWithItsBurrsAndTheNextTriggerStartsAfresh()
    {
        StartFight(waitTime: 10f);
        DesertRoseSequence sequence = Object.FindObjectOfType<DesertRoseSequence>();
        HitBurr(0);
        // 300 damage on the rose that the reset must undo, with burr 0 already fallen.
        BossHealth.Damage(300, Player.gameObject, 0f, 0f);
        // The player is moved away from the start so that the later position check shows it was
        // put back.
        Player.transform.position = new Vector3(8, 0, 0);
        KillPlayerWith(Rose.burrs[1].damageOnTouch);
        Run(1.1f);
        // The player is back whole and in control where the level starts it.
        Assert.True(Player.gameObject.activeSelf);
        Health health = Player.GetComponent<Health>();
        Assert.Equal(health.MaximumHealth, health.CurrentHealth);
        Assert.Equal(Vector3.zero, Player.transform.position);
        Assert.Equal(CharacterStates.CharacterConditions.Normal, Player.GetComponent<Character>().ConditionState.CurrentState);
        Assert.False(sequence.stageBlock.activeSelf);
        Assert.False(Rose.enabled);
        Assert.Equal(1000, BossHealth.CurrentHealth);
        Assert.Equal(Rose.transform, Rose.burrs[0].transform.parent);
        // Burr 0 is reattached, and burr 1's attachCount, raised to 2 by that fall, is back to 1.
        Assert.Equal((BurrState.ATTACHED, 1), (Rose.burrs[0].CurrentState, Rose.burrs[1].attachCount));
        Assert.False(Rose.floras[0].activeSelf);
        Assert.Null(EvoManager.Instance.deathVfx.onSpawn);

        Enter("BossTrigger");
        Assert.True(sequence.stageBlock.activeSelf);
        // The rose is enabled 1.1 s after this second entry, well before the 2.5 s the first intro
        // took.
        Run(1.1f);
        Assert.True(Rose.enabled);
        HitBurr(0);
        Assert.Equal(BurrState.FALLING, Rose.burrs[0].CurrentState);
    }

    [Fact]
    public void ABeatenBossStaysOffAtLoad()
    {
        // StartFight returns at its null check here, so nothing is entered or run.
        StartFight(killed: new List<string> { "DR" });
        Assert.Null(Rose);
        Assert.Null(Object.FindObjectOfType<DesertRoseSequence>());
        Assert.Null(Find("StageBlock"));
        Assert.Null(Find("BossTrigger"));
        Assert.False(UI.bossHealthBar.gameObject.activeSelf);
    }

    [Fact]
    public void PedestalsWalkedOverInTheFightOpenOnceTheBossIsDeadAndStayOpenAtTheNextLoad()
    {
        StartFight(waitTime: 10f);
        Enter("BossPedestal");
        Enter("BossBlockingPedestal");
        BossBlockingPedestal gate = Object.FindObjectOfType<BossBlockingPedestal>();
        // During the fight neither pedestal responds: the pedestal stays at y 0 and the gate's
        // sprite stays on.
        Run(2f);
        Assert.Equal(new Vector3(14, 0, 0), Find("BossPedestal").transform.position);
        Assert.True(gate.pedestalSprite.activeSelf);

        BossHealth.Damage(1000, Player.gameObject, 0f, 0f);
        Press("Submit");
        Enter("BossPedestal");
        Enter("BossBlockingPedestal");
        // After the kill, the pedestal has risen 3 within 2.1 s, and the gate's sprite is gone a
        // second later.
        Run(2.1f);
        Assert.Equal(new Vector3(14, 3, 0), Find("BossPedestal").transform.localPosition);
        Assert.True(Find("Puff").activeSelf);
        Run(1f);
        Assert.False(gate.pedestalSprite.activeSelf);
        Assert.NotNull(Object.FindObjectOfType<Teleporter>());
        Assert.True(SaveManager.Instance.IsPedestalActivated("DR_pedestal"));
        Assert.True(SaveManager.Instance.IsPedestalActivated("DR_gate"));

        // The player is saved before the frame loop is reset, and the reload shows the raised
        // pedestal and open gate, so both outlast the reset.
        Player.SavePlayer();
        FrameLoop.Reset();
        Load(Scenes.DesertRoseArena);
        Assert.Equal(new Vector3(14, 3, 0), Find("BossPedestal").transform.position);
        Assert.False(Object.FindObjectOfType<BossBlockingPedestal>().pedestalSprite.activeSelf);
        Assert.NotNull(Object.FindObjectOfType<Teleporter>());
    }

    [Fact]
    public void APedestalOnARaisedStandRisesToWhereTheNextLoadPutsIt()
    {
        // The arena builder is replaced by one that also puts the pedestal under a stand at y 1.
        // Keeping its world place gives it a local position of (14, -1, 0).
        FrameLoop.RegisterScene(Scenes.DesertRoseArena, () =>
        {
            Scenes.BuildDesertRoseArena();
            var stand = new GameObject("Stand");
            stand.transform.position = new Vector3(0, 1, 0);
            Find("BossPedestal").transform.SetParent(stand.transform, true);
        });
        // A killed boss leaves the pedestal free to rise at once, with no fight.
        StartFight(killed: new List<string> { "DR" });
        Enter("BossPedestal");
        Run(2f);
        // The world height is 3 even though the local height under the stand is 2, and the reload
        // yields the same world position.
        Assert.Equal(new Vector3(14, 3, 0), Find("BossPedestal").transform.position);

        Player.SavePlayer();
        FrameLoop.Reset();
        Load(Scenes.DesertRoseArena);
        Assert.Equal(new Vector3(14, 3, 0), Find("BossPedestal").transform.position);
    }
}
