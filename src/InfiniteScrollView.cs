/*
 * Keeps a virtual scroll position along one axis for an NGUI scroll view whose real content bounds
 * don't span the whole list. The axis is vertical when a vertical scroll bar is set and horizontal
 * otherwise. InitPos must run first: it caches the InfiniteListPopulator and UIPanel, seeds the
 * position and computes its upper limit from the populator's virtual content size. MoveRelative
 * adds each drag delta to the position, clamped to that limit. UpdateScrollbars then sets the
 * bar's value and size from these virtual numbers instead of the real bounds.
 */
using UnityEngine;

public class InfiniteScrollView : UIScrollView
{
    InfiniteListPopulator _infiniteListPop;

    UIPanel _panel;

    /// <summary>
    /// Scrolled distance from the start of the list, kept within 0 and the matching max by the
    /// private UpdateVirtualValue.
    /// </summary>
    float _virtualX;
    /// <summary>
    /// Largest scroll distance: the virtual content width minus the panel's clip width, set in
    /// InitPos.
    /// </summary>
    float _maxVirtualX;

    float _virtualY;
    float _maxVirtualY;

    float _backupVirtualX;
    float _backupVirtualY;

    Vector3 _backupLocalPosition;

    Vector3 _backupClipOffset;

    /// <summary>
    /// Shifts the position and its limit by the same amount, so the distance left to the end (max
    /// minus current) stays the same.
    /// </summary>
    public void UpdateVirtualValue(float value)
    {
        if (verticalScrollBar)
        {
            _virtualY += value;
            _maxVirtualY += value;
        }
        else if (horizontalScrollBar)
        {
            _virtualX += value;
            _maxVirtualX += value;
        }
    }

    /// <summary>
    /// When both bars are set, the horizontal one is returned.
    /// </summary>
    public UIProgressBar GetViewScrollBar()
    {
        if (horizontalScrollBar == null &&
            verticalScrollBar == null)
        {
            Debug.Log("[InfiniteScrollView.GetViewScrollBar] all scrollbar is null");
            return null;
        }

        return horizontalScrollBar == null ?
            verticalScrollBar :
            horizontalScrollBar;
    }

    public void OnScrollBar()
    {
    }

    public void BackupPosition()
    {
        _backupVirtualX = _virtualX;
        _backupVirtualY = _virtualY;

        _backupLocalPosition = transform.localPosition;

        _backupClipOffset = panel.clipOffset;
    }

    /// <summary>
    /// Puts back only the position saved by BackupPosition; the max and the transform are left as
    /// they are.
    /// </summary>
    public void RestoreVirtualSize()
    {
        if (verticalScrollBar != null)
        {
            _virtualY = _backupVirtualY;
        }
        else if (horizontalScrollBar != null)
        {
            _virtualX = _backupVirtualX;
        }
    }

    public void RestorePosition()
    {
        transform.localPosition = _backupLocalPosition;

        panel.clipOffset = _backupClipOffset;
    }

    public void InitPos(float axisVirtual)
    {
        SetPanelAndPopulator();

        if (verticalScrollBar == null &&
            horizontalScrollBar == null)
        {
            return;
        }

        if (verticalScrollBar != null)
        {
            _virtualY = axisVirtual;

            // Example: a virtual height of 1000 with a 400-high clip region gives a max of 600.
            _maxVirtualY = _infiniteListPop.VirtualContentHeight - _panel.finalClipRegion.w;

            // Disables the bar's box colliders so the bar gets no input and only displays the
            // virtual position.
            SetCollidersActive(verticalScrollBar.GetComponentsInChildren<BoxCollider>(), false);
        }
        else if (horizontalScrollBar != null)
        {
            _virtualX = axisVirtual;

            _maxVirtualX = _infiniteListPop.VirtualContentWidth - _panel.finalClipRegion.z;

            SetCollidersActive(horizontalScrollBar.GetComponentsInChildren<BoxCollider>(), false);
        }
    }

    public override void MoveRelative(Vector3 relative)
    {
        base.MoveRelative(relative);

        if (verticalScrollBar != null)
        {
            UpdateVirtualValue(ref _virtualY, 
                               _maxVirtualY, 
                               relative.y);
        }
        else if (horizontalScrollBar != null)
        {
            UpdateVirtualValue(ref _virtualX,
                               _maxVirtualX,
                               relative.x);
        }
    }

