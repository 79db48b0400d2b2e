using UnityEngine;

/// <summary>
/// The flying enemies' patrol, as the touch damage sees it: told of each knockback dealt to its enemy. No scene places a
/// flying patrol, so it does nothing more.
/// </summary>
public class EnemyAIFlyPatrol : MonoBehaviour
{
    public void KnockBack()
    {
    }
}
