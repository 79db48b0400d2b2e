/*
 * Gives the player a set number of wild evolutions and shows the wild evolve prompt, and the item
 * disappears at once. The prompt's callback opens the door block and reverts the camera. After
 * camRevertDuration seconds it also hides the sub window and HUD.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

public class WildEvolveItem : EvoButtonActivated {
    public int wildEvolveCount = 3;

    public GameObject itemObj;
    public GameObject doorBlock;
    public float camRevertDuration = 1.5f;

    public override void TriggerButtonAction()
    {
        if (!CheckNumberOfUses()) return;
        
        player.wildEvolveCount = wildEvolveCount;
        ((EvoUIManager)GUIManager.Instance).ShowWildEvolvePrompt(player, delegate {
            doorBlock.SetActive(false);
            CGSingleton<CameraSequencer>.Instance.Revert(camRevertDuration);
            CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate
            {
                ((EvoUIManager)GUIManager.Instance).HideSubWindowRoutine();
                GUIManager.Instance.HUD.SetActive(false);
            }, camRevertDuration));
        });
        ZoneActivated();
        itemObj.SetActive(false);
    }

}
