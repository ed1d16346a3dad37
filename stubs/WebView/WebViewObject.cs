// Stand-in for unity-webview's WebViewObject: a native web view exists only on mobile platforms, so
// Init fails here as it does off mobile; margins and visibility are kept.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public bool visibility;
    public int marginLeft;
    public int marginTop;
    public int marginRight;
    public int marginBottom;

    public void Init(Action<string> callback)
    {
        throw new PlatformNotSupportedException("WebViewObject is only available on mobile platforms.");
    }

    public void LoadURL(string url)
    {
        throw new PlatformNotSupportedException("WebViewObject is only available on mobile platforms.");
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
        marginLeft = left;
        marginTop = top;
        marginRight = right;
        marginBottom = bottom;
    }

    public void SetVisibility(bool v)
    {
        visibility = v;
    }
}
