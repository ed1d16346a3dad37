// Stand-in for UnityEngine's Physics, RaycastHit, Rigidbody, NavMesh and NavMeshHit (the Unity engine
// is not here). There is no physics world, so casts hit nothing. There is no navigation mesh either:
// the ground is taken as walkable everywhere, so a sample finds the point it was given.
namespace UnityEngine
{
    public static partial class Physics
    {
        public const int AllLayers = -1;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return false;
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public partial struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
    }

    public partial class Rigidbody : Component
    {
        public Quaternion rotation = Quaternion.identity;

        public void MoveRotation(Quaternion rot)
        {
            rotation = rot;
            transform.rotation = rot;
        }
    }

    public static partial class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            hit.position = sourcePosition;
            hit.hit = true;
            return true;
        }
    }

    public partial struct NavMeshHit
    {
        public Vector3 position;
        public bool hit;
    }
}
