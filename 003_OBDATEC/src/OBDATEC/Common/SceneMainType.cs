namespace OBDATEC.Common
{
    /// <summary>
    /// The kinds of scene in SceneMain's SceneType column: Main is a solo story scene (1 in the
    /// table; 2 is a party scene), RaidQuest a raid. Main and RaidQuest start without
    /// matchmaking (UIAllTaskController, UIMissionElement).
    /// </summary>
    public enum SceneMainType
    {
        Main = 1,
        RaidQuest = 3,
    }
}
