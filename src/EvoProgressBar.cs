using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A bar whose foreground image fills with a value between a minimum and a maximum.
/// </summary>
public class EvoProgressBar : MonoBehaviour
{
    public Transform foregroundBar;

    protected Image foregroundImage;

    public void AssignForegroundImage()
    {
        foregroundImage = foregroundBar.GetComponent<Image>();
    }

    public void UpdateBar(float current, float min, float max)
    {
        foregroundImage.fillAmount = Mathf.Clamp((current - min) / (max - min), 0f, 1f);
    }
}
