/*
 * Shows an in-game web view (WebViewObject) inside the InfoBK frame and swaps the UI camera for
 * this object's own camera while the page is visible. Start does its setup only once, guarded by
 * _stratFlag, and ToggleWebView calls it every time, so the first toggle may be what sets
 * everything up. Setup reads the page url from ConfigManager, finds "UI Root/Camera" as MainCamera
 * and hides it, reuses or adds a WebViewObject, loads the page and leaves it hidden. After each
 * toggle, _reSetMargins fits the native view to InfoBK in screen pixels. TurnOffWebView runs
 * CloseAction once, removes this object's UIStateRecorder entry and hides the view.
 */
using UnityEngine;
using System;
using OBDATEC;

public class WebViewController : MonoBehaviour
{
    /// <summary>
    /// Extra inset added to every side in UI units, before the margins are scaled to screen pixels.
    /// </summary>
    public int BlankGap = 15;
    public Camera MainCamera;
    public UISprite InfoBK;
    public UILabel Title;

    public Action CloseAction;
    /// <summary>
    /// Start replaces this with ConfigManager.NewsHomePageUrl before anything is loaded.
    /// </summary>
    private string url = "http://www.google.con.tw/";
    private int cameraWidth = 960;
    private int cameraHeight = 640;
    private WebViewObject webViewObject;
    private Camera _webViewCamera;
    /// <summary>
    /// Stays true until the first Start call, which makes every later call to Start do nothing.
    /// </summary>
    private bool _stratFlag = true;

    public void ToggleWebView(bool visi)
    {
        Start();

        webViewObject.SetVisibility(visi);
        
        if (_webViewCamera != null)
        {
            _webViewCamera.gameObject.SetActive(visi);
        }

        if (MainCamera != null)
        {
            // The main UI camera and the web view camera are always switched in opposite
            // directions.
            MainCamera.gameObject.SetActive(!visi);
        }
        
        // Invoke looks the method up by its name, so renaming _reSetMargins would quietly stop the
        // margins from updating.
        base.Invoke("_reSetMargins", 0.1f);
    }
	
	public void TurnOffWebView()
	{
		if(CloseAction != null)
		{
			CloseAction();
			// Cleared after it runs, so a callback fires only once for each time it is assigned.
			CloseAction = null;
		}
		UIStateRecorder.Instance.Remove(this.gameObject.name);
		ToggleWebView(false);
	}

    void Start()
    {
        if (_stratFlag)
        {
			_stratFlag = false;
            gameObject.SetActive(true);

            url = ConfigManager.NewsHomePageUrl;
            _webViewCamera = gameObject.GetComponent<Camera>();

            GameObject UIRootObj = GameObject.Find("UI Root");
            if (UIRootObj != null)
            {
                Transform UIRootTran = UIRootObj.GetComponent<Transform>();
                if (UIRootTran != null)
                {
                    Transform main = UIRootTran.Find("Camera");
                    if (main != null)
                    {
                        this.MainCamera = main.gameObject.GetComponent<Camera>();

                        if (this.MainCamera != null)
                        {
                            this.MainCamera.gameObject.SetActive(false);
                        }
                    }
                }
            }

            if (Title != null)
            {
                Title.text = string.Empty;
            }

            webViewObject = this.GetComponent<WebViewObject>();
            if (webViewObject == null)
            {
                webViewObject = gameObject.AddComponent<WebViewObject>();
            }

            try
            {
                // If Init or LoadURL throws, the error is only logged and webViewObject stays
                // assigned.
                webViewObject.Init(msg =>
                {
                    Debug.LogWarning("[WebViewObject.msg]: " + msg);
        
                });

                webViewObject.LoadURL(url);
                webViewObject.SetVisibility(false);
            }
            catch(Exception ex)
            {
                Debug.LogError("[WebViewController.Start]webView only for Mobile Platforms");
                ex.ToString();
            }
        }
    }

    private void _reSetMargins()
    {
        UIRoot root = _webViewCamera.transform.parent.GetComponent<UIRoot>();
        // The width comes from the camera aspect times the UIRoot's activeHeight. In portrait the
        // two values are swapped: with activeHeight 640 and aspect 0.5625, the width is 360, so
        // the size becomes 640 x 360.
        cameraWidth = (int)(_webViewCamera.camera.aspect * root.activeHeight);
        cameraHeight = root.activeHeight;

        if (cameraHeight > cameraWidth)
        {
            cameraHeight = cameraWidth;
            cameraWidth = root.activeHeight;
        }

        int cameraGapX = 20;
        int cameraGapY = 20;

        int leftMargins;
        int rightMargins;
        int topMargins;
        int bottomMargins;

        if (InfoBK == null)
        {
            Debug.LogError("[WebViewController.Start] Not Found InfoBK");
            // Without InfoBK, each side gets BlankGap plus 20 units, scaled to pixels with integer
            // division. For example, (15 + 20) * 1920 / 960 = 70 px.
            leftMargins     = (BlankGap + cameraGapX) * Screen.width / cameraWidth;
            rightMargins    = (BlankGap + cameraGapX) * Screen.width / cameraWidth;
            topMargins      = (BlankGap + cameraGapY) * Screen.height / cameraHeight;
            bottomMargins   = (BlankGap + cameraGapY) * Screen.height / cameraHeight;
        }
        else
        {
            // The gap is half the space left around the frame. Moving the frame by +x widens the
            // left margin and narrows the right one: cameraWidth 960, InfoBK width 800 and x 10
            // give 105 units on the left and 85 on the right.
            cameraGapX      = (cameraWidth - InfoBK.width) / 2;
            cameraGapY      = (cameraHeight - InfoBK.height) / 2;
            leftMargins     = (BlankGap + cameraGapX + (int)InfoBK.transform.localPosition.x) * Screen.width / cameraWidth;
            rightMargins    = (BlankGap + cameraGapX - (int)InfoBK.transform.localPosition.x) * Screen.width / cameraWidth;
            topMargins      = (BlankGap + cameraGapY - (int)InfoBK.transform.localPosition.y) * Screen.height / cameraHeight;
            bottomMargins   = (BlankGap + cameraGapY + (int)InfoBK.transform.localPosition.y) * Screen.height / cameraHeight;
        }

        if (webViewObject != null)
        {
            // The arguments go in the order left, top, right, bottom.
            webViewObject.SetMargins(leftMargins, topMargins, rightMargins, bottomMargins);
        }

        // ConfigManager.IsDebugVersion must hold text that bool.Parse accepts; when it parses as
        // true, Title shows the computed sizes instead of staying empty.
        if (Title != null && InfoBK != null && bool.Parse(ConfigManager.IsDebugVersion))
        {
            Title.text = "[WebViewController._rangeLog] " +
                "Camera: ("     + cameraWidth           + "," + cameraHeight    +
                "), InfoBK: ("  + InfoBK.width          + "," + InfoBK.height   +
                "), BlankGap: " + BlankGap              +
                ", SetMargins(" + leftMargins           + "," + topMargins      +
                ","             + rightMargins          + "," + bottomMargins   + ")";         
        }
    }
}
