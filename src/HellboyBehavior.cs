/*
 * Drives a boss through a repeating cycle of IDLE, CHARGE, ATTACK and PRONE. Each state starts an
 * animation, and either that animation's Complete handler or a CountdownTimer checked in Update
 * calls NextState to move on. CHARGE picks one of three sibling attack components, and that
 * attack's postRoutine ends ATTACK. During PRONE a blocker slides aside and the gem is shown; the
 * return to IDLE slides the blocker back and can knock the player away. Damage events refresh the
 * health bar, switch to the second phase below a health ratio, and start the death sequence with
 * its drops.
 */
using MoreMountains.Tools;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class HellboyBehavior : MonoBehaviour, MMEventListener<MMDamageTakenEvent> {

	/// <summary>
	/// Each per-phase list is indexed by phase, which reaches 1 at most, so each list needs two
	/// entries. The three attack lists act as cumulative thresholds in Charge, not as separate
	/// chances.
	/// </summary>
	public List<float> longRangeProbs;
	public List<float> scrubProbs;
	public List<float> flameProbs;
	public List<float> minWaitTimes;
	public List<float> maxWaitTimes;
	public List<float> proneDurations;
	public List<float> chargeTimes;

	public float phase2HpCutoff = 0.5f;
	public float disableDelay = 2f;
	public DialogueSequence endingDialogue;
	public SpriteRenderer powerOrb;

	public GameObject deathVfx;

	[Header("Animation Names")]
	public string anticipateAnim = "attack_windup";
	public string attackPoseAnim = "attack_winddown";
	public string proneTransitionAnim = "idle_to_prone";
	public string proneAnim = "prone";
	public string idleTransitionAnim = "prone_to_idle";
	public string idleAnim = "idle";
	public string sleepAnim = "sleep";

	[Header("Power Orb Color")]
	public Color longRangeOrbColor;
	public Color scrubOrbColor;
	public Color flamethrowerOrbColor;

	[Header("Colliders")]
	public HealthSyncher gem;
	public Transform blocker;
	public Vector3 blockerStartPos;
	public Vector3 blockerEndPos;
	public float blockerSlideDuration;
	public Vector3 knockbackForce;
	public float springPower = 1f;
	public float toleranceDistance = 0.3f;

	[Header("Drops")]
	public int dropValue;
	public Drops drops;
	public Transform minCoinSawnPos;
	public Transform maxCoinSawnPos;
	public float coinHorzForceMultiplier;
	public float coinVertForceMultiplier;

	[Header("SFX")]
	public AudioClip chargeSfx;
	public AudioClip longRangeSfx;
	public AudioClip scrubSfx;
	public AudioClip flameSfx;

	protected Player player;
	protected Boss boss;
	protected SkeletonAnimation spineAnim;
	protected CountdownTimer stateTimer;
	protected BossState currentState;

	protected HellboyLongRange longRange;
	protected HellboyBallisticScrub ballisticScrub;
	protected HellboyFlamethrower flamethrower;

	protected BossEvoProgressBar healthBar;
	protected Health bossHealth;
	protected List<float> attackProbs;
	protected List<BossAttackType> attackTypes;
	protected int phase;
	protected BossSequence bossSequence;
	protected bool initialized;
	/// <summary>
	/// Tag shared by the blocker tweens, built from the instance id and registered with EvoManager
	/// in Start.
	/// </summary>
	protected string tweenId;
	/// <summary>
	/// False only for the first IDLE after ActivateRoutine, so that IDLE skips the prone-to-idle
	/// transition and the knockback.
	/// </summary>
	protected bool applyKnockBack;
	/// <summary>
	/// Set in Charge and run once by Attack when the attack pose finishes.
	/// </summary>
	protected VoidDelegate attackRoutine;

	protected virtual void Start () {
		player = CGSingleton<EvoManager>.Instance.player;
		boss = GetComponent<Boss> ();
		boss.dropValue = dropValue;
		boss.minCoinSpawnPos = minCoinSawnPos;
		boss.maxCoinSpawnPos = maxCoinSawnPos;
		boss.coinHorzForceMultiplier = coinHorzForceMultiplier;
		boss.coinVertForceMultiplier = coinVertForceMultiplier;
		spineAnim = boss.Monster.torso.spineAnim;
		bossHealth = boss.Monster.healthRef;

		healthBar = ((EvoUIManager)GUIManager.Instance).bossHealthBar;
		longRange = GetComponent<HellboyLongRange> ();
		ballisticScrub = GetComponent<HellboyBallisticScrub> ();
		flamethrower = GetComponent<HellboyFlamethrower> ();

		attackProbs = new List<float> ();
		attackTypes = new List<BossAttackType> ();

		gem.evoHealth.MaximumHealth = boss.Monster.healthRef.MaximumHealth;
		gem.evoHealth.InitialHealth = boss.Monster.healthRef.InitialHealth;
		gem.evoHealth.ResetHealthToMaxHealth ();
		gem.Init ();

		tweenId = "HellBehavior" + GetInstanceID ().ToString();
		CGSingleton<EvoManager>.Instance.AddTween (tweenId);
		// Set before ActivateRoutine because OnEnable also calls it, and that earlier call returns
		// until Start has cached the components.
		initialized = true;
		ActivateRoutine ();
	}

	public void PlayChargeSfx() {
		PersistentSingleton<SoundManager>.Instance.PlaySound (chargeSfx , transform, false);
	}

	public void PlayLongRangeSfx() {
		PersistentSingleton<SoundManager>.Instance.PlaySound (longRangeSfx , transform, false);
	}

	public void PlayScrubSfx() {
		PersistentSingleton<SoundManager>.Instance.PlaySound (scrubSfx , transform, false);
	}

	public void PlayFlameSfx() {
		PersistentSingleton<SoundManager>.Instance.PlaySound (flameSfx , transform, false);
	}


	protected virtual void Update () {
		// Hit pause freezes the state timer instead of letting it run down.
		if (CGSingleton<EvoManager>.Instance.HitPaused) {
			return;
		}
		if (stateTimer == null) {
			return;
		}
		stateTimer.Update ();
		// After NextState, ResolveState clears stateTimer in every state, so an elapsed timer
		// advances the cycle only once.
		if (stateTimer.HasElapsed ()) {
			NextState ();
		}
	}

	public void ActivateRoutine () {
		if (!initialized) {
			return;
		}
		applyKnockBack = false;
		// Each attack reports its end through postRoutine, which moves the cycle from ATTACK to
		// PRONE.
		longRange.postRoutine = NextState;
		ballisticScrub.postRoutine = NextState;
		flamethrower.postRoutine = NextState;

		phase = 0;
		UpdateAttackProbs ();
		currentState = BossState.IDLE;
		ResolveState ();
	}

	public void Reset () {
		// Interrupt clears each attack's postRoutine and the cycle's own handlers come off, so a
		// reset never advances the state.
		stateTimer = null;
		spineAnim.state.Complete -= Idle;
		spineAnim.state.Complete -= Charge;
		spineAnim.state.Complete -= Attack;
		spineAnim.state.Complete -= Prone;
		longRange.Interrupt ();
		ballisticScrub.Interrupt ();
		flamethrower.Interrupt ();

		// Leaves the boss asleep at full health with the orb and gem hidden, ready for
		// ActivateRoutine.
		boss.Monster.PlayAnimation(sleepAnim, loop: true);
		boss.Monster.healthRef.ResetHealthToMaxHealth ();
		healthBar.UpdateHealthBar ();

		powerOrb.gameObject.SetActive (false);
		gem.gameObject.SetActive (false);
		gem.evoHealth.MaximumHealth = boss.Monster.healthRef.MaximumHealth;
		gem.evoHealth.InitialHealth = boss.Monster.healthRef.InitialHealth;
		gem.evoHealth.ResetHealthToMaxHealth ();
		// Keeps the gem's recorded previous health equal to its refilled value.
		gem.prevHealth = gem.evoHealth.CurrentHealth;
	}

	public void SetBossSequence (BossSequence sequence) {
		bossSequence = sequence;
	}

	/// <summary>
	/// Rebuilt whenever phase changes; the lists stay sorted by ascending threshold.
	/// </summary>
	public virtual void UpdateAttackProbs() {
		attackTypes.Clear ();
		attackProbs.Clear ();

		InsertAttackProb (BossAttackType.LONG_RANGE, longRangeProbs [phase]);
		InsertAttackProb (BossAttackType.BALLISTIC_SCRUB, scrubProbs [phase]);
		InsertAttackProb (BossAttackType.FLAMETHROWER, flameProbs [phase]);
	}

	public void InsertAttackProb (BossAttackType attackType, float prob) {

		if (attackProbs.Count == 0) {
			attackTypes.Add (attackType);
			attackProbs.Add (prob);
			return;
		}

		bool inserted = false;

		// Insertion sort on threshold: the new entry goes before the first larger one, so equal
		// thresholds keep their insertion order.
		for (int i = 0; i < attackProbs.Count; i++) {

			if (prob < attackProbs [i]) {
				attackTypes.Insert (i, attackType);
				attackProbs.Insert (i, prob);
				inserted = true;
				break;
			}
		}

		if (!inserted) {
			attackTypes.Add (attackType);
			attackProbs.Add (prob);
		}
	}

	public void NextState () {
		switch (currentState) {
		case BossState.IDLE:
			currentState = BossState.CHARGE;
			break;

		case BossState.CHARGE:
			currentState = BossState.ATTACK;
			break;

		case BossState.ATTACK:
			currentState = BossState.PRONE;
			break;

		case BossState.PRONE:
			currentState = BossState.IDLE;
			break;
		}
		ResolveState ();
	}

	public void ResolveState () {
		switch (currentState) {

		case BossState.IDLE:
			stateTimer = null;
			// When coming back from PRONE, this plays the transition and hides the gem, and Idle
			// runs only when the transition completes.
			if (applyKnockBack) {
				spineAnim.state.Complete += Idle;
				spineAnim.state.SetAnimation (0, idleTransitionAnim, false);
				gem.gameObject.SetActive (false);

				// A player standing within toleranceDistance of the blocker on x loses input and
				// control while being thrown back by knockbackForce, and gets both back when the
				// jump ends.
				if (MathUtil.LessThanOrEqualTo(Mathf.Abs(blocker.position.x - player.transform.position.x), toleranceDistance)) {
					
					MoreMountains.Tools.Singleton<MoreMountains.CorgiEngine.InputManager>.Instance.InputDetectionActive = false;
					player.Monster.ControllerRef.enabled = false;
					player.transform.DOJump (player.transform.position - knockbackForce, springPower, 1, blockerSlideDuration).OnComplete (() => {
						player.Monster.ControllerRef.enabled = true;
						MoreMountains.Tools.Singleton<MoreMountains.CorgiEngine.InputManager>.Instance.InputDetectionActive = true;
					});
				}

				// The blocker waits one slide duration before moving back to its start position.
				blocker.transform.DOLocalMove(blockerStartPos, blockerSlideDuration).SetId(tweenId).SetDelay(blockerSlideDuration);
			}
			else {
				Idle (null);
			}
			applyKnockBack = true;
			break;

		case BossState.CHARGE:
			PlayChargeSfx ();
			stateTimer = null;
			spineAnim.state.Complete += Charge;
			spineAnim.state.SetAnimation (0, anticipateAnim, false);
			break;

		case BossState.ATTACK:
			// Charge itself called NextState, so its handler is detached here.
			spineAnim.state.Complete -= Charge;
			stateTimer = null;
			spineAnim.state.Complete += Attack;
			spineAnim.state.SetAnimation (0, attackPoseAnim, false);
			break;

		case BossState.PRONE:
			powerOrb.gameObject.SetActive (false);
			stateTimer = null;
			spineAnim.state.Complete += Prone;
			spineAnim.state.SetAnimation (0, proneTransitionAnim, false);

			// Slides the blocker to its end position while the prone animation plays.
			blocker.transform.DOLocalMove(blockerEndPos, blockerSlideDuration).SetId(tweenId);
			break;
		}
	}
		
	public void Idle (TrackEntry trackEntry) {
		spineAnim.state.Complete -= Idle;
		spineAnim.state.SetAnimation (0, idleAnim, true);

		// The wait is random between minWaitTimes and maxWaitTimes for the phase; when it runs
		// out, Update moves to CHARGE.
		float waitTime = Random.Range (minWaitTimes[phase], maxWaitTimes[phase]);
		stateTimer = new CountdownTimer (waitTime, false, 1f);
	}

	public void Charge (TrackEntry trackEntry) {
		
		BossAttackType attackType = BossAttackType.NONE;

		// Picks the first attack whose threshold is at least rand: with thresholds 0.3, 0.7 and
		// 1.0, a rand of 0.5 selects the middle attack.
		float rand = UnityEngine.Random.Range (0f, 1f);

		if (MathUtil.LessThanOrEqualTo (rand, attackProbs [0])) {
			attackType = attackTypes [0];
		} else if (MathUtil.LessThanOrEqualTo (rand, attackProbs [1])) {
			attackType = attackTypes [1];
		} else if (MathUtil.LessThanOrEqualTo (rand, attackProbs [2])) {
			attackType = attackTypes [2];
		}

		switch (attackType) {
		
		case BossAttackType.LONG_RANGE:
			// Setup is deferred, so the attack starts only when the attack pose finishes.
			attackRoutine = delegate {
				longRange.Setup (phase);
			};
			powerOrb.color = longRangeOrbColor;
			break;

		case BossAttackType.BALLISTIC_SCRUB:
			attackRoutine = delegate {
				ballisticScrub.Setup (phase);
			};
			powerOrb.color = scrubOrbColor;
			break;

		case BossAttackType.FLAMETHROWER:
			attackRoutine = delegate {
				flamethrower.Setup (phase);
			};
			powerOrb.color = flamethrowerOrbColor;
			break;
		}

		powerOrb.gameObject.SetActive (true);
		// Moves to ATTACK right away; the attack pose then runs Attack.
		NextState ();
	}

	public void Prone (TrackEntry trackEntry) {
		spineAnim.state.Complete -= Prone;
		// The gem is shown only while the boss is prone and is hidden again on the way back to
		// IDLE.
		gem.gameObject.SetActive (true);
		spineAnim.state.SetAnimation (0, proneAnim, true);
		// When the prone time runs out, Update moves to IDLE.
		stateTimer = new CountdownTimer (proneDurations[phase], false, 1f);
	}

	public void Attack (TrackEntry trackEntry) {
		spineAnim.state.Complete -= Attack;
		// The chosen attack's Setup starts it, and the attack calls NextState through postRoutine
		// when it ends.
		attackRoutine ();
	}


	public void DeathSequence(bool playDialogue = true) {
		// Stopping the timer keeps Update from advancing the cycle after death.
		stateTimer = null;
		((EvoUIManager)GUIManager.Instance).HideBossHealthBar ();
		// With playDialogue false, the boss only stops and hides the health bar, so no kill is
		// saved and no drops are granted.
		if (playDialogue) {
			bossSequence.EndSequence ();
			boss.Monster.torso.spineAnim.state.SetAnimation(0, "idle", true);
			endingDialogue.player = boss.targetPlayer;
			endingDialogue.StartSequence (PostDialogue);
		}
	}

	public virtual void PostDialogue() {
		CGSingleton<SaveManager> .Instance.SaveKilledBoss (boss.enemyCode);

		// Drops are granted once per boss: the claimed flag is saved right after, so later kills
		// only save the kill.
		if (!CGSingleton<SaveManager>.Instance.IsBossDropClaimed (boss.enemyCode)) {
			boss.GrantResource ();
			boss.GrantEvoCoins ();
			if (drops != null) {
				drops.DropItems ();
			}
			CGSingleton<SaveManager> .Instance.SaveClaimedBossDrop (boss.enemyCode);
		}

		// Detaching the effect keeps it visible after DelayedDisable turns this object off.
		deathVfx.transform.SetParent(null);
		deathVfx.SetActive (true);
		StartCoroutine (DelayedDisable ());
	}

	public IEnumerator DelayedDisable () {
		yield return new WaitForSeconds (disableDelay);
		this.gameObject.SetActive (false);
	}

	public virtual void OnMMEvent(MMDamageTakenEvent damageEvent) {
		// The event fires for any damaged character, so only damage to this boss is handled.
		if (damageEvent.AffectedCharacter == boss.Monster.CharacterRef) {

			healthBar.UpdateHealthBar ();

			if (MathUtil.LessThanOrEqualTo (damageEvent.CurrentHealth, 0)) {
				PersistentSingleton<SoundManager>.Instance.PlaySound (boss.deathSfx , transform, false);
				// Death during an attack stops it and holds idle before the death sequence. Interrupt
				// keeps the cycle from moving to PRONE, and the attack pose no longer starts an attack.
				if (currentState == BossState.ATTACK) {
					spineAnim.state.Complete -= Attack;
					longRange.Interrupt ();
					ballisticScrub.Interrupt ();
					flamethrower.Interrupt ();
					spineAnim.state.SetAnimation (0, idleAnim, true);
				}
				DeathSequence ();
				return;
			}

			// For example, 480 of 1000 health gives 0.48, which is at or below the default cutoff
			// of 0.5, so phase goes from 0 to 1 and the thresholds are rebuilt; the check cannot
			// fire again after that.
			float hpRatio = (float)bossHealth.CurrentHealth/(float)bossHealth.MaximumHealth;

			if (phase < 1 && MathUtil.LessThanOrEqualTo (hpRatio, phase2HpCutoff)) {
				phase++;
				UpdateAttackProbs ();
			}
		}
	}

	protected virtual void OnEnable () {
		this.MMEventStartListening ();
		// Restarts the cycle from IDLE each time the object is enabled again after Start.
		ActivateRoutine ();
	}

	protected virtual void OnDisable () {
		this.MMEventStopListening ();
		// Disabling, including through DelayedDisable, puts the boss to sleep and stops all
		// attacks through Reset.
		Reset ();
	}
}
