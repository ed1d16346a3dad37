namespace Zenlebex.Framework
{
    /// <summary>
    /// Groups of interface shown or hidden together through IUIEventMeditaor.UIVisiable (sent as
    /// int) and recorded in its UIVisiableFlags.
    /// </summary>
    public enum UIType
    {
        AllView,
        OperateView,
        Battle,
        ButtonTop,
        GameMenu,
        Normal
    }
}
