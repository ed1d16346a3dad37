/*
 * Keeps a selected item of an NGUI scroll view in view without relying on the view resizing to its
 * children. Reposition measures the span of the items against the panel's clip area. When the
 * selection can be centered it hands it to UICenterOnChild; when the items fit or the selection is
 * near an end, it stores a target scrollbar value that Update springs toward. A target of -1 means
 * none, and the component disables itself once no target remains. Prepare resolves the group,
 * selection, scroll view and centering component before any of this runs.
 */
using UnityEngine;

/// <summary>
/// The reasons I wrote this script are as follows:
/// 1. NGUI ScrollView is setup based on its children's size, I don't want the size of scrollview be changed because its children are
///    flexible abundant items, if a scrollview change its size then it will influence other things on a panel.
/// </summary>
[RequireComponent(typeof(UICenterOnChild))]
public class UICenterOnSelectable : MonoBehaviour
{
    private const float _lerpThreshold = 0.01f;

    public Transform SelectableGroup;
    public Transform SelectedChild;
    public UIScrollView ScrollView;

    private UICenterOnChild _centerOnChild;
    /// <summary>
    /// Target scrollbar values: -1 means no target, and 0 and 1 are the two ends.
    /// </summary>
    private float _horizontalScrollBarValue = -1;
    private float _verticalScrollBarValue = -1;

    #region Public Methods

    /// <summary>
    /// A null object is ignored and the previous selection stays. The Transform overload passes
    /// null through, and Prepare then disables the component.
    /// </summary>
    public void Select(GameObject child)
    {
        if (child)
        {
            SelectedChild = child.transform;
            Reposition();
        }
    }

    public void Select(Transform child)
    {
        SelectedChild = child;
        Reposition();
    }

    [ContextMenu("Execute")]
    public void Reposition()
    {
        if (!Prepare())
        {
            return;
        }

        // Calculate scroll bar values to close to our selected child.
        Transform firstChild, lastChild;
        GetFirstAndLastChild(out firstChild, out lastChild);
        if (!firstChild || !lastChild)
        {
            enabled = false;
            return;
        }
        // NGUI lists the corners from bottom-left clockwise, so index 0 is the lower-left and
        // index 2 the upper-right of the clip area.
        Vector3[] scrollViewBounds = ScrollView.panel.worldCorners;
        Vector3 lowerLeftBound = scrollViewBounds[0];
        Vector3 upperRightBound = scrollViewBounds[2];
        Vector3 centerOfMaskArea = Vector3.Lerp(lowerLeftBound, upperRightBound, 0.5f);
        if (ScrollView.canMoveHorizontally)
        {
            var firstChildWidget = firstChild.GetComponent<UIWidget>();
            var lastChildWidget = lastChild.GetComponent<UIWidget>();
            // Span from the leftmost item's left edge to the rightmost item's right edge.
            float childrenWidth = lastChildWidget.worldCorners[2].x - firstChildWidget.worldCorners[0].x;
            float maskWidth = upperRightBound.x - lowerLeftBound.x;
            bool childrenWidthLargerThanMaskWidth = childrenWidth > maskWidth;
            // If the items fit, or the selection lies less than half a mask width from the first
            // item, the bar is sent to 0. For example, a 10-wide mask gives 5, so a child 3 to the
            // right of the first one stays at the start instead of being centered.
            if (!childrenWidthLargerThanMaskWidth)
            {
                _horizontalScrollBarValue = 0;
                enabled = true;
                return;
            }
            else if (SelectedChild.position.x - firstChild.position.x <
                     centerOfMaskArea.x - lowerLeftBound.x)
            {
                _horizontalScrollBarValue = 0;
                enabled = true;
                return;
            }
            else
            {
                // Otherwise centering places the selection exactly, so no scrollbar target is kept
                // and the bars are refreshed to the new position.
                _centerOnChild.CenterOn(SelectedChild);
                _horizontalScrollBarValue = -1;
                ScrollView.UpdateScrollbars(false);
                enabled = false;
            }
        }
        else if (ScrollView.canMoveVertically)
        {
            var firstChildWidget = firstChild.GetComponent<UIWidget>();
            var lastChildWidget = lastChild.GetComponent<UIWidget>();
            // Vertically the first item is the topmost, so the span runs from its top edge down to
            // the lowest item's bottom edge.
            float childrenHeight = firstChildWidget.worldCorners[2].y - lastChildWidget.worldCorners[0].y;
            float maskHeight = upperRightBound.y - lowerLeftBound.y;
            bool childrenHeightLargerThanMaskHeight = childrenHeight > maskHeight;
            if (!childrenHeightLargerThanMaskHeight)
            {
                _verticalScrollBarValue = 0;
                enabled = true;
                return;
            }
            else if (firstChild.position.y - SelectedChild.position.y <
                     upperRightBound.y - centerOfMaskArea.y)
            {
                _verticalScrollBarValue = 0;
                enabled = true;
                return;
            }
            else if (SelectedChild.position.y - lastChild.position.y <
                     centerOfMaskArea.y - lowerLeftBound.y)
            {
                _verticalScrollBarValue = 1;
                enabled = true;
                return;
            }
            else
            {
                _centerOnChild.CenterOn(SelectedChild);
                _verticalScrollBarValue = -1;
                enabled = false;
            }
        }
    }

