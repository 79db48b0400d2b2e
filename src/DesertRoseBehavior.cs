/*
 * Runs a two-phase boss fight for a rose that has attached burrs. Each frame, Update sums any
 * damage queued from burr hits, applies it to the rose, and then ticks the idle timer. When the
 * timer runs out, the state moves from IDLE to ATTACK, and the attack components hand control back
 * through NextState. Hits on a burr wear down its attach count until it falls, and fallen burrs
 * widen the set of attacks the rose may pick. Init must run before ActivateRoutine does anything,
 * and the rose's own damage events drive the phase change, the death sequence and the one-time
 * drop grant.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.MMInterface;
using MoreMountains.Tools;
using Spine.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class DesertRoseBehavior : MonoBehaviour, MMEventListener<MMDamageTakenEvent>
{
    [Header("Animation Names")]
    public string sleepAnim = "sleep";
    public string idleAnim = "idle";
    public string dieAnim = "die";

    public List<float> minWaitTimes;
    public List<float> maxWaitTimes;
    public List<float> lashProbs;
    public List<float> needleShowerProbs;

    public float phase2HpCutoff = 0.5f;

    public DialogueSequence endingDialogue;
    public List<DesertRoseBurr> burrs;
    public List<GameObject> floras;
    public GameObject deathVfx;
    public float disableDelay = 0.5f;

    [Header("Drops")]
    public int dropValue;
    public Drops drops;
    public Transform minCoinSawnPos;
    public Transform maxCoinSawnPos;
    public float coinHorzForceMultiplier;
    public float coinVertForceMultiplier;

    [Header("SFX")]
    public AudioClip lashSfx;
    public AudioClip spitSfx;

    protected Player player;
    protected Boss boss;
    protected SkeletonAnimation spineAnim;
    protected CountdownTimer stateTimer;
    protected BossState currentState;

    protected DesertRoseLash lash;
    protected DesertRoseNeedleShower needleShower;

    protected BossEvoProgressBar healthBar;
    protected Health bossHealth;

    protected List<float> attackProbs;
    protected List<BossAttackType> attackTypes;

    protected int phase;
    protected float BLINK_LOOP_DURATION = 0.4f;
    protected int BLINK_LOOP_COUNT = 8;

    protected BossSequence bossSequence;
    protected bool initialized;
    protected bool pendingGround;

    protected bool detachedBurr;
    protected int detachedCount;
    protected List<Hashtable> queuedDamage;

    protected virtual void Start()
    {
        ActivateRoutine();
    }

    public void Init()
    {
        if (initialized) return;
        player = CGSingleton<EvoManager>.Instance.player;
        boss = GetComponent<Boss>();
        boss.dropValue = dropValue;
        boss.minCoinSpawnPos = minCoinSawnPos;
        boss.maxCoinSpawnPos = maxCoinSawnPos;
        boss.coinHorzForceMultiplier = coinHorzForceMultiplier;
        boss.coinVertForceMultiplier = coinVertForceMultiplier;
        spineAnim = boss.Monster.torso.spineAnim;
        bossHealth = boss.Monster.healthRef;
        healthBar = ((EvoUIManager)GUIManager.Instance).bossHealthBar;
        lash = GetComponent<DesertRoseLash>();
        needleShower = GetComponent<DesertRoseNeedleShower>();

        attackProbs = new List<float>();
        attackTypes = new List<BossAttackType>();
        queuedDamage = new List<Hashtable>();

        InitBurrs();
        SetDamageEnabled(true);
        initialized = true;
    }

    public void InitBurrs()
    {
        for (int i = 0; i < burrs.Count; i++)
        {
            DesertRoseBurr burr = burrs[i];
            burr.SetDamage(boss.Monster.attack);
            EvoHealth burrHealth = burr.healthSyncher.evoHealth;
            // Each burr gets an equal share of the rose's maximum health, so four burrs each get a
            // quarter of it.
            burrHealth.MaximumHealth = boss.Monster.healthRef.MaximumHealth / burrs.Count;
            burrHealth.InitialHealth = burrHealth.MaximumHealth;
            burrHealth.ResetHealthToMaxHealth();

            // Init calls this before it sets initialized, so the handlers are attached only once;
            // the calls from Reset only refill health.
            if (!initialized)
            {
                InitBurrDamageEvent(burr, i);
                burr.healthSyncher.Init();
            }
        }
    }

    protected void InitBurrDamageEvent(DesertRoseBurr burr, int index)
    {
        // on hit
        burr.healthSyncher.damageOverride = () =>
        {
            // Hits on a burr that is submerging or falling are not passed on to the rose.
            if (burr.CurrentState == BurrState.SUBMERGING || burr.CurrentState == BurrState.FALLING) return;
            // use the instigator and damage numbers from original event
            Hashtable data = new Hashtable();
            data.Add("damage", burr.healthSyncher.damageReceived);
            data.Add("instigator", burr.healthSyncher.evoHealth.instigator);
            data.Add("flickerDuration", burr.healthSyncher.evoHealth.flickerDuration);
            data.Add("invincibilityDuration", burr.healthSyncher.evoHealth.invincibilityDuration);
            // The hit is queued rather than applied at once, and ResolvePendingDamage folds it
            // into the rose's health on the next Update.
            QueueDamage(data);
        };

        // on hits boss bypasses
        burr.healthSyncher.evoHealth.onDamage += () =>
        {
            // A hit on a burr after the rose's death, even in the frame that killed her, changes nothing.
            if (bossHealth.CurrentHealth <= 0) return;
            Hashtable blinkData = new Hashtable();
            // Each of the 8 yoyo loops lasts 0.4 / 8 = 0.05 seconds.
            blinkData.Add("duration", BLINK_LOOP_DURATION / BLINK_LOOP_COUNT);
            blinkData.Add("targetColor", Color.red);
            blinkData.Add("loopCount", BLINK_LOOP_COUNT);
            blinkData.Add("loopType", LoopType.Yoyo);
            burr.Tint(blinkData);

            // detach
            if (burr.attachCount > 0) burr.attachCount--;
            else return;

            if (burr.attachCount == 0)
            {
                // detachedCount starts at the burr count in ActivateRoutine, and Attack tests it
                // for zero once every burr has fallen.
                detachedCount--;
                burr.ResolveState(BurrState.FALLING);
                floras[index].SetActive(true);
            }
            // The burr is refilled after every counted hit, so its own health never runs out.
            burr.healthSyncher.evoHealth.ResetHealthToMaxHealth();

            // adjust other burr's attach count
            if (!detachedBurr)
            {
                foreach (DesertRoseBurr otherBurr in burrs)
                {
                    if (burr == otherBurr) continue;
                    otherBurr.AdjustAttachCount();
                }
            }

            detachedBurr = true;
        };
    }

    public void ActivateRoutine()
    {
        // Start and OnEnable both call this, so nothing starts until Init has run.
        if (!initialized) return;
        // An attack component calls NextState when it finishes, which returns the rose to IDLE.
        lash.postAttackRoutine = NextState;
        needleShower.postAttackRoutine = NextState;

        detachedCount = burrs.Count;
        phase = 0;
        UpdateAttackProbs();
        currentState = BossState.IDLE;
        ResolveState();
    }

    public void Reset()
    {
        // Clearing the timer stops Update from advancing states until ActivateRoutine runs again.
        stateTimer = null;
        lash.Interrupt();
        needleShower.Interrupt();
        foreach (DesertRoseBurr burr in burrs) burr.Reset();
        foreach (GameObject flora in floras) flora.SetActive(false);
        boss.Monster.healthRef.ResetHealthToMaxHealth();
        boss.Monster.PlayAnimation(sleepAnim);
        detachedBurr = false;
        // Refills each burr's health; Init has already run, so no handlers are added twice.
        InitBurrs();
    }

    public void SetBossSequence(BossSequence sequence)
    {
        bossSequence = sequence;
    }

    public virtual void UpdateAttackProbs()
    {
        attackTypes.Clear();
        attackProbs.Clear();
        // lashProbs and needleShowerProbs are indexed by phase, so each needs an entry for phases
        // 0 and 1.
        InsertAttackProb(BossAttackType.LASH, lashProbs[phase]);
        InsertAttackProb(BossAttackType.NEEDLE_SHOWER, needleShowerProbs[phase]);
    }

    protected virtual void Update()
    {
        // While the hit pause lasts, neither queued damage nor the state timer advances.
        if (CGSingleton<EvoManager>.Instance.HitPaused) return;
        ResolvePendingDamage();

        if (pendingGround)
        {
            // exception for "You cannot leave Evo" bug
            if (boss.targetPlayer.Monster.healthRef.CurrentHealth == 0)
            {
                // When the player dies during this wait, the scene is reloaded instead of starting
                // the death sequence.
                PostBugReset();
                return;
            }

            if (boss.Monster.ControllerRef.State.IsGrounded)
            {
                pendingGround = false;
                // The death sequence waits until the rose's controller reports that it is
                // grounded.
                DeathSequence();
            }
            return;
        }

        if (stateTimer == null) return;
        stateTimer.Update();
        if (stateTimer.HasElapsed())
        {
            NextState();
        }
    }

    public void PostBugReset()
    {
        // Disabling the component stops Update from running again before the reload.
        enabled = false;
        MMEventManager.TriggerEvent(new MMFadeInEvent(1f));
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() =>
        {
            // Kills all tweens one second later, after the fade has played, and then reloads the
            // active scene by name.
            DOTween.KillAll();
            LoadingSceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }, 1f));
    }

    /// <summary>
    /// Keeps attackProbs in ascending order with attackTypes in step; a tie goes after the existing
    /// entry, so inserting 0.5 into [0.5] gives [0.5, 0.5].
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
            // assume list is sorted in ascending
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

    public void NextState()
    {
        // Only IDLE and ATTACK are handled here; any other state is passed to ResolveState
        // unchanged.
        switch (currentState)
        {
            case BossState.IDLE:
                currentState = BossState.ATTACK;
                break;
            case BossState.ATTACK:
                currentState = BossState.IDLE;
                break;
        }
        ResolveState();
    }

    public void ResolveState()
    {
        switch (currentState)
        {
            case BossState.IDLE:
                spineAnim.state.SetAnimation(0, idleAnim, true);
                // Unity's float Random.Range includes both ends, so the wait can be exactly the
                // minimum or the maximum for the current phase.
                float waitTime = Random.Range(minWaitTimes[phase], maxWaitTimes[phase]);
                stateTimer = new CountdownTimer(waitTime);
                break;
            case BossState.ATTACK:
                // During an attack no timer runs; the attack component's callback ends the state.
                stateTimer = null;
                Attack();
                break;
        }
    }

    public void Attack()
    {
        BossAttackType attack = BossAttackType.NONE;

        // The roll range grows as burrs fall. With sorted probabilities [0.3 LASH, 0.7
        // NEEDLE_SHOWER], the roll lies in [0, 0.3] and always picks LASH while no burr has
        // detached. After one detaches, the roll lies in [0, 0.7] and either attack can be picked.
        // Once every burr has fallen, the roll is exactly 0.7 and picks NEEDLE_SHOWER.
        float lashWeight = detachedCount == 0 ? attackProbs[1] : 0f;
        float upperBound = detachedBurr ? attackProbs[1] : attackProbs[0];
        float rand = Random.Range(lashWeight, upperBound);
        // Picks the first entry whose probability is at least the roll, so the result depends on
        // the ascending order kept by InsertAttackProb.
        for (int i = 0; i < attackProbs.Count; i++)
        {
            if (MathUtil.LessThanOrEqualTo(rand, attackProbs[i]))
            {
                attack = attackTypes[i];
                break;
            }
        }

        switch (attack)
        {
            case BossAttackType.LASH:
                lash.Attack();
                break;
            case BossAttackType.NEEDLE_SHOWER:
                needleShower.Attack();
                break;
        }
    }

    public void SetDamageEnabled(bool enabled)
    {
        foreach (DesertRoseBurr burr in burrs)
            burr.SetDamageEnabled(enabled);
    }

    public void DeathSequence(bool playDialogue = true)
    {
        // Clearing the timer keeps the idle loop from starting another attack after death.
        stateTimer = null;
        ((EvoUIManager)GUIManager.Instance).HideBossHealthBar();
        // When playDialogue is false, only the health bar is hidden.
        if (playDialogue)
        {
            bossSequence.EndSequence();
            boss.Monster.torso.spineAnim.state.SetAnimation(0, dieAnim, false);
            endingDialogue.player = boss.targetPlayer;
            endingDialogue.StartSequence(PostDialogue);
        }
    }

    public virtual void PostDialogue()
    {
        CGSingleton<SaveManager>.Instance.SaveKilledBoss(boss.enemyCode);

        // Drops are granted only the first time per enemyCode, even if the boss is killed again.
        if (!CGSingleton<SaveManager>.Instance.IsBossDropClaimed(boss.enemyCode))
        {
            boss.GrantResource();
            boss.GrantEvoCoins();
            if (drops != null)
                drops.DropItems();
            CGSingleton<SaveManager>.Instance.SaveClaimedBossDrop(boss.enemyCode);
        }

        CGSingleton<CameraSequencer>.Instance.SetControllerEnabled(true);

        // Unparenting the effect keeps it active after DelayedDisable turns this object off.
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
        // The damage-event listener is shared, so only damage to the rose's own character is
        // handled here.
        if (damageEvent.AffectedCharacter == boss.Monster.CharacterRef)
        {
            healthBar.UpdateHealthBar();

            // death state
            if (MathUtil.LessThanOrEqualTo(damageEvent.CurrentHealth, 0f))
            {
                SoundManager.Instance.PlaySound(boss.deathSfx, transform, false, 1f, true);
                // An attack in progress is cut short and the idle animation is played before the
                // death sequence starts.
                if (currentState == BossState.ATTACK)
                {
                    lash.Interrupt();
                    needleShower.Interrupt();
                    spineAnim.state.SetAnimation(0, idleAnim, true);
                }
                foreach (DesertRoseBurr burr in burrs) burr.Reset();
                DeathSequence();
            }
            else
            {
                // progress into next phase
                float hpRatio = (float)bossHealth.CurrentHealth / (float)bossHealth.MaximumHealth;
                // The `phase < 1` check stops the phase from passing 1, so the per-phase lists are
                // never read past index 1.
                if (phase < 1 && MathUtil.LessThanOrEqualTo(hpRatio, phase2HpCutoff))
                {
                    phase++;
                    UpdateAttackProbs();
                }
            }
        }
    }

    public void PlayLashSfx()
    {
        SoundManager.Instance.PlaySound(lashSfx, transform, false, 1f, true);
    }

    public void PlaySpitSfx()
    {
        SoundManager.Instance.PlaySound(spitSfx, transform, false, 1f, true);
    }

    public void QueueDamage(Hashtable newDamage)
    {
        queuedDamage.Add(newDamage);
    }

    public void ResolvePendingDamage()
    {
        int damage = 0;
        float flicker = 0f;
        GameObject instigator = null;
        float invincibility = 0f;
        // All hits queued since the last frame are summed; the flicker, instigator and
        // invincibility values come from the last entry. Hits of 5 and 7 become a single
        // Damage(12).
        while (queuedDamage.Count > 0)
        {
            Hashtable data = queuedDamage[0];
            damage += (int)data["damage"];
            flicker = (float)data["flickerDuration"];
            instigator = (GameObject)data["instigator"];
            invincibility = (float)data["invincibilityDuration"];
            queuedDamage.RemoveAt(0);
        }

        if (damage > 0)
        {
            // Damage on the rose's health is switched back on before the summed hit is applied.
            bossHealth.DamageEnabled();
            bossHealth.Damage(damage, instigator, flicker, invincibility);
        }
    }

    protected virtual void OnEnable()
    {
        this.MMEventStartListening();
        ActivateRoutine();
    }

    protected virtual void OnDisable()
    {
        this.MMEventStopListening();
        // A dead rose, or the application quitting, skips the reset, so the state after death is
        // kept.
        if (bossHealth.CurrentHealth <= 0 || EvoManager.quitting) return;
        Reset();
    }
}
