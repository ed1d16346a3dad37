/*
 * Switches a set of UI objects on or off as one group and reports when all of them have finished.
 * TurnOn gives each non-null object the manager and this group, subscribes to its ready event and
 * starts its tween. Each ready call adds to a counter. The last one runs TurnOnFinished or
 * TurnOffFinished, which notify the callback lists and then raise OnGroupReady for the manager.
 */
using Zenlebex.Framework.Logging;
using UnityEngine;

namespace OBDATEC
{
    public class UIGroup : MonoBehaviour
    {
        public string GroupName = "New Group";
        [HideInInspector]
        public UIGroupManager Manager;

        public UIObject[] UIObjects;
        public UIObject[] NeedTweenerForwardCallbackObjects;
        public UIObject[] NeedTweenerReverseCallbackObjects;

        public delegate void OnGroupReadyHandler(UIGroup uiGroup);
        public OnGroupReadyHandler OnGroupReady = __ => { };

        private bool _turnOn;
        private int _objReadyCount = 0;
        private int _objCount = 0;

        public void TurnOn(bool turnOn = true)
        {
            // Asking for the current state again does nothing, so objects are never turned twice
            // in the same direction.
            if(turnOn != _turnOn)
            {
                _turnOn = turnOn;
                // Non-null objects are counted before any is turned, because an object without a
                // tweener reports ready during Turn itself. For example, 3 filled slots out of 4
                // gives a target of 3.
                _objCount = 0;
                for(int i = 0; i < UIObjects.Length; ++i)
                {
                    if(UIObjects[i] != null)
                    {
                        _objCount++;
                    }
                }
                for(int i = 0; i < UIObjects.Length; ++i)
                {
                    if(UIObjects[i] != null)
                    {
                        UIObjects[i].Manager = Manager;
                        // Subscribing before Turn matters for the same reason. The handler removes
                        // itself once that object reports.
                        UIObjects[i].OnObjectReady += OnObjectReady;
                        UIObjects[i].ContainerGroup = this;
                        UIObjects[i].Turn(_turnOn);
                    }
                }
            }
        }

        public virtual void TurnOnFinished()
        {
            for (int i = 0; i < NeedTweenerForwardCallbackObjects.Length; ++i) 
            {
                NeedTweenerForwardCallbackObjects[i].OnTweenerForwardFinished();
            }
            OnGroupReady(this);
        }

        public virtual void TurnOffFinished()
        {
            for (int i = 0; i < NeedTweenerReverseCallbackObjects.Length; ++i) 
            {
                NeedTweenerReverseCallbackObjects[i].OnTweenerReverseFinished();
            }
            OnGroupReady(this);
        }

        private void OnObjectReady(UIObject uiObj)
        {
            _objReadyCount++;
            uiObj.OnObjectReady -= OnObjectReady;
            // If no objects are non-null, no report ever arrives, so neither finish method runs.
            if (_objReadyCount >= _objCount) 
            {
                if (_turnOn) 
                {
                    TurnOnFinished();
                } 
                else 
                {
                    TurnOffFinished();
                }
                // The counter is reset only after completion, so the next transition counts from
                // zero.
                _objReadyCount = 0;
            }
        }
	
    }
}