    #endregion Public Methods

    #region Private Methods

    bool Prepare()
    {
        if (!SelectableGroup)
        {
            Debug.Log("Please assign a SelectableGroup.");
            enabled = false;
            return false;
        }
        if (!SelectedChild)
        {
            Debug.Log("Please assign a SelectedChild.");
            enabled = false;
            return false;
        }
        if (!ScrollView)
        {
            // Without an assigned view, the nearest UIScrollView above the group is used.
            ScrollView = NGUITools.FindInParents<UIScrollView>(SelectableGroup);
            if (!ScrollView)
            {
                Debug.LogWarning("UISelectableToolForScrollPanel requires UIScrollView on a parent object in order to work.");
                enabled = false;
                return false;
            }
        }
        if (!_centerOnChild)
        {
            // The centering component is looked up on the group, not on this object, and added
            // there when missing.
            _centerOnChild = SelectableGroup.GetComponent<UICenterOnChild>();
            if (!_centerOnChild)
            {
                _centerOnChild = SelectableGroup.gameObject.AddComponent<UICenterOnChild>();
            }
            // Considered "Reposition" here, UICenterOnChild.CenterOn(GameObject center) will be called when Start(), and about 2
            // frames later center.transform.position update, see UICenterOnChild.GetCenteringOffset(Transform target).
            // The problem of UICenterOnChild is: it has spring function that will result "center.transform.position" DELAY a frame.
            // For example: We GetFirstAndLastChild at i'th frame, children's position change at i+1'th frame because of "spring".
            float tempStrength = _centerOnChild.springStrength;
            _centerOnChild.springStrength = 0.0f;
            _centerOnChild.enabled = false; // User can manually re-enable component which will re-execute Start().
            // Forbidden to execute in Start(), for mutliple times calling and going to be explodes
            // unreasonable functions by NGUI, such as CenterOnChild GetComponentinChildren computed
            // the first UIGrid transform, even UIGrid countians UIGrid.
            _centerOnChild.Recenter();
            _centerOnChild.springStrength = tempStrength;
        }
        return true;
    }

    void GetFirstAndLastChild(out Transform firstChild, out Transform lastChild)
    {
        firstChild = null;
        lastChild = null;

        if (_centerOnChild)
        {
            // This returns every descendant, not only direct children, so nested items also count;
            // index 0 is the group itself and is skipped.
            Transform[] allChildren = _centerOnChild.GetComponentsInChildren<Transform>();
            if (allChildren.Length > 1)
            {
                Transform item = null;
                for (int i = 1; i < allChildren.Length; i++)
                {
                    item = allChildren[i];
                    // The first item seeds both ends. After that, horizontal views keep the
                    // smallest and largest x, while vertical ones keep the largest y as first and
                    // the smallest y as last.
                    if (firstChild == null && lastChild == null)
                    {
                        firstChild = item;
                        lastChild = item;
                    }
                    else if (ScrollView.canMoveHorizontally)
                    {
                        if (firstChild.position.x > item.position.x)
                        {
                            firstChild = item;
                        }
                        if (lastChild.position.x < item.position.x)
                        {
                            lastChild = item;
                        }
                    }
                    else if (ScrollView.canMoveVertically)
                    {
                        if (firstChild.position.y < item.position.y)
                        {
                            firstChild = item;
                        }
                        if (lastChild.position.y > item.position.y)
                        {
                            lastChild = item;
                        }
                    }
                }
            }
        }
    }

    void LerpScrollBarValue(UIProgressBar scrollbar, ref float newScrollBarValue, float strength, float deltaTime)
    {
        // A negative target means there is nothing to do. Within 0.01 the bar snaps and the target
        // is cleared, so 0.995 moving toward 1 snaps to 1; farther values move by one spring step
        // using the centering spring strength.
        if (scrollbar && newScrollBarValue >= 0)
        {
            float oldScrollBarValue = scrollbar.value;
            if (Mathf.Abs(oldScrollBarValue - newScrollBarValue) <= _lerpThreshold)
            {
                scrollbar.value = newScrollBarValue;
                newScrollBarValue = -1;
            }
            else
            {
                scrollbar.value = NGUIMath.SpringLerp(scrollbar.value, newScrollBarValue, strength, deltaTime);
            }
        }
    }

    #endregion Private Methods

    void Awake()
    {
        // Resolves references early so the first Reposition needs no setup; a failure here
        // disables the component.
        Prepare();
    }

    void Update()
    {
        // Disabling takes effect after this frame, so the lerp calls below still run, but they do
        // nothing while both targets are -1.
        if (_horizontalScrollBarValue == -1 && _verticalScrollBarValue == -1)
        {
            enabled = false;
        }
        float deltaTime = Time.deltaTime;
        LerpScrollBarValue(ScrollView.horizontalScrollBar, ref _horizontalScrollBarValue, _centerOnChild.springStrength,
                           deltaTime);
        LerpScrollBarValue(ScrollView.verticalScrollBar, ref _verticalScrollBarValue, _centerOnChild.springStrength, deltaTime);
    }
}
