/*
 * Walks the object straight toward Destination on the horizontal plane at up to Speed units per
 * second, turning it toward that heading at up to AngularSpeed degrees per second. SetDestination
 * arms Update through IsSetup; ForceDestination first puts the object at the spot, so it rests
 * there.
 */
using UnityEngine;

namespace OBDATEC
{
    /// <summary>
    /// Walks the object in a straight line to its destination at Speed each frame, turning toward
    /// the way it walks at AngularSpeed.
    /// </summary>
    public class BaseNavController : NavController
    {
        public override void SetDestination(Vector3 destination)
        {
            Destination = destination;
            IsSetup = true;
        }

        public override void ForceDestination(Vector3 position)
        {
            transform.position = position;
            SetDestination(position);
        }

        protected virtual void Update()
        {
            if (!IsSetup)
                return;
            Vector3 offset = Destination - transform.position;
            offset.y = 0f;
            float distance = offset.magnitude;
            // The zero check keeps a zero offset out of LookRotation and the division below when
            // StoppingDistance is negative.
            if (distance <= StoppingDistance || distance == 0f)
                return;

            if (IsUpdateRotation && AngularSpeed > 0f)
            {
                Quaternion look = Quaternion.LookRotation(offset);
                transform.rotation = Quaternion.RotateTowards(transform.rotation, look, AngularSpeed * Time.deltaTime);
            }
            if (IsUpdatePosition)
            {
                // Capping at distance stops overshoot: Speed 5 over 0.1 s gives a step of 0.5, yet
                // only 0.3 is walked when 0.3 remains.
                float step = Mathf.Min(Speed * Time.deltaTime, distance);
                transform.position = transform.position + offset / distance * step;
            }
        }
    }
}
