/*
 * Runs the Sigrun boss fight and the ending that follows it. Start skips everything when the save
 * has the boss killed. StartSequence shows the stage block and plays the music. It then either
 * plays the opening dialogue or, for a boss already met, waits out that dialogue's length, before
 * PostDialogue shows the health bar and enables the boss behaviour. FinalRoutine begins the
 * ending: the player walks to a mark, PanCamera moves the camera, and FinalDialogue fixes the
 * player there, shows the ending and schedules the music fade and the scene change.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class SigrunSequence : BossSequence
{
    public GameObject stageBlock;
    public GameObject ending;
    public Transform endingPlayerPos;
    public Transform endingCamPos;
    public float camTweenDuration;
    public float walkWaitTime = 3f;
    public float transitionWaitTime = 60f;
    public float bgmFadeoutWaitTime = 57f;
    public float bgmFadeoutDuration = 3f;

    protected DialogueSequence dialogueSequence;
    protected EvoUIManager uiManager;
    protected SigrunBehavior bossBehavior;
    protected Spine.Unity.SkeletonAnimation bossSpineAnim;
    protected bool bossEncountered;

    protected MonsterWalker walker;
    protected CustomSceneLoader sceneLoader;
    protected const float ENDING_DURATION = 1;

    public virtual void Start()
    {
        uiManager = (EvoUIManager)GUIManager.Instance;
        dialogueSequence = GetComponent<DialogueSequence>();
        bossBehavior = boss.GetComponent<SigrunBehavior>();
        bossBehavior.SetBossSequence(this);

        // A claimed boss drop counts as an earlier encounter, so a retried fight skips the opening
        // dialogue.
        bossEncountered = CGSingleton<SaveManager>.Instance.IsBossDropClaimed(boss.enemyCode);
        if (CGSingleton<SaveManager>.Instance.IsBossKilled(boss.enemyCode, true))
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

        // On a repeat encounter the camera is held only when the dialogue asks for it, and
        // PostDialogue still waits for the dialogue's full duration.
        if (bossEncountered)
        {
            if (dialogueSequence.freezeCamOnRevert)
            {
                CGSingleton<CameraSequencer>.Instance.LockToPos(dialogueSequence.fixedCamPos, Camera.main.orthographicSize, dialogueSequence.sequenceDuration);
            }

            CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => { PostDialogue(); }, dialogueSequence.sequenceDuration));
            return;
        }

        if (startRoutine != null)
        {
            startRoutine();
        }

        bossSpineAnim = boss.Monster.torso.spineAnim;

        dialogueSequence.player = player;
        dialogueSequence.StartSequence(PostDialogue);
    }

    public override void EndSequence()
    {
        if (endRoutine != null)
        {
            endRoutine();
        }

        PersistentSingleton<SoundManager>.Instance.StopCurrentLoop(0);
        stageBlock.SetActive(false);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The boss behaviour stays disabled after this, so PostDialogue must run again to switch it
    /// back on.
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

    public void PostDialogue()
    {
        uiManager.bossHealthBar.progressBar.AssignForegroundImage();
        uiManager.ShowBossHealthBar(boss);
        bossEncountered = true;
        bossBehavior.enabled = true;
    }

    public void FinalDialogue()
    {
        player.Monster.ControllerRef.enabled = false;
        player.transform.SetParent(endingPlayerPos);
        ending.SetActive(true);

        // The music fade and the scene change are scheduled only when a post-battle BGM player
        // exists. With the defaults the fade starts at 57 seconds and lasts 3, ending as the scene
        // loads at 60.
        if (postBattleBgmPlayer != null)
        {
            postBattleBgmPlayer.PlayBgm();
            CGSingleton<TimedFunctionManager>.Instance.AddFunction(
                new TimedFunction(() => { PersistentSingleton<SoundManager>.Instance.StopCurrentLoop(bgmFadeoutDuration); }, bgmFadeoutWaitTime));
            CGSingleton<TimedFunctionManager>.Instance.AddFunction(
                new TimedFunction(() => {
                    CGSingleton<SaveManager>.Instance.MarkNewGamePlus();
                    // sceneLoader is set only in FinalRoutine, so this load relies on FinalRoutine
                    // having run first.
                    sceneLoader.LoadScene();
                }, transitionWaitTime));
        }
    }

    public void PanCamera()
    {
        var camPos = endingCamPos.position;
        var size = Camera.main.orthographicSize;
        var duration = camTweenDuration;
        CGSingleton<CameraSequencer>.Instance.LockToPos(camPos, size, duration);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(
            new TimedFunction(FinalDialogue, camTweenDuration));
    }

    public void FinalRoutine()
    {
        // Input detection and the GUI are switched off before the walk, and the camera controller
        // is enabled for the scripted pan.
        Singleton<InputManager>.Instance.InputDetectionActive = false;
        Singleton<GUIManager>.Instance.gameObject.SetActive(false);
        CGSingleton<CameraSequencer>.Instance.SetControllerEnabled(true);
        walker = player.GetComponent<MonsterWalker>();
        sceneLoader = GetComponent<CustomSceneLoader>();
        var sequence = new TimedFunction(() => {
            walker.WalkToPos(endingPlayerPos.position, PanCamera);
        }, walkWaitTime);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(sequence);
    }
}
