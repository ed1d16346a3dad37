// Stand-in for the Unity 4 shortcut properties (collider, renderer, camera) on UnityEngine.Component
// and UnityEngine.GameObject (the Unity engine is not here): each finds that component on the object.
namespace UnityEngine
{
    public partial class Component
    {
        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }
    }

    public partial class GameObject
    {
        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }
    }
}
