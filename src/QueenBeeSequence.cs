/*
 * Controls the Queen Bee encounter from trigger to end. Start registers with QueenBeeBehavior; if
 * the save data marks the boss killed, it deactivates the sequence, the stage block and the boss.
 * StartSequence raises the stage block and music, then either plays the intro dialogue or, when
 * bossEncountered is set, waits the dialogue's duration. Both paths reach PostDialogue, which
 * shows the health bar and enables the behavior, whose OnEnable starts its routine. Reset disables
 * the behavior, whose OnDisable returns a living boss to its starting state.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class QueenBeeSequence : BossSequence
{
    public GameObject stageBlock;

    protected DialogueSequence dialogueSequence;
    protected EvoUIManager uiManager;
    protected QueenBeeBehavior bossBehavior;
    protected bool bossEncountered;

    protected const float ENDING_DURATION = 1f;

    public virtual void Start()
    {
        uiManager = (EvoUIManager)MoreMountains.Tools.Singleton<MoreMountains.CorgiEngine.GUIManager>.Instance;
        dialogueSequence = GetComponent<DialogueSequence>();
        bossBehavior = boss.GetComponent<QueenBeeBehavior>();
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
            // The camera is held only when the dialogue asks for it; the wait before the fight
            // happens either way.
            if (dialogueSequence.freezeCamOnRevert)
            {
                CGSingleton<CameraSequencer>.Instance.LockToPos(dialogueSequence.fixedCamPos, Camera.main.orthographicSize, dialogueSequence.sequenceDuration);
            }
            // Calls PostDialogue after the same duration the dialogue would have taken.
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
        bossBehavior.enabled = false;
    }

    public void PostDialogue()
    {
        uiManager.bossHealthBar.progressBar.AssignForegroundImage();
        uiManager.ShowBossHealthBar(boss);
        // Retries in the same scene skip the dialogue from now on.
        bossEncountered = true;
        // Enabling the behavior runs its OnEnable, which starts listening for damage and activates
        // its state loop.
        bossBehavior.enabled = true;
    }
}
