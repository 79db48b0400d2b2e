/*
 * Drives the start and end of the boss encounter. Start reads the save to decide whether the intro
 * dialogue is skipped, and hides everything if the boss is already dead. StartSequence closes the
 * stage, starts the boss music and plays either the dialogue or a short camera lock; PostDialogue
 * then shows the health bar and enables the boss's behavior. EndSequence and Reset turn off the
 * stage block and switch to the post-battle music.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

public class SahaginSequence : BossSequence
{
    public GameObject stageBlock;
    
    protected DialogueSequence dialogueSequence;
    protected EvoUIManager uiManager;
    protected SahaginBehavior bossBehavior;
    protected bool bossEncountered;

    protected const float ENDING_DURATION = 1;
    
    public virtual void Start()
    {
        uiManager = (EvoUIManager) Singleton<GUIManager>.Instance;
        dialogueSequence = GetComponent<DialogueSequence>();
        
        bossBehavior = boss.GetComponent<SahaginBehavior>();
        bossBehavior.SetBossSequence(this);
        
        // A claimed drop counts as an earlier encounter, so on a retry the dialogue is replaced by
        // the camera lock.
        bossEncountered = CGSingleton<SaveManager>.Instance.IsBossDropClaimed(boss.enemyCode);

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
        
        // Play bgm.
        if (bossBgmPlayer != null)
        {
            bossBgmPlayer.PlayBgm();
        }

        if (bossEncountered)
        {
            // Holds the camera for as long as the dialogue would have lasted, then the timer runs
            // PostDialogue.
            CGSingleton<CameraSequencer>.Instance.LockToPos(dialogueSequence.fixedCamPos, UnityEngine.Camera.main.orthographicSize, dialogueSequence.sequenceDuration);
            
            CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate 
            {
                PostDialogue();
            }, 
            dialogueSequence.sequenceDuration));
        }
        else
        {
            // startRoutine runs only on the first-encounter path, not when the dialogue is
            // skipped.
            if (startRoutine != null)
            {
                startRoutine.Invoke();
            }
            
            dialogueSequence.player = player;

            dialogueSequence.StartSequence(PostDialogue);
        }
    }

    public override void EndSequence()
    {
        if (endRoutine != null)
        {
            endRoutine.Invoke();
        }
        
        // Go back to previous bgm.
        if (postBattleBgmPlayer != null)
        {
            postBattleBgmPlayer.PlayBgm();
        }

        stageBlock.SetActive(false);
        gameObject.SetActive(false);
    }

    public override void Reset()
    {
        // Go back to previous bgm.
        if (postBattleBgmPlayer != null)
        {
            postBattleBgmPlayer.PlayBgm();
        }
        
        stageBlock.SetActive(false);
        // Disabling the behavior keeps the boss idle until PostDialogue enables it on the next
        // attempt.
        bossBehavior.enabled = false;
    }
    
    public void PostDialogue()
    {
        uiManager.bossHealthBar.progressBar.AssignForegroundImage();
        uiManager.ShowBossHealthBar(boss);
        bossEncountered = true;
        // The boss AI starts acting only here, after the intro dialogue or the camera lock.
        bossBehavior.enabled = true;
    }
}
