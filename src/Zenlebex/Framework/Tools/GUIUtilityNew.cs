namespace Zenlebex.Framework.Tools
{
    /// <summary>
    /// The UI visibility channels as the int IUIEventMeditaor.UIVisiable takes; each stands for the
    /// Zenlebex.Framework.UIType member of the same name.
    /// </summary>
    public static class GUIUtilityNew
    {
        public static class UIType
        {
            public const int Normal = (int)Zenlebex.Framework.UIType.Normal;
        }
    }
}
