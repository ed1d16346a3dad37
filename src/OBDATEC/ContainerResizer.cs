/*
 * Keeps a UIWidget container sized to a label. Each time the label changes, the container width
 * becomes the label width plus WidthOffset on both sides. The label is then moved horizontally so
 * it sits inside that padding.
 */
using UnityEngine;

namespace OBDATEC
{
    public class ContainerResizer : MonoBehaviour
    {

        public UILabel TargetLabel;

        private UIWidget container;

        public int WidthOffset = 25;

        // Use this for initialization
        void Start()
        {
            container = GetComponent<UIWidget>();
            if(TargetLabel != null)
            {
                // Subscribes only if a label is assigned when Start runs, and Refresh runs only on
                // later label changes, not at startup.
                TargetLabel.onChange += Refresh;
            }
        }

        private void Refresh()
        {
            if(TargetLabel != null)
            {
                // Example: a label width of 100 with an offset of 25 gives a container width of
                // 150.
                container.width = TargetLabel.width + WidthOffset * 2;
                Vector3 pos = TargetLabel.transform.localPosition;
                switch(TargetLabel.pivot)
                {
                    case UIWidget.Pivot.Top:
                    case UIWidget.Pivot.Center:
                    case UIWidget.Pivot.Bottom:
                        // For centered pivots the label's middle lands at half its width plus the
                        // offset, which is 75 in the example; right-side pivots keep their current
                        // x.
                        pos.x = TargetLabel.width / 2.0f + WidthOffset;
                        break;
                    case UIWidget.Pivot.TopLeft:
                    case UIWidget.Pivot.Left:
                    case UIWidget.Pivot.BottomLeft:
                        pos.x = WidthOffset;
                        break;
                }
                TargetLabel.transform.localPosition = pos;
            }
        }
    }
}
