/*
 * Carries object-interaction events from the code that detects them to the code that reacts: a
 * clicked GameObject, a move-to-target request with its threshold, and two clear requests without
 * parameters. Each public trigger method forwards its argument unchanged to the handlers added
 * through the matching Add method. It does nothing when no handler is registered.
 */
using UnityEngine;
using System;

namespace Zenlebex.Framework
{
    public class BaseClickObjectMeditaor : IClickObjectMeditaor
    {
        /// <summary>
        /// Every channel is a multicast delegate: handlers run in the order they were added, and a
        /// handler added twice runs twice.
        /// </summary>
        private Action<GameObject> _clickObjectEvent;
        private Action<float> _moveToTargetEvent;
        private Action _removeClickObjectEvent;
        private Action _removeFaceObjectEvent;

        #region IClickObjectMeditaor implementation

        public void AddClickObjectEvent(Action<GameObject> action)
        {
            _clickObjectEvent += action;
        }

        public void AddMoveToTargetEvent(Action<float> action)
        {
            _moveToTargetEvent += action;
        }

        public void AddRemoveClickObjectEvent(Action action)
        {
            _removeClickObjectEvent += action;
        }

        public void AddRemoveFaceObjectEvent(Action action)
        {
            _removeFaceObjectEvent += action;
        }

        public void RemoveClickObjectEvent(Action<GameObject> action)
        {
            _clickObjectEvent -= action;
        }

        public void RemoveMoveToTargetEvent(Action<float> action)
        {
            _moveToTargetEvent -= action;
        }

        public void RemoveRemoveClickObjectEvent(Action action)
        {
            _removeClickObjectEvent -= action;
        }

        public void RemoveRemoveFaceObjectEvent(Action action)
        {
            _removeFaceObjectEvent -= action;
        }

        public void ClickObject(GameObject obj)
        {
            if (_clickObjectEvent != null)
            {
                _clickObjectEvent(obj);
            }
        }

        /// <summary>
        /// The threshold is passed on untouched, so any range check or meaning belongs to the
        /// subscribers.
        /// </summary>
        public void MoveToTarget(float moveThreshold)
        {
            if (_moveToTargetEvent != null)
            {
                _moveToTargetEvent(moveThreshold);
            }
        }

        /// <summary>
        /// Only sends the request; this class keeps no record of the clicked object that is to be
        /// cleared.
        /// </summary>
        public void RemoveClickObject()
        {
            if (_removeClickObjectEvent != null)
            {
                _removeClickObjectEvent();
            }
        }

        public void RemoveFaceObject()
        {
            if (_removeFaceObjectEvent != null)
            {
                _removeFaceObjectEvent();
            }
        }

        #endregion
    }
}
