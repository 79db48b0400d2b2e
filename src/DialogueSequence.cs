using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A scripted conversation: the camera moves onto the player, the dialogue window plays the lines, and at the end the
/// camera goes back (or stays on fixedCamPos) and the player gets control again.
/// </summary>
public class DialogueSequence : MonoBehaviour
{
    public DialogueWindow dialogueWindow;

    [Header("Dialogue")]
    public List<string> names;
    public List<string> dialogues;
    public List<string> prefabNames;
    public List<Vector2> portraitOffsets;
    public List<int> prefabIndices;
    public List<AudioClip> lineClips;
    public UnityEvent postDialogueEvent = new UnityEvent();

    [Header("Camera Sequence")]
    public float targetOrthoSize = 5f;
    public float sequenceDuration = 1f;
    public float cameraXOffset = 0f;
    public float cameraYOffset = 2f;
    /// <summary>
    /// Left on fixedCamPos after the dialogue instead of going back to the player; whoever follows (a boss fight) gives
    /// the camera back.
    /// </summary>
    public bool freezeCamOnRevert;
    public Vector2 fixedCamPos;
    /// <summary>
    /// How long after the camera has arrived an animation that goes with the dialogue starts.
    /// </summary>
    public float animationDelay;

    [ReadOnly]
    public Player player;

    /// <summary>
    /// Takes control from the player and shows the first line; onEnd runs once the last line has been read.
    /// </summary>
    public void StartSequence(VoidDelegate onEnd)
    {
        CameraSequencer.Instance.LockToPos((Vector2)player.transform.position + new Vector2(cameraXOffset, cameraYOffset), targetOrthoSize, sequenceDuration);
        player.Monster.StopMovement();

        dialogueWindow.SetNames(names);
        dialogueWindow.SetDialogues(dialogues);
        dialogueWindow.SetPrefabs(prefabNames, portraitOffsets, prefabIndices);
        dialogueWindow.SetDialogueClips(lineClips);
        dialogueWindow.postRoutine = () =>
        {
            if (onEnd != null)
            {
                onEnd();
            }
            postDialogueEvent.Invoke();
            if (freezeCamOnRevert)
            {
                CameraSequencer.Instance.LockToPos(fixedCamPos, targetOrthoSize, sequenceDuration);
            }
            else
            {
                CameraSequencer.Instance.Revert(sequenceDuration, true);
            }
            player.GetComponent<CharacterPause>().UnPauseCharacter();
        };

        dialogueWindow.gameObject.SetActive(true);
        dialogueWindow.DisplayDialogue();
    }
}
