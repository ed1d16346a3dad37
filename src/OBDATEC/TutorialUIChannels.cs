namespace OBDATEC
{
    /// <summary>
    /// The UIVisiable/UIEnable channels under the names the tutorial pages use (SkillPage,
    /// ViewChangePage); each stands for the existing Zenlebex.Framework.UIType channel that its
    /// listeners answer (0 the whole HUD, 1 the operate/quest HUD, 2 the battle HUD, ...).
    /// </summary>
    public static class GUIStatus
    {
        public const int Whole = (int)Zenlebex.Framework.UIType.AllView;
        public const int QuestHUD = (int)Zenlebex.Framework.UIType.OperateView;
        public const int ActionHUD = (int)Zenlebex.Framework.UIType.Battle;
        public const int StatusHUD = (int)Zenlebex.Framework.UIType.ButtonTop;
        public const int DialogueHUD = (int)Zenlebex.Framework.UIType.GameMenu;
        public const int HUDText = (int)Zenlebex.Framework.UIType.Normal;
    }

    /// <summary>
    /// The same channels under the names AvoidPage and DialogPage use; Chat is the chat window's own
    /// channel (EModeButton.Chat), TargetBar and Bulletscreen the ones AttackPage shows as 3 and 5.
    /// </summary>
    public static class UIPanelType
    {
        public const int PlayerInfo = (int)Zenlebex.Framework.UIType.AllView;
        public const int Furiosa = (int)Zenlebex.Framework.UIType.Battle;
        public const int Chat = (int)EModeButton.Chat;
        public const int TargetBar = (int)Zenlebex.Framework.UIType.ButtonTop;
        public const int Bulletscreen = (int)Zenlebex.Framework.UIType.Normal;
    }
}
