using MoreMountains.Tools;
using UnityEngine;

/// <summary>
/// A monster's stamina, set from its parts by Monster.ResetStats.
/// </summary>
public class Stamina : MonoBehaviour
{
    public int maxStamina;
    public int initialStamina;
    [ReadOnly] public int currentStamina;

    public void ResetToMaxStamina()
    {
        currentStamina = maxStamina;
    }
}
