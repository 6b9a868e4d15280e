// Written from its callers (the DOCX reader DocxDocumentReader, the DOCX writers c_HXA/DocxPartWriter, OleObject): a shape or object kept as its DOCX XML, the readable XmlParagraphItem under the names the obfuscated callers use.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ComponentPro.Word
{
    internal class KeptXmlItem : XmlParagraphItem
    {
        internal KeptXmlItem(XmlNode xmlNode, WordDocument document) : base(xmlNode, document)
        {
        }

        internal KeptXmlItem(Stream data, WordDocument document) : base(data, document)
        {
        }

        /// <summary>The XML of the item.</summary>
        internal XmlNode XmlContent { get { return XmlData; } }

        /// <summary>The item's XML as a stream, where it was read as one.</summary>
        internal Stream XmlStream { get { return DataStream; } set { DataStream = value; } }

        /// <summary>The relationships the XML refers to, by id.</summary>
        internal Dictionary<string, DictionaryEntry> c_WYA { get { return Parameters; } }

        /// <summary>The item's identifier (the linked target it keeps).</summary>
        internal string c_Y7X { get { return Identifier; } set { Identifier = value; } }

        internal void c_S7X(CharacterFormat format) { ApplyCharacterFormat(format); }
    }
}
