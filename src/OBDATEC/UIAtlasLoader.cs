using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenlebex.Framework;
using Zenlebex.Framework.Logging;

namespace OBDATEC
{
    /// <summary>
    /// Loads UI atlases from ResourcesAB/Atlas/ the first time they are needed and keeps them by
    /// name. As a component it stands on a sprite whose atlas is left out of the prefab, and loads
    /// that atlas when the sprite starts.
    /// </summary>
    public partial class UIAtlasLoader : MonoBehaviour
    {
        private const string AtlasPath = "ResourcesAB/Atlas/";
        private static readonly Dictionary<string, UIAtlas> _atlases = new Dictionary<string, UIAtlas>();

        public UISprite IconSprite;
        [SerializeField]
        private string _atlasName;

        public static bool IsContainAtlas(string atlasName)
        {
            return _atlases.ContainsKey(atlasName);
        }

        /// <summary>
        /// Loads the atlas unless it is kept already; run it as a coroutine of the caller.
        /// </summary>
        public static IEnumerator LoadAtlas(string atlasName, MonoBehaviour caller)
        {
            if (IsContainAtlas(atlasName))
            {
                yield break;
            }
            yield return Singleton<UIPrefabManager>.Instance.GetAssetObjectAsync(caller,
                (downloadedObj, paraObj) => Keep(atlasName, downloadedObj), AtlasPath + atlasName);
        }

        /// <summary>
        /// Loads the atlas on the caller and then puts it on the sprite.
        /// </summary>
        public static void LoadAtlas(string atlasName, UISprite sprite, MonoBehaviour caller)
        {
            caller.StartCoroutine(LoadAndSet(atlasName, sprite, caller));
        }

        private static IEnumerator LoadAndSet(string atlasName, UISprite sprite, MonoBehaviour caller)
        {
            yield return LoadAtlas(atlasName, caller);
            if (sprite != null && IsContainAtlas(atlasName))
            {
                sprite.atlas = _atlases[atlasName];
            }
        }

        private static void Keep(string atlasName, Object downloadedObj)
        {
            GameObject go = downloadedObj as GameObject;
            UIAtlas atlas = go != null ? go.GetComponent<UIAtlas>() : null;
            if (atlas == null)
            {
                CommonLogger.Error("[UIAtlasLoader.LoadAtlas] No atlas at " + AtlasPath + atlasName);
                return;
            }
            if (!_atlases.ContainsKey(atlasName))
            {
                _atlases.Add(atlasName, atlas);
            }
        }

        /// <summary>
        /// Takes the sprite's atlas out of it, keeping its name, so that it is loaded when the sprite
        /// starts.
        /// </summary>
        public void Execute()
        {
            IconSprite = GetComponent<UISprite>();
            if (IconSprite != null && IconSprite.atlas != null)
            {
                _atlasName = IconSprite.atlas.name;
                IconSprite.atlas = null;
            }
        }

        private void Start()
        {
            if (IconSprite != null && !string.IsNullOrEmpty(_atlasName))
            {
                LoadAtlas(_atlasName, IconSprite, this);
            }
        }
    }
}
