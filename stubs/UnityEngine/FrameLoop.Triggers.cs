// Stand-in for the trigger messages of Unity's physics step (the Unity engine is not here). Each
// frame, before Update, every active, enabled trigger collider is tested against the other active,
// enabled colliders where one of the two has a Rigidbody on its object or a parent, by their world
// boxes (a sphere as a sphere). Both objects get OnTriggerEnter on the first frame of a touch,
// OnTriggerStay on the frames after it and OnTriggerExit when it ends, with the other collider. As
// in Unity, a collider disabled, deactivated or destroyed while touching sends no OnTriggerExit.
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class FrameLoop
    {
        // The (trigger, other) pairs that touched in the last step.
        private static HashSet<KeyValuePair<Collider, Collider>> s_touching = new HashSet<KeyValuePair<Collider, Collider>>();
        // The colliders and Rigidbodies added since the reset (those destroyed or made part of a prefab drop out).
        private static readonly List<Component> s_physics = new List<Component>();

        internal static void PhysicsAdded(Component c)
        {
            if (c is Collider || c is Rigidbody) { s_physics.Add(c); }
        }

        private static void RunTriggers()
        {
            s_physics.RemoveAll(c => c._destroyed || c.gameObject._isAsset);
            List<Collider> colliders = new List<Collider>();
            List<Collider> triggers = new List<Collider>();
            // The colliders moved by a body: on a Rigidbody's object or under it.
            HashSet<Collider> moved = new HashSet<Collider>();
            foreach (Component c in s_physics)
            {
                Collider collider = c as Collider;
                if (collider == null) { CollidersUnder(c.gameObject, moved); continue; }
                colliders.Add(collider);
                if (collider.isTrigger) { triggers.Add(collider); }
            }
            HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider trigger in triggers)
            {
                if (!Live(trigger)) { continue; }
                // A trigger on a body meets every collider; one without, only the colliders on bodies.
                foreach (Collider other in moved.Contains(trigger) ? colliders : (IEnumerable<Collider>)moved)
                {
                    if (other.gameObject == trigger.gameObject || !Live(other)) { continue; }
                    if (other.isTrigger && touching.Contains(new KeyValuePair<Collider, Collider>(other, trigger))) { continue; }
                    if (Touch(trigger, other)) { touching.Add(new KeyValuePair<Collider, Collider>(trigger, other)); }
                }
            }
            HashSet<KeyValuePair<Collider, Collider>> before = s_touching;
            s_touching = touching;
            foreach (KeyValuePair<Collider, Collider> pair in before)
            {
                if (!touching.Contains(pair) && Live(pair.Key) && Live(pair.Value)) { SendTrigger("OnTriggerExit", pair); }
            }
            foreach (KeyValuePair<Collider, Collider> pair in touching)
            {
                SendTrigger(before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter", pair);
            }
        }

        private static void CollidersUnder(GameObject go, HashSet<Collider> found)
        {
            foreach (Component c in go._components) { if (c is Collider) { found.Add((Collider)c); } }
            foreach (Transform child in go.transform._children) { CollidersUnder(child.gameObject, found); }
        }

        private static bool Live(Collider c)
        {
            return !c._destroyed && c.enabled && c.gameObject.activeInHierarchy;
        }

        // Whether the two world boxes meet; a sphere is met where the other's box comes within its radius.
        private static bool Touch(Collider a, Collider b)
        {
            SphereCollider sphere = a as SphereCollider ?? b as SphereCollider;
            Bounds box = (sphere == a ? b : a).bounds;
            if (sphere != null)
            {
                Bounds ball = sphere.bounds;
                Vector3 c = ball.center;
                Vector3 near = new Vector3(Mathf.Clamp(c.x, box.min.x, box.max.x), Mathf.Clamp(c.y, box.min.y, box.max.y), Mathf.Clamp(c.z, box.min.z, box.max.z));
                return (near - c).sqrMagnitude <= ball.extents.x * ball.extents.x;
            }
            Bounds other = b.bounds;
            return box.min.x <= other.max.x && other.min.x <= box.max.x && box.min.y <= other.max.y && other.min.y <= box.max.y
                && box.min.z <= other.max.z && other.min.z <= box.max.z;
        }

        private static void SendTrigger(string message, KeyValuePair<Collider, Collider> pair)
        {
            if (Live(pair.Key)) { pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver); }
            if (Live(pair.Value)) { pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver); }
        }
    }
}
