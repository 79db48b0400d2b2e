/*
 * Runs the boss's flame attack. Setup loops the channeling animation, starts a timer of
 * attackTime, and schedules every flame to ignite after the phase's blaze delay. When the timer
 * runs out, Update plays the wind-down, whose completion calls Extinguish to shut the flames off
 * and then postRoutine. Interrupt cancels the pending ignition and clears postRoutine before
 * extinguishing, so the owner is not advanced.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Spine.Unity;
using Spine;

public class HellboyFlamethrower : MonoBehaviour {
	
	public List<HellboyFlame> flames;
	public List<float> blazeDelays;

	public float attackTime = 3f;

	public string attackAnimName = "attack_channeling";
	public string endAnimName = "attack_winddown";

	public VoidDelegate postRoutine;

	protected Boss boss;
	protected HellboyBehavior behavior;
	protected SkeletonAnimation spineAnim;
	protected CountdownTimer timer;
	protected TimedFunction blaze;
	protected int phase;

	protected void Start () {
		boss = GetComponent<Boss> ();
		behavior = GetComponent<HellboyBehavior> ();
		spineAnim = boss.Monster.torso.spineAnim;

		// Init must run before any Blaze, since Blaze uses the emission module and tween id that
		// Init sets.
		for (int i = 0; i < flames.Count; i++) {
			flames [i].Init ();
		}
	}

	protected void Update () {
		if (timer != null) {
			timer.Update ();
			if (timer.HasElapsed ()) {
				timer = null;
				spineAnim.state.Complete += Extinguish;
				spineAnim.state.SetAnimation (0, endAnimName, false);
				return;
			}
		}
	}

	public void Setup(int phase) {
		this.phase = phase;
		spineAnim.state.SetAnimation (0, attackAnimName, true);
		timer = new CountdownTimer (attackTime, false, 1f);
		Blaze ();
	}

	public void Blaze () {
		blaze = new TimedFunction (() => {
			behavior.PlayFlameSfx();
			for (int i = 0; i < flames.Count; i ++) {
				flames [i].gameObject.SetActive (true);
				flames [i].Blaze (boss.Monster.attack);
			}
		},blazeDelays[phase]);
		CGSingleton<TimedFunctionManager>.Instance.AddFunction(blaze);
	}

	public void Extinguish(TrackEntry trackEntry) {
		spineAnim.state.Complete -= Extinguish;

		for (int i = 0; i < flames.Count; i++) {
			// EmissionModule is a struct, but writing enabled on this copy still changes the
			// particle system.
			ParticleSystem.EmissionModule tmp = flames [i].Emission;
			tmp.enabled = false;
			// Stop the collider's growth and collapse it to zero width so it stops hitting and grows
			// again on the next Blaze.
			DOTween.Kill (flames [i].damageOnTouch.transform);
			flames [i].damageOnTouch.transform.localScale = new Vector3 (0f, 1f, 1f);
		}

		if (postRoutine != null) {
			postRoutine ();
		}
	}

	public void Interrupt() {
		postRoutine = null;
		timer = null;
		// Removes the last scheduled ignition, so the flames do not light after the interrupt.
		CGSingleton<TimedFunctionManager>.Instance.RemoveFunction (blaze);
		Extinguish (null);
	}
}
