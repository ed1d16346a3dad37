namespace Zenlebex.WB
{
    /// <summary>
    /// UIVisiable channels of the task board: All is every view (UIType.AllView); AllTask is the
    /// board itself, which opens or closes when that channel is sent.
    /// </summary>
    public enum GameUIEvent
    {
        All = Zenlebex.Framework.UIType.AllView,
        AllTask = 10,
    }
}
