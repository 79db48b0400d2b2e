/*
 * Shows a stage-select window for travelling between scenes and loads the chosen one. stageNames,
 * sceneNames, buttons and texts are parallel lists matched by index, so entry i of each describes
 * one stage. ShowWindow zooms the camera near the player, saves the current scene if it is one of
 * the stages, and shows a button for each unlocked stage; LoadScene later uses the player kept
 * there for the facing direction at the new scene's entry, while HideWindow just closes and
 * restores the camera.
 */
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TravelWindow : CGSingleton<TravelWindow>
{
    public Text headerLabel;

    public List<string> stageNames;
    public List<string> sceneNames;
    public List<Button> buttons;
    public List<Text> texts;

    [Header("Camera Sequence")]
    public float targetOrthoSize = 10f;
    public float sequenceDuration = 1f;
    public float cameraXOffset = -4f;
    public float cameraYOffset = 0f;

    protected Player player;

    protected const int TARGET_CHECKPOINT_INDEX = 0;

    public void ShowWindow(Player player)
    {
        headerLabel.text = StringsFactory.Instance.GetString("UI_TRAVEL");
        // E.g. a player at (10, 3) with the default offsets locks the camera on (6, 3).
        float cameraX = player.transform.position.x + cameraXOffset;
        float cameraY = player.transform.position.y + cameraYOffset;
        Vector2 cameraPosition = new Vector2(cameraX, cameraY);
        CameraSequencer.Instance.LockToPos(cameraPosition, targetOrthoSize, sequenceDuration);
        this.player = player;
        SaveManager saveManager = SaveManager.Instance;
        string currentScene = SceneManager.GetActiveScene().name;
        // Scenes outside the list are not saved as a stage.
        if (sceneNames.IndexOf(currentScene) != -1)
        {
            saveManager.SaveStage(currentScene);
        }

        gameObject.SetActive(true);

        int activeButton = -1;
        for (int i = 0; i < sceneNames.Count; i++)
        {
            if (saveManager.saveData.unlockedLevels.Contains(sceneNames[i]))
            {
                buttons[i].gameObject.SetActive(true);
                // The current stage stays visible, wrapped in ♠ marks, but cannot be picked.
                if (currentScene == sceneNames[i])
                {
                    texts[i].text = " ♠ " + this.GetStageNameString(i) + " ♠ ";
                    buttons[i].interactable = false;
                }
                else
                {
                    texts[i].text = this.GetStageNameString(i);
                    buttons[i].interactable = true;
                    // Keeps the first pickable stage so the event system has a selection when the
                    // window opens.
                    if (activeButton == -1)
                    {
                        activeButton = i;
                    }
                }
            }
            else
            {
                buttons[i].gameObject.SetActive(false);
            }
        }

        // Buttons and texts beyond the number of stage names are hidden outright.
        for (int j = stageNames.Count; j < buttons.Count; j++)
        {
            buttons[j].gameObject.SetActive(false);
            texts[j].gameObject.SetActive(false);
        }

        // If the only unlocked stage is the current one, nothing is selected.
        if (activeButton != -1)
        {
            EventSystem.current.SetSelectedGameObject(buttons[activeButton].gameObject);
        }
    }

    public void HideWindow()
    {
        ((EvoUIManager)GUIManager.Instance).PlayCancelSfx();
        gameObject.SetActive(false);
        CameraSequencer.Instance.Revert(1f, true);
    }

    public void LoadScene(int index)
    {
        ((EvoUIManager)GUIManager.Instance).PlayConfirmSfx();
        Character.FacingDirections direction = player.Monster.CharacterRef.IsFacingRight ? Character.FacingDirections.Right : Character.FacingDirections.Left;
        // Every destination is entered at checkpoint 0, facing the way the player faces now.
        GameManager.Instance.StorePointsOfEntry(sceneNames[index], TARGET_CHECKPOINT_INDEX, direction);
        CameraSequencer.Instance.Revert(1f, true);
        // Clears the stored player before the level change, so LoadScene needs ShowWindow to have
        // run again before its next use.
        player = null;
        LevelManager.Instance.GotoLevel(sceneNames[index]);
    }

    public string GetStageNameString(int index)
    {
        return StringsFactory.Instance.GetString(stageNames[index]);
    }
}
