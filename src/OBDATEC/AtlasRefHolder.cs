/*
 * Keeps the first holder that has a UISprite alive across scene loads, parented under the
 * ResourceManager's transform. Every holder deactivates itself in Start. The static reference is
 * cleared only when that kept object is destroyed, after which another holder can take its place.
 */
using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    public class AtlasRefHolder : MonoBehaviour
    {
        private UISprite _sprite;

        private static GameObject Instance = null;

        private void HoldAtlas()
        {
            Instance = gameObject;
            DontDestroyOnLoad(Instance);

            transform.parent = Singleton<ResourceManager>.Instance.transform;
        }

        void Start()
        {
            _sprite = GetComponent<UISprite>();
            if (_sprite && !Instance)
            {
                HoldAtlas(); 
            }
            gameObject.SetActive(false);
        }

        void OnDestroy()
        {
            _sprite = null;
            if (Instance == gameObject)
            {
                Instance = null;
            }
        }
    }
}
