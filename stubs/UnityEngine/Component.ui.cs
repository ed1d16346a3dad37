// Stand-in for the Unity 4 "rigidbody" shortcut property on UnityEngine.Component (the Unity engine
// is not here): it finds the Rigidbody on the object.
namespace UnityEngine
{
    public partial class Component
    {
        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }
    }
}
