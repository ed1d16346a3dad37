// Stand-in for UnityEngine.Resources (the Unity engine is not here): the start and the tests give a
// prefab path the content its prefab file would hold (no prefab files ship with the scripts); the
// path then loads that prefab instead of a blank placeholder.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Resources
    {
        /// <summary>build fills the new prefab object (components, children, values).</summary>
        public static GameObject AddPrefab(string path, Action<GameObject> build)
        {
            GameObject prefab = GameObject.CreatePrefab(Path.GetFileName(path), build);
            s_cache[path] = prefab;
            return prefab;
        }

        /// <summary>The blank placeholder of a missing prefab; one under ResourcesAB/Atlas/ holds a blank UIAtlas.</summary>
        private static GameObject Placeholder(string path)
        {
            string name = Path.GetFileName(path);
            return path.StartsWith("ResourcesAB/Atlas/") ? GameObject.CreatePrefab(name, root => root.AddComponent<UIAtlas>()) : GameObject.CreateAsset(name);
        }
    }

    public sealed partial class GameObject
    {
        /// <summary>A prefab built while inactive, so that nothing in it wakes; all of it is an asset.</summary>
        internal static GameObject CreatePrefab(string name, Action<GameObject> build)
        {
            GameObject root = CreateAsset(name);
            root._activeSelf = false;
            build(root);
            MarkAsset(root);
            root._activeSelf = true;
            return root;
        }

        private static void MarkAsset(GameObject go)
        {
            s_all.Remove(go);
            go._isAsset = true;
            foreach (Transform child in go._transform._children)
            {
                MarkAsset(child.gameObject);
            }
        }
    }
}
