/*
 * XML helpers used when restoring saved state to reach child elements of a node.
 */
using System.Xml;
namespace Intel.NORLAVEX.Framework.DocumentModel
{
    public static class Serialization
    {
        public static XmlElement GetChildElement(this XmlNode elem, string name)
        {
            for (int i = 0; i < elem.ChildNodes.Count; i++)
            {
                // Matches LocalName on any node type and returns the first match; if that node is
                // not an element, the result is null.
                if (elem.ChildNodes[i].LocalName == name)
                {
                    return elem.ChildNodes[i] as XmlElement;
                }
            }

            return null;
        }
        
        public static XmlElement GetFirstChild(this XmlNode elem)
        {
            for(int i=0; i<elem.ChildNodes.Count; i++)
            {
                // Skips text, whitespace and comment nodes, returning null when no element child
                // exists.
                if (elem.ChildNodes[i].NodeType == XmlNodeType.Element)
                {
                    return elem.ChildNodes[i] as XmlElement;
                }
            }

            return null;
        }
    }
}