    public override void UpdateScrollbars(bool recalculateBounds)
    {
        SetPanelAndPopulator();

        // Without the populator or the panel there is no virtual size, so the bars are left
        // unchanged.
        if (_infiniteListPop == null ||
            _panel == null)
        {
            return;
        }

        var viewBounds = bounds;

        Vector2 vpmin = viewBounds.min;
        Vector2 vpmax = viewBounds.max;

        Vector4 finalPanelClipReg = _panel.finalClipRegion;
        int panelClippingType = (int)_panel.clipping;

        if (verticalScrollBar != null &&
            vpmax.y > vpmin.y)
        {
            CalculateScrollBar(finalPanelClipReg.w,
                               _panel.clipSoftness.y,
                               _virtualY,
                               _infiniteListPop.VirtualContentHeight,
                               panelClippingType,
                               verticalScrollBar);
        }
        else if (horizontalScrollBar != null &&
                    vpmax.y > vpmin.y)
        {
            CalculateScrollBar(finalPanelClipReg.z,
                               _panel.clipSoftness.x,
                               _virtualX,
                               _infiniteListPop.VirtualContentWidth,
                               panelClippingType,
                               horizontalScrollBar);
        }
    }

    void CalculateScrollBar(float axisPanelSize,
                            float axisClipSoftness,
                            float axisVirtual,
                            float axisVirtualContent,
                            int clippingType,
                            UIProgressBar bar)
    {
        // Example: a clip size of 401 becomes 400 (odd sizes drop one), so the half is 200; with
        // SoftClip and softness 4 it is 196, giving a viewSize of 392. With content 1000 and
        // position 150, virtualUp is 150 and virtualDown is 1000 - 400 - 150 = 450, using the even
        // pixel size rather than viewSize.
        int intViewSizeInPixels = Mathf.RoundToInt(axisPanelSize);
        if ((intViewSizeInPixels & 1) != 0) intViewSizeInPixels--;
        float halfViewSize = Mathf.Round(intViewSizeInPixels * 0.5f);
        if (clippingType == (int)UIDrawCall.Clipping.SoftClip) halfViewSize -= axisClipSoftness;

        float virtualSize = axisVirtualContent;
        float viewSize = halfViewSize * 2f;

        float virtualUp = axisVirtual;
        float virtualDown = (virtualSize - intViewSizeInPixels - axisVirtual);

        // The as cast yields null for a bar that isn't a UIScrollBar, and then nothing is written.
        UpdateScrollbars(bar as UIScrollBar,
                         virtualDown,
                         virtualUp, 
                         virtualSize,
                         viewSize,
                         axisVirtual,
                        true);
    }

    void UpdateScrollbars(UIScrollBar scrollBar, 
                          float contentMin,
                          float contentMax,
                          float contentSize,
                          float viewSize,
                          float virtualValue,
                          bool inverted)
    {
        if (viewSize < contentSize)
        {
            // Continuing the example, 450/1000 and 150/1000 give 0.45 and 0.15, so hiddenFraction
            // is 0.6.
            contentMin = Mathf.Clamp01(contentMin / contentSize);
            contentMax = Mathf.Clamp01(contentMax / contentSize);
        }
        else
        {
            contentMin = Mathf.Clamp01(-contentMin / contentSize);
            contentMax = Mathf.Clamp01(-contentMax / contentSize);
        }

        float hiddenFraction = contentMin + contentMax;

        if (scrollBar != null)
        {
            if (inverted)
            {
                // Gives 1 - 0.45/0.6 = 0.25, the scrolled share of the hidden content. At or below
                // 0.001 hidden it is pinned, to avoid dividing by almost zero.
                scrollBar.value = hiddenFraction > 0.001f ? 1f - contentMin / hiddenFraction : 0f;
            }
            else
            {
                scrollBar.value = hiddenFraction > 0.001f ? contentMin / hiddenFraction : 1f;
            }

            // The thumb is the visible share, 1 - 0.6 = 0.4 in the example, and full size when the
            // content fits inside the view.
            scrollBar.barSize = (hiddenFraction == 1f || viewSize > contentSize) ? 1f : 1f - hiddenFraction;
        }
    }

    void SetCollidersActive(BoxCollider[] boxColliders, bool value)
    {
        for (int i = 0; i < boxColliders.Length; i++)
        {
            boxColliders[i].enabled = value;
        }
    }

    void UpdateVirtualValue(ref float curVirtual, float maxVirtal, float relativeValue)
    {
        // Horizontal deltas are negated: moving the content left increases the distance, so x =
        // -30 takes 100 to 130.
        relativeValue = verticalScrollBar == null ? -relativeValue : relativeValue;

        curVirtual += relativeValue;

        // The upper check runs first, so a negative max wins over the 0 floor.
        if (curVirtual > maxVirtal)
        {
            curVirtual = maxVirtal;
        }
        else if (curVirtual < 0f)
        {
            curVirtual = 0f;
        }
    }

    /// <summary>
    /// Lazy lookup on the same GameObject, called from both InitPos and UpdateScrollbars so either
    /// can run first.
    /// </summary>
    void SetPanelAndPopulator()
    {
        if (_infiniteListPop == null)
        {
            _infiniteListPop = GetComponent<InfiniteListPopulator>();
        }

        if (_panel == null)
        {
            _panel = GetComponent<UIPanel>();
        }
    }
}
