// Stand-in for UnityEngine.AndroidJavaObject/AndroidJavaClass (the Unity engine is not here): the
// Java bridge of Android builds. This process is no Android device, so every call to Java fails
// with AndroidJavaException, as Unity's bridge does off Android.
using System;

namespace UnityEngine
{
    public partial class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public partial class AndroidJavaObject : IDisposable
    {
        protected readonly string _className;

        public AndroidJavaObject(string className, params object[] args) { _className = className; }

        protected Exception NoJava(string member)
        {
            return new AndroidJavaException("Java is not available on this platform (" + _className + "." + member + ")");
        }

        public void Call(string methodName, params object[] args) { throw NoJava(methodName); }
        public T Call<T>(string methodName, params object[] args) { throw NoJava(methodName); }
        public void CallStatic(string methodName, params object[] args) { throw NoJava(methodName); }
        public T CallStatic<T>(string methodName, params object[] args) { throw NoJava(methodName); }
        public T Get<T>(string fieldName) { throw NoJava(fieldName); }
        public T GetStatic<T>(string fieldName) { throw NoJava(fieldName); }
        public void Dispose() { }
    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
