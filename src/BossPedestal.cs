/*
 * Raises a pedestal from defaultPos to activatedPos once its boss is recorded as killed, and saves
 * that it rose. Start places it according to the saved state. TriggerButtonAction runs Rise, and
 * only the finished move saves the pedestal and disables the component.
 */
using DG.Tweening;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

public class BossPedestal : EvoButtonActivated
{
    public Vector3 defaultPos;
    public Vector3 activatedPos;
    public float moveDuration = 1.5f;
    public Ease moveEase = Ease.Linear;
    public string bossCode;
    public string pedestalCode;
    public AudioClip riseSfx;

    protected string tweenId;

    protected virtual void Start()
    {
        if (CGSingleton<SaveManager>.Instance.IsPedestalActivated(pedestalCode))
        {
            // Both positions are world positions, on load as in the rise.
            transform.position = activatedPos;
            enabled = false;
        }
        else
        {
            transform.position = defaultPos;

            tweenId = "BossPedestal" + GetInstanceID();
            CGSingleton<EvoManager>.Instance.AddTween(tweenId);
            Initialization();
        }
    }

    public override void TriggerButtonAction()
    {
        if (!CheckNumberOfUses())
        {
            return;
        }

        if (CGSingleton<SaveManager>.Instance.IsBossKilled(bossCode))
        {
            Rise();
        }
        ZoneActivated();
    }

    protected void Rise()
    {
        PersistentSingleton<SoundManager>.Instance.PlaySound(riseSfx, transform, false, 1f, true);

        // Saving waits for OnComplete, so a move that never completes leaves the pedestal unsaved
        // and Start puts it back at defaultPos next time.
        transform.DOMove(activatedPos, moveDuration).SetId(tweenId).SetEase(moveEase).OnComplete(() =>
        {
            CGSingleton<SaveManager>.Instance.SavePedestalActivated(pedestalCode);
            enabled = false;
        });
    }
}
