/*
 * Abstract base for character controllers that connects five abstract input handlers to the
 * UserInputManager singleton. Joystick press and offset events come through JoystickMediator, and
 * click, move-to-target and remove-click events come through ClickObject. Subclasses implement the
 * handlers. Init subscribes them and Release unsubscribes the same delegates, so the two calls are
 * meant to be paired over an object's life.
 */
using Zenlebex.Framework.Logging;
using Pathfinding;
using UnityEngine;

namespace Zenlebex.Framework
{
    public abstract class BaseCharacterController : MonoBehaviour
    {
        protected abstract void OnUpdatePressed(bool isPressed);
        protected abstract void OnUpdateOffset(Vector2 offset);
        protected abstract void OnClicjObject(GameObject target);
        protected abstract void OnMoveToTarget(float moveThreshold);
        protected abstract void OnRemoveClickObject();

        public virtual void Init()
        {
            Singleton<UserInputManager>.Instance.JoystickMediator.AddPressedEvent(OnUpdatePressed);
            Singleton<UserInputManager>.Instance.JoystickMediator.AddOffsetEvent(OnUpdateOffset);
            Singleton<UserInputManager>.Instance.ClickObject.AddClickObjectEvent(OnClicjObject);
            Singleton<UserInputManager>.Instance.ClickObject.AddMoveToTargetEvent(OnMoveToTarget);
            Singleton<UserInputManager>.Instance.ClickObject.AddRemoveClickObjectEvent(OnRemoveClickObject);
        }

        public virtual void Release()
        {
            // When no UserInputManager instance exists, Release skips unsubscribing, so it can
            // still be called after the manager is gone.
            if (Singleton<UserInputManager>.IsExistInstance)
            {
                Singleton<UserInputManager>.Instance.JoystickMediator.RemovePressedEvent(OnUpdatePressed);
                Singleton<UserInputManager>.Instance.JoystickMediator.RemoveOffsetEvent(OnUpdateOffset);
                Singleton<UserInputManager>.Instance.ClickObject.RemoveClickObjectEvent(OnClicjObject);
                Singleton<UserInputManager>.Instance.ClickObject.RemoveMoveToTargetEvent(OnMoveToTarget);
                Singleton<UserInputManager>.Instance.ClickObject.RemoveRemoveClickObjectEvent(OnRemoveClickObject);
            }
        }
    }
}
