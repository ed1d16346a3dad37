namespace OBDATEC
{
    /// <summary>
    /// This script, when attached to a panel, makes it possible to drag this panel by clicking and dragging the empty area in-between the children widgets.
    /// </summary>
    public class UISliderDragScrollView : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// Reference to the scroll view that will be dragged by the script.
        /// </summary>
        public global::UIScrollView ScrollView;
        /// <summary>
        /// In Editor Use :
        /// 用于标识是点击ScrollView中的Banner滚动图的哪个大图
        /// </summary>
        [UnityEngine.HideInInspector] public int BannerTextureIndex;
        /// <summary>
        /// In Editor Use :
        /// 用于标识是点击ScrollView中的Banner滚动图的左右两边的小图时，判定为选中哪个大图
        /// </summary>
        [UnityEngine.HideInInspector] public int BannerTextureOutterIndex;
        /// <summary>
        /// In Editor Use :
        /// 用于标识是点击ScrollView中的Banner滚动图的中间大图时，判定为选中哪个大图
        /// </summary>
        [UnityEngine.HideInInspector] public int BannerTextureInnerIndex;

        /// <summary>
        /// 滚动有效距离，越小滚动越灵敏
        /// </summary>
        public float SlideRange = 10;

        private bool _onEvent;
        public bool OnEvent { set { this._onEvent = value; } }

        /// <summary>
        /// Alternate serialized reference. OnEnable moves it into ScrollView when ScrollView is
        /// unset, then clears it.
        /// </summary>
        [UnityEngine.SerializeField] private UIScrollView draggablePanel;

        //tranform
        private UnityEngine.Transform mtrans;
        //scrollview
        private UIScrollView mscroll;
        /// <summary>
        /// True when ScrollView came from, or matches, the nearest parent UIScrollView. In that
        /// case it is looked up again after each release, so it follows reparenting.
        /// </summary>
        private bool mautoFind = false;
        private UISliderShow msliderShow;

        #region Mono

        private void OnEnable()
        {
            mtrans = transform;

            if (ScrollView == null && draggablePanel != null)
            {
                ScrollView = draggablePanel;
                draggablePanel = null;
            }

            if (mautoFind || mscroll == null)
            {
                FindScrollView();
            }
        }

        private void FindScrollView()
        {
            var sv = global::NGUITools.FindInParents<global::UIScrollView>(mtrans);
            if (ScrollView == null)
            {
                ScrollView = sv;
                mautoFind = true;
            }
            else if (ScrollView == sv)
            {
                mautoFind = true;
            }
            mscroll = ScrollView;
        }

        /// <summary>
        /// ScrollView must be a UISliderShow, because msliderShow is dereferenced in OnPress and
        /// OnDrag without a check.
        /// </summary>
        private void Start()
        {
            FindScrollView();
            msliderShow = ScrollView as UISliderShow;
        }

        // Starts dragging the panel
        private void OnPress(bool pressed)
        {
            if (mautoFind && mscroll != ScrollView)
            {
                mscroll = ScrollView;
                mautoFind = false;
            }

            if (ScrollView && enabled && global::NGUITools.GetActive(gameObject))
            {
                ScrollView.Press(pressed);

                if (!pressed && mautoFind)
                {
                    ScrollView = global::NGUITools.FindInParents<global::UIScrollView>(mtrans);
                    mscroll = ScrollView;
                }
            }

            // Runs on every release, even when the press was not forwarded because this component
            // or its object is inactive. It passes the editor-set outer and inner banner indexes.
            if (!pressed)
            {
                StartCoroutine(msliderShow.ClickAction(BannerTextureOutterIndex, BannerTextureInnerIndex));
            }
        }

        // Dragging the panel
        private void OnScroll(float delta)
        {
            if (ScrollView && global::NGUITools.GetActive(this)) ScrollView.Scroll(delta);
        }

        // Dragging the panel
        private void OnDrag(UnityEngine.Vector2 delta)
        {
            if (ScrollView && global::NGUITools.GetActive(this))
            {
                // Drops drag input once the horizontal momentum's magnitude reaches one cell
                // width. For example, with CellWidth 600, a momentum of -600 or 650 ignores the
                // delta.
                if (UnityEngine.Mathf.Abs(msliderShow.CurMomentumX) >= msliderShow.CellWidth)
                {
                    return;
                }
                msliderShow.RecordDragTrajectory(delta);
                ScrollView.Drag();
            }
        }

        #endregion
    }
}
