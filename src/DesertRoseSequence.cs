/*
 * Runs the introduction and cleanup for a DesertRoseBehavior boss fight. Start removes the whole
 * encounter when the save marks the boss as dead. Otherwise StartSequence wakes the boss in one of
 * two ways: through the dialogue on the first meeting, or with a timed wake-up on later ones. Both
 * paths end in the parameterless PostDialogue, which shows the boss health bar and enables the
 * behavior, so the boss does not act before then.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using DG.Tweening;
using Spine.Unity;
using Spine;

public class DesertRoseSequence : BossSequence {

	public GameObject stageBlock;
	public string wakeUpAnim = "wakeup";
	public string idleAnim = "idle";

	protected DialogueSequence dialogueSequence;
	protected EvoUIManager uiManager;
	protected DesertRoseBehavior bossBehavior;
	protected SkeletonAnimation bossSpineAnim;
	protected bool bossEncountered = false;

	protected const float ENDING_DURATION = 1f;

	public virtual void Start() {

		uiManager = (EvoUIManager)GUIManager.Instance;
		dialogueSequence = GetComponent<DialogueSequence> ();
		bossBehavior = boss.GetComponent<DesertRoseBehavior>();
		bossBehavior.SetBossSequence (this);
		// A claimed drop counts as a past encounter, so StartSequence skips the dialogue for this
		// boss.
		bossEncountered = CGSingleton<SaveManager>.Instance.IsBossDropClaimed (boss.enemyCode);

		if (CGSingleton<SaveManager>.Instance.IsBossKilled (boss.enemyCode, true)) {
			this.gameObject.SetActive (false);
			stageBlock.SetActive (false);
			bossBehavior.DeathSequence (false);
			bossBehavior.gameObject.SetActive (false);
		}
	}

	public override void StartSequence() {
		bossBehavior.Init();
		bossSpineAnim = boss.Monster.torso.spineAnim;
		if (stageBlock != null) {
			stageBlock.SetActive (true);
		}

		boss.targetPlayer = player;
		if (bossBgmPlayer != null) {
			bossBgmPlayer.PlayBgm ();
		}

		// On a repeat encounter the wake-up animation plays alone, and the fight starts once
		// sequenceDuration has passed, with no dialogue.
		if (bossEncountered) {
			bossSpineAnim.state.SetAnimation (0, wakeUpAnim, false);
			if (dialogueSequence.freezeCamOnRevert) {
				CGSingleton<CameraSequencer>.Instance.LockToPos (dialogueSequence.fixedCamPos, Camera.main.orthographicSize, dialogueSequence.sequenceDuration);
			}
			CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction (() => {
				PostDialogue();
				},dialogueSequence.sequenceDuration));
			return;
		}

		if (startRoutine != null) {
			startRoutine ();
		}

		dialogueSequence.player = player;

		// The wake-up starts only after the dialogue's delay plus its duration, and its Complete
		// handler then switches the boss to the looping idle.
		CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction (()=>{
			bossSpineAnim.state.Complete += PostDialogue;
			bossSpineAnim.state.SetAnimation (0, wakeUpAnim, false);
		},dialogueSequence.animationDelay + dialogueSequence.sequenceDuration));

		dialogueSequence.StartSequence (PostDialogue);
	}

	public override void EndSequence() {
		if (endRoutine != null) {
			endRoutine ();
		}

		if (postBattleBgmPlayer != null) {
			postBattleBgmPlayer.PlayBgm ();
		}

		stageBlock.SetActive (false);
		gameObject.SetActive (false);
	}

	public override void Reset() {
		if (postBattleBgmPlayer != null) {
			postBattleBgmPlayer.PlayBgm ();
		}
		stageBlock.SetActive (false);
		bossBehavior.enabled = false;
	}

	public void PostDialogue(TrackEntry entry) {
		// Unsubscribes first, so later completions on this animation track do not run this handler
		// again.
		bossSpineAnim.state.Complete -= PostDialogue;
		bossSpineAnim.state.SetAnimation (0, idleAnim, true);
		dialogueSequence.dialogueWindow.PostDialogue ();
	}

	public void PostDialogue() {
		uiManager.bossHealthBar.progressBar.AssignForegroundImage ();
		uiManager.ShowBossHealthBar (boss);
		// Marking the encounter lets a later StartSequence on this object take the short path.
		bossEncountered = true;
		bossBehavior.enabled = true;
	}
}
