// Stand-in for UnityEngine.SceneManagement: the active scene's name, LoadScene through the builders that the host registers, and sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
    }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene()
        {
            return new Scene { name = FrameLoop.activeScene };
        }

        /// <summary>Loads the scene at the end of the current frame (at once outside the loop).</summary>
        public static void LoadScene(string sceneName)
        {
            FrameLoop.LoadScene(sceneName);
        }

        internal static void RaiseSceneLoaded(string sceneName)
        {
            sceneLoaded?.Invoke(new Scene { name = sceneName }, LoadSceneMode.Single);
        }
    }
}
