// Stand-in for UnityEngine's AndroidJavaObject and AndroidJavaClass (the Unity engine is not here):
// Java classes exist only on an Android device, so making one fails as it does off Android.
using System;

namespace UnityEngine
{
    public partial class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new NotSupportedException("Java class " + className + " is only available on Android.");
        }

        public void Call(string methodName, params object[] args) { }

        public T Call<T>(string methodName, params object[] args) { return default(T); }

        public void CallStatic(string methodName, params object[] args) { }

        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }

        public T GetStatic<T>(string fieldName) { return default(T); }

        public void Dispose() { }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
