/*
 * Drives the Ratatoskr boss fight as a loop of walk, idle and attack states, timed by a
 * CountdownTimer that Update ticks. Start caches the sibling attack components and gives each the
 * shared dust VFX. ActivateRoutine points each attack's postAttackRoutine at NextState, so a
 * finished attack goes back to walking. Damage events refresh the health bar and move the fight
 * into phase 1 once. On death the ending either starts at once or waits until the boss lands.
 * Enabling the component starts the loop, and disabling it stops listening and returns the boss to
 * its starting state.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.MMInterface;
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(BossAIRandomPatrol))]
public class RatatoskrBehavior : MonoBehaviour, MMEventListener<MMDamageTakenEvent>
{
    /// <summary>
    /// Per-phase tuning lists, each indexed by phase (0 or 1), so every list needs an entry for
    /// each phase the fight can reach.
    /// </summary>
    public List<float> minWalkTimes;
    public List<float> maxWalkTimes;
    public List<float> minWaitTimes;
    public List<float> maxWaitTimes;
    /// <summary>
    /// Chance, from 0 to 1, that a finished walk goes to IDLE instead of straight to an attack.
    /// </summary>
    public List<float> idleProbs;
    /// <summary>
    /// UpdateAttackProbs sorts these per-phase values and Attack compares a single roll against
    /// them in ascending order, so they behave as thresholds, not as independent weights.
    /// </summary>
    public List<float> slamProbs;
    public List<float> wallSlamProbs;
    public List<float> acornTossProbs;
    public GameObject nextLevelBlock;
    public GameObject checkPoint;
    public GameObject ratatoskrNpc;
    /// <summary>
    /// Health fraction at or below which phase 0 becomes phase 1; with 0.5 and 100 max health the
    /// switch happens at 50 health or less.
    /// </summary>
    public float phase2HpCutoff = 0.5f;
    protected bool showEndDialogue = true;

    public DialogueSequence endingDialogue;

    [Header("SFX")]
    public AudioClip walkSfx;
    public AudioClip climbSfx;

    [Header("Drops")]
    public int dropValue;
    public Drops drops;
    public Transform minCoinSawnPos;
    public Transform maxCoinSawnPos;
    public float coinHorzForceMultiplier;
    public float coinVertForceMultiplier;

    protected Boss boss;
    protected BossAIRandomPatrol patrol;
    protected WalkDustVFX dustVfx;
    /// <summary>
    /// Null while attacking, so Update does no timing and the state only advances when an attack
    /// calls NextState.
    /// </summary>
    protected CountdownTimer stateTimer;
    protected BossState currentState;

    protected RatatoskrSlam slam;
    protected RatatoskrWallSlam wallSlam;
    protected RatatoskrAcornToss acornToss;
    protected RatatoskrWallClimb wallClimb;

    protected BossEvoProgressBar healthBar;
    protected Health bossHealth;

    /// <summary>
    /// Parallel lists kept in ascending probability order; index i of attackTypes belongs to index
    /// i of attackProbs.
    /// </summary>
    protected List<float> attackProbs;
    protected List<BossAttackType> attackTypes;
    protected int phase;
    protected Vector3 startingPos;
    protected BossSequence bossSequence;
    protected bool initialized;
    /// <summary>
    /// World height below which the boss counts as fallen out of the level, and Update then reloads
    /// the scene.
    /// </summary>
    protected float YPOS_MIN = -2.2f;
    /// <summary>
    /// Set when the boss dies during an attack; Update waits for it to be grounded before running
    /// the death sequence.
    /// </summary>
    protected bool pendingGround;
    /// <summary>
    /// Clip that PlaySfx plays on each animation completion; AddWalkAnimSfx or AddClimbAnimSfx
    /// chooses it.
    /// </summary>
    protected AudioClip animSfx;

    protected virtual void Start()
    {
        CGSingleton<EvoManager>.Instance.InstantiateSlamVfx();

        // Inspector drop settings are copied onto Boss, which reads them when it grants coins.
        this.boss = GetComponent<Boss>();
        this.boss.dropValue = dropValue;
        this.boss.minCoinSpawnPos = this.minCoinSawnPos;
        this.boss.maxCoinSpawnPos = this.maxCoinSawnPos;
        this.boss.coinHorzForceMultiplier = this.coinHorzForceMultiplier;
        this.boss.coinVertForceMultiplier = this.coinVertForceMultiplier;
        this.bossHealth = this.boss.Monster.healthRef;

        this.patrol = GetComponent<BossAIRandomPatrol>();
        this.dustVfx = GetComponent<WalkDustVFX>();
        this.healthBar = ((EvoUIManager)GUIManager.Instance).bossHealthBar;
        this.slam = GetComponent<RatatoskrSlam>();
        // All four attack components share the one WalkDustVFX found on this object.
        this.slam.DustVFX = this.dustVfx;
        this.wallSlam = GetComponent<RatatoskrWallSlam>();
        this.wallSlam.DustVFX = this.dustVfx;
        this.acornToss = GetComponent<RatatoskrAcornToss>();
        this.acornToss.DustVFX = this.dustVfx;
        this.wallClimb = GetComponent<RatatoskrWallClimb>();
        this.wallClimb.DustVFX = this.dustVfx;

        this.startingPos = transform.position;

        this.attackProbs = new List<float>();
        this.attackTypes = new List<BossAttackType>();

        // OnEnable can run before Start, when the attack components are not yet cached.
        // ActivateRoutine returns early until this flag is set, so Start makes the first real
        // call.
        this.initialized = true;
        ActivateRoutine();
    }

    //animation event
    public void PlaySfx(Spine.TrackEntry entry)
    {
        if (this.animSfx != null)
        {
            SoundManager.Instance.PlaySound(this.animSfx, transform, false, 1, true);
        }
    }

    public void AddWalkAnimSfx()
    {
        this.animSfx = this.walkSfx;
        // Subscribes PlaySfx to Spine's Complete event, so the clip plays each time a walk or
        // climb animation finishes a cycle.
        this.boss.Monster.torso.spineAnim.state.Complete += PlaySfx;
    }

    public void AddClimbAnimSfx()
    {
        this.animSfx = this.climbSfx;
        this.boss.Monster.torso.spineAnim.state.Complete += PlaySfx;
    }

    public void RemoveAnimSfx()
    {
        this.boss.Monster.torso.spineAnim.state.Complete -= PlaySfx;
    }

    public void ActivateRoutine()
    {
        if (!this.initialized)
        {
            return;
        }

        // Each attack reports back through NextState, which moves ATTACK to WALK. Interrupt on
        // those components clears this delegate, so it is set again on every activation.
        this.slam.postAttackRoutine = NextState;
        this.wallSlam.postAttackRoutine = NextState;
        this.acornToss.postAttackRoutine = NextState;

        this.phase = 0;
        UpdateAttackProbs();
        this.patrol.enabled = true;
        this.currentState = BossState.WALK;
        ResolveState();
    }

    /// <summary>
    /// Runs on disable. It stops timing and patrolling, cancels any attack without its callback,
    /// and restores position, health, health bar and a left-facing idle pose.
    /// </summary>
    public void Reset()
    {
        this.stateTimer = null;
        this.patrol.Wait();
        this.patrol.enabled = false;
        this.slam.Interrupt();
        this.wallSlam.Interrupt();
        this.acornToss.Interrupt();

        transform.position = this.startingPos;
        this.boss.Monster.PlayAnimation("idle", true, 1);
        this.boss.Monster.healthRef.ResetHealthToMaxHealth();
        this.healthBar.UpdateHealthBar();

        // Flips only when facing right, so the boss always ends up facing left.
        if (this.boss.Monster.CharacterRef.IsFacingRight)
        {
            this.boss.Monster.CharacterRef.Flip();
        }

        RemoveAnimSfx();
    }

    public void SetBossSequence(BossSequence sequence)
    {
        this.bossSequence = sequence;
    }

    /// <summary>
    /// Rebuilds the sorted attack lists from the current phase's values; called on activation and
    /// once when phase 1 begins.
    /// </summary>
    public virtual void UpdateAttackProbs()
    {
        this.attackTypes.Clear();
        this.attackProbs.Clear();

        InsertAttackProb(BossAttackType.SLAM, this.slamProbs[phase]);
        InsertAttackProb(BossAttackType.WALL_SLAM, this.wallSlamProbs[phase]);
        InsertAttackProb(BossAttackType.ACORN_TOSS, this.acornTossProbs[phase]);
    }

    /// <summary>
    /// Keeps attackProbs ascending by inserting before the first strictly larger value, so an equal
    /// value goes after the existing one. Example: inserting 0.8, then 0.3, then 1.0 gives 0.3,
    /// 0.8, 1.0, with the types in the same order.
    /// </summary>
    public void InsertAttackProb(BossAttackType attackType, float prob)
    {
        if (this.attackProbs.Count == 0)
        {
            this.attackTypes.Add(attackType);
            this.attackProbs.Add(prob);
            return;
        }

        bool inserted = false;

        for (int i = 0; i < this.attackProbs.Count; i++)
        {
            if (prob < this.attackProbs[i])
            {
                this.attackTypes.Insert(i, attackType);
                this.attackProbs.Insert(i, prob);
                inserted = true;
                break;
            }
        }

        if (!inserted)
        {
            this.attackTypes.Add(attackType);
            this.attackProbs.Add(prob);
        }
    }

    protected virtual void Update()
    {
        // While hit-pause is on, the timer is not ticked, so state durations stretch by the length
        // of the pause.
        if (CGSingleton<EvoManager>.Instance.HitPaused)
        {
            return;
        }

        if (transform.position.y < YPOS_MIN)
        {
            PostBugReset();
            return;
        }

        // After a death during an attack, the ending waits here until the boss lands. If the
        // player's health reaches zero in the meantime, the scene reloads instead.
        if (pendingGround)
        {
            if (boss.targetPlayer.Monster.healthRef.CurrentHealth == 0)
            {
                PostBugReset();
                return;
            }

            if (!boss.Monster.ControllerRef.State.IsGrounded)
            {
                return;
            }
            else
            {
                this.pendingGround = false;
                // DeathSequence clears stateTimer, so the timer check below returns right away.
                DeathSequence(true);
            }
        }

        if (this.stateTimer == null)
        {
            return;
        }

        this.stateTimer.Update();

        // A finished WALK or IDLE timer advances the state; ATTACK has no timer.
        if (this.stateTimer.HasElapsed())
        {
            NextState();
        }
    }

    /// <summary>
    /// Recovery path. It disables this component, which also runs OnDisable and Reset, and fades
    /// the screen. Then, after the TimedFunction delay of 1, it kills every DOTween tween and
    /// reloads the active scene.
    /// </summary>
    public void PostBugReset()
    {
        enabled = false;
        MMEventManager.TriggerEvent(new MMFadeInEvent(1));
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => 
        {
            DOTween.KillAll();
            LoadingSceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }, 1));
    }

    /// <summary>
    /// Transition table: WALK goes to IDLE with chance idleProbs[phase] and otherwise straight to
    /// ATTACK; IDLE always goes to ATTACK; ATTACK goes back to WALK. Example: with idleProbs[phase]
    /// at 0.3, a roll of 0.2 idles and a roll of 0.7 attacks.
    /// </summary>
    public void NextState() 
    {
        switch (this.currentState)
        {
            case BossState.WALK:
                if (MathUtil.LessThanOrEqualTo(Random.Range(0f, 1f), idleProbs[phase]))
                {
                    this.currentState = BossState.IDLE;
                }
                else 
                {
                    // Going straight to an attack skips IDLE's patrol.Wait, so the patrol is
                    // stopped and the animator is switched to idle here.
                    this.patrol.Wait();
                    MMAnimator.UpdateAnimatorBool(this.boss.Monster.CharacterRef._animator, "Walking", false);
                    MMAnimator.UpdateAnimatorBool(this.boss.Monster.CharacterRef._animator, "Idle", true);
                    this.currentState = BossState.ATTACK;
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

    /// <summary>
    /// Enters currentState. WALK and IDLE get a random duration from their phase's min/max range,
    /// while ATTACK has no timer and hands control to Attack.
    /// </summary>
    public void ResolveState() 
    {
        switch(this.currentState) 
        {
            case BossState.WALK:
                AddWalkAnimSfx();
                float walkDuration = Random.Range(minWalkTimes[phase], maxWalkTimes[phase]);
                this.stateTimer = new CountdownTimer(walkDuration);
                this.patrol.Move();
                break;
            case BossState.IDLE:
                RemoveAnimSfx();
                float idleDuration = Random.Range(minWaitTimes[phase], maxWaitTimes[phase]);
                this.stateTimer = new CountdownTimer(idleDuration);
                this.patrol.Wait();
                break;
            case BossState.ATTACK:
                RemoveAnimSfx();
                this.stateTimer = null;
                Attack();
                break;
        }
    }

    /// <summary>
    /// Chooses the first attack, in ascending order, whose value is at least a roll between 0 and
    /// 1. Example: with slam 0.3, wall slam 0.7 and acorn toss 1.0, a roll of 0.5 fails 0.3 and
    /// passes 0.7, giving wall slam. If the roll is above all three values, the type stays NONE and
    /// no attack starts.
    /// </summary>
    public void Attack()
    {
        BossAttackType attackType = BossAttackType.NONE;
        float attackRoll = Random.Range(0, 1f);

        if (MathUtil.LessThanOrEqualTo(attackRoll, this.attackProbs[0]))
        {
            attackType = this.attackTypes[0];
            
        }
        else if (MathUtil.LessThanOrEqualTo(attackRoll, this.attackProbs[1]))
        {
            attackType = this.attackTypes[1];
        }
        else if (MathUtil.LessThanOrEqualTo(attackRoll, this.attackProbs[2]))
        {
            attackType = this.attackTypes[2];
        }

        // Attack speed comes from the controller; when that speed is about zero, the patrol's last
        // recorded speed is used instead.
        float horzSpeed = Mathf.Abs(this.boss.Monster.ControllerRef.Speed.x);

        if (MathUtil.LessThanOrEqualTo(Mathf.Abs(horzSpeed), MathUtil.TOLERANCE))
        {
            horzSpeed = Mathf.Abs(this.patrol.PrevSpeed);
        }

        switch (attackType)
        {
            case BossAttackType.SLAM:
                this.slam.Jump();
                break;
            case BossAttackType.WALL_SLAM:
                // Wall slam receives the speed negated, while acorn toss receives it unchanged.
                this.wallSlam.speed = -horzSpeed;
                this.wallSlam.Setup();
                break;
            case BossAttackType.ACORN_TOSS:
                this.acornToss.speed = horzSpeed;
                this.acornToss.Setup();
                break;
        }
    }

    /// <summary>
    /// Ends the fight. With playDialogue, the boss sequence is closed and the ending dialogue leads
    /// to PostDialogue. Without it, the level opens at once, which RatatoskrSequence uses when the
    /// save shows the boss already killed.
    /// </summary>
    public void DeathSequence(bool playDialogue = true)
    {
        this.stateTimer = null;

        // The null check lets this run from RatatoskrSequence.Start before this component's Start
        // has cached patrol.
        if (this.patrol != null)
        {
            this.patrol.enabled = false;
        }

        ((EvoUIManager)GUIManager.Instance).HideBossHealthBar();

        if (playDialogue)
        {
            this.bossSequence.EndSequence();
            this.boss.Monster.torso.spineAnim.state.SetAnimation(0, "idle", true);
            this.endingDialogue.player = this.boss.targetPlayer;
            this.endingDialogue.StartSequence(PostDialogue);
        }
        else
        {
            this.nextLevelBlock.SetActive(false);
            this.checkPoint.SetActive(true);
            this.ratatoskrNpc.SetActive(true);
            CGSingleton<CameraSequencer>.Instance.SetControllerEnabled(true);
        }
    }

    /// <summary>
    /// Grants resources, coins and drops only when the save has no claim for this enemyCode, then
    /// records the claim, so repeat kills pay out once. The boss then climbs away, and the climb's
    /// callback opens the level, saves the kill and restores the input turned off at the top.
    /// </summary>
    public virtual void PostDialogue()
    {
        InputManager.Instance.InputDetectionActive = false;

        if (!CGSingleton<SaveManager>.Instance.IsBossDropClaimed(this.boss.enemyCode))
        {
            this.boss.GrantResource();
            this.boss.GrantEvoCoins();

            if (this.drops != null)
            {
                this.drops.DropItems();
            }

            CGSingleton<SaveManager>.Instance.SaveClaimedBossDrop(this.boss.enemyCode);
        }

        float horzSpeed = Mathf.Abs(this.boss.Monster.ControllerRef.Speed.x);

        if (MathUtil.LessThanOrEqualTo(Mathf.Abs(horzSpeed), MathUtil.TOLERANCE))
        {
            horzSpeed = Mathf.Abs(this.patrol.PrevSpeed);
        }

        this.wallClimb.speed = horzSpeed;
        this.wallClimb.Setup(() => 
        {
            this.nextLevelBlock.SetActive(false);
            this.checkPoint.SetActive(true);
            // Deactivating the object triggers OnDisable, which stops listening and runs Reset.
            this.gameObject.SetActive(false);
            this.ratatoskrNpc.SetActive(true);
            CGSingleton<CameraSequencer>.Instance.SetControllerEnabled(true);
            CGSingleton<SaveManager>.Instance.SaveKilledBoss(this.boss.enemyCode);
            InputManager.Instance.InputDetectionActive = true;
        });
    }

    public virtual void OnMMEvent(MMDamageTakenEvent damageEvent)
    {
        // Damage events for other characters are ignored.
        if (damageEvent.AffectedCharacter == this.boss.Monster.CharacterRef)
        {
            this.healthBar.UpdateHealthBar();
            
            if (MathUtil.LessThanOrEqualTo(damageEvent.CurrentHealth, 0))
            {
                RemoveAnimSfx();
                PersistentSingleton<SoundManager>.Instance.PlaySound(this.boss.deathSfx, transform, false, 1, true);

                // During an attack the boss may be in the air. Attacks are cancelled without their
                // callbacks, and pendingGround lets Update start the death sequence once the boss
                // lands.
                if (this.currentState == BossState.ATTACK)
                {
                    this.slam.Interrupt();
                    this.wallSlam.Interrupt();
                    this.acornToss.Interrupt();
                    this.boss.Monster.torso.spineAnim.state.SetAnimation(0, "idle", true);
                    this.pendingGround = true;
                    return;
                }

                DeathSequence();
            }
            else
            {
                // The cast to float avoids integer division. For example, 45 of 100 gives 0.45,
                // which with a 0.5 cutoff moves phase 0 to 1; the phase < 1 check makes this
                // happen only once.
                float health = (float)this.bossHealth.CurrentHealth/(float)this.bossHealth.MaximumHealth;

                if (this.phase < 1 && MathUtil.LessThanOrEqualTo(health, phase2HpCutoff))
                {
                    this.phase += 1;
                    UpdateAttackProbs();
                }
            }
        }
    }

    /// <summary>
    /// RatatoskrSequence.PostDialogue enables this component to start the fight, and
    /// RatatoskrSequence.Reset disables it to stop the fight.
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
