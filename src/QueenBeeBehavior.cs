/*
 * Drives the Queen Bee boss as a loop of flying, idling and attacking, with timings and
 * probabilities read from lists indexed by phase. ResolveState first waits for the patrol to
 * launch the boss onto the screen. Then it sets a countdown for WALK or IDLE, or hands ATTACK to
 * the sting or swarm component, whose postAttackRoutine returns to NextState. OnMMEvent refreshes
 * the health bar, moves to phase 1 at phase2HpCutoff and starts the death sequence at zero health.
 * Disabling the component while the boss lives resets it to its starting pose.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.MMInterface;
using MoreMountains.Tools;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QueenBeeBehavior : MonoBehaviour, MMEventListener<MMDamageTakenEvent>
{  
    // Phase-specific state probabilities and times
    public List<float> minFlyTimes;
    public List<float> maxFlyTimes;
    public List<float> minWaitTimes;
    public List<float> maxWaitTimes;
    /// <summary>
    /// idleProbs is the chance of idling rather than attacking after a flight. stingProbs and
    /// swarmProbs act as thresholds on one roll: sting 0.3 and swarm 1.0 give 30% sting and 70%
    /// swarm.
    /// </summary>
    public List<float> idleProbs;
    public List<float> stingProbs;
    public List<float> swarmProbs;

    public DialogueSequence endingDialogue;
    public GameObject deathVfx;
    /// <summary>
    /// A fraction of maximum health.
    /// </summary>
    public float phase2HpCutoff = 0.5f;
    public float disableDelay = 0.5f;

    [Header("Drops")]
    public int dropValue;
    public Drops drops;
    public Transform minCoinSawnPos;
    public Transform maxCoinSawnPos;
    public float coinHorzForceMultiplier;
    public float coinVertForceMultiplier;

    [Header("SFX")]
    public AudioClip buzzSfx;
    public AudioClip stingSfx;
    public AudioClip summonSfx;

    protected Boss boss;
    protected BossAIRandomFlyPatrol patrol;
    protected WalkDustVFX dustVfx;
    protected CountdownTimer stateTimer;
    protected BossState currentState;
    protected QueenBeeSting sting;
    protected QueenBeeSwarm swarm;
    protected BossEvoProgressBar healthBar;
    protected Health bossHealth;
    
    // Attack probabilities sorted in increasing order
    protected List<float> attackProbs; 
    protected List<BossAttackType> attackTypes;
    protected int phase;
    protected Vector3 startingPos;
    protected BossSequence bossSequence;
    /// <summary>
    /// OnEnable runs before Start, so ActivateRoutine returns early until Start has cached the
    /// components.
    /// </summary>
    protected bool initialized;
    /// <summary>
    /// While set, Update only waits for the boss to be grounded before running DeathSequence.
    /// </summary>
    protected bool pendingGround;
    protected AudioSource sfxSource;

    protected virtual void Start()
    {
        boss = GetComponent<Boss>();
        // Assign drop variables to boss
        boss.dropValue = dropValue;
        boss.minCoinSpawnPos = minCoinSawnPos;
        boss.maxCoinSpawnPos = maxCoinSawnPos;
        boss.coinHorzForceMultiplier = coinHorzForceMultiplier;
        boss.coinVertForceMultiplier = coinVertForceMultiplier;
        bossHealth = boss.Monster.healthRef;
        patrol = GetComponent<BossAIRandomFlyPatrol>();
        dustVfx = GetComponent<WalkDustVFX>();
        healthBar = ((EvoUIManager)GUIManager.Instance).bossHealthBar;
        sting = GetComponent<QueenBeeSting>();
        swarm = GetComponent<QueenBeeSwarm>();
        attackProbs = new List<float>();
        attackTypes = new List<BossAttackType>();
        initialized = true;
        startingPos = transform.position;
        ActivateRoutine();
    }

    public void ActivateRoutine()
    {
        if (!initialized)
        {
            return;
        }
        // Attack components call NextState when they finish, which moves ATTACK to WALK.
        sting.postAttackRoutine = NextState;
        swarm.postAttackRoutine = NextState;
        phase = 0;
        UpdateAttackProbs();
        patrol.enabled = true;
        currentState = BossState.WALK;
        // Starting from WALK with an uninitialized patrol makes ResolveState launch the boss
        // first.
        ResolveState();
    }

    public void Reset()
    {
        // Reset the boss to their pre-encounter state
        stateTimer = null;
        sting.Interrupt();
        swarm.Interrupt();
        patrol.enabled = false;
        patrol.Reset();
        transform.position = startingPos;
        boss.Monster.PlayAnimation("idle");
        boss.Monster.healthRef.ResetHealthToMaxHealth();
        healthBar.UpdateHealthBar();
        // Always leaves the boss facing left, whatever way it faced when reset.
        if (boss.Monster.CharacterRef.IsFacingRight)
        {
            boss.Monster.CharacterRef.Flip();
        }
        StopSfx();
    }

    public void SetBossSequence(BossSequence sequence)
    {
        bossSequence = sequence;
    }

    // If phase changes, update attack probabilities
    public virtual void UpdateAttackProbs()
    {
        // Both lists are cleared together to stay index-aligned.
        attackTypes.Clear();
        attackProbs.Clear();
        InsertAttackProb(BossAttackType.STING, stingProbs[phase]);
        InsertAttackProb(BossAttackType.SWARM, swarmProbs[phase]);
    }

    public void InsertAttackProb(BossAttackType attackType, float prob)
    {
        // Insertion sort by probability. Example: STING 0.7 then SWARM 0.3 gives [SWARM 0.3, STING
        // 0.7]. An equal value goes after the existing one, because the comparison is strict.
        if (attackProbs.Count == 0)
        {
            attackTypes.Add(attackType);
            attackProbs.Add(prob);
            return;
        }
        bool inserted = false;
        for (int i = 0; i < attackProbs.Count; i++)
        {
            if (prob < attackProbs[i])
            {
                attackTypes.Insert(i, attackType);
                attackProbs.Insert(i, prob);
                inserted = true;
                break;
            }
        }
        if (!inserted)
        {
            attackTypes.Add(attackType);
            attackProbs.Add(prob);
        }
    }

    protected virtual void Update()
    {
        // Hit pause freezes the state timer too.
        if (CGSingleton<EvoManager>.Instance.HitPaused)
        {
            return;
        }
        if (pendingGround)
        {
            // The player died while the boss was still airborne, so the scene is reloaded instead
            // of finishing the death.
            if (boss.targetPlayer.Monster.healthRef.CurrentHealth == 0)
            {
                PostBugReset();
                return;
            }
            if (boss.Monster.ControllerRef.State.IsGrounded)
            {
                pendingGround = false;
                DeathSequence();
            }
            return;
        }
        // Wait until the boss enters the screen until it begins updating its state timer
        if (!patrol.Initialized)
        {
            return;
        }
        // Null during ATTACK, so only postAttackRoutine advances from that state.
        if (stateTimer == null)
        {
            return;
        }
        stateTimer.Update();
        if (stateTimer.HasElapsed())
        {
            NextState();
        }
    }

    public void PostBugReset()
    {
        enabled = false;
        MMEventManager.TriggerEvent(new MMFadeInEvent(1));
        // Fades for 1 second, then kills all tweens and reloads the active scene.
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => { DOTween.KillAll(false); LoadingSceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name); }, 1));
    }
    
    public void NextState()
    {
        // Transition to next state
        switch(currentState)
        {
            case BossState.WALK:
                // The walk's buzz ends with it.
                StopSfx();
                // Example: idleProbs[phase] 0.4 gives a 40% chance to idle. IDLE always leads to
                // ATTACK, and ATTACK always leads to WALK.
                if (MathUtil.LessThanOrEqualTo(UnityEngine.Random.Range(0f, 1f), idleProbs[phase]))
                {
                    currentState = BossState.IDLE;
                }
                else
                {
                    currentState = BossState.ATTACK;
                }
                break;
            case BossState.IDLE:
                currentState = BossState.ATTACK;
                break;
            case BossState.ATTACK:
                currentState = BossState.WALK;
                break;
        }
        ResolveState();
    }

    public void ResolveState()
    {
        // Boss enters the screen
        if (!patrol.Initialized)
        {
            string trackName = patrol.launchAnimName;
            float launchTime = boss.Monster.torso.spineAnim.Skeleton.Data.FindAnimation(trackName).Duration;
            // ResolveState is passed as the callback, so the same state is resolved again once the
            // launch, timed to the animation length, completes.
            patrol.Launch(launchTime, ResolveState);
            return;
        }
        switch (currentState)
        {
            case BossState.WALK:
                PlayBuzzSfx();
                float flyTime = UnityEngine.Random.Range(minFlyTimes[phase], maxFlyTimes[phase]);
                patrol.InitFly(flyTime);
                // The countdown matches the flight time, so NextState follows the end of the
                // flight.
                stateTimer = new CountdownTimer(flyTime);
                break;
            case BossState.IDLE:
                float idleTime = UnityEngine.Random.Range(minWaitTimes[phase], maxWaitTimes[phase]);
                stateTimer = new CountdownTimer(idleTime);
                break;
            case BossState.ATTACK:
                stateTimer = null;
                Attack();
                break;
        }
    }

    public void Attack()
    {
        BossAttackType attackType = BossAttackType.NONE;
        float chance = UnityEngine.Random.Range(0f, 1f);

        // A full swarm forces a sting, whatever the roll.
        if (swarm.swarmMover.IsFullSwarm())
        {
            attackType = BossAttackType.STING;
        }
        else if (MathUtil.LessThanOrEqualTo(chance, attackProbs[0]))
        {
            attackType = attackTypes[0];
        }
        else if (MathUtil.LessThanOrEqualTo(chance, attackProbs[1]))
        {
            attackType = attackTypes[1];
        }
        switch (attackType)
        {
            case BossAttackType.STING:
                sting.Setup();
                break;
            case BossAttackType.SWARM:
                swarm.SpawnSwarm();
                break;
        }
    }

    public void DeathSequence(bool playDialogue = true)
    {
        stateTimer = null;
        // patrol is assigned only in Start, and QueenBeeSequence.Start can call this with
        // playDialogue false, so it may still be null.
        if (patrol != null)
        {
            patrol.enabled = false;
        }
        ((EvoUIManager)GUIManager.Instance).HideBossHealthBar();
        if (playDialogue)
        {
            swarm.swarmMover.StopBebes();
            bossSequence.EndSequence();
            boss.Monster.torso.spineAnim.state.SetAnimation(0, "idle", true);
            endingDialogue.player = boss.targetPlayer;
            endingDialogue.StartSequence(PostDialogue);
        }   
    }

    public virtual void PostDialogue()
    {
        // The kill is saved every time; rewards are granted only while the drop is unclaimed, then
        // marked claimed.
        CGSingleton<SaveManager>.Instance.SaveKilledBoss(boss.enemyCode);
        
        if (!CGSingleton<SaveManager>.Instance.IsBossDropClaimed(boss.enemyCode))
        {
            boss.GrantResource();
            boss.GrantEvoCoins();
            if (drops != null)
            {
                drops.DropItems();
            }
            CGSingleton<SaveManager>.Instance.SaveClaimedBossDrop(boss.enemyCode);
        }
        CGSingleton<CameraSequencer>.Instance.SetControllerEnabled(true);
        swarm.swarmMover.ClearBebes();
        // Unparented so the effect stays visible after the boss object is deactivated.
        deathVfx.transform.SetParent(null);
        deathVfx.SetActive(true);
        StartCoroutine(DelayedDisable());
    }

    public IEnumerator DelayedDisable()
    {
        yield return new WaitForSeconds(disableDelay);
        gameObject.SetActive(false);
    }

    public virtual void OnMMEvent(MMDamageTakenEvent damageEvent)
    {
        // Check if the damage was dealt to the boss
        if (damageEvent.AffectedCharacter == boss.Monster.CharacterRef)
        {
            healthBar.UpdateHealthBar();
            // Check if the boss is dead
            if (MathUtil.LessThanOrEqualTo(damageEvent.CurrentHealth, 0))
            {
                StopSfx();
                PersistentSingleton<SoundManager>.Instance.PlaySound(boss.deathSfx, transform, false, 1, true);
                // Only the sting is interrupted here; the swarm's bebes are stopped in
                // DeathSequence.
                if (currentState == BossState.ATTACK)
                {
                    sting.Interrupt();
                    boss.Monster.torso.spineAnim.state.SetAnimation(0, "idle", true);
                }
                DeathSequence();
            }
            else
            {
                // Otherwise, update phases
                float healthPercent = (float) bossHealth.CurrentHealth / bossHealth.MaximumHealth;
                if (phase < 1 && MathUtil.LessThanOrEqualTo(healthPercent , phase2HpCutoff))
                {
                    phase++;
                    UpdateAttackProbs();
                }
            }
        }
    }

    public void PlayBuzzSfx()
    {
        // The looping buzz source is kept so StopSfx can end it; the sting and summon sounds are
        // one-shots and are not tracked.
        sfxSource = PersistentSingleton<SoundManager>.Instance.PlaySound(buzzSfx, transform, true, 1, true);
    }

    public void PlayStingSfx()
    {
        PersistentSingleton<SoundManager>.Instance.PlaySound(stingSfx, transform, false, 1, true);
    }

    public void PlaySummonSfx()
    {
        PersistentSingleton<SoundManager>.Instance.PlaySound(summonSfx, transform, false, 1, true);
    }

    public void StopSfx()
    {
        PersistentSingleton<SoundManager>.Instance.StopLoopingSound(sfxSource);
    }

    protected virtual void OnEnable()
    {
        EventRegister.MMEventStartListening(this);
        ActivateRoutine();
    }

    protected virtual void OnDisable()
    {
        // Skipped while the application quits.
        if (EvoManager.quitting)
        {
            return;
        }
        EventRegister.MMEventStopListening(this);
        // A dead boss is not reset, so it stays defeated; otherwise disabling restores the
        // pre-encounter state.
        if (bossHealth.CurrentHealth == 0)
        {
            return;
        }
        Reset();
    }
}
