using System.Xml;

namespace XmlNodeEx
{
    /// <summary>
    /// Reading and writing the simple "&lt;Key&gt;value&lt;/Key&gt;" elements the config files hold.
    /// </summary>
    public static class XmlNodeExtension
    {
        /// <summary>
        /// Inner text of the named child element, or the fallback when the element is absent.
        /// </summary>
        public static string GetChildText(this XmlNode node, string name, string fallback)
        {
            XmlNode child = node.SelectSingleNode(name);
            return child == null ? fallback : child.InnerText.Trim();
        }

        /// <summary>
        /// A new element named key holding value as text.
        /// </summary>
        public static XmlNode CreateTextElement(this XmlDocument doc, string key, string value)
        {
            XmlElement element = doc.CreateElement(key);
            element.InnerText = value ?? string.Empty;
            return element;
        }
    }
}
