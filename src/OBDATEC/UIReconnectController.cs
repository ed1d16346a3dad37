/*
 * Removes a UI object when the login controller reports a reconnect. In DestroyInstance mode,
 * Start subscribes DestroySelf to that event and OnDestroy unsubscribes it.
 */
namespace OBDATEC
{
    public class UIReconnectController : UnityEngine.MonoBehaviour
    {
        public enum Type
        {
            DestroyInstance,
        }

        // 控制类型
        public Type ControlType;

        #region Mono

        // Use this for initialization
        private void Start()
        {
            switch (ControlType)
            {
                case Type.DestroyInstance:
                    global::LoginController.Instance.OnReconnectedEvent += DestroySelf;
                    break;
            }
        }

        private void OnDestroy()
        {
            switch (ControlType)
            {
                case Type.DestroyInstance:
                    // Unsubscribing stops the singleton's event from calling back into a destroyed
                    // object.
                    global::LoginController.Instance.OnReconnectedEvent -= DestroySelf;
                    break;
            }
        }

        #endregion

        private void DestroySelf()
        {
            // Destroy only takes effect at the end of the frame, so deactivating first hides the
            // object immediately.
            gameObject.SetActive(false);
            UnityEngine.Object.Destroy(gameObject);
        }
    }
}
