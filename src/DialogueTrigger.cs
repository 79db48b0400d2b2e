/*
 * Plays a DialogueSequence once per save. On initialization a trigger that is already saved
 * invokes the sequence's post-dialogue event and deactivates itself. Otherwise use starts the
 * sequence, and its completion callback saves the trigger id.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

public class DialogueTrigger : EvoButtonActivated
{
    public string triggerId;

    protected DialogueSequence dialogueSequence;

    protected virtual void Start()
    {
        Initialization();
    }

    public override void Initialization()
    {
        dialogueSequence = GetComponent<DialogueSequence>();

        base.Initialization();

        if (CGSingleton<SaveManager>.Instance.IsDialogueTriggered(triggerId))
        {
            dialogueSequence.postDialogueEvent.Invoke();
            gameObject.SetActive(false);
        }
    }

    public override void TriggerButtonAction()
    {
        if (!CheckNumberOfUses())
        {
            return;
        }

        dialogueSequence.player = player;

        dialogueSequence.StartSequence(() => {
            CGSingleton<SaveManager>.Instance.SaveDialogue(triggerId);
        });
        ZoneActivated();
    }

    /// <summary>
    /// The empty override replaces the base OnEnable, so setup runs only through Start.
    /// </summary>
    protected override void OnEnable()
    {
        // cancel onEnable
    }
}
