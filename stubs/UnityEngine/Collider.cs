// Stand-in for UnityEngine.Collider and the GameObject/Component "collider" shortcut (the Unity
// engine is not here): keeps its settings; there is no physics.
namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public sealed partial class GameObject
    {
        public Collider collider { get { return GetComponent<Collider>(); } }
    }

    public partial class Component
    {
        public Collider collider { get { return GetComponent<Collider>(); } }
    }
}
