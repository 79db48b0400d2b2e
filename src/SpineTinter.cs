using UnityEngine;

/// <summary>
/// Marks a part whose skeleton is tinted; the tint itself is done by PartTemplate.Tint.
/// </summary>
public class SpineTinter : MonoBehaviour
{
}
