namespace OBDATEC.Common
{
    /// <summary>
    /// The kinds of scene in SceneMain's SceneType column: Main is a solo story scene (1 in the
    /// table; 2 is a party scene), RaidQuest a raid. Main and RaidQuest start without
    /// matchmaking (UIAllTaskController, UIMissionElement). A world boss (QuestBehavior 7) is a
    /// party scene, not a RaidQuest: OnCheckedPlay asks for its tickets only past that check.
    /// </summary>
    public enum SceneMainType
    {
        Main = 1,
        RaidQuest = 3,
    }
}
