namespace OBDATEC.Common
{
    /// <summary>
    /// A part of a quest, made by an IQuestComponentCreator from XML or an execute condition.
    /// </summary>
    public abstract class QuestComponent
    {
    }
}
