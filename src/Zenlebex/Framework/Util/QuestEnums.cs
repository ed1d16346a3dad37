namespace Zenlebex.Framework.Util
{
    public class EnumQuests
    {
        /// <summary>
        /// How a quest starts; it picks the ID range of its completion flag.
        /// </summary>
        public enum QuestStartBehavior
        {
            QSB_NORMAL,
            QSB_NPC,
            QSB_ITEM,
            QSB_PRE_NPC,
            QSB_ROOT_BRANCH,
        }
    }

    /// <summary>
    /// A mission grade, as the result screen indexes its sprites (1 S, 2 A, 3 B, 4 C; 0 none).
    /// RANKFAIL is the grade the ranking starts from and keeps within the RankS threshold (and
    /// for a scene ranked by nothing): the code's name for S.
    /// </summary>
    public enum RankType
    {
        RANKFAIL = 1,
        RANKA = 2,
        RANKB = 3,
        RANKC = 4,
    }

    /// <summary>
    /// What SceneMain.RankType grades a mission by.
    /// </summary>
    public enum RankingType
    {
        None = 0,
        Time = 1,
        KillCnt = 2,
        HitCnt = 3,
    }

    public enum PVPRankType
    {
        RankFail,
        RankA,
        RankB,
        RankDraw,
    }
}
