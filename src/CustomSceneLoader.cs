using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Loads the scene it is set to, as the ending does once it is over.
/// </summary>
public class CustomSceneLoader : MonoBehaviour
{
    public string sceneName;

    public void LoadScene()
    {
        LoadingSceneManager.LoadScene(sceneName);
    }
}
