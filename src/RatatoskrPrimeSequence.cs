/*
 * Runs the boss encounter around the behavior component. On load it checks the save and, for a
 * boss already killed, hides the encounter and opens the path. StartSequence locks the stage and
 * starts music, then plays the intro dialogue or just holds the camera. PostDialogue shows the
 * health bar and enables the behavior, which starts the fight. The behavior calls EndSequence
 * after the boss dies, and Reset disables the behavior, which resets it.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class RatatoskrPrimeSequence : BossSequence
{
    public GameObject stageBlock;

    protected DialogueSequence dialogueSequence;
    protected EvoUIManager uiManager;
    protected RatatoskrPrimeBehavior bossBehavior;
    protected bool bossEncountered;

    protected const float ENDING_DURATION = 1;

    public virtual void Start()
    {
        uiManager = (EvoUIManager)GUIManager.Instance;
        dialogueSequence = GetComponent<DialogueSequence>();
        bossBehavior = boss.GetComponent<RatatoskrPrimeBehavior>();
        bossBehavior.SetBossSequence(this);
        // True when the boss drop was already claimed; PostDialogue also sets it so later attempts
        // in this load skip the dialogue.
        bossEncountered = CGSingleton<SaveManager>.Instance.IsBossDropClaimed(boss.enemyCode);

        // The killed boss is hidden, and DeathSequence(false) reopens the level block and
        // checkpoint without dialogue.
        if (CGSingleton<SaveManager>.Instance.IsBossKilled(boss.enemyCode, true))
        {
            gameObject.SetActive(false);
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

        // When the intro is skipped, the camera is held for the dialogue's duration before the
        // fight starts, and startRoutine is not called.
        if (bossEncountered)
        {
            CGSingleton<CameraSequencer>.Instance.LockToPos(dialogueSequence.fixedCamPos, Camera.main.orthographicSize, dialogueSequence.sequenceDuration);
            CGSingleton<TimedFunctionManager>.Instance.AddFunction
            (
                new TimedFunction(() =>
                {
                    PostDialogue();
                }, dialogueSequence.sequenceDuration)
            );
            return;
        }

        if (startRoutine != null)
        {
            startRoutine();
        }

        dialogueSequence.player = player;
        dialogueSequence.StartSequence(PostDialogue);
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

    /// <summary>
    /// Disabling the behavior runs its OnDisable, which resets the boss to its start state.
    /// </summary>
    public override void Reset()
    {
        if (postBattleBgmPlayer != null)
        {
            postBattleBgmPlayer.PlayBgm();
        }

        stageBlock.SetActive(false);
        bossBehavior.enabled = false;
    }

    /// <summary>
    /// Runs after the intro, either dialogue or timed skip; enabling the behavior triggers its
    /// OnEnable, which starts the routine.
    /// </summary>
    public void PostDialogue()
    {
        uiManager.bossHealthBar.progressBar.AssignForegroundImage();
        uiManager.ShowBossHealthBar(boss);
        bossEncountered = true;
        bossBehavior.enabled = true;
    }
}
