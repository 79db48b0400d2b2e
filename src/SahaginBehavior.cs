/*
 * Runs the boss as a repeating walk, optional idle, then attack cycle. ResolveState sets up each
 * state and, for walk and idle, a CountdownTimer that Update ticks. NextState picks the following
 * state when that timer ends, or when an attack component calls back through the delegate that
 * ActivateRoutine wires to NextState. Attack chooses among tongue lash, mist wall and cave attack
 * using per-phase thresholds, and damage events move the fight into a second phase once, then run
 * the death, dialogue and drop sequence at zero health. Falling below YPOS_MIN reloads the scene,
 * and OnEnable/OnDisable start and reset the routine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using MoreMountains.MMInterface;
using DG.Tweening;

/// <summary>
/// Behaviour for Sahagin enemy attacks. Using CountdownTimer state machine with BossAIRandomPatrol.
/// </summary>
public class SahaginBehavior : MonoBehaviour, MMEventListener<MMDamageTakenEvent>
{
    /// <summary>
    /// Walk and wait time ranges are indexed by phase, which only takes the values 0 and 1, so each
    /// of these lists needs at least two entries.
    /// </summary>
    public List<float> minWalkTimes;
    public List<float> maxWalkTimes;
    public List<float> minWaitTimes;
    public List<float> maxWaitTimes;
    /// <summary>
    /// Per-phase chance that a finished walk is followed by an idle pause rather than going
    /// straight to an attack.
    /// </summary>
    public List<float> idleProbs;
    /// <summary>
    /// These are cumulative upper bounds, not independent chances: Attack compares one roll against
    /// them in ascending order, so lash 0.3, mist 0.7 and cave 1.0 give a 0.5 roll to mist.
    /// </summary>
    public List<float> lashProbs;
    public List<float> mistProbs;
    public List<float> caveProbs;
    /// <summary>
    /// Fraction of maximum health at or below which phase 1 starts.
    /// </summary>
    public float phase2HpCutoff = 0.5f;

    public string platformLayer = "Platforms";
    public string playerPlatformLayer = "PlatformsPlayerOnly";
    public DialogueSequence endingDialogue;
    public Collider2D startingPlatform;
    public GameObject deathVfx;
    public float disableDelay = 2f;

    [Header("Drops")]
    public int dropValue;
    public Drops drops;
    public Transform minCoinSawnPos;
    public Transform maxCoinSawnPos;
    public float coinHorzForceMultiplier;
    public float coinVertForceMultiplier;

    [Header("SFX")]
    public AudioClip waveSfx;
    public AudioClip lashSfx;
    public AudioClip spitSfx;
    public AudioClip walkSfx;

    protected Boss boss;
    protected BossAIRandomPatrol patrol;
    protected WalkDustVFX dustVfx;
    protected CountdownTimer stateTimer;
    protected BossState currentState;
    protected SahaginTongueLash lash;
    protected SahaginMistWall mistWall;
    protected SahaginCaveAttack caveAttack;
    protected BossEvoProgressBar healthBar;
    protected Health bossHealth;
    /// <summary>
    /// Kept parallel to attackTypes, so index i of both lists always describes the same attack.
    /// </summary>
    protected List<float> attackProbs; // ascending
    protected List<BossAttackType> attackTypes;
    protected int phase;
    protected Vector3 startingPos;
    protected BossSequence bossSequence;

    protected bool initialized;
    /// <summary>
    /// Set when the boss dies mid-attack; Update then waits for the boss to be grounded before
    /// starting the death sequence.
    /// </summary>
    protected bool pendingGround;
    /// <summary>
    /// Clip that PlaySfx plays each time a Spine animation completes while the handler is
    /// subscribed.
    /// </summary>
    protected AudioClip animSfx;
    /// <summary>
    /// A boss position below this height makes Update reload the scene through PostBugReset.
    /// </summary>
    protected float YPOS_MIN = -0.7F;
    protected const float SET_PLATFORM_LAYER_DELAY = 1.5f;

    protected virtual void Start()
    {
        CGSingleton<EvoManager>.Instance.InstantiateSlamVfx();

        boss = GetComponent<Boss>();
        boss.dropValue = dropValue;
        boss.minCoinSpawnPos = minCoinSawnPos;
        boss.maxCoinSpawnPos = maxCoinSawnPos;
        boss.coinHorzForceMultiplier = coinHorzForceMultiplier;
        boss.coinVertForceMultiplier = coinVertForceMultiplier;
        // Cached for the phase check in OnMMEvent, which divides its current health by its
        // maximum.
        bossHealth = boss.Monster.healthRef;

        patrol = GetComponent<BossAIRandomPatrol>();
        dustVfx = GetComponent<WalkDustVFX>();
        // Requires the active GUIManager to be an EvoUIManager, or this cast throws.
        healthBar = ((EvoUIManager)GUIManager.Instance).bossHealthBar;
        lash = GetComponent<SahaginTongueLash>();
        mistWall = GetComponent<SahaginMistWall>();
        caveAttack = GetComponent<SahaginCaveAttack>();

        attackProbs = new List<float>();
        attackTypes = new List<BossAttackType>();
        initialized = true;
        // Reset moves the boss back to this position.
        startingPos = transform.position;

        // After SET_PLATFORM_LAYER_DELAY seconds the starting platform moves to the player-only
        // layer; Reset puts it back on platformLayer.
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(
            () => { startingPlatform.gameObject.layer = LayerMask.NameToLayer(playerPlatformLayer); },
            SET_PLATFORM_LAYER_DELAY));

        ActivateRoutine();
    }

    public void ActivateRoutine()
    {
        // Unity calls OnEnable before Start, so the first ActivateRoutine from OnEnable returns
        // here and Start makes the real first call once components are cached.
        if (!initialized)
        {
            return;
        }
        // Reassigned on every activation because SahaginCaveAttack.Interrupt, called from Reset,
        // sets its postRoutine to null.
        caveAttack.postRoutine = NextState;
        lash.postAttackRoutine = NextState;
        mistWall.postAttackRoutine = NextState;
        // A re-enabled boss always restarts in phase 0 with phase 0 attack thresholds.
        phase = 0;
        UpdateAttackProbs();
        patrol.enabled = true;
        currentState = BossState.WALK;
        ResolveState();
    }

    public void Reset()
    {
        // With no timer, Update stops advancing states until ActivateRoutine builds a new one.
        stateTimer = null;
        caveAttack.Interrupt();
        lash.Interrupt();
        mistWall.Interrupt();
        patrol.enabled = false;
        patrol.Wait();
        transform.position = startingPos;
        boss.Monster.PlayAnimation("idle", true); 
        boss.Monster.healthRef.ResetHealthToMaxHealth();
        healthBar.UpdateHealthBar();
        startingPlatform.gameObject.layer = LayerMask.NameToLayer(platformLayer);
        // The boss always restarts facing left, whatever way it faced when reset.
        if (boss.Monster.CharacterRef.IsFacingRight)
        {
            boss.Monster.CharacterRef.Flip();
        }
        RemoveAnimSfx();
    }

    public void SetBossSequence(BossSequence sequence)
    {
        bossSequence = sequence;
    }

    /// <summary>
    /// Rebuilds the sorted attack lists from the current phase's lash, mist and cave values.
    /// </summary>
    public virtual void UpdateAttackProbs() // ascending
    {
        attackTypes.Clear();
        attackProbs.Clear();
        InsertAttackProb(BossAttackType.LASH, lashProbs[phase]);
        InsertAttackProb(BossAttackType.MIST, mistProbs[phase]);
        InsertAttackProb(BossAttackType.CAVE_IN, caveProbs[phase]);
    }

    /// <summary>
    /// Insertion sort that keeps attackTypes and attackProbs aligned; a value equal to an existing
    /// one goes after it because the test is strictly less than. Inserting lash 0.6, mist 0.3, cave
    /// 1.0 gives mist 0.3, lash 0.6, cave 1.0.
    /// </summary>
    public void InsertAttackProb(BossAttackType attackType, float prob)
    {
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
        // During a hit pause nothing advances, including the fall check and the state timer.
        if (CGSingleton<EvoManager>.Instance.HitPaused)
        {
            return;
        }
        if (transform.position.y < YPOS_MIN)
        {
            PostBugReset();
            return;
        }
        if (pendingGround)
        {
            // If the player dies while the boss is still falling after its death, the scene
            // reloads instead of running the ending.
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
            // While waiting to land, the state timer is not ticked.
            return;
        }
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

    /// <summary>
    /// WALK goes to IDLE with probability idleProbs[phase], otherwise straight to ATTACK; IDLE
    /// always goes to ATTACK; ATTACK always returns to WALK. With idleProbs 0.25, a roll of 0.2
    /// idles and 0.8 attacks.
    /// </summary>
    public void NextState()
    {
        switch (currentState)
        {
            case BossState.WALK:
                if (MathUtil.LessThanOrEqualTo(Random.Range(0F, 1F), idleProbs[phase]))
                {
                    currentState = BossState.IDLE;
                }
                else
                {
                    patrol.Wait();
                    // Going straight from walk to attack skips ResolveState's IDLE branch, so the
                    // animator is switched from walking to idle here.
                    MMAnimator.UpdateAnimatorBool(
                        boss.Monster.CharacterRef._animator, "Walking", false);
                    MMAnimator.UpdateAnimatorBool(
                        boss.Monster.CharacterRef._animator, "Idle", true);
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
        switch(currentState)
        {
            case BossState.WALK:
                // Footstep sound is tied to walk animation completions; the IDLE and ATTACK
                // branches unsubscribe it.
                AddWalkAnimSfx();
                float moveTime = Random.Range(minWalkTimes[phase], maxWalkTimes[phase]);
                stateTimer = new CountdownTimer(moveTime);
                patrol.Move();
                break;
            case BossState.IDLE:
                RemoveAnimSfx();
                float waitTime = Random.Range(minWaitTimes[phase], maxWaitTimes[phase]);
                stateTimer = new CountdownTimer(waitTime);
                patrol.Wait();
                break;
            case BossState.ATTACK:
                RemoveAnimSfx();
                // Attacks have no timer: the attack component's completion delegate calls
                // NextState instead.
                stateTimer = null;
                Attack();
                break;
        }
    }

    /// <summary>
    /// One roll in [0,1] is matched against the ascending thresholds; the first bound it does not
    /// exceed picks the attack.
    /// </summary>
    public void Attack()
    {
        BossAttackType attackType = BossAttackType.NONE;
        float prob = Random.Range(0F, 1F);
        if (MathUtil.LessThanOrEqualTo(prob, attackProbs[0]))  // ascending priority
        {
            attackType = attackTypes[0];
        }
        else if (MathUtil.LessThanOrEqualTo(prob, attackProbs[1]))
        {
            attackType = attackTypes[1];
        }
        else if (MathUtil.LessThanOrEqualTo(prob, attackProbs[2]))
        {
            attackType = attackTypes[2];
        }
        // Mist wall speed comes from the current horizontal speed, or from the patrol's previous
        // speed when the current one is within MathUtil.TOLERANCE of zero.
        float currentSpeed = Mathf.Abs(boss.Monster.ControllerRef.Speed.x);
        if (MathUtil.LessThanOrEqualTo(Mathf.Abs(currentSpeed), MathUtil.TOLERANCE))
        {
            currentSpeed = Mathf.Abs(patrol.PrevSpeed);
        }
        switch (attackType)
        {
            case BossAttackType.LASH:
                lash.Setup();
                break; 
            case BossAttackType.MIST:
                mistWall.speed = currentSpeed;
                mistWall.Setup();
                break;
            case BossAttackType.CAVE_IN:
                // Passing the phase lets the cave attack choose its number of projectile rings
                // from groupNums.
                caveAttack.Setup(phase, true);
                break;
        }
    }

    /// <summary>
    /// Disabling this component triggers OnDisable, which stops damage listening and resets the
    /// boss; after a one-second fade, every DOTween tween is killed and the active scene is
    /// reloaded.
    /// </summary>
    public void PostBugReset()
    {
        enabled = false;
        MMEventManager.TriggerEvent(new MMFadeInEvent(1f));
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(
            () => 
            {
                DOTween.KillAll();
                LoadingSceneManager.LoadScene(SceneManager.GetActiveScene().name);
            }, 1f));
    }

    /// <summary>
    /// With playDialogue false, this only stops the state machine and hides the health bar.
    /// </summary>
    public void DeathSequence(bool playDialogue = true)
    {
        stateTimer = null;
        if (patrol != null)
        {
            patrol.enabled = false;
        }
        ((EvoUIManager)GUIManager.Instance).HideBossHealthBar();
        
        if (playDialogue)
        {
            bossSequence.EndSequence();
            boss.Monster.torso.spineAnim.state.SetAnimation(0, "idle", true);
            endingDialogue.player = boss.targetPlayer;
            // PostDialogue runs when the ending dialogue finishes.
            endingDialogue.StartSequence(PostDialogue);
        }
    }

    public virtual void PostDialogue()
    {
        CGSingleton<SaveManager>.Instance.SaveKilledBoss(boss.enemyCode);
        // Rewards are granted once per enemyCode: the claimed flag is saved right after, so later
        // kills only record the kill.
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
        // Detached so the effect stays visible after DelayedDisable deactivates this GameObject.
        deathVfx.transform.SetParent(null);
        deathVfx.SetActive(true);
        StartCoroutine(DelayedDisable());
    }

    public IEnumerator DelayedDisable()
    {
        yield return new WaitForSeconds(disableDelay);
        // Deactivating runs OnDisable, so the boss is also reset.
        gameObject.SetActive(false);
    }

    public virtual void OnMMEvent(MMDamageTakenEvent damageEvent)
    {
        // Damage events for every character arrive here; only those for this boss's character are
        // handled.
        if (damageEvent.AffectedCharacter == boss.Monster.CharacterRef)
        {
            healthBar.UpdateHealthBar();
            if (MathUtil.LessThanOrEqualTo(damageEvent.CurrentHealth, 0F))
            {
                PersistentSingleton<SoundManager>.Instance.PlaySound(boss.deathSfx, transform);
                RemoveAnimSfx();
                // An attack may leave the boss mid-jump, so attacks are interrupted and the death
                // sequence waits in Update until the boss lands.
                if (currentState == BossState.ATTACK)
                {
                    caveAttack.Interrupt();
                    lash.Interrupt();
                    mistWall.Interrupt();
                    boss.Monster.torso.spineAnim.state.SetAnimation(0, "idle", true);
                    pendingGround = true;
                }
                else
                {
                    DeathSequence();
                }
            }
            else
            {
                // With 40 of 100 health, hpPercent is 0.4, which is at or below the default cutoff
                // of 0.5, so phase becomes 1; the phase < 1 test lets this happen only once.
                float hpPercent = (float) bossHealth.CurrentHealth / bossHealth.MaximumHealth;
                if (phase < 1 && MathUtil.LessThanOrEqualTo(hpPercent, phase2HpCutoff))
                {
                    phase++;
                    UpdateAttackProbs();
                }
            }
        }
    }

    public void PlayWaveSfx()
    {
        PersistentSingleton<SoundManager>.Instance.PlaySound(waveSfx, transform);
    }

    public void PlayLashSfx()
    {
        PersistentSingleton<SoundManager>.Instance.PlaySound(lashSfx, transform);
    }

    public void PlaySpitSfx()
    {
        PersistentSingleton<SoundManager>.Instance.PlaySound(spitSfx, transform);
    }

    /// <summary>
    /// Subscribed to the Spine state's Complete event, so it fires after every animation completion
    /// on that state, not just walk cycles.
    /// </summary>
    public void PlaySfx(Spine.TrackEntry entry)
    {
        if (animSfx != null)
        {
            PersistentSingleton<SoundManager>.Instance.PlaySound(animSfx, transform);
        }
    }

    public void AddWalkAnimSfx()
    {
        animSfx = walkSfx;
        boss.Monster.torso.spineAnim.state.Complete += PlaySfx;
    }

    public void RemoveAnimSfx()
    {
        boss.Monster.torso.spineAnim.state.Complete -= PlaySfx;
    }

    /// <summary>
    /// Re-enabling after a disable restarts the routine directly, because initialized is already
    /// true.
    /// </summary>
    protected virtual void OnEnable()
    {
        this.MMEventStartListening<MMDamageTakenEvent>();
        ActivateRoutine();
    }

    protected virtual void OnDisable()
    {
        this.MMEventStopListening<MMDamageTakenEvent>();
        Reset();
    }
}
