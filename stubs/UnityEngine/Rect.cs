// Stand-in for UnityEngine.Rect, LayerMask and Ray (the Unity engine is not here): plain value types.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public partial struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public float xMin { get { return x; } set { float xm = xMax; x = value; width = xm - x; } }
        public float yMin { get { return y; } set { float ym = yMax; y = value; height = ym - y; } }
        public float xMax { get { return x + width; } set { width = value - x; } }
        public float yMax { get { return y + height; } set { height = value - y; } }
        public Vector2 position { get { return new Vector2(x, y); } set { x = value.x; y = value.y; } }
        public Vector2 size { get { return new Vector2(width, height); } set { width = value.x; height = value.y; } }
        public Vector2 center { get { return new Vector2(x + width / 2f, y + height / 2f); } set { x = value.x - width / 2f; y = value.y - height / 2f; } }
        public Vector2 min { get { return new Vector2(xMin, yMin); } }
        public Vector2 max { get { return new Vector2(xMax, yMax); } }

        public bool Contains(Vector2 point) { return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax; }
        public bool Contains(Vector3 point) { return Contains(new Vector2(point.x, point.y)); }
        public bool Overlaps(Rect other) { return other.xMax > xMin && other.xMin < xMax && other.yMax > yMin && other.yMin < yMax; }
        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) { return new Rect(xmin, ymin, xmax - xmin, ymax - ymin); }
        public static bool operator ==(Rect a, Rect b) { return a.x == b.x && a.y == b.y && a.width == b.width && a.height == b.height; }
        public static bool operator !=(Rect a, Rect b) { return !(a == b); }
        public override bool Equals(object other) { return other is Rect && this == (Rect)other; }
        public override int GetHashCode() { return x.GetHashCode() ^ (width.GetHashCode() << 2) ^ (y.GetHashCode() >> 2) ^ (height.GetHashCode() >> 1); }
        public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
    }

    [Serializable]
    public partial struct LayerMask
    {
        /// <summary>The project's layer names (index = layer); empty slots are unnamed.</summary>
        public static readonly string[] LayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
        };
        private static readonly List<string> s_extra = new List<string>();

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        /// <summary>Built-in layers by their index; other names get the next free user layer (8..31), the same one each time.</summary>
        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(LayerNames, layerName);
            if (i >= 0 && layerName.Length > 0) { return i; }
            // Unlike Unity, where NameToLayer gives -1 for any name the project does not define,
            // an unknown name (the empty one too, though it matches an unnamed slot) is given a
            // user layer here, so GetMask sets a bit for it as well.
            int e = s_extra.IndexOf(layerName);
            if (e < 0)
            {
                if (s_extra.Count >= 24) { return -1; }
                s_extra.Add(layerName);
                e = s_extra.Count - 1;
            }
            return 8 + e;
        }
        public static string LayerToName(int layer)
        {
            if (layer >= 0 && layer < LayerNames.Length) { return LayerNames[layer]; }
            return layer - 8 >= 0 && layer - 8 < s_extra.Count ? s_extra[layer - 8] : string.Empty;
        }
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) { mask |= 1 << l; }
            }
            return mask;
        }
    }

    public partial struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
        public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
        public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", m_Origin, m_Direction); }
    }
}
