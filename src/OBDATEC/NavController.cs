using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// Moves an actor's object toward a destination: the speeds and switches callers set, and the
    /// destination the movement heads for.
    /// </summary>
    public abstract class NavController : MonoBehaviour
    {
        public float Speed;
        public float MaxSpeed;
        /// <summary>
        /// Degrees per second the object turns toward where it walks; 0 stops turning.
        /// </summary>
        public float AngularSpeed = 360f;
        public float StoppingDistance;
        public bool IsUpdatePosition = true;
        public bool IsUpdateRotation = true;

        public Vector3 Destination { get; set; }

        /// <summary>
        /// True once the controller has a destination to work with.
        /// </summary>
        public bool IsSetup { get; protected set; }

        /// <summary>
        /// The speed the controller wants now: MaxSpeed while the destination is farther than
        /// StoppingDistance, else 0. It does not follow Speed, which callers set from it (and
        /// set to 0 when a walk ends).
        /// </summary>
        public float DesiredSpeed
        {
            get
            {
                if (!IsSetup)
                    return 0f;
                Vector3 offset = Destination - transform.position;
                offset.y = 0f;
                return offset.magnitude > StoppingDistance ? MaxSpeed : 0f;
            }
        }

        public abstract void SetDestination(Vector3 destination);

        /// <summary>
        /// Puts the object at the position at once and stops there.
        /// </summary>
        public abstract void ForceDestination(Vector3 position);
    }
}
