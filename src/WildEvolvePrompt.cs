/*
 * Runs the wild-evolve gem prompt: Setup gives the player a set number of charges, zooms the
 * camera onto them and shows the prompt. Each frame Space calls player.WildEvolve and refreshes
 * the count, while Return gives up the rest; once the count is zero the demo-end save calls run,
 * the end message appears and postRoutine runs once.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

public class WildEvolvePrompt : MonoBehaviour
{
    public int wildEvolveCount = 3;
    public float targetOrthoSize = 8f;
    public float zoomDuration = 1f;
    public float loadSceneDelay = 3f;

    public Text evolveCountText;
    public GameObject endMessageWindow;
    public VoidDelegate postRoutine;

    protected Player player;

    public void Setup(Player player, VoidDelegate postRoutine)
    {
        this.postRoutine = postRoutine;
        this.player = player;
        this.player.wildEvolveCount = wildEvolveCount;
        UpdateText();
        CameraSequencer.Instance.LockToPos(this.player.transform.position, targetOrthoSize, zoomDuration);
        gameObject.SetActive(true);
    }

    protected void Update()
    {
        // Checked before input, so Return ends the prompt on the next frame, and a wildEvolveCount
        // of 0 ends it on the first frame.
        if (player.wildEvolveCount == 0)
        {
            End();
            return;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            player.WildEvolve();
            UpdateText();
        }

        if (Input.GetKeyDown(KeyCode.Return))
        {
            player.wildEvolveCount = 0;
        }
    }

    protected void UpdateText()
    {
        // Uses Unity rich-text colour tags around the gem name and the count.
        evolveCountText.text = "You got a <color=#aaffff>Wild Evolve Gem</color>! You have <color=#ffff00>" + player.wildEvolveCount.ToString() + "</color> charges left.";
    }

    protected void End()
    {
        SaveManager.Instance.MarkDemoEnd();
        SaveManager.Instance.PostDemo();
        ShowEndMessage();
        // Deactivating the object stops Update, so End runs once per Setup.
        gameObject.SetActive(false);
        if (postRoutine != null)
        {
            postRoutine.Invoke();
            postRoutine = null;
        }
    }

    public void ShowEndMessage()
    {
        endMessageWindow.SetActive(true);
    }

    public void HideEndMessage()
    {
        endMessageWindow.SetActive(false);
    }
}
