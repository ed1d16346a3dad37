// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (the Unity engine is not here):
// a part of a GameObject, forwarding the searches and messages to it; Behaviour adds "enabled".
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject == null ? null : _gameObject.transform; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }
        internal override string GetName() { return _gameObject == null ? string.Empty : _gameObject.name; }
        internal override void SetName(string value) { if (_gameObject != null) { _gameObject.name = value; } }

        /// <summary>A new instance of the component, as Unity's Instantiate makes it: the fields the engine
        /// serializes are copied, the others keep the values a new instance has. The stand-ins' own fields
        /// (this assembly's) stand for the engine's serialized state and are all copied.</summary>
        internal virtual Component CloneFor(GameObject owner)
        {
            Component c = (Component)Activator.CreateInstance(GetType(), true);
            for (Type t = GetType(); t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t.Assembly == typeof(Component).Assembly || IsSerialized(f)) { f.SetValue(c, f.GetValue(this)); }
                }
            }
            c._gameObject = owner;
            return c;
        }

        private static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized && !f.IsDefined(typeof(NonSerialized), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, true);
        }

        private static bool IsSerializable(Type type, bool allowList)
        {
            if (type.IsArray) { return allowList && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType(), false); }
            if (type.IsGenericType)
            {
                return allowList && type.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(type.GetGenericArguments()[0], false);
            }
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type == typeof(object)) { return false; }
            // Any type declared in this assembly counts as serializable here, with or without
            // [Serializable]; Unity serializes a field of a plain class or struct only if that
            // type is marked [Serializable].
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
                || type.Assembly == typeof(Component).Assembly || type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>
        /// This compares the strings only, so a tag that is not defined gives false here, whereas
        /// Unity raises an error for an undefined tag.
        /// </summary>
        public bool CompareTag(string t) { return _gameObject.tag == t; }
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public void GetComponents<T>(List<T> results) { _gameObject.GetComponents(results); }
        public Component GetComponentInChildren(Type type) { return _gameObject.GetComponentInChildren(type); }
        public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(type, includeInactive); }
        public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { _gameObject.GetComponentsInChildren(includeInactive, results); }
        public Component GetComponentInParent(Type type) { return _gameObject.GetComponentInParent(type); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { _gameObject.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName) { _gameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object parameter) { _gameObject.BroadcastMessage(methodName, parameter); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { _gameObject.BroadcastMessage(methodName, parameter, options); }
    }

    public partial class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) { return; }
                _enabled = value;
                FrameLoop.EnabledChanged(this);
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && _gameObject != null && _gameObject.activeInHierarchy; } }
    }
}
