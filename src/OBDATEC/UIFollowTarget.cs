namespace OBDATEC
{
    using UnityEngine;

public class UIFollowTarget : MonoBehaviour
{
    /// <summary>
    /// Target object that this object will be following.
    /// </summary>

    public Transform GameTarget;

    /// <summary>
    /// Game camera that is used to calculate the screen position of the target.
    /// </summary>

    public Camera GameCamera;

    /// <summary>
    /// UI camera used to display the object. If left empty, the camera under
    /// this object's layer will be used.
    /// </summary>

    public Camera UiCamera;

    /// <summary>
    /// Whether child objects will be disabled while the game object is offscreen.
    /// </summary>

    public bool DisableIfInvisible = true;

    /// <summary>
    /// The offset will be added to the position of the target object
    /// </summary>
    public Vector3 FollowOffset = Vector3.up;
    /// <summary>
    /// Added in UI space after projection, so the shift is the same at any distance from the
    /// camera.
    /// </summary>
    public Vector3 FollowOffset2D = Vector3.zero;

    Transform mTrans;

    /// <summary>
    /// Whether the target object is currently visible on the screen.
    /// </summary>

    public bool IsVisible { get; private set; }

    /// <summary>
    /// Event notification that can be overwritten in derived classes.
    /// </summary>

    protected virtual void OnLateUpdate(bool isVisible) { }

    /// <summary>
    /// Set the visibility of this object, marking its state dirty in the process.
    /// </summary>

    void SetVisible(bool visible)
    {
        IsVisible = visible;
        for (int i = 0, imax = mTrans.childCount; i < imax; ++i)
        {
            NGUITools.SetActive(mTrans.GetChild(i).gameObject, visible);
        }
    }

    /// <summary>
    /// Cache the transform.
    /// </summary>

    void Awake()
    {
        mTrans = transform;
    }

    /// <summary>
    /// Find the UI camera we'll be using for calculations.
    /// </summary>

    void Start()
    {
        if (GameTarget)
        {
            // The UI camera is only looked up at Start, and only when a target is already set.
            // Otherwise the component disables itself.
            if (!UiCamera) UiCamera = NGUITools.FindCameraForLayer(gameObject.layer);

            // Start with children disabled
            SetVisible(false);
        }
        else enabled = false;
    }

    /// <summary>
    /// Update the position of the object every LateUpdate().
    /// </summary>

    void LateUpdate()
    {
        // Unlike UiCamera, GameCamera is never looked up here. Without it, nothing moves.
        if (!GameTarget || !GameCamera) return;

        // Ignore items behind the camera
        Vector3 pos = GameCamera.WorldToViewportPoint(GameTarget.position + FollowOffset);
        // Visible only when strictly inside the viewport and in front of the camera. An
        // orthographic camera skips the depth check.
        bool isVisible = (GameCamera.isOrthoGraphic || pos.z > 0f) && (pos.x > 0f && pos.x < 1f && pos.y > 0f && pos.y < 1f);

        if (IsVisible != isVisible)
        {
            // With DisableIfInvisible off, children are still activated on becoming visible but
            // are never deactivated.
            if (DisableIfInvisible || isVisible) SetVisible(isVisible);
            else IsVisible = isVisible;
        }

        if (isVisible)
        {
            // Update the position of the game object
            transform.position = UiCamera.ViewportToWorldPoint(pos) + FollowOffset2D;

            // Remove the bad z value, need NGUI HUDText's popup animation to follow the object.
            pos = mTrans.localPosition;
            pos.z = 0f;
            mTrans.localPosition = pos;
        }

        // Derived classes can act based off of the visibility state
        OnLateUpdate(isVisible);
    }
}
}
