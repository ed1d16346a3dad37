namespace OBDATEC
{
    /// <summary>
    /// The UIVisiable groups under the names the enchant pages use. TopUI is the town HUD's group
    /// (Zenlebex.Framework.UIType.AllView, 0) that the smith's other pages hide and show
    /// (EnchantConfrim, UIObjEnhaneTop, UIObjStrengTop).
    /// </summary>
    public static class UIVisibleUtility
    {
        public enum TYPE
        {
            TopUI = (int)Zenlebex.Framework.UIType.AllView
        }
    }
}
