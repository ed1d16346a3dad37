using UnityEngine;

namespace Zenlebex.Framework
{
    /// <summary>
    /// One component of type T for the whole game. Instance returns the registered one, else the
    /// one already in the scene (also while that one is still inside its Awake), else a new
    /// GameObject named after T. The instance's root object is kept across scene loads.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                    if (_instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        _instance = go.AddComponent<T>();
                    }
                    KeepAcrossScenes(_instance);
                }
                return _instance;
            }
        }

        public static bool IsExistInstance
        {
            get { return _instance != null; }
        }

        /// <summary>
        /// Makes this component the instance (for components that sit in a scene and register
        /// themselves in Awake).
        /// </summary>
        protected void RegisterInstance()
        {
            _instance = this as T;
            KeepAcrossScenes(_instance);
        }

        private static void KeepAcrossScenes(T instance)
        {
            if (instance != null && instance.transform.parent == null)
            {
                DontDestroyOnLoad(instance.gameObject);
            }
        }
    }
}
