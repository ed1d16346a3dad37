/*
 * Map settings that load from and save to an XML node.
 */
namespace OBDATEC.Common
{
	public interface IMapSettingsData
	{
		void Read(System.Xml.XmlNode node);

		System.Xml.XmlNode Write(System.Xml.XmlDocument xmlDoc);
	}
}
