using System.Xml;

namespace EvdeFen
{
    public static class XmlHelper
    {
        /// <summary>
        /// The value of the named attribute, or null when the node has no such attribute (or no
        /// attributes at all, as text and comment nodes).
        /// </summary>
        public static string GetXmlAttribute(XmlNode node, string name)
        {
            if (node.Attributes == null || node.Attributes[name] == null)
                return null;
            return node.Attributes[name].Value;
        }

        /// <summary>
        /// The first child element of the given name, or null when there is none.
        /// </summary>
        public static XmlNode GetChildNode(XmlNode node, string name)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.Name == name)
                    return child;
            }
            return null;
        }
    }
}
