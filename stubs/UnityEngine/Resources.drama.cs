// Stand-in for the engine's prefab assets (UnityEngine.Resources): prefab files do not ship with the
// scripts, so the start and the tests give a prefab path its content, as the prefab file holds it.
namespace UnityEngine
{
    public static partial class Resources
    {
        /// <summary>
        /// Makes root, built inactive with its children, components and values, the prefab that path
        /// loads: it leaves the scene (no life cycle runs on it) and Instantiate copies it, active
        /// when active is true.
        /// </summary>
        public static void AddPrefab(string path, GameObject root, bool active = true)
        {
            root.MakeAsset(active);
            s_cache[path] = root;
        }
    }

    public sealed partial class GameObject
    {
        internal void MakeAsset(bool active)
        {
            foreach (Transform t in _transform.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject._isAsset = true;
                s_all.Remove(t.gameObject);
            }
            _activeSelf = active;
        }
    }
}
