/*
 * Builds a screen-covering input mask with a rectangular hole at UnBlockingPanel: four UIPanels
 * (top, bottom, left, right) each get a widget and BoxCollider sized to their strip, so touches
 * outside the hole hit a collider. Without UnBlockingPanel, PanelTop alone covers the screen.
 * SetUpPanels must run before SetPanelActive can reach the bottom, left and right panels, since
 * those fields stay null until it creates or finds them.
 */
using UnityEngine;


namespace OBDATEC
{
    public class PanelBlocking : MonoBehaviour
    {
        // don't blocking sprite
        public UISprite UnBlockingPanel;

        // top panel
        public UIPanel PanelTop;

        // bottom panel
        private UIPanel panelBottom;

        // left panel
        private UIPanel panelLeft;

        // right panel
        private UIPanel panelRight;

        // screen width
        private int _screenWidth;

        // screen height
        private int _screenHeight;

        // sprite width
        private int _spriteWidth;

        // sprite height
        private int _spriteHeight;

        // sprite offset
        private Vector3 _spriteOffset;

        public void SetUpPanels()
        {
            // original size
            _screenWidth = Screen.width;
            _screenHeight = Screen.height;

            if (UnBlockingPanel == null)
            {
                _setupPanel(ref PanelTop, 0, 0, _screenWidth, _screenHeight);
            }
            else
            {
                // clear rectangle width
                _spriteWidth = UnBlockingPanel.width;
                // clear rectangle height
                _spriteHeight = UnBlockingPanel.height;
                // clear rectangle offset
                _spriteOffset = UnBlockingPanel.transform.localPosition;

                GameObject tmpGo = UnBlockingPanel.gameObject;
                // Adds each ancestor's local position up to, but not including, this object,
                // giving the hole's offset in this object's space; UnBlockingPanel must be a
                // descendant of this object.
                while (tmpGo.transform.parent != this.gameObject.transform)
                {
                    tmpGo = tmpGo.transform.parent.gameObject;
                    _spriteOffset = _spriteOffset + tmpGo.transform.localPosition;
                }

                // top panel setup
                PanelTop.name = "PanelTop";
                // Worked example with a 1280x720 screen and a 200x100 hole at offset (100, 50):
                // top is placed at (-640, 360) with height (720-100)/2-50 = 260, ending at y 100,
                // the hole's top edge.
                _setupPanel(ref PanelTop, -(float)_screenWidth / 2f, _screenHeight / 2f, _screenWidth, (_screenHeight - _spriteHeight) / 2 - (int)_spriteOffset.y);

                // bottom panel setup
                panelBottom = _newPanel("PanelBottom");
                // Same example: bottom starts at y 50-50 = 0, the hole's bottom edge, with height
                // 310+50 = 360 down to the screen edge.
                _setupPanel(ref panelBottom, -(float)_screenWidth / 2f, (_spriteOffset.y - UnBlockingPanel.height / 2f), _screenWidth, (_screenHeight - _spriteHeight) / 2 + (int)_spriteOffset.y);

                // left panel setup
                panelLeft = _newPanel("PanelLeft");
                // Left and right span the full height, overlapping top and bottom; left width
                // (1280-200)/2+100 = 640 ends at x 0, the hole's left edge.
                _setupPanel(ref panelLeft, -(float)_screenWidth / 2f, _screenHeight / 2f, (_screenWidth - _spriteWidth) / 2 + (int)_spriteOffset.x, _screenHeight);

                // right panel setup
                panelRight = _newPanel("PanelRight");
                // Right starts at x 200/2+100 = 200 with width 540-100 = 440, ending at x 640.
                // Integer division drops half a unit when the free space is odd.
                _setupPanel(ref panelRight, _spriteWidth / 2f + _spriteOffset.x, _screenHeight / 2f, (_screenWidth - _spriteWidth) / 2 - (int)_spriteOffset.x, _screenHeight);

            }
            SetPanelActive(true);
        }

        public void SetPanelActive(bool value)
        {
            if (PanelTop != null)
            {
                PanelTop.gameObject.SetActive(value);
            }

            if (panelBottom != null)
            {
                panelBottom.gameObject.SetActive(value);
            }

            if (panelLeft != null)
            {
                panelLeft.gameObject.SetActive(value);
            }

            if (panelRight != null)
            {
                panelRight.gameObject.SetActive(value);
            }

        }

        /// <summary>
        /// setup panel
        /// </summary>
        /// <param name="inPanel">panel</param>
        /// <param name="positionWidth">horizontal position</param>
        /// <param name="positionHeight">vertical position</param>
        /// <param name="width">width</param>
        /// <param name="height">height</param>
        private void _setupPanel(ref UIPanel inPanel, float positionWidth, float positionHeight, int width, int height)
        {
            // The transform is reset after reparenting so the position set below is the only
            // placement.
            inPanel.transform.parent = this.gameObject.transform;
            inPanel.transform.localScale = Vector3.one;
            inPanel.transform.localRotation = Quaternion.identity;
            inPanel.transform.localPosition = Vector3.zero;

            inPanel.depth = 100;

            UIWidget widget = inPanel.gameObject.GetComponent<UIWidget>();

            BoxCollider collider = inPanel.gameObject.GetComponent<BoxCollider>();

            if (collider == null)
            {
                collider = inPanel.gameObject.AddComponent<BoxCollider>();
            }

            if (widget == null)
            {
                widget = inPanel.gameObject.AddComponent<UIWidget>();
            }

            widget.autoResizeBoxCollider = true;
            // With a TopLeft pivot the given position is the strip's top-left corner, so width
            // grows to the right and height grows downward.
            widget.pivot = UIWidget.Pivot.TopLeft;

            inPanel.transform.localPosition = new Vector3(positionWidth, positionHeight);

            widget.width = width;
            widget.height = height;

            widget.autoResizeBoxCollider = true;

            // The collider center is shifted half the size right and down from the pivot; for a
            // 1280x260 strip it is (640, -130).
            collider.center = new Vector3(width / 2f, -(float)height / 2f);

            collider.size = new Vector3(width, height);
        }
        /// <summary>
        /// create new panel
        /// </summary>
        /// <param name="panelName">panel name</param>
        private UIPanel _newPanel(string panelName)
        {
            // An existing child with the name is reused, so repeated SetUpPanels calls do not add
            // more panels; otherwise PanelTop's whole GameObject is cloned.
            Transform panelTransform = this.gameObject.transform.Find(panelName);

            UIPanel tmpPanel;

            if (panelTransform == null)
            {
                tmpPanel = GameObject.Instantiate(PanelTop) as UIPanel;
                tmpPanel.name = panelName;
            }
            else
            {
                tmpPanel = panelTransform.GetComponent<UIPanel>();
                if (tmpPanel == null)
                {
                    tmpPanel = panelTransform.gameObject.AddComponent<UIPanel>();
                }
            }

            return tmpPanel;
        }

        /// <summary>
        /// Calculate fractions a/b
        /// </summary>
        /// <param name="dividend">dividend a</param>
        /// <param name="divisor">divisor b</param>
        private Vector3 _unScale(Vector3 dividend, Vector3 divisor)
        {
            // Component-wise division; a zero divisor component gives infinity or NaN under float
            // rules rather than an exception.
            Vector3 returnValue = new Vector3(dividend.x / divisor.x, dividend.y / divisor.y, dividend.z / divisor.z);

            return returnValue;
        }

    }
}
