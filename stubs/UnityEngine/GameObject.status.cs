// Stand-in for UnityEngine.GameObject.AddComponent(string) (the Unity engine is not here): Unity 4
// adds the script whose class has that name; here the name is looked up among the loaded
// assemblies' component classes.
using System;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class GameObject
    {
        public Component AddComponent(string className)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t != null && t.Name == className && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        return AddComponent(t);
                    }
                }
            }
            Debug.LogError("AddComponent: script '" + className + "' not found");
            return null;
        }
    }
}
