/*
 * Runs a boss fight as a timed state machine that cycles walk, idle and attack. Attacks are picked
 * by one random roll against per-phase values, and a second phase's values take over once health
 * falls to a cutoff. Start wires the attack components and calls ActivateRoutine. Update ticks
 * stateTimer and calls NextState, which picks the next state and has ResolveState set it up.
 * Attack components return control through their postAttackRoutine, which is NextState. Damage
 * events drive the health bar, the phase change and the death path: ending dialogue, rewards, then
 * a wall climb that opens the next level.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.MMInterface;
using MoreMountains.Tools;
using Spine;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BossAIRandomPatrol))]
public class RatatoskrPrimeBehavior : MonoBehaviour, MMEventListener<MMDamageTakenEvent>
{
    /// <summary>
    /// These per-phase lists are indexed by phase, which is 0 or 1, so each needs at least two
    /// entries.
    /// </summary>
    public List<float> minWalkTimes;
    public List<float> maxWalkTimes;
    public List<float> minWaitTimes;
    public List<float> maxWaitTimes;
    /// <summary>
    /// Chance, checked when a walk ends, that the boss idles before attacking instead of attacking
    /// at once.
    /// </summary>
    public List<float> idleProbs;
    /// <summary>
    /// Once sorted, these four values act as ascending thresholds against a single roll in Attack,
    /// so in effect they are cumulative bounds, not independent weights.
    /// </summary>
    public List<float> slamProbs;
    public List<float> acornSlamProbs;
    public List<float> pogoSlamProbs;
    public List<float> wallSlamProbs;
    /// <summary>
    /// A fraction of maximum health; at or below it the phase moves from 0 to 1.
    /// </summary>
    public float phase2HpCutoff = 0.5f;
    public GameObject nextLevelBlock;
    public GameObject checkPoint;
    public DialogueSequence endingDialogue;

    [Header("SFX")]
    public AudioClip walkSfx;
    public AudioClip climbSfx;

    protected Boss boss;
    protected BossAIRandomPatrol patrol;
    protected WalkDustVFX dustVfx;
    protected CountdownTimer stateTimer;
    protected BossState currentState;
    protected RatatoskrSlam slam;
    protected RatatoskrPrimeAcornSlam acornSlam;
    protected RatatoskrPogoSlam pogoSlam;
    protected RatatoskrWallSlam wallSlam;
    protected RatatoskrWallClimb wallClimb;
    protected BossEvoProgressBar healthBar;
    protected Health bossHealth;
    protected bool showEndDialogue = true;
    protected List<float> attackProbs;
    protected List<BossAttackType> attackTypes;
    /// <summary>
    /// Read only to stop acorn rain from being chosen twice in a row.
    /// </summary>
    protected BossAttackType prevAttack = BossAttackType.NONE;
    protected int phase;
    protected Vector3 startingPos;

    protected BossSequence bossSequence;
    protected bool initialized;
    /// <summary>
    /// Set when the boss dies mid-attack, so Update waits for it to land before the death sequence.
    /// </summary>
    protected bool pendingGround;

    [Header("Drops")]
    public int dropValue;
    public Drops drops;
    public Transform minCoinSawnPos;
    public Transform maxCoinSawnPos;
    public float coinHorzForceMultiplier;
    public float coinVertForceMultiplier;

    // the level is reloaded if the monster falls below this height
    protected float YPOS_MIN = -0.7f;

    /// <summary>
    /// Pushes the drop settings into Boss and shares one dust VFX with every attack and the wall
    /// climb. It then starts the routine, because the earlier OnEnable call returned while
    /// initialized was false.
    /// </summary>
    protected virtual void Start()
    {
        CGSingleton<EvoManager>.Instance.InstantiateSlamVfx();

        boss = GetComponent<Boss>();
        boss.dropValue = dropValue;
        boss.minCoinSpawnPos = minCoinSawnPos;
        boss.maxCoinSpawnPos = maxCoinSawnPos;
        boss.coinHorzForceMultiplier = coinHorzForceMultiplier;
        boss.coinVertForceMultiplier = coinVertForceMultiplier;

        bossHealth = boss.Monster.healthRef;
        patrol = GetComponent<BossAIRandomPatrol>();
        dustVfx = GetComponent<WalkDustVFX>();

        healthBar = ((EvoUIManager)GUIManager.Instance).bossHealthBar;

        slam = GetComponent<RatatoskrSlam>();
        slam.DustVFX = dustVfx;

        acornSlam = GetComponent<RatatoskrPrimeAcornSlam>();
        acornSlam.DustVFX = dustVfx;

        pogoSlam = GetComponent<RatatoskrPogoSlam>();
        pogoSlam.DustVFX = dustVfx;

        wallSlam = GetComponent<RatatoskrWallSlam>();
        wallSlam.DustVFX = dustVfx;

        wallClimb = GetComponent<RatatoskrWallClimb>();
        wallClimb.DustVFX = dustVfx;

        startingPos = transform.position;

        attackProbs = new List<float>();
        attackTypes = new List<BossAttackType>();

        // On a component's first enable, OnEnable runs before Start, so this guard keeps
        // ActivateRoutine from touching fields that are still null.
        initialized = true;
        ActivateRoutine();
    }

    protected AudioClip animSfx;

    /// <summary>
    /// Subscribed to the torso's Spine Complete event, so it plays the current clip each time an
    /// animation finishes a loop.
    /// </summary>
    public void PlaySfx(TrackEntry entry)
    {
        if (animSfx != null)
        {
            SoundManager.Instance.PlaySound(animSfx, transform, loop: false);
        }
    }

    /// <summary>
    /// Each call adds another subscription, so two calls without a RemoveAnimSfx in between play
    /// the clip twice per completion; each -= removes only one.
    /// </summary>
    public void AddWalkAnimSfx()
    {
        animSfx = walkSfx;
        boss.Monster.torso.spineAnim.state.Complete += PlaySfx;
    }

    public void AddClimbAnimSfx()
    {
        animSfx = climbSfx;
        boss.Monster.torso.spineAnim.state.Complete += PlaySfx;
    }

    public void RemoveAnimSfx()
    {
        boss.Monster.torso.spineAnim.state.Complete -= PlaySfx;
    }

    /// <summary>
    /// Sets NextState as every attack's callback, restarts from phase 0 with its attack values, and
    /// begins with a walk.
    /// </summary>
    public void ActivateRoutine()
    {
        if (!initialized)
        {
            return;
        }

        slam.postAttackRoutine = NextState;
        acornSlam.postAttackRoutine = NextState;
        pogoSlam.postAttackRoutine = NextState;
        wallSlam.postAttackRoutine = NextState;
        phase = 0;
        UpdateAttackProbs();
        patrol.enabled = true;
        currentState = BossState.WALK;
        ResolveState();
    }

    /// <summary>
    /// Runs on disable. It stops the timer, patrol and every attack, restores the start position,
    /// full health and idle pose, and flips the boss to face left.
    /// </summary>
    public void Reset()
    {
        stateTimer = null;
        RemoveAnimSfx();
        patrol.Wait();
        patrol.enabled = false;
        slam.Interrupt();
        acornSlam.Interrupt();
        pogoSlam.Interrupt();
        wallSlam.Interrupt();
        transform.position = startingPos;
        boss.Monster.PlayAnimation("idle");
        boss.Monster.healthRef.ResetHealthToMaxHealth();
        healthBar.UpdateHealthBar();

        if (boss.Monster.CharacterRef.IsFacingRight)
        {
            boss.Monster.CharacterRef.Flip();
        }
    }

    public void SetBossSequence(BossSequence sequence)
    {
        bossSequence = sequence;
    }

    /// <summary>
    /// Rebuilds both parallel lists from the current phase, always four entries, which Attack
    /// indexes directly.
    /// </summary>
    public virtual void UpdateAttackProbs()
    {
        attackTypes.Clear();
        attackProbs.Clear();

        InsertAttackProb(BossAttackType.SLAM, slamProbs[phase]);
        InsertAttackProb(BossAttackType.POGO_SLAM, pogoSlamProbs[phase]);
        InsertAttackProb(BossAttackType.ACORN_RAIN, acornSlamProbs[phase]);
        InsertAttackProb(BossAttackType.WALL_SLAM, wallSlamProbs[phase]);
    }

    /// <summary>
    /// Keeps attackProbs sorted ascending with attackTypes moved in step. For example, inserting
    /// 0.3, 0.8, 0.5 and 1.0 gives [0.3, 0.5, 0.8, 1.0].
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
            // Strict comparison, so an equal value goes after the existing ones.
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

    /// <summary>
    /// Nothing advances during hit pause. A fall below YPOS_MIN reloads the level before any state
    /// logic runs.
    /// </summary>
    protected virtual void Update()
    {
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
            // If the player dies while the boss is still airborne, the level reloads instead of
            // running the death sequence.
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
    /// Disables this component so Update stops, starts a fade, and after the TimedFunction delay of
    /// 1 kills all tweens and reloads the active scene.
    /// </summary>
    public void PostBugReset()
    {
        enabled = false;
        MMEventManager.TriggerEvent(new MMFadeInEvent(1));
        CGSingleton<TimedFunctionManager>.Instance.AddFunction
        (
            new TimedFunction(() =>
            {
                DG.Tweening.DOTween.KillAll(false);
                LoadingSceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            },
            1)
        );
    }

    /// <summary>
    /// Walk leads to idle or attack by the idleProbs roll; idle always leads to attack; attack
    /// always leads back to walk.
    /// </summary>
    public void NextState()
    {
        switch (currentState)
        {
            case BossState.WALK:
                if (MathUtil.LessThanOrEqualTo(Random.Range(0f, 1f), idleProbs[phase]))
                {
                    currentState = BossState.IDLE;
                }
                else
                {
                    patrol.Wait();
                    MMAnimator.UpdateAnimatorBool(boss.Monster.CharacterRef._animator, "Walking", false);
                    MMAnimator.UpdateAnimatorBool(boss.Monster.CharacterRef._animator, "Idle", true);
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

    /// <summary>
    /// Walk and idle each get a random duration from the phase's min/max lists.
    /// </summary>
    public void ResolveState()
    {
        switch (currentState)
        {
            case BossState.WALK:
                AddWalkAnimSfx();
                float walkTime = Random.Range(minWalkTimes[phase], maxWalkTimes[phase]);
                stateTimer = new CountdownTimer(walkTime);
                patrol.Move();
                break;
            case BossState.IDLE:
                RemoveAnimSfx();
                float waitTime = Random.Range(minWaitTimes[phase], maxWaitTimes[phase]);
                stateTimer = new CountdownTimer(waitTime);
                patrol.Wait();
                break;
            case BossState.ATTACK:
                // No timer during attacks. The attack component ends the state by calling its
                // postAttackRoutine, which is NextState.
                stateTimer = null;
                RemoveAnimSfx();
                Attack();
                break;
        }
    }

    /// <summary>
    /// One roll picks the first sorted entry whose value is at least the roll. With [0.25, 0.5,
    /// 0.75, 1.0], a roll of 0.6 picks the third type. A roll above every value leaves NONE, and no
    /// case in the switch runs.
    /// </summary>
    public void Attack()
    {
        BossAttackType attack = BossAttackType.NONE;
        float attackRoll = Random.Range(0f, 1f);

        if (MathUtil.LessThanOrEqualTo(attackRoll, attackProbs[0]))
        {
            attack = attackTypes[0];
        }
        else if (MathUtil.LessThanOrEqualTo(attackRoll, attackProbs[1]))
        {
            attack = attackTypes[1];
        }
        else if (MathUtil.LessThanOrEqualTo(attackRoll, attackProbs[2]))
        {
            attack = attackTypes[2];
        }
        else if (MathUtil.LessThanOrEqualTo(attackRoll, attackProbs[3]))
        {
            attack = attackTypes[3];
        }

        // If the boss has already stopped (patrol.Wait), the last patrol speed is used so moving
        // attacks still have a magnitude.
        float speed = Mathf.Abs(boss.Monster.ControllerRef.Speed.x);
        if (MathUtil.LessThanOrEqualTo(Mathf.Abs(speed), MathUtil.TOLERANCE))
        {
            speed = Mathf.Abs(patrol.PrevSpeed);
        }

        // A repeated acorn rain is swapped for a uniform pick among the other attacks whose value
        // is above zero.
        if (attack == BossAttackType.ACORN_RAIN && attack == prevAttack)
        {
            List<BossAttackType> altAttacks = new List<BossAttackType>();
            for (int i = 0; i < attackTypes.Count; i++)
            {
                BossAttackType attackType = attackTypes[i];
                if (attackType != BossAttackType.ACORN_RAIN && attackProbs[i] > 0f)
                {
                    altAttacks.Add(attackType);
                }
            }
            int r = Random.Range(0, altAttacks.Count);
            attack = altAttacks[r];
        }

        switch (attack)
        {
            case BossAttackType.SLAM:
                slam.Jump();
                break;
            case BossAttackType.POGO_SLAM:
                pogoSlam.Setup();
                break;
            case BossAttackType.WALL_SLAM:
                // Wall slam and acorn rain get the speed negated, while the wall climb later
                // receives it positive.
                wallSlam.speed = -speed;
                wallSlam.Setup();
                break;
            case BossAttackType.ACORN_RAIN:
                acornSlam.speed = -speed;
                acornSlam.Setup();
                break;
        }
        prevAttack = attack;
    }

    /// <summary>
    /// With playDialogue false it only opens the way onward; the sequence uses that for a boss
    /// already killed on load.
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
            boss.Monster.torso.spineAnim.state.SetAnimation(0, "idle", loop: true);

            endingDialogue.player = boss.targetPlayer;
            endingDialogue.StartSequence(PostDialogue);
        }
        else
        {
            nextLevelBlock.SetActive(false);
            checkPoint.SetActive(true);
            CGSingleton<CameraSequencer>.Instance.SetControllerEnabled(true);
        }
    }

    /// <summary>
    /// Input stays off through the drop grant and the wall climb, and is turned back on in the
    /// climb's completion callback.
    /// </summary>
    public virtual void PostDialogue()
    {
        InputManager.Instance.InputDetectionActive = false;

        // Rewards are granted only once for each enemyCode; later wins skip them.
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

        float speed = Mathf.Abs(boss.Monster.ControllerRef.Speed.x);
        if (MathUtil.LessThanOrEqualTo(Mathf.Abs(speed), MathUtil.TOLERANCE))
        {
            speed = Mathf.Abs(patrol.PrevSpeed);
        }

        wallClimb.speed = speed;
        // When the climb finishes, the boss deactivates, the checkpoint and camera control return,
        // the kill is saved and the level block opens.
        wallClimb.Setup
        (
            () =>
            {
                checkPoint.SetActive(true);
                gameObject.SetActive(false);
                CGSingleton<CameraSequencer>.Instance.SetControllerEnabled(true);
                CGSingleton<SaveManager>.Instance.SaveKilledBoss(boss.enemyCode);
                InputManager.Instance.InputDetectionActive = true;
                nextLevelBlock.SetActive(false);
            }
        );
    }

    /// <summary>
    /// Only damage to this boss's own character is handled.
    /// </summary>
    public virtual void OnMMEvent(MMDamageTakenEvent damageEvent)
    {
        if (damageEvent.AffectedCharacter == boss.Monster.CharacterRef)
        {
            healthBar.UpdateHealthBar();

            if (MathUtil.LessThanOrEqualTo(damageEvent.CurrentHealth, 0f))
            {
                SoundManager.Instance.PlaySound(boss.deathSfx, transform, loop: false);
                RemoveAnimSfx();

                // Mid-attack, the attacks are interrupted and death waits for landing via
                // pendingGround in Update.
                if (currentState == BossState.ATTACK)
                {
                    slam.Interrupt();
                    acornSlam.Interrupt();
                    pogoSlam.Interrupt();
                    wallSlam.Interrupt();
                    boss.Monster.torso.spineAnim.state.SetAnimation(0, "idle", loop: true);
                    pendingGround = true;
                }
                else
                {
                    DeathSequence();
                }
            }
            else
            {
                // For example, 40 of 100 health gives 0.4, which is at or below the default 0.5
                // cutoff, so phase 1 begins.
                float hpPercent = (float)bossHealth.CurrentHealth / (float)bossHealth.MaximumHealth;

                // The phase < 1 check lets the phase advance only once.
                if (phase < 1 && MathUtil.LessThanOrEqualTo(hpPercent, phase2HpCutoff))
                {
                    phase++;
                    UpdateAttackProbs();
                }
            }
        }
    }

    /// <summary>
    /// Enabling the component, as the sequence's PostDialogue does, starts the fight; disabling it
    /// resets the boss.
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
