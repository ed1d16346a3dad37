using Zenlebex.Framework.Logging;
using UnityEngine;

/// <summary>
/// Module for NGUI helping function.<br/>
/// The functions include getting ActiveWidth or ActiveHeight which are omitted in NGUI.
/// </summary>
public class NGUIHelper : MonoBehaviour
{
    private static UIRoot _uiRoot;

    /// <summary>
    /// The width of current view. Please read <see cref="NGUIHelper.Reset"/> as well.
    /// </summary>
    public static float ActiveWidth
    {
        get;
        private set;
    }

    /// <summary>
    /// The height of current view. Please read <see cref="NGUIHelper.Reset"/> as well.
    /// </summary>
    public static float ActiveHeight
    {
        get;
        private set;
    }

    /// <summary>
    /// Must be called when screen size changed on PC.<br/>
    /// It will recalculate the value of ActiveWidth and ActiveHeight.
    /// </summary>
    public static void Reset()
    {
        if(_uiRoot != null)
        {
            ActiveHeight = _uiRoot.activeHeight;
            // Width comes from NGUI's active height and the screen aspect ratio. For example, 720
            // at 1920x1080 gives 1280.
            ActiveWidth = ActiveHeight * (Screen.width / (float)Screen.height);
        }
        else
        {
            CommonLogger.Error("[NGUIHelper.Reset] NGUIHelper cannot get UiRoot");
            // Without a UIRoot, raw pixel sizes are used instead.
            ActiveHeight = Screen.height;
            ActiveWidth = Screen.width;
        }
    }

    void Start()
    {
        // This is static, so the last started instance supplies the UIRoot.
        _uiRoot = GetComponent<UIRoot>();
        NGUIHelper.Reset();
    }
}
