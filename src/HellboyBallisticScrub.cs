/*
 * Fires the boss's lobbed-projectile attack. Setup stores the phase, schedules one projectile per
 * bulletNum entry for that phase, and starts a timer sized to the flight of the last projectile.
 * When the timer runs out, Update plays the wind-down animation, and its completion calls
 * EndAction and then postRoutine. Interrupt cancels pending spawns and clears postRoutine, so the
 * owner is not advanced.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Spine;

public class HellboyBallisticScrub : MonoBehaviour {

	public float startingRotation = 45f;
	public float rotationOffset = 5f;
	public float endingRotation = 135f;
	public float startingJumpPower = 22f;
	public float jumpPowerOffset = 2f;
	public float startingShootDistance = 12f;
	public float endingShootingDistance = 18f;

	public List<float> shootDurations;
	public List<float> shootDelays;
	public List<float> addedShootTimes;

	public List<float> bulletNum;

	public Transform spawnPoint;
	public EvoObjectPooler projectilePooler;
	public EvoObjectPooler markerPooler;

	public string attackAnimName = "attack_mist";
	public string endAnimName = "attack_winddown";

	public VoidDelegate postRoutine;

	protected float attackTime;

	protected Boss boss;
	protected HellboyBehavior behavior;
	protected SkeletonAnimation spineAnim;
	protected CountdownTimer timer;
	protected List<TimedFunction> spawns = new List<TimedFunction> ();
	protected int phase;

	protected void Start () {
		boss = GetComponent<Boss> ();
		behavior = GetComponent<HellboyBehavior> ();
		spineAnim = boss.Monster.torso.spineAnim;
	}

	protected void Update () {
		if (timer != null) {
			timer.Update ();
			if (timer.HasElapsed ()) {
				timer = null;
				spineAnim.state.Complete += EndAction;
				spineAnim.state.SetAnimation (0, endAnimName, false);
				return;
			}
		}
	}

	public void Setup(int phase) {
		this.phase = phase;
		Shoot ();
		spineAnim.state.SetAnimation(0, attackAnimName, true);
		// The timer covers the last projectile's spawn delay plus its flight time: with 3 bullets,
		// duration 1, added time 0.2 and delay 0.5, it runs 1 + 2*0.2 + 2*0.5 = 2.4 seconds.
		timer = new CountdownTimer (shootDurations [this.phase] + ((bulletNum[this.phase] - 1) * addedShootTimes[this.phase]) + ((bulletNum[this.phase] - 1) * shootDelays[this.phase]), false, 1f);
	}

	public void Shoot() {
		
		spawns.Clear ();
		for (int i = 0; i < bulletNum [phase]; i++) {

			// These locals are declared inside the loop, so each scheduled closure keeps its own
			// landing point and launch values.
			Vector3 endPos = transform.position;
			float shootDistance = Random.Range (startingShootDistance, endingShootingDistance);
			// The landing point is a random distance to the left on x (12 to 18 units with the
			// defaults), while y and z stay at the boss's position.
			endPos.x = transform.position.x - shootDistance;

			// Later projectiles launch at a lower angle, jump higher and fly longer: with the
			// defaults, projectile 2 starts at 35 degrees with a jump power of 26.
			float startRotation = startingRotation - (i * rotationOffset);
			float jumpPower = startingJumpPower + ((i * jumpPowerOffset));
			float shootDuration = shootDurations [phase] + (i * addedShootTimes [phase]);

			TimedFunction spawn = new TimedFunction(() => {
				SpawnBullet (endPos, startRotation, endingRotation, jumpPower, shootDuration);
			},i * shootDelays[phase]);
			// Kept so Interrupt can remove spawns that have not fired yet.
			spawns.Add (spawn);
			CGSingleton<TimedFunctionManager>.Instance.AddFunction(spawn);
		}

	}

	public void SpawnBullet(Vector3 endPos, float startRotation, float endRotation, float jumpPower, float shootDuration) {

		behavior.PlayScrubSfx ();

		GameObject bullet = projectilePooler.GetPooledGameObject ();
		bullet.transform.position = spawnPoint.position;
		bullet.transform.localEulerAngles = new Vector3 (0f, 0f, startRotation);

		HellboyScrubProjectile projectile = bullet.GetComponent<HellboyScrubProjectile> ();
		bullet.SetActive (true);
		projectile.Setup (boss.Monster.attack, endPos, endRotation, jumpPower, shootDuration);

		GameObject marker = markerPooler.GetPooledGameObject ();
		marker.transform.position = endPos;
		marker.SetActive (true);

		projectile.SetMarker (marker);
	}

	public void EndAction(TrackEntry trackEntry) {

		// When Interrupt calls this with a null entry, postRoutine is already cleared, so it only
		// detaches the handler.
		spineAnim.state.Complete -= EndAction;

		if (postRoutine != null) {
			postRoutine ();
		}
	}

	public void Interrupt() {
		postRoutine = null;
		timer = null;
		spawns.ForEach (CGSingleton<TimedFunctionManager>.Instance.RemoveFunction);
		EndAction (null);
	}
}
