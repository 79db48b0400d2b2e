using UnityEngine;

/// <summary>
/// Marks a UI object that moves on the screen.
/// </summary>
public class UIMover : MonoBehaviour
{
}
