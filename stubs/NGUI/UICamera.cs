// Stand-in for NGUI's UICamera, UIRoot and UIAnchor. No input is read: the static event state keeps what
// is set on it, and a raycast into the UI finds nothing.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera;
    public static Vector2 lastTouchPosition = Vector2.zero;
    public static GameObject hoveredObject;
    public static RaycastHit lastHit;

    public LayerMask eventReceiverMask = -1;
    public bool allowMultiTouch = true;

    public static UICamera eventHandler
    {
        get { return FindObjectOfType<UICamera>(); }
    }

    public static Camera mainCamera
    {
        get
        {
            UICamera handler = eventHandler;
            return handler != null ? handler.cachedCamera : null;
        }
    }

    public Camera cachedCamera
    {
        get { return GetComponent<Camera>(); }
    }

    public static bool Raycast(Vector3 inPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        return false;
    }
}

public class UIRoot : MonoBehaviour
{
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    public int activeHeight
    {
        get { return Mathf.Clamp(manualHeight, minimumHeight, maximumHeight); }
    }
}

public class UIAnchor : MonoBehaviour
{
    public enum Side
    {
        BottomLeft,
        Left,
        TopLeft,
        Top,
        TopRight,
        Right,
        BottomRight,
        Bottom,
        Center,
    }

    public Camera uiCamera;
    public GameObject container;
    public Side side = Side.Center;
}
