/*
 * Runs a click-through dialogue box: callers load parallel lists of speaker names, lines, portrait
 * indices and optional voice clips, then each mouse click or Submit press shows the next line.
 * Portraits are instantiated once per load from Resources and toggled on and off as the speaker
 * changes. After the last line, the next advance runs the one-shot postRoutine callback, hides the
 * window and destroys the portraits. The lists are read by the same index, so names and
 * prefabIndices need an entry for every line in dialogues.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine.UI;
using System;

public class DialogueWindow : MonoBehaviour
{
    public UnityEngine.UI.Text nameText;
    public UnityEngine.UI.Text dialogueText;
    public List<string> prefabNames;
    /// <summary>
    /// Per line, the index into portraits to show, or -1 for no portrait.
    /// </summary>
    public List<int> prefabIndices;
    public List<string> names;
    public List<string> dialogues;
    [ReadOnly]
    public List<GameObject> portraits;
    [ReadOnly]
    public List<AudioClip> lineClips;
    public VoidDelegate postRoutine;
    
    /// <summary>
    /// Index of the next line to show, not of the one on screen; DisplayDialogue increments it
    /// after drawing.
    /// </summary>
    protected int dialogueIndex = 0;
    protected GameObject currentPortrait;

    protected virtual void Update()
    {
        // Both checks run each frame, so a click and a Submit in the same frame advance two lines.
        if (Input.GetMouseButtonDown(0))
        {
            DisplayDialogue();
        }
        if (Input.GetButtonDown("Submit"))
        {
            DisplayDialogue();
        }
    }

    public void SetDialogues(List<string> names, List<string> dialogues, List<string> prefabNames, List<int> prefabIndices, List<Vector2> portraitOffsets)
    {
        this.names.Clear();
        this.dialogues.Clear();
        this.prefabNames.Clear();
        this.portraits.Clear();
        this.prefabIndices.Clear();
        foreach (string s in names)
        {
            this.names.Add(s);
        }
        foreach (string s in dialogues)
        {
            this.dialogues.Add(s);
        }
        for (int i = 0; i < prefabNames.Count; ++i)
        {
            string s = prefabNames[i];
            this.prefabNames.Add(s);
            // Portrait prefabs load from Resources under Prefabs/Portraits by name, are parented
            // to this window and start hidden; portraitOffsets needs at least as many entries as
            // prefabNames.
            var portrait = Instantiate(Resources.Load<GameObject>("Prefabs/Portraits/" + s), transform);
            portrait.GetComponent<RectTransform>().anchoredPosition = portraitOffsets[i];
            portrait.SetActive(false);
            this.portraits.Add(portrait);
        }
        foreach (int i in prefabIndices)
        {
            this.prefabIndices.Add(i);
        }
        this.dialogueIndex = 0;
    }
    /// <summary>
    /// Keys are localized through StringsFactory on the way in; unlike SetDialogues, this leaves
    /// the line index unchanged.
    /// </summary>
    public void SetNames(List<string> names)
    {
        this.names.Clear();
        foreach (string s in names)
        {
            var str = PersistentSingleton<StringsFactory>.Instance.GetString(s);
            this.names.Add(str);
        }
    }
    public void SetDialogues(List<string> dialogues)
    {
        this.dialogues.Clear();
        foreach (string s in dialogues)
        {
            var str = PersistentSingleton<StringsFactory>.Instance.GetString(s);
            this.dialogues.Add(str);
        }
        this.dialogueIndex = 0;
    }
    public void SetPrefabs(List<string> prefabNames, List<Vector2> portraitOffsets, List<int> prefabIndices)
    {
        this.prefabNames.Clear();
        this.portraits.Clear();
        this.prefabIndices.Clear();
        for (int i = 0; i < prefabNames.Count; ++i)
        {
            string s = prefabNames[i];
            this.prefabNames.Add(s);
            var portrait = Instantiate(Resources.Load<GameObject>("Prefabs/Portraits/" + s), transform);
            portrait.GetComponent<RectTransform>().anchoredPosition = portraitOffsets[i];
            portrait.SetActive(false);
            this.portraits.Add(portrait);
        }
        foreach (int i in prefabIndices)
        {
            this.prefabIndices.Add(i);
        }
    }
    public void SetDialogueClips(List<AudioClip> lineClips)
    {
        this.lineClips.Clear();
        foreach (AudioClip c in lineClips)
        {
            this.lineClips.Add(c);
        }
    }
    public void DisplayDialogue()
    {
        // At the end nothing new is shown; every further advance lands here again, and
        // PostDialogue only acts while postRoutine is set.
        if (dialogueIndex == dialogues.Count)
        {
            PostDialogue();
            return;
        }
        nameText.text = names[dialogueIndex] + ":";
        dialogueText.text = dialogues[dialogueIndex];
        if (currentPortrait != null)
        {
            if (prefabIndices[dialogueIndex - 1] != prefabIndices[dialogueIndex])
            {
                currentPortrait.SetActive(false);
            }
        }
        if (prefabIndices[dialogueIndex] == -1)
        {
            currentPortrait = null;
        } else
        {
            currentPortrait = portraits[prefabIndices[dialogueIndex]];
            currentPortrait.SetActive(true);
        }
        // Clips are optional per line: a shorter list or a null entry just skips the voice.
        if (dialogueIndex < lineClips.Count)
        {
            if (lineClips[dialogueIndex] != null)
            {
                SoundManager.Instance.PlaySound(lineClips[dialogueIndex], GUIManager.Instance.transform, false);
            }
        }
        (GUIManager.Instance as EvoUIManager).PlayClickSfx();
        dialogueIndex++;
    }

    public void PostDialogue()
    {
        if (postRoutine != null)
        {
            postRoutine();
            // Cleared before hiding so the callback runs once per dialogue.
            postRoutine = null;
            gameObject.SetActive(false);
            foreach  (GameObject g in portraits)
            {
                Destroy(g);
            }
            (GUIManager.Instance as EvoUIManager).PlayCancelSfx();
        }
        portraits.Clear();
    }
}
