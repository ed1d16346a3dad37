namespace OBDATEC.Common
{
    /// <summary>
    /// The kinds of scene in SceneMain's SceneType column: Main is a scene of the main story,
    /// RaidQuest a raid. Both start without matchmaking (UIAllTaskController, UIMissionElement).
    /// </summary>
    public enum SceneMainType
    {
        Main = 1,
        RaidQuest = 2,
    }
}
