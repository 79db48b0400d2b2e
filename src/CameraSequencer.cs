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

    protected Vector3 prevPos;
    protected float prevOrthoSize;

    /// <summary>
    /// Takes the camera from its controller and moves it onto pos, zooming to orthoSize, over duration seconds. Where
    /// the controller had it is kept for Revert. The moves run in unscaled time, so the camera also moves while the game
    /// is paused.
    /// </summary>
    public void LockToPos(Vector3 pos, float orthoSize, float duration)
    {
        if (targetCamera.GetComponent<CameraController>().enabled)
        {
            prevPos = targetCamera.transform.position;
            prevOrthoSize = targetCamera.orthographicSize;
        }
        targetCamera.GetComponent<CameraController>().enabled = false;
        targetCamera.transform.DOMove(new Vector3(pos.x, pos.y, targetCamera.transform.position.z), duration).SetUpdate(true);
        DOTween.To(() => targetCamera.orthographicSize, size => targetCamera.orthographicSize = size, orthoSize, duration).SetUpdate(true);
    }

    /// <summary>
    /// Moves the camera back to where it was before LockToPos over duration seconds, then gives it to its controller
    /// when controllerEnabled.
    /// </summary>
    public void Revert(float duration, bool controllerEnabled = true)
    {
        targetCamera.transform.DOMove(prevPos, duration);
        DOTween.To(() => targetCamera.orthographicSize, size => targetCamera.orthographicSize = size, prevOrthoSize, duration)
            .OnComplete(() => targetCamera.GetComponent<CameraController>().enabled = controllerEnabled);
    }

    public bool ControllerEnabled
    {
        get { return targetCamera.GetComponent<CameraController>().enabled; }
    }

    public void SetControllerEnabled(bool controllerEnabled)
    {
        targetCamera.GetComponent<CameraController>().enabled = controllerEnabled;
    }

    /// <summary>
    /// Shakes the camera by strength units on both axes, vibrato times, over duration seconds.
    /// </summary>
    public void CameraShake(float duration, float strength, int vibrato)
    {
        targetCamera.transform.DOShakePosition(duration, new Vector3(strength, strength, 0), vibrato);
    }
}
