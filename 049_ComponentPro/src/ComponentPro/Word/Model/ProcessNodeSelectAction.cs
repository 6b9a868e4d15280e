// Written from its caller (048's XmlSaver, which reads the parts of a package element by element): no part holds them.
using System.Xml;

namespace ComponentPro.Word
{
    /// <summary>
    /// An action run on a node an XML reader selected.
    /// </summary>
    internal delegate void ProcessNodeSelectAction(XmlNode node);

    /// <summary>
    /// Reads the element the reader stands on into a node (a part's properties, settings, styles).
    /// </summary>
    internal delegate void ReadNodeAction(XmlTextReader reader, INode node);

    /// <summary>
    /// Reads the element the reader stands on into a format (a style's run or paragraph properties).
    /// </summary>
    internal delegate void ReadFormatAction(XmlTextReader reader, FormatBase format);
}
