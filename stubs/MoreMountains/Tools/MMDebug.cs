// Stand-in for the kit's MMDebug ray helper: a 2D raycast (the debug drawing is left out, nothing is drawn).
using UnityEngine;

namespace MoreMountains.Tools
{
    public static class MMDebug
    {
        public static RaycastHit2D RayCast(Vector2 rayOriginPoint, Vector2 rayDirection, float rayDistance, LayerMask mask, Color color, bool drawGizmo = false)
        {
            return Physics2D.Raycast(rayOriginPoint, rayDirection, rayDistance, mask);
        }
    }
}
