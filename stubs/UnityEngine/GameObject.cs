// Stand-in for UnityEngine.GameObject (the Unity engine is not here): a named object holding a
// Transform and components, with activation, component searches, Find and SendMessage by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        /// <summary>Every live GameObject, in creation order (the "scene").</summary>
        internal static readonly List<GameObject> s_all = new List<GameObject>();

        internal readonly List<Component> _components = new List<Component>();
        private Transform _transform;
        private bool _activeSelf = true;
        internal bool _dontDestroyOnLoad;
        /// <summary>Being destroyed: inactive from then on, as the engine deactivates it before OnDestroy.</summary>
        internal bool _unloading;
        public int layer;
        public string tag = "Untagged";
        public HideFlags hideFlags;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            s_all.Add(this);
            foreach (Type t in components) { AddComponent(t); }
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!_activeSelf || _unloading) { return false; }
                Transform p = _transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (value == _activeSelf) { return; }
            bool wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy) { FrameLoop.HierarchyActivityChanged(this, !wasActive); }
        }
        [Obsolete] public void SetActiveRecursively(bool state)
        {
            foreach (Transform t in _transform.GetComponentsInChildren<Transform>(true)) { t.gameObject.SetActive(state); }
        }

        public bool CompareTag(string t) { return tag == t; }

        // ---- components ----
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            foreach (object a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                RequireComponent rc = (RequireComponent)a;
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && GetComponent(req) == null) { AddComponent(req); }
                }
            }
            FrameLoop.ComponentAdded(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c)) { return c; }
            }
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && c.GetType().Name == type) { return c; }
            }
            return null;
        }
        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c)) { list.Add(c); }
            }
            return list.ToArray();
        }
        public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(this, type, includeInactive, list);
            return list.ToArray();
        }
        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
        private static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !go.activeInHierarchy) { return; }
            list.AddRange(go.GetComponents(type));
            foreach (Transform child in go._transform._children.ToArray()) { CollectInChildren(child.gameObject, type, includeInactive, list); }
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInParent(Type type)
        {
            // Inactive GameObjects in the parent chain are searched too. Unity's
            // GetComponentInParent(Type) skips inactive GameObjects.
            for (Transform t = _transform; t != null; t = t.parent)
            {
                Component c = t.gameObject.GetComponent(type);
                if (c != null) { return c; }
            }
            return null;
        }
        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            List<T> list = new List<T>();
            // The includeInactive argument is ignored, so components on inactive parents are
            // always included. Unity leaves inactive GameObjects out unless includeInactive is
            // true.
            for (Transform t = _transform; t != null; t = t.parent) { list.AddRange(t.gameObject.GetComponents<T>()); }
            return list.ToArray();
        }

        // ---- messages ----
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in _components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb._destroyed && FrameLoop.Invoke(mb, methodName, value, true)) { received = true; }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored and each object is sent DontRequireReceiver, so no
            // error is logged when nothing in the chain receives the message. Unity logs that
            // error under RequireReceiver.
            for (Transform t = _transform; t != null; t = t.parent) { t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver); }
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!activeInHierarchy) { return; }
            // The options argument never reaches any receiver here, so a broadcast that nothing
            // receives logs nothing. Unity logs an error in that case under RequireReceiver.
            SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            foreach (Transform child in _transform._children.ToArray())
            {
                child.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            }
        }

        // ---- finding ----
        /// <summary>Finds an active GameObject by name, or by a path such as "UI Root/Camera".</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) { return null; }
            string trimmed = name.TrimStart('/');
            int slash = trimmed.IndexOf('/');
            foreach (GameObject go in s_all.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy) { continue; }
                if (slash < 0)
                {
                    if (go.name == name) { return go; }
                }
                else if (go.transform.parent == null && go.name == trimmed.Substring(0, slash))
                {
                    Transform t = go.transform.Find(trimmed.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) { return t.gameObject; }
                }
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        /// <summary>
        /// A tag that is not defined simply gives an empty array in this stub, while Unity throws a
        /// UnityException for it.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return s_all.FindAll(go => !go._destroyed && go.activeInHierarchy && go.tag == tag).ToArray();
        }

        /// <summary>A blank object named after the primitive; the mesh is not modelled.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type) { return new GameObject(type.ToString()); }

        /// <summary>Copies a hierarchy with its components; references inside it point at the copies.</summary>
        internal static GameObject CloneHierarchy(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneObjects(original, parent, map);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Value is Component && !(pair.Value is Transform)) { RemapFields(pair.Value, map); }
            }
            if (copy.activeInHierarchy)
            {
                FrameLoop.HierarchyActivityChanged(copy, true);
                FrameLoop.StartAtLoad(copy);
            }
            return copy;
        }
        private static GameObject CloneObjects(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(original.name);
            copy._activeSelf = false;
            copy.layer = original.layer;
            copy.tag = original.tag;
            map[original] = copy;
            map[original._transform] = copy._transform;
            copy._transform.CopyLocalFrom(original._transform);
            if (parent != null) { copy._transform.SetParentRaw(parent); }
            foreach (Component c in original._components)
            {
                if (c is Transform || c._destroyed) { continue; }
                Component cc = c.CloneFor(copy);
                copy._components.Add(cc);
                FrameLoop.PhysicsAdded(cc);
                map[c] = cc;
            }
            foreach (Transform child in original._transform._children) { CloneObjects(child.gameObject, copy._transform, map); }
            copy._activeSelf = original._activeSelf;
            return copy;
        }
        private static void RemapFields(object target, Dictionary<Object, Object> map)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    Array array = f.GetValue(target) as Array;
                    Type element = array == null ? null : f.FieldType.GetElementType();
                    if (element != null && element.IsClass && element.IsSerializable && !typeof(Object).IsAssignableFrom(element))
                    {
                        // An array of serializable classes: each copy gets its own elements, their object fields remapped.
                        array = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            object item = array.GetValue(i);
                            if (item == null || item is string) { continue; }
                            item = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(item, null);
                            RemapFields(item, map);
                            array.SetValue(item, i);
                        }
                        f.SetValue(target, array);
                        continue;
                    }
                    if (array != null && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        array = (Array)array.Clone();
                        for (int i = 0; i < array.Length; i++)
                        {
                            Object item = array.GetValue(i) as Object;
                            Object mappedItem;
                            if (!ReferenceEquals(item, null) && map.TryGetValue(item, out mappedItem)) { array.SetValue(mappedItem, i); }
                        }
                        f.SetValue(target, array);
                        continue;
                    }
                    List<EventDelegate> delegates = f.GetValue(target) as List<EventDelegate>;
                    if (delegates != null) { f.SetValue(target, delegates.ConvertAll(d => d == null ? null : d.RemapTarget(map))); continue; }
                    System.Collections.IList list = f.GetValue(target) as System.Collections.IList;
                    if (list != null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)
                        && typeof(Object).IsAssignableFrom(f.FieldType.GetGenericArguments()[0]))
                    {
                        list = (System.Collections.IList)Activator.CreateInstance(f.FieldType, list);
                        for (int i = 0; i < list.Count; i++)
                        {
                            Object item = list[i] as Object;
                            Object mappedItem;
                            if (!ReferenceEquals(item, null) && map.TryGetValue(item, out mappedItem)) { list[i] = mappedItem; }
                        }
                        f.SetValue(target, list);
                        continue;
                    }
                    if (!typeof(Object).IsAssignableFrom(f.FieldType)) { continue; }
                    Object v = f.GetValue(target) as Object;
                    Object mapped;
                    if (!ReferenceEquals(v, null) && map.TryGetValue(v, out mapped)) { f.SetValue(target, mapped); }
                }
            }
        }
    }
}

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        internal bool _isAsset;

        /// <summary>A GameObject that is an asset (a prefab), not part of the scene.</summary>
        internal static GameObject CreateAsset(string name)
        {
            GameObject go = new GameObject(name);
            s_all.Remove(go);
            go._isAsset = true;
            return go;
        }
    }
}
