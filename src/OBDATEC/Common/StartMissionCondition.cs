/*
 * Mission start conditions, coded explicitly as 101 to 105.
 */
namespace OBDATEC.Common
{
    public enum StartMissionCondition
    {
        TalkQuest = 101,
        RecallNPC = 102,
        GuardNPC = 103,
        AssignBuff = 104,
        AssignItem = 105,
    }
}
