// Written from its caller (048's XmlSaver, which keeps one in a field): no part holds it.
using System.Xml;

namespace ComponentPro.Word
{
    /// <summary>
    /// An action run on a node an XML reader selected.
    /// </summary>
    internal delegate void ProcessNodeSelectAction(XmlNode node);
}
