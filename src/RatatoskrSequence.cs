/*
 * Runs the Ratatoskr encounter around the boss fight. On start it links itself to
 * RatatoskrBehavior, and if the save shows the boss killed, it skips the fight and opens the
 * level. StartSequence blocks the stage and plays the intro dialogue, or only a camera hold when
 * the boss was met before. Both paths end in PostDialogue, which shows the health bar and enables
 * the behavior to start fighting. EndSequence and Reset unblock the stage.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using UnityEngine;

public class RatatoskrSequence : BossSequence
{
    public GameObject stageBlock;

    protected DialogueSequence dialogueSequence;
    protected EvoUIManager uiManager;
    protected RatatoskrBehavior bossBehavior;
    protected bool bossEncountered;
    protected const float ENDING_DURATION = 1;

    public virtual void Start()
    {
        this.uiManager = (EvoUIManager)GUIManager.Instance;
        this.dialogueSequence = GetComponent<DialogueSequence>();
        this.bossBehavior = this.boss.GetComponent<RatatoskrBehavior>();
        this.bossBehavior.SetBossSequence(this);
        // The met-before flag comes from the drop-claimed save entry and is also set after the
        // first dialogue, so later retries skip the dialogue.
        this.bossEncountered = CGSingleton<SaveManager>.Instance.IsBossDropClaimed(this.boss.enemyCode);

        if (CGSingleton<SaveManager>.Instance.IsBossKilled(this.boss.enemyCode, true))
        {
            gameObject.SetActive(false);
            this.bossBehavior.DeathSequence(false);
            this.bossBehavior.gameObject.SetActive(false);
        }
    }

    public override void StartSequence()
    {
        if (this.stageBlock != null)
        {
            this.stageBlock.SetActive(true);
        }

        this.boss.targetPlayer = this.player;

        if (this.bossBgmPlayer != null)
        {
            this.bossBgmPlayer.PlayBgm();
        }

        if (this.bossEncountered)
        {
            CGSingleton<CameraSequencer>.Instance.LockToPos(this.dialogueSequence.fixedCamPos, Camera.main.orthographicSize, this.dialogueSequence.sequenceDuration);
            // The camera hold and the delayed PostDialogue use the same duration, so the fight
            // starts as the hold ends.
            CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => PostDialogue(), this.dialogueSequence.sequenceDuration));
            return;
        }

        if (this.startRoutine != null)
        {
            this.startRoutine();
        }

        this.dialogueSequence.player = this.player;
        this.dialogueSequence.StartSequence(PostDialogue);
    }

    public override void EndSequence()
    {
        if (this.endRoutine != null)
        {
            this.endRoutine();
        }

        if (this.postBattleBgmPlayer != null)
        {
            this.postBattleBgmPlayer.PlayBgm();
        }

        // Called from RatatoskrBehavior.DeathSequence once the boss is defeated.
        this.stageBlock.SetActive(false);
        gameObject.SetActive(false);
    }

    public override void Reset()
    {
        if (this.postBattleBgmPlayer != null)
        {
            this.postBattleBgmPlayer.PlayBgm();
        }

        this.stageBlock.SetActive(false);
        // Disabling the behavior runs its OnDisable, which returns the boss to its start.
        this.bossBehavior.enabled = false;
    }

    public void PostDialogue()
    {
        this.uiManager.bossHealthBar.progressBar.AssignForegroundImage();
        this.uiManager.ShowBossHealthBar(this.boss);
        this.bossEncountered = true;
        // Enabling the behavior triggers RatatoskrBehavior.OnEnable and therefore ActivateRoutine.
        this.bossBehavior.enabled = true;
    }
}
