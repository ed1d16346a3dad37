// Stand-in for UnityEngine's Collider, BoxCollider, SphereCollider, CapsuleCollider and Bounds (the
// Unity engine is not here): colliders keep their shape and flags; the frame loop meets triggers by their
// world boxes (FrameLoop.Triggers.cs).
namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        protected virtual Vector3 LocalCenter { get { return Vector3.zero; } }

        protected virtual Vector3 LocalSize { get { return Vector3.zero; } }

        // The collider's box in world space (the transform's scale applied, rotation ignored).
        public Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 size = LocalSize;
                return new Bounds(transform.TransformPoint(LocalCenter), new Vector3(size.x * s.x, size.y * s.y, size.z * s.z));
            }
        }
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        protected override Vector3 LocalCenter { get { return center; } }

        protected override Vector3 LocalSize { get { return size; } }
    }

    public partial class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        protected override Vector3 LocalCenter { get { return center; } }

        /// <summary>
        /// Under uneven scale, bounds scales each axis on its own and the sphere becomes a box,
        /// while Unity sizes a sphere by its largest scale axis.
        /// </summary>
        protected override Vector3 LocalSize { get { return Vector3.one * (radius * 2f); } }
    }

    public partial class CapsuleCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;
        public float height = 2f;

        protected override Vector3 LocalCenter { get { return center; } }

        /// <summary>
        /// The capsule always stands along local Y, while Unity's can also lie along X or Z by its
        /// direction.
        /// </summary>
        protected override Vector3 LocalSize { get { return new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f); } }
    }

    public partial struct Bounds
    {
        public Vector3 center;
        public Vector3 size;

        public Bounds(Vector3 center, Vector3 size)
        {
            this.center = center;
            this.size = size;
        }

        public Vector3 extents
        {
            get { return size * 0.5f; }
        }

        public Vector3 min
        {
            get { return center - extents; }
        }

        public Vector3 max
        {
            get { return center + extents; }
        }

        public bool Contains(Vector3 point)
        {
            Vector3 lo = min;
            Vector3 hi = max;
            return point.x >= lo.x && point.x <= hi.x && point.y >= lo.y && point.y <= hi.y && point.z >= lo.z && point.z <= hi.z;
        }
    }
}
