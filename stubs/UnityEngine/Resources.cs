// Stand-in for UnityEngine.Resources, TextAsset and AssetBundle (the Unity engine is not here):
// files under the repository's Resources/ folder load as TextAssets. Prefabs are not shipped: a
// prefab path with no file loads as a blank placeholder GameObject named after it (an atlas path, under
// ResourcesAB/Atlas/, as a blank placeholder atlas: that GameObject with a UIAtlas). A prefab path is
// one asked for as a GameObject, or asked for untyped under "ResourcesAB/" outside its TextAsset
// folder (where the game keeps its prefabs); any other missing path loads as null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static partial class Resources
    {
        private static string s_root;
        private static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        /// <summary>The folder holding Resources/: found walking up from the working folder, then from the program's folder.</summary>
        public static string RootFolder
        {
            get
            {
                if (s_root == null)
                {
                    s_root = FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory) ?? Directory.GetCurrentDirectory();
                }
                return s_root;
            }
            set { s_root = value; s_cache.Clear(); }
        }

        private static string FindRoot(string start)
        {
            for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) { return d.FullName; }
            }
            return null;
        }

        private static string FindFile(string path)
        {
            string full = Path.Combine(RootFolder, "Resources", path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) { return null; }
            string file = Path.GetFileName(full);
            foreach (string f in Directory.GetFiles(dir))
            {
                if (Path.GetFileNameWithoutExtension(f) == file) { return f; }
            }
            return null;
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) { return null; }
            Object obj;
            if (!s_cache.TryGetValue(path, out obj) || !obj)
            {
                string file = FindFile(path);
                if (file != null)
                {
                    obj = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
                }
                else if (IsPrefabPath(path, systemTypeInstance))
                {
                    obj = Placeholder(path);
                }
                if (obj != null) { s_cache[path] = obj; }
            }
            return obj != null && systemTypeInstance.IsInstanceOfType(obj) ? obj : null;
        }

        private static bool IsPrefabPath(string path, Type type)
        {
            if (type == typeof(GameObject)) { return true; }
            return type == typeof(Object) && path.StartsWith("ResourcesAB/") && !path.StartsWith("ResourcesAB/TextAsset/");
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> list = new List<Object>();
            string dir = Path.Combine(RootFolder, "Resources", path);
            if (Directory.Exists(dir))
            {
                foreach (string f in Directory.GetFiles(dir))
                {
                    Object o = Load(Path.Combine(path, Path.GetFileNameWithoutExtension(f)).Replace('\\', '/'), systemTypeInstance);
                    if (o != null) { list.Add(o); }
                }
            }
            return list.ToArray();
        }

        /// <summary>Editor-only in Unity: "Assets/..." paths resolve to files under the root with their extension.</summary>
        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            string rel = assetPath.StartsWith("Assets/") ? assetPath.Substring(7) : assetPath;
            string file = Path.Combine(RootFolder, rel);
            if (!File.Exists(file)) { return null; }
            Object obj = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
            return type.IsInstanceOfType(obj) ? obj : null;
        }
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object { return (T)LoadAssetAtPath(assetPath, typeof(T)); }

        public static AsyncOperation UnloadUnusedAssets()
        {
            List<string> dead = new List<string>();
            foreach (KeyValuePair<string, Object> p in s_cache) { if (!p.Value) { dead.Add(p.Key); } }
            foreach (string k in dead) { s_cache.Remove(k); }
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            List<string> keys = new List<string>();
            foreach (KeyValuePair<string, Object> p in s_cache) { if (ReferenceEquals(p.Value, assetToUnload)) { keys.Add(p.Key); } }
            foreach (string k in keys) { s_cache.Remove(k); }
        }
    }

    public partial class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(string.Empty, new byte[0]) { }
        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            _bytes = bytes;
        }

        public byte[] bytes { get { return _bytes; } }
        /// <summary>The bytes as UTF-8, without a byte order mark.</summary>
        public string text
        {
            get
            {
                int skip = _bytes.Length >= 3 && _bytes[0] == 0xEF && _bytes[1] == 0xBB && _bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(_bytes, skip, _bytes.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    /// <summary>A set of named assets; built from the assets given to it (bundle files are not read).</summary>
    public partial class AssetBundle : Object
    {
        private readonly List<Object> _assets = new List<Object>();

        public AssetBundle() { }
        public AssetBundle(IEnumerable<Object> assets) { _assets.AddRange(assets); }

        public Object mainAsset { get { return _assets.Count > 0 ? _assets[0] : null; } }
        public bool Contains(string name) { return _assets.Exists(a => a.name == name); }
        public Object Load(string name) { return Load(name, typeof(Object)); }
        public Object Load(string name, Type type) { return _assets.Find(a => a.name == name && type.IsInstanceOfType(a)); }
        public Object[] LoadAll() { return _assets.ToArray(); }
        public Object[] LoadAll(Type type) { return _assets.FindAll(a => type.IsInstanceOfType(a)).ToArray(); }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) { foreach (Object a in _assets) { a._destroyed = true; } }
            _assets.Clear();
            _destroyed = true;
        }
    }
}
