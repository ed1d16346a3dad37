/*
 * Event subscriptions come in Add and Remove pairs, one pair per event, so a listener should keep
 * the handler it adds and pass that same handler to the matching Remove.
 */
using UnityEngine;
using System;

namespace Zenlebex.Framework
{
    /// <summary>
    /// World-object clicks and move-to-target requests, as UserInputManager hands them out.
    /// </summary>
    public interface IClickObjectMeditaor
    {
        void AddClickObjectEvent(Action<GameObject> action);
        /// <summary>
        /// The move-to-target event carries only a float, with no target object or position.
        /// </summary>
        void AddMoveToTargetEvent(Action<float> action);
        void AddRemoveClickObjectEvent(Action action);
        void RemoveClickObjectEvent(Action<GameObject> action);
        void RemoveMoveToTargetEvent(Action<float> action);
        void RemoveRemoveClickObjectEvent(Action action);
        void ClickObject(GameObject obj);
        void RemoveClickObject();
    }
}
