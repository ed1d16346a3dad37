// Stand-in for UnityEngine.Object (the Unity engine is not here): names, destruction with Unity's
// "destroyed compares equal to null", Instantiate, DontDestroyOnLoad and the Find* searches.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Object
    {
        private static int s_nextId = 1;
        private readonly int _id = s_nextId++;
        private string _name = string.Empty;
        internal bool _destroyed;

        public string name
        {
            get { return GetName(); }
            set { SetName(value); }
        }

        internal virtual string GetName() { return _name; }
        internal virtual void SetName(string value) { _name = value; }

        public int GetInstanceID() { return _id; }

        private static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) { return an && bn; }
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object ? this == (Object)other : (other == null && IsNull(this)); }
        public override int GetHashCode() { return _id; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) { return; }
            FrameLoop.ScheduleDestroy(obj, Time.time + t);
        }
        public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored and every object goes to FrameLoop.DestroyNow, unlike
        /// Unity, which refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) { return; }
            FrameLoop.DestroyNow(obj);
        }

        /// <summary>Marks the root of the object's hierarchy to survive Application.LoadLevel.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) { go = ((Component)target).gameObject; }
            if (go != null) { go.transform.root.gameObject._dontDestroyOnLoad = true; }
        }

        public static Object Instantiate(Object original)
        {
            if (IsNull(original)) { throw new ArgumentException("The Object you want to instantiate is null."); }
            GameObject go = original as GameObject;
            if (go != null) { return GameObject.CloneHierarchy(go, null); }
            Component c = original as Component;
            if (c != null)
            {
                GameObject copy = GameObject.CloneHierarchy(c.gameObject, null);
                return copy.GetComponent(c.GetType());
            }
            Object clone = (Object)original.MemberwiseClone();
            clone.SetName(original.name + "(Clone)");
            return clone;
        }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object clone = Instantiate(original);
            Transform t = clone is GameObject ? ((GameObject)clone).transform : clone is Component ? ((Component)clone).transform : null;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        /// <summary>Active objects (and enabled-or-not components on active objects) of the type.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.s_all.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) { continue; }
                // A GameObject that matches the type is added and its components are then skipped.
                // So for a type such as Object this returns only GameObjects, unlike Unity, which
                // also returns their components.
                if (type.IsInstanceOfType(go)) { found.Add(go); continue; }
                foreach (Component c in go._components)
                {
                    if (!c._destroyed && type.IsInstanceOfType(c)) { found.Add(c); }
                }
            }
            return found.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
    }

    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
}
