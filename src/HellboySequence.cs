/*
 * Controls the Hellboy boss encounter from trigger to end. Start registers with HellboyBehavior;
 * if the save data marks the boss killed, it deactivates the sequence, the stage block and the
 * boss. StartSequence puts the boss to sleep, raises the stage block and music, then either plays
 * the intro dialogue or, when bossEncountered is set, holds the camera for the dialogue's duration
 * instead. Both paths reach PostDialogue, which plays the wake animation; on its completion,
 * StartFight shows the health bar and enables the behavior. EndSequence and Reset lower the stage
 * block and switch to the post-battle music.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using Spine.Unity;

public class HellboySequence : BossSequence
{
    public GameObject stageBlock;

    protected DialogueSequence dialogueSequence;
    protected EvoUIManager uiManager;
    protected HellboyBehavior bossBehavior;
    protected SkeletonAnimation bossSpineAnim;
    protected bool bossEncountered;

    protected const float ENDING_DURATION = 1f;

    public virtual void Start()
    {
        uiManager = (EvoUIManager)GUIManager.Instance;
        dialogueSequence = GetComponent<DialogueSequence>();
        bossBehavior = boss.GetComponent<HellboyBehavior>();
        bossBehavior.SetBossSequence(this);
        // A claimed drop marks the boss as met before, so StartSequence skips the intro dialogue.
        bossEncountered = CGSingleton<SaveManager>.Instance.IsBossDropClaimed(boss.enemyCode);
        // If boss is already killed at scene load, deactivate the sequence and behavior, while also disabling trigger zones.
        if (CGSingleton<SaveManager>.Instance.IsBossKilled(boss.enemyCode))
        {
            gameObject.SetActive(false);
            stageBlock.SetActive(false);
            bossBehavior.DeathSequence(false);
            bossBehavior.gameObject.SetActive(false);
        }
    }

    public override void StartSequence()
    {
        bossSpineAnim = boss.Monster.torso.spineAnim;
        bossSpineAnim.state.SetAnimation(0, "sleep", true);
        if (stageBlock != null)
        {
            stageBlock.SetActive(true);
        }
        boss.targetPlayer = player;
        if (bossBgmPlayer != null)
        {
            bossBgmPlayer.PlayBgm();
        }
        if (bossEncountered)
        {
            CGSingleton<CameraSequencer>.Instance.LockToPos(dialogueSequence.fixedCamPos, Camera.main.orthographicSize, dialogueSequence.sequenceDuration);
            // Calls PostDialogue when the camera hold ends, as the dialogue path would have done.
            CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => PostDialogue(), dialogueSequence.sequenceDuration));
        }
        else
        {
            if (startRoutine != null)
            {
                startRoutine();
            }
            dialogueSequence.player = player;
            dialogueSequence.StartSequence(PostDialogue);
        }
    }

    public override void EndSequence()
    {
        if (endRoutine != null)
        {
            endRoutine();
        }
        if (postBattleBgmPlayer != null)
        {
            postBattleBgmPlayer.PlayBgm();
        }
        stageBlock.SetActive(false);
        gameObject.SetActive(false);
    }

    public override void Reset()
    {
        if (postBattleBgmPlayer != null)
        {
            postBattleBgmPlayer.PlayBgm();
        }
        stageBlock.SetActive(false);
        // The boss stays inactive until StartFight enables it again.
        bossBehavior.enabled = false;
    }

    public void PostDialogue()
    {
        // Subscribed before the animation starts, so its completion starts the fight.
        bossSpineAnim.state.Complete += StartFight;
        bossSpineAnim.state.SetAnimation(0, "sleep_to_idle", false);
    }

    public void StartFight(Spine.TrackEntry trackEntry)
    {
        // Unsubscribed so later completions on this track do not restart the fight.
        bossSpineAnim.state.Complete -= StartFight;
        uiManager.bossHealthBar.progressBar.AssignForegroundImage();
        uiManager.ShowBossHealthBar(boss);
        // Retries in the same scene skip the dialogue from now on.
        bossEncountered = true;
        bossBehavior.enabled = true;
    }
}
