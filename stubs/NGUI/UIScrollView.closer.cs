// Stands in for NGUI's UIScrollView: the drag settings the item lists set (kept; drags are not
// simulated).
using UnityEngine;

public partial class UIScrollView
{
    public float scrollWheelFactor = 0.25f;
    public float momentumAmount = 35f;
}
