// Stand-in for NGUI's UIRect, UIWidget and UIWidgetContainer: the base of NGUI's widgets. A widget keeps
// its colour, size, depth, pivot and anchors; nothing is drawn, and anchors are stored, not applied.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    // Unity gives an instantiated copy its own lists; the copy must not share the original's.
    internal override Component CloneFor(GameObject owner)
    {
        UIRect c = (UIRect)base.CloneFor(owner);
        c.leftAnchor = Copy(leftAnchor);
        c.rightAnchor = Copy(rightAnchor);
        c.bottomAnchor = Copy(bottomAnchor);
        c.topAnchor = Copy(topAnchor);
        return c;
    }

    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public void Set(float relative, float absolute)
        {
            this.relative = relative;
            this.absolute = Mathf.FloorToInt(absolute + 0.5f);
        }

        public void Set(Transform target, float relative, float absolute)
        {
            this.target = target;
            Set(relative, absolute);
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint();
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint();

    private static AnchorPoint Copy(AnchorPoint a)
    {
        AnchorPoint copy = new AnchorPoint();
        copy.Set(a.target, a.relative, a.absolute);
        return copy;
    }

    public abstract float alpha { get; set; }

    public abstract Vector3[] worldCorners { get; }

    public UIRoot root
    {
        get { return NGUITools.FindInParents<UIRoot>(gameObject); }
    }

    public void SetAnchor(Transform t)
    {
        leftAnchor.target = t;
        rightAnchor.target = t;
        topAnchor.target = t;
        bottomAnchor.target = t;
    }

    public void SetAnchor(GameObject go)
    {
        SetAnchor(go != null ? go.transform : null);
    }

    public void ResetAnchors() { }

    public void UpdateAnchors() { }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public delegate void OnDimensionsChanged();

    public OnDimensionsChanged onChange;
    public bool autoResizeBoxCollider;
    public Pivot pivot = Pivot.Center;
    public int depth;

    [SerializeField]
    protected Color mColor = Color.white;
    [SerializeField]
    protected int mWidth = 100;
    [SerializeField]
    protected int mHeight = 100;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int width
    {
        get { return mWidth; }
        // Width is stored without a lower bound here; NGUI clamps width and height to the widget's
        // minimum size.
        set { SetDimensions(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetDimensions(mWidth, value); }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    public UIDrawCall drawCall
    {
        // Always null in this stub, unlike NGUI, which gives the draw call that renders the
        // widget.
        get { return null; }
    }

    private Vector2 pivotOffset
    {
        get
        {
            int p = (int)pivot;
            return new Vector2((p % 3) * 0.5f, 1f - (p / 3) * 0.5f);
        }
    }

    public override Vector3[] worldCorners
    {
        get
        {
            // The corners are offset from the position alone, so the transform's rotation and
            // scale are ignored; NGUI maps each corner through the transform with TransformPoint.
            Vector2 offset = pivotOffset;
            float x0 = -offset.x * mWidth;
            float y0 = -offset.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
            Vector3 p = transform.position;
            return new Vector3[]
            {
                p + new Vector3(x0, y0, 0f),
                p + new Vector3(x0, y1, 0f),
                p + new Vector3(x1, y1, 0f),
                p + new Vector3(x1, y0, 0f),
            };
        }
    }

    public void SetDimensions(int w, int h)
    {
        if (mWidth == w && mHeight == h)
        {
            return;
        }
        mWidth = w;
        mHeight = h;
        if (autoResizeBoxCollider)
        {
            ResizeCollider();
        }
        if (onChange != null)
        {
            onChange();
        }
    }

    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
        {
            box.size = new Vector3(mWidth, mHeight, box.size.z);
        }
    }

    /// <summary>
    /// Does nothing in this stub; NGUI's widgets snap their size and position to whole pixels here.
    /// </summary>
    public virtual void MakePixelPerfect() { }
}

public class UIWidgetContainer : MonoBehaviour { }
