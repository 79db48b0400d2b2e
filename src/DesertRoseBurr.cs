/*
 * A burr rides a bone of its parent through a BoneFollower until it is detached. It then falls
 * straight down, lands on a collider in platformLayer and walks back and forth across that
 * collider's width. ResolveState runs the one-time entry actions for a state, and Update ticks the
 * current state each frame. While patrolling, a shootDelay countdown leads to aiming. Aiming turns
 * the burr toward the player and moves straight to attacking, where a projectileDelay countdown
 * fires one pooled homing spike. Waiting then counts resumeMoveDelay and patrols again, until
 * Attach or Reset return it to the parent.
 */
using System.Collections;
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using Spine.Unity;
using UnityEngine;

public class DesertRoseBurr : MonoBehaviour
{
	public MonsterDamageOnTouch damageOnTouch = null;
	public HealthSyncher healthSyncher = null;
	public LayerMask platformLayer;
	[Header("Shoot")]
	public EvoObjectPooler spikePooler = null;
	public Transform projectilePoint = null;
	public float fallSpeed = 20.0f;
	public float moveSpeed = 10.0f;
	/// <summary>
	/// Reset restores this to STARTING_ATTACH_COUNT (1), and AdjustAttachCount raises it to
	/// ADJUSTED_ATTACH_COUNT (2).
	/// </summary>
	public int attachCount = STARTING_ATTACH_COUNT;
	/// <summary>
	/// Added to the landing collider's top edge in StartPatrol; a platform top at y = 3 puts the
	/// burr at y = 3.62.
	/// </summary>
	public float landOffsetY = 0.62f;
	public string moveAnim = "run";
	public string waitAnim = "idle";
	public string offAnim = "off";
	public float shootDelay = 3.0f;
	public float resumeMoveDelay = 1.0f;
	public float projectileDelay = 0.5f;
	public string attackAnim = "attack";

	[Header("SFX")]
	public AudioClip walkSfx = null;
	public AudioClip spitSfx = null;

	public BurrState CurrentState { get { return currentState; } }
	protected BurrState currentState;
	/// <summary>
	/// Down while falling, left or right while patrolling, zero after Attach; Update scales it by
	/// fallSpeed or moveSpeed.
	/// </summary>
	protected Vector3 moveDirection;
	/// <summary>
	/// Copied from the landing collider's bounds in StartPatrol; Patrol reverses at these x values.
	/// </summary>
	protected float xMinMoveRange;
	protected float xMaxMoveRange;

	// Anim Components
	protected SkeletonAnimation spineAnim = null;
	protected BoneFollower boneFollower = null;

	// Parent
	protected Transform desertRoseTransform = null;

	// Timers
	protected CountdownTimer shootTimer = null;
	protected CountdownTimer waitTimer = null;

	// Colliders
	protected Player player = null;
	protected Collider2D platform = null;

	/// <summary>
	/// Holds the looping walk sound started on entering PATROLLING, so AIMING and Reset can stop
	/// it.
	/// </summary>
	protected AudioSource walkSfxSource = null;

	// Const
	protected const int STARTING_ATTACH_COUNT = 1;
	protected const int ADJUSTED_ATTACH_COUNT = 2;

	protected void Start()
	{
		spineAnim = GetComponent<SkeletonAnimation>();
		boneFollower = GetComponent<BoneFollower>();
		desertRoseTransform = transform.parent;
		// Cached once; Shoot and FacePlayer both read this player.
		player = CGSingleton<EvoManager>.Instance.player;
	}

	public void SetDamageEnabled(bool enabled)
	{
		damageOnTouch.enabled = enabled;
	}

	public void SetDamage(int damage)
	{
		damageOnTouch.DamageCaused = damage;
	}

	public void ResolveState(BurrState state)
	{
		// Assigned before the switch so the nested call in the AIMING case overwrites it with
		// ATTACKING.
		currentState = state;

		switch (currentState)
		{
			case BurrState.FALLING:
				Detach();
				break;
			case BurrState.PATROLLING:
				// Play Walk SFX
				walkSfxSource = SoundManager.Instance.PlaySound(walkSfx, transform, true, 1f, true);

				StartPatrol();
				break;
			case BurrState.AIMING:
				// Stop Walk SFX
				SoundManager.Instance.StopLoopingSound(walkSfxSource);

				FacePlayer();

				spineAnim.state.SetAnimation(0, attackAnim, false);
				// AIMING is never left standing, so Update never ticks it; the attack animation
				// plays while ResolveProjectileTimer counts projectileDelay.
				ResolveState(BurrState.ATTACKING);
				break;
			default:
				break;
		}
	}

