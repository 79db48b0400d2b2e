using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// The effect shown where the player died; when it ends, the player spawns and onSpawn runs.
/// </summary>
public class DeathVfx : MonoBehaviour
{
    public float spawnDelay = 1f;
    public VoidDelegate onSpawn;

    public void Init(Player player)
    {
        transform.position = player.transform.position;
        gameObject.SetActive(true);
        CGSingleton<TimedFunctionManager>.Instance.AddFunction(new TimedFunction(delegate
        {
            gameObject.SetActive(false);
            LevelManager.Instance.RespawnPlayer();
            if (onSpawn != null)
            {
                onSpawn();
            }
        }, spawnDelay));
    }
}
