namespace OBDATEC
{
    /// <summary>
    /// Names for the numbers of the mission element table.
    /// </summary>
    public static class Mission
    {
        /// <summary>
        /// The kind of an execute condition (MissionElement.ExcuteCondition.Value). 1 is killing
        /// mobs ("1,mobID,count"), as the mission table has it; the other kinds follow it.
        /// </summary>
        public enum ExcuteType
        {
            MissionType_KILL_MOB = 1,
            MissionType_KILL_TARGET,
            MissionType_REACH_POS,
            MissionType_PRESS_ANIMATION_KEY,
            MissionType_BE_KILLED,
            MissionType_BE_KILLED_COUNT,
            MissionType_APART_DISTANCE,
            MissionType_ENTER_1VS1,
            MissionType_SKI_POINT_A,
            MissionType_AI_KILL_LOW_HP,
            MissionType_AI_KILL_HIGH_HP,
        }
    }
}