	protected void Update()
	{
		if (currentState == BurrState.NONE)
		{
			return;
		}

		// Movement and every timer advance only through Update, so a hit pause freezes them all in
		// place.
		if (CGSingleton<EvoManager>.Instance.HitPaused)
		{
			return;
		}

		switch (currentState)
		{
			case BurrState.FALLING:
				transform.Translate(moveDirection * Time.deltaTime * fallSpeed);
				break;
			case BurrState.PATROLLING:
				Patrol();
				ResolveAttackTimer();
				break;
			case BurrState.ATTACKING:
				ResolveProjectileTimer();
				break;
			case BurrState.WAITING:
				ResolveWaitTimer();
				break;
			default:
				break;
		}
	}

	protected void ResolveAttackTimer()
	{
		if (shootTimer == null)
		{
			// The first tick only creates the timer, so counting starts on the next frame.
			shootTimer = new CountdownTimer(shootDelay, false, 1f);
			return;
		}

		shootTimer.Update();

		if (shootTimer.HasElapsed())
		{
			shootTimer = null;
			ResolveState(BurrState.AIMING);
		}
	}

	protected void ResolveProjectileTimer()
	{
		if (shootTimer == null)
		{
			shootTimer = new CountdownTimer(projectileDelay, false, 1f);
			return;
		}

		shootTimer.Update();

		if (shootTimer.HasElapsed())
		{
			shootTimer = null;
			Shoot();
		}
	}

	protected void ResolveWaitTimer()
	{
		if (waitTimer == null)
		{
			waitTimer = new CountdownTimer(resumeMoveDelay, false, 1f);
			return;
		}

		waitTimer.Update();

		// The timer stays set until both conditions hold, so the check repeats each frame.
		if (waitTimer.HasElapsed() && gameObject.activeSelf)
		{
			waitTimer = null;
			ResolveState(BurrState.PATROLLING);
		}
	}

	protected void StartPatrol()
	{
		// Snaps onto the collider's top edge, keeping the x where the burr hit it.
		Vector3 pos = new Vector3(transform.position.x, platform.bounds.max.y + landOffsetY, transform.position.z);
		transform.position = pos;

		spineAnim.state.SetAnimation(0, moveAnim, true);
		xMinMoveRange = platform.bounds.min.x;
		xMaxMoveRange = platform.bounds.max.x;

		// The integer overload excludes 2, so this is 0 or 1 with even odds.
		int direction = Random.Range(0, 2);
		moveDirection = (direction == 0) ? Vector3.right : Vector3.left;
	}

	protected void Patrol()
	{
		transform.Translate(moveDirection * Time.deltaTime * moveSpeed);

		// Reverses only when heading toward the edge already passed; at x = 10.2 with max 10
		// moving right it turns left, and the next frame does not flip it back.
		if ((moveDirection == Vector3.left && MathUtil.LessThanOrEqualTo(transform.position.x, xMinMoveRange))
			|| (moveDirection == Vector3.right && MathUtil.GreaterThanOrEqualTo(transform.position.x, xMaxMoveRange)))
		{
			moveDirection *= -1;
		}
	}

	protected void OnTriggerEnter2D(Collider2D collider)
	{
		// Only a falling burr reacts, so touching colliders while patrolling or attached is
		// ignored.
		if (currentState != BurrState.FALLING)
		{
			return;
		}

		// OR-ing the collider's layer bit into the mask leaves it unchanged only if that bit was
		// already set; layer 8 tests bit 256.
		if (platformLayer == (platformLayer | (1 << collider.gameObject.layer)))
		{
			moveDirection = Vector3.zero;
			platform = collider;
			ResolveState(BurrState.PATROLLING);
		}
	}

	public void Detach()
	{
		boneFollower.enabled = false;
		transform.SetParent(null);
		// Resets scale to exactly (1,1,1), which FacePlayer's flip test compares against.
		transform.localScale = new Vector3(1f, 1f, 1f);
		transform.localEulerAngles = Vector3.zero;
		moveDirection = Vector3.down;
	}

	public void Attach()
	{
		// Clears any half-run shot, aim or wait timer so the next drop starts fresh.
		shootTimer = null;
		waitTimer = null;
		moveDirection = Vector3.zero;
		transform.SetParent(desertRoseTransform);
		boneFollower.enabled = true;
		// Set directly rather than through ResolveState, so no entry action runs; Update then
		// ignores the burr.
		currentState = BurrState.ATTACHED;
	}

