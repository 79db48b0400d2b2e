/*
 * Offers the player a paid colour change through the shared message box. Triggering takes player
 * control away, stops the monster and shows the box. Confirming plays an effect and, after a short
 * delay, recolours the monster and charges the cost; cancelling unpauses the character and
 * restores control.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using System.Collections.Generic;
using UnityEngine;

public class ColorTrigger : EvoButtonActivated
{
    public int cost = 10;
    public AudioClip activationSfx;

    protected MessageBox messageBox;

    protected virtual void Start()
    {
        messageBox = ((EvoUIManager)GUIManager.Instance).messageBox;
        Initialization();
    }

    public override void TriggerButtonAction()
    {
        if (!CheckNumberOfUses())
        {
            return;
        }

        player.UnmarkAsPlayer();
        player.Monster.StopMovement();
        PersistentSingleton<SoundManager>.Instance.PlaySound(activationSfx, transform, false, 1f, true);
        CreateMessageBox();
        ZoneActivated();
    }

    /// <summary>
    /// The empty override replaces the base OnEnable, leaving Start to do the setup.
    /// </summary>
    protected override void OnEnable()
    {
        // Prevent OnEnable from being called
    }

    protected void CreateMessageBox()
    {
        string msg = StringsFactory.Instance.GetString("MSG_RANDOMIZE_COLOR");
        List<string> messagePrompt = new List<string>();
        messagePrompt.Add(msg);
        messagePrompt.Add(cost.ToString());

        messageBox.SetMessage(messagePrompt, true);

        // With too few evolve points the yes button is disabled and focus moves to no, and no
        // confirm delegate is assigned in this branch.
        if (player.evolvePoints < cost)
        {
            messageBox.yesButton.interactable = false;
            messageBox.firstButton = messageBox.noButton;
        }
        else
        {
            messageBox.confirmDelegate = new VoidDelegate(() => {
                UpdatePlayerMonsterColor();
            });
        }

        messageBox.cancelDelegate = new VoidDelegate(() => {
            player.Monster.PauseRef.UnPauseCharacter();
            player.MarkAsPlayer();
        });

        messageBox.Show();
    }

    protected void UpdatePlayerMonsterColor()
    {
        var evoVFX = (GameObject.Instantiate(Resources.Load("Prefabs/QuickEvolveVFX"), player.transform.position, Quaternion.identity) as GameObject);
        GameObject.Destroy(evoVFX, 0.833f);

        // Both timed functions use the same 0.2 second delay: one recomputes the colour and pays
        // the cost, the other unpauses the character, restores control and saves the player.
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction( () => {
            player.UpdateColorByStat();
            player.SubtractEvoPoint(cost);
        }, 0.2f));

        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(() => {
            player.Monster.PauseRef.UnPauseCharacter();
            player.MarkAsPlayer();
            player.SavePlayer();
        }, 0.2f));
    }
}
