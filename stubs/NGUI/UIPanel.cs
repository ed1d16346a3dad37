// Stand-in for NGUI's UIPanel, UIDrawCall, UIScrollView, SpringPanel and UICenterOnChild: panels keep
// their depth, alpha and clip region; scroll views move their content by moving the transform and the
// clip offset; a spring panel moves it to a target in the frame loop. Nothing is drawn.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None = 0,
        TextureMask = 1,
        SoftClip = 3,
        ConstrainButDontClip = 4,
    }

    public int renderQueue;
}

public class UIPanel : UIRect
{
    public int depth;
    public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
    public Vector2 clipOffset;
    public Vector4 baseClipRegion;
    public Vector2 clipSoftness = new Vector2(4f, 4f);

    [SerializeField]
    private float mAlpha = 1f;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public Vector4 finalClipRegion
    {
        get
        {
            if (clipping == UIDrawCall.Clipping.None)
            {
                return new Vector4(0f, 0f, Screen.width, Screen.height);
            }
            return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w);
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            Vector4 r = finalClipRegion;
            Vector3 p = transform.position;
            float x0 = p.x + r.x - r.z * 0.5f;
            float y0 = p.y + r.y - r.w * 0.5f;
            float x1 = x0 + r.z;
            float y1 = y0 + r.w;
            return new Vector3[]
            {
                new Vector3(x0, y0, p.z),
                new Vector3(x0, y1, p.z),
                new Vector3(x1, y1, p.z),
                new Vector3(x1, y0, p.z),
            };
        }
    }

    // A widget is visible unless the panel clips and the widget lies wholly outside the clip region.
    public bool IsVisible(UIWidget w)
    {
        // Only this panel is tested, and ConstrainButDontClip counts as clipping here. NGUI's
        // IsVisible also tests the parent panels and treats that mode as not clipping.
        if (w == null || clipping == UIDrawCall.Clipping.None)
        {
            return true;
        }
        Vector3[] panel = worldCorners;
        Vector3[] widget = w.worldCorners;
        return widget[2].x >= panel[0].x && widget[0].x <= panel[2].x && widget[2].y >= panel[0].y && widget[0].y <= panel[2].y;
    }
}

public partial class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom,
    }

    public Movement movement = Movement.Horizontal;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;
    public Vector3 currentMomentum = Vector3.zero;

    private UIPanel mPanel;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
            }
            return mPanel;
        }
    }

    public bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; }
    }

    public bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted; }
    }

    public Bounds bounds
    {
        get { return new Bounds(transform.localPosition, Vector3.zero); }
    }

    public virtual void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
        if (panel != null)
        {
            panel.clipOffset = new Vector2(panel.clipOffset.x - relative.x, panel.clipOffset.y - relative.y);
        }
    }

    /// <summary>
    /// Does nothing here. NGUI's sets the scroll bars' values and sizes from the content bounds.
    /// </summary>
    public virtual void UpdateScrollbars(bool recalculateBounds) { }

    /// <summary>
    /// x and y are ignored here, so the content never moves. NGUI's SetDragAmount moves the content
    /// to that relative place within its bounds.
    /// </summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        if (updateScrollbars)
        {
            UpdateScrollbars(false);
        }
    }

    public void ResetPosition()
    {
        currentMomentum = Vector3.zero;
        SetDragAmount(0f, 0f, false);
    }

    public void Press(bool pressed)
    {
        if (pressed)
        {
            currentMomentum = Vector3.zero;
        }
    }

    /// <summary>
    /// Drag and Scroll do nothing here. NGUI's move the content by the pointer's drag and by the
    /// scroll wheel.
    /// </summary>
    public void Drag() { }

    public void Scroll(float delta) { }
}

public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    private void Update()
    {
        if (!enabled)
        {
            return;
        }
        Vector3 before = transform.localPosition;
        Vector3 after = Vector3.Lerp(before, target, Mathf.Clamp01(strength * Time.deltaTime));
        if ((after - target).sqrMagnitude < 0.0001f)
        {
            after = target;
            enabled = false;
        }
        Move(after - before);
        if (!enabled && onFinished != null)
        {
            onFinished();
        }
    }

    private void Move(Vector3 offset)
    {
        UIScrollView view = GetComponent<UIScrollView>();
        if (view != null)
        {
            view.MoveRelative(offset);
        }
        else
        {
            transform.localPosition = transform.localPosition + offset;
        }
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public float springStrength = 8f;

    // Moves the parent scroll view so that the child sits at the centre of its panel.
    public void CenterOn(Transform target)
    {
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (target == null || view == null || view.panel == null)
        {
            return;
        }
        Vector3[] corners = view.panel.worldCorners;
        Vector3 center = (corners[0] + corners[2]) * 0.5f;
        Vector3 offset = center - target.position;
        if (!view.canMoveHorizontally)
        {
            offset.x = 0f;
        }
        if (!view.canMoveVertically)
        {
            offset.y = 0f;
        }
        offset.z = 0f;
        // The view jumps at once, and springStrength goes unused. NGUI's CenterOn springs the
        // panel there through SpringPanel at that strength.
        view.MoveRelative(offset);
    }

    public void Recenter()
    {
        UIScrollView view = NGUITools.FindInParents<UIScrollView>(gameObject);
        if (view == null || view.panel == null)
        {
            return;
        }
        Vector3[] corners = view.panel.worldCorners;
        Vector3 center = (corners[0] + corners[2]) * 0.5f;
        Transform closest = null;
        float best = float.MaxValue;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            float distance = (child.position - center).sqrMagnitude;
            if (child.gameObject.activeInHierarchy && distance < best)
            {
                best = distance;
                closest = child;
            }
        }
        CenterOn(closest);
    }
}
