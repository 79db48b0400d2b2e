// Stand-in for the platformer kit's PersistentSingleton: a singleton whose first instance is kept across scene loads; a later one destroys itself.
using UnityEngine;

namespace MoreMountains.Tools
{
    public class PersistentSingleton<T> : Singleton<T> where T : Component
    {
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
