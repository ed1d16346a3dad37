/*
 * Base for steps that switch themselves on or off according to a progress ID.
 */
using UnityEngine;

namespace OBDATEC
{
    public abstract class BaseStep : MonoBehaviour
    {
        public abstract void SelfTurnOn();

        public abstract void SelfTurnOff();

        private int _eventID;

        public int EventID
        {
            get { return _eventID; }
            set { _eventID = value; }
        }

        public virtual void OnTriggerEvent(int progressID)
        {
            // Any ID other than EventID turns the step off; a matching ID turns it on.
            if (progressID != EventID)
            {
                SelfTurnOff();
                return;
            }
            SelfTurnOn();
        }
    }
}
