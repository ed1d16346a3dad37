using UnityEngine;
using Zenlebex.Framework;

namespace OBDATEC
{
    /// <summary>
    /// The own player's character controller: the joystick's (or the keyboard's) offset walks the
    /// player the way the camera looks, by asking the server for a target a step ahead; let go, the
    /// player stops where it stands.
    /// </summary>
    public class MainPlayerCharacterController : BaseCharacterController
    {
        private void Start()
        {
            Init();
        }

        private void OnDestroy()
        {
            Release();
        }

        protected override void OnUpdateOffset(Vector2 offset)
        {
            MainPlayerInfoComponent player = GetComponent<MainPlayerInfoComponent>();
            if (player == null || player.Info == null || !player.MovingStateActive)
                return;
            Transform view = Camera.main != null ? Camera.main.transform : transform;
            Vector3 forward = view.forward;
            forward.y = 0f;
            Vector3 right = view.right;
            right.y = 0f;
            Vector3 way = forward.normalized * offset.y + right.normalized * offset.x;
            Vector3 target = transform.position + way;
            player.Info.SendRPCUpdateTargetPosition(transform.position, target, way == Vector3.zero ? transform.forward : way);
        }

        protected override void OnUpdatePressed(bool isPressed)
        {
        }

        protected override void OnClicjObject(GameObject target)
        {
        }

        protected override void OnMoveToTarget(float moveThreshold)
        {
        }

        protected override void OnRemoveClickObject()
        {
        }
    }
}
