using UnityEngine;

/// <summary>
/// Marks a monster as a boss.
/// </summary>
public class Boss : MonoBehaviour
{
}