	public void Shoot()
	{
		// Without a shot the state stays ATTACKING with shootTimer null, so the next tick retries
		// after another projectileDelay.
		if (!player.gameObject.activeSelf)
		{
			return;
		}

		// Play Spit SFX
		SoundManager.Instance.PlaySound(spitSfx, transform, false, 1f, true);

		GameObject spike = spikePooler.GetPooledGameObject();
		spike.transform.position = projectilePoint.position;
		HomingProjectile spikeProjectile = spike.GetComponent<HomingProjectile>();
		// Uses the touch damage so a spike hits as hard as SetDamage configured.
		spikeProjectile.Shoot(damageOnTouch.DamageCaused, player.transform);
		spike.SetActive(true);

		ResolveState(BurrState.WAITING);
	}

	public void FacePlayer()
	{
		Vector3 flipLeft = new Vector3(-1f, 1f, 1f);
		Vector3 flipRight = new Vector3(1f, 1f, 1f);

		// Only an x scale of exactly -1 or +1 can match: player to the left leaves +1, player to
		// the right leaves -1.
		if ((transform.localScale == flipLeft && transform.position.x > player.transform.position.x)
			|| (transform.localScale == flipRight && transform.position.x < player.transform.position.x))
		{
			Vector3 newScale = transform.localScale;
			newScale.x *= -1;
			transform.localScale = newScale;
		}
	}

	public void Reset()
	{
		// Kill Walk SFX in case it was playing
		SoundManager.Instance.StopLoopingSound(walkSfxSource);

		// Restore Burr State
		spineAnim.state.ClearTrack(0);
		// The track is cleared first so the off animation replaces any attack or run.
		spineAnim.state.SetAnimation(0, offAnim, false);
		Attach();
		healthSyncher.evoHealth.ResetHealthToMaxHealth();
		gameObject.SetActive(true);
		attachCount = STARTING_ATTACH_COUNT;
	}

	public void AdjustAttachCount()
	{
		attachCount = ADJUSTED_ATTACH_COUNT;
	}

	public void Tint(Hashtable ht)
	{
		// -1 is DOTween's infinite loop count; loopType is read only when loopCount is given.
		int loopCount = -1;
		LoopType loopType = LoopType.Yoyo;

		if (ht.ContainsKey("loopCount"))
		{
			loopCount = (int)ht["loopCount"];

			if (ht.ContainsKey("loopType"))
			{
				loopType = (LoopType)ht["loopType"];
			}
		}

		VoidDelegate startRoutine = null;
		if (ht.ContainsKey("startRoutine"))
		{
			startRoutine = (VoidDelegate)ht["startRoutine"];
		}

		VoidDelegate updateRoutine = null;
		if (ht.ContainsKey("updateRoutine"))
		{
			updateRoutine = (VoidDelegate)ht["updateRoutine"];
		}

		VoidDelegate postStepRoutine = null;
		if (ht.ContainsKey("postStepRoutine"))
		{
			postStepRoutine = (VoidDelegate)ht["postStepRoutine"];
		}

		VoidDelegate postRoutine = null;
		if (ht.ContainsKey("postRoutine"))
		{
			postRoutine = (VoidDelegate)ht["postRoutine"];
		}

		// Name plus instance id is unique per object, so Complete finishes only this burr's
		// previous tint.
		string id = gameObject.name + gameObject.GetInstanceID();
		DOTween.Complete(id);
		Color origColor = spineAnim.Skeleton.GetColor();

		// targetColor and duration must be present or the casts throw; the tween moves a local
		// copy that OnUpdate writes into the skeleton.
		DOTween.To(() => { return origColor; }, c => origColor = c, (Color)ht["targetColor"], (float)ht["duration"])
			.SetId(id)
			.SetLoops(loopCount, loopType)
			.OnStart(() =>
			{
				if (startRoutine != null)
				{
					startRoutine();
				}
			})
			.OnUpdate(() =>
			{
				spineAnim.Skeleton.SetColor(origColor);

				if (updateRoutine != null)
				{
					updateRoutine();
				}
			})
			.OnStepComplete(() =>
			{
				if (postStepRoutine != null)
				{
					postStepRoutine();
				}
			})
			.OnComplete(() =>
			{
				if (postRoutine != null)
				{
					postRoutine();
				}
			});
	}
}
