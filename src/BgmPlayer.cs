using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Switches the background music to its clip, looping.
/// </summary>
public class BgmPlayer : MonoBehaviour
{
    public AudioClip bgm;

    protected AudioSource source;

    public void PlayBgm()
    {
        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            source.clip = bgm;
            source.loop = true;
        }
        SoundManager.Instance.PlayBackgroundMusic(source);
    }
}
