using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// The scene's boss fight from the trigger to the end: each boss's sequence starts it, ends it after the boss dies and
/// resets it when the player dies in the fight. The scene holds one.
/// </summary>
public abstract class BossSequence : CGSingleton<BossSequence>
{
    public Boss boss;
    public BgmPlayer bossBgmPlayer;
    public BgmPlayer postBattleBgmPlayer;

    [ReadOnly] public Player player;
    public VoidDelegate startRoutine;
    public VoidDelegate endRoutine;

    public abstract void StartSequence();

    public abstract void EndSequence();

    public abstract void Reset();
}
