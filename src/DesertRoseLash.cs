/*
 * Plays the lash animation on the boss torso's track 0 and, on its Complete event, unsubscribes
 * and runs postAttackRoutine.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class DesertRoseLash : MonoBehaviour
{
	public VoidDelegate postAttackRoutine = null;

	public string animName = "attack";

	protected SkeletonAnimation spineAnim = null;
	protected Boss boss = null;
	protected DesertRoseBehavior behavior = null;

	protected void Start()
	{
		boss = GetComponent<Boss>();
		behavior = GetComponent<DesertRoseBehavior>();
		spineAnim = boss.Monster.torso.spineAnim;
	}

	public void Attack()
	{
		behavior.PlayLashSfx();

		spineAnim.state.Complete += new Spine.AnimationState.TrackEntryDelegate(EndAttack);
		spineAnim.state.SetAnimation(0, animName, false);
	}

	public void EndAttack(TrackEntry trackEntry)
	{
		spineAnim.state.Complete -= new Spine.AnimationState.TrackEntryDelegate(EndAttack);

		if (postAttackRoutine != null)
		{
			postAttackRoutine();
		}
	}

	public void Interrupt()
	{
		postAttackRoutine = null;
		// Clearing the callback first makes this only drop the Complete handler; the handler
		// ignores its entry, so null is fine.
		EndAttack(null);
	}
}
