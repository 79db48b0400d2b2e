using System.Collections;
using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// The camera controller, which knows how far the camera may go within the level bounds.
/// </summary>
[RequireComponent(typeof(Camera))]
public class EvoCameraController : CameraController
{
    [Header("Level Bounds")]
    public Vector2 levelMin = new Vector2(-100, -100);
    public Vector2 levelMax = new Vector2(100, 100);

    /// <summary>
    /// The range of positions ("xMin", "xMax", "yMin", "yMax") the camera may take at targetPos and still show only the
    /// level, e.g. with a bottom of -20 and an orthographic size of 5, yMin is -15.
    /// </summary>
    public Hashtable CheckCameraBounds(Vector3 targetPos)
    {
        Camera targetCamera = GetComponent<Camera>();
        float halfHeight = targetCamera.orthographicSize;
        float halfWidth = halfHeight * targetCamera.aspect;

        Hashtable bounds = new Hashtable();
        bounds.Add("xMin", levelMin.x + halfWidth);
        bounds.Add("xMax", levelMax.x - halfWidth);
        bounds.Add("yMin", levelMin.y + halfHeight);
        bounds.Add("yMax", levelMax.y - halfHeight);
        return bounds;
    }
}
