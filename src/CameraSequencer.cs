using DG.Tweening;
using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Scripted camera moves: speed lines during a hit pause, and locking the camera on a point.
/// </summary>
public class CameraSequencer : CGSingleton<CameraSequencer>
{
    public Camera targetCamera;
    public GameObject speedLines;

    public void SetSpeedLinesVisible(bool visible)
    {
        speedLines.SetActive(visible);
    }

    /// <summary>
    /// Takes the camera from its controller and moves it onto pos, zooming to orthoSize, over duration seconds.
    /// </summary>
    public void LockToPos(Vector3 pos, float orthoSize, float duration)
    {
        targetCamera.GetComponent<CameraController>().enabled = false;
        targetCamera.transform.DOMove(new Vector3(pos.x, pos.y, targetCamera.transform.position.z), duration);
        DOTween.To(() => targetCamera.orthographicSize, size => targetCamera.orthographicSize = size, orthoSize, duration);
    }
}
