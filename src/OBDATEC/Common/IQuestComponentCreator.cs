/*
 * Builds quest components from an XML node or a mission execution condition.
 */
using System.Xml;

namespace OBDATEC.Common
{
	public interface IQuestComponentCreator
	{
	    QuestComponent Create(XmlNode node);

	    QuestComponent Create(MissionElement.ExcuteCondition condition);
	}
}
