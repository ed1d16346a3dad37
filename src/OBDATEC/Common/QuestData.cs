/*
 * Quest enums for component classes, condition logic, condition result columns and quest events;
 * QuestComponentClass and QuestEvent are byte-backed.
 */
namespace OBDATEC.Common
{
    public enum QuestComponentClass : byte
    {
        KillAllMobs = 0,
        KillSpecialMobs,
        DamageNPC,
        DamageSpecialNPC,
    }

    public enum QuestConditionLogicType
    {
        And = 0,
        Or = 1
    }

    /// <summary>
    /// Numbered from 1, unlike QuestConditionLogicType, which starts at 0.
    /// </summary>
    public enum QuestConditionLogicTypeColumn
    {
        Fail = 1,
        Success = 2
    }

    public enum QuestEvent : byte
    {
        MobKilled = 0,
        SpecialMobKilled = 1,
        ReceiveDamage = 2,
    }
}
