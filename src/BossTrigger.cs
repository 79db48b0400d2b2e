/*
 * Starts the shared boss sequence when the player uses this zone. Initialization points the
 * sequence's end routine at EvoManager's ClearSpawnRoutine. On trigger a spawn routine is set that
 * reinitializes and resets the sequence, the player is handed over and the sequence starts.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

public class BossTrigger : EvoButtonActivated
{
    protected BossSequence bossSequence;
    protected const float ENDING_DURATION = 1;

    public override void Initialization()
    {
        bossSequence = CGSingleton<BossSequence>.Instance;
        bossSequence.endRoutine = CGSingleton<EvoManager>.Instance.ClearSpawnRoutine;
        base.Initialization();
    }

    public override void TriggerButtonAction()
    {
        if (!CheckNumberOfUses())
        {
            return;
        }

        CGSingleton<EvoManager>.Instance.SetSpawnRoutine(() => {
            Initialization();
            bossSequence.Reset();
        }, true);

        bossSequence.player = player;

        bossSequence.StartSequence();
        ZoneActivated();
    }
}
