// Stand-in for the platformer kit's PersistentSingleton: the first instance is kept across scene loads, a later one destroys itself.
using UnityEngine;

namespace MoreMountains.Tools
{
    public class PersistentSingleton<T> : MonoBehaviour where T : Component
    {
        protected static T _instance;

        /// <summary>The kept instance; else the scene's; else a new one on a new game object.</summary>
        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return _instance;
            }
        }

        protected virtual void Awake()
        {
            if (_instance == null)
            {
                _instance = this as T;
                DontDestroyOnLoad(gameObject);
            }
            else if (_instance != this)
            {
                Destroy(gameObject);
            }
        }
    }
}
