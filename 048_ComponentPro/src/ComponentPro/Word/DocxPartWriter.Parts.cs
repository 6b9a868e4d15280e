// Written from its caller (the package writer DocxPackageWriter, which adds each part the writer returns): the part streams
// under the names DocxPackageWriter calls. Where the writer has the part under a readable name (DocxPartWriter.SettingsAndNumbering.cs) it is forwarded;
// the main document, the styles and the notes parts are written here, as the twin DocxDocumentWriter writes them.
using System.Collections.Generic;
using System.IO;

namespace ComponentPro.Word
{
    internal partial class DocxPartWriter
    {
        internal MemoryStream c_EWZ(WordDocument document) { return CreateNumberingStream(document); }

        internal MemoryStream c_FWZ(WordDocument document) { return CreateSettingsStream(document); }

        internal MemoryStream c_HWZ(BuiltinDocumentProperties properties) { return CreateCorePropertiesStream(properties); }

        internal MemoryStream c_JWZ(CustomDocumentProperties properties) { return CreateCustomPropertiesStream(properties); }

        internal MemoryStream c_TWZ() { return CreateFontTableStream(); }

        /// <summary>
        /// The main document part: the document becomes the one the writer writes, then its background and each
        /// section's body (the last paragraph of each section carries the section's properties). It comes first:
        /// it fills the collections and flags the later parts are made from.
        /// </summary>
        internal MemoryStream CreateDocumentStream(WordDocument document)
        {
            c_U7Q = document;
            MemoryStream stream = new MemoryStream();
            StartPart(stream);
            c_VGR.WriteStartElement("w", "document", WordNamespace);
            c_VGR.WriteAttributeString(XmlnsPrefix, "ve", null, "http://schemas.openxmlformats.org/markup-compatibility/2006");
            c_VGR.WriteAttributeString(XmlnsPrefix, "o", null, "urn:schemas-microsoft-com:office:office");
            c_VGR.WriteAttributeString(XmlnsPrefix, "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            c_VGR.WriteAttributeString(XmlnsPrefix, "m", null, "http://schemas.openxmlformats.org/officeDocument/2006/math");
            c_VGR.WriteAttributeString(XmlnsPrefix, "v", null, "urn:schemas-microsoft-com:vml");
            c_VGR.WriteAttributeString(XmlnsPrefix, "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            c_VGR.WriteAttributeString(XmlnsPrefix, "w10", null, "urn:schemas-microsoft-com:office:word");
            c_VGR.WriteAttributeString(XmlnsPrefix, "wne", null, "http://schemas.microsoft.com/office/word/2006/wordml");
            c_VGR.WriteAttributeString(XmlnsPrefix, "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
            c_VGR.WriteAttributeString(XmlnsPrefix, "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
            if (document.Background != null)
            {
                WriteDocumentBackground(document.Background);
            }
            c_VGR.WriteStartElement("body", WordNamespace);
            foreach (Section section in document.Sections)
            {
                WriteBodyItems(section.Body.c_FTD, false);
            }
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
            c_VGR.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// The styles part: each style of the document (the built-in normal table style left out) with its kind,
        /// id, name, base, link and flags, and its paragraph, run or table formatting.
        /// </summary>
        internal MemoryStream CreateStylesStream(WordDocument document)
        {
            MemoryStream stream = new MemoryStream();
            StartPart(stream);
            c_VGR.WriteStartElement("w", "styles", WordNamespace);
            c_VGR.WriteAttributeString(XmlnsPrefix, "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            foreach (Style style in document.Styles)
            {
                WriteStyleDefinition(style, document);
            }
            c_VGR.WriteEndElement();
            c_VGR.Flush();
            stream.Position = 0;
            return stream;
        }

        private void WriteStyleDefinition(Style style, WordDocument document)
        {
            string name = style.Name;
            string kind;
            switch (style.c_GYE)
            {
                case StyleKind.C:
                    if (name == "TableNormal" || name == "Table Normal" || name == "NormalTable" || name == "Normal Table")
                    {
                        return;
                    }
                    kind = "table";
                    break;
                case StyleKind.D:
                    kind = "numbering";
                    break;
                default:
                    kind = (style is c_A1A) ? "table" : ((style is ParagraphStyle) ? "paragraph" : "character");
                    break;
            }
            c_VGR.WriteStartElement("w", "style", WordNamespace);
            c_VGR.WriteAttributeString("w", "type", WordNamespace, kind);
            c_VGR.WriteAttributeString("w", "styleId", WordNamespace, GetStyleId(name, document));
            if (style.c_YAZ)
            {
                c_VGR.WriteAttributeString("w", "customStyle", WordNamespace, "1");
            }
            else if ((name == "Normal" && style.StyleType == StyleType.ParagraphStyle)
                || (name == "Default Paragraph Font" && style.StyleType == StyleType.CharacterStyle)
                || (name == "No List" && style.c_GYE == StyleKind.D) || style.c_OQW == 0)
            {
                c_VGR.WriteAttributeString("w", "default", WordNamespace, "1");
            }
            c_VGR.WriteStartElement("name", WordNamespace);
            c_VGR.WriteAttributeString("w", "val", WordNamespace, name);
            c_VGR.WriteEndElement();
            if (style.c_P4W != null)
            {
                c_VGR.WriteStartElement("basedOn", WordNamespace);
                c_VGR.WriteAttributeString("w", "val", WordNamespace, GetStyleId(style.c_P4W.Name, document));
                c_VGR.WriteEndElement();
            }
            if (!string.IsNullOrEmpty(style.c_V4W))
            {
                c_VGR.WriteStartElement("link", WordNamespace);
                c_VGR.WriteAttributeString("w", "val", WordNamespace, style.c_V4W.Replace(" ", string.Empty));
                c_VGR.WriteEndElement();
            }
            if (style.c_L4W)
            {
                c_VGR.WriteStartElement("semiHidden", WordNamespace);
                c_VGR.WriteEndElement();
            }
            if (style.c_N4W)
            {
                c_VGR.WriteStartElement("unhideWhenUsed", WordNamespace);
                c_VGR.WriteEndElement();
            }
            if (style.c_M4W)
            {
                c_VGR.WriteStartElement("qFormat", WordNamespace);
                c_VGR.WriteEndElement();
            }
            if (style is ParagraphStyle)
            {
                ParagraphStyle paragraphStyle = style as ParagraphStyle;
                c_VGR.WriteStartElement("pPr", WordNamespace);
                // The style's list goes where the schema has numPr, after the keep and widow control toggles.
                c_EB0(paragraphStyle.ParagraphFormat, null,
                    paragraphStyle.ListFormat.CurrentListStyle != null ? paragraphStyle.ListFormat : null);
                c_VGR.WriteEndElement();
                c_MB0(style.CharacterFormat);
            }
            else if (style is c_A1A)
            {
                c_A1A tableStyle = style as c_A1A;
                if (!tableStyle.c_VCY.c_LVX)
                {
                    c_VGR.WriteStartElement("pPr", WordNamespace);
                    c_EB0(tableStyle.c_VCY, null);
                    c_VGR.WriteEndElement();
                }
                if (!tableStyle.CharacterFormat.c_LVX)
                {
                    c_MB0(tableStyle.CharacterFormat);
                }
                if (!tableStyle.c_LCY.c_LVX)
                {
                    WriteTableFormat(tableStyle.c_LCY);
                }
                if (!tableStyle.c_OCY.c_LVX)
                {
                    WriteRowFormat(tableStyle.c_OCY);
                }
                if (!tableStyle.c_QCY.c_LVX)
                {
                    WriteCellFormat(tableStyle.c_QCY);
                }
                foreach (KeyValuePair<TableStyleOverrideType, ConditionalTableStyle> condition in tableStyle.ConditionalStyles)
                {
                    WriteStyle(condition.Key, condition.Value);
                }
            }
            else
            {
                c_MB0(style.CharacterFormat);
            }
            c_VGR.WriteEndElement();
        }

        // A style's id: the id the document was read with for that name (the first in key order), else the name
        // without spaces ("Normal Table" as TableNormal).
        private string GetStyleId(string name, WordDocument document)
        {
            Dictionary<string, string> styleIds = document.NameMap;
            if (styleIds.ContainsValue(name))
            {
                foreach (string id in styleIds.Keys)
                {
                    if (styleIds[id] == name)
                    {
                        return id;
                    }
                }
            }
            if (name == "Normal Table")
            {
                return "TableNormal";
            }
            return name.Replace(" ", string.Empty);
        }

        /// <summary>
        /// The footnotes or endnotes part: the separator and continuation separator notes (ids 0 and 1), the note
        /// parts kept from the document read (under the ids the settings part gave them, c_WOY and c_XOY), and
        /// each note whose reference the body wrote, under its reference's id.
        /// </summary>
        internal MemoryStream CreateNotesStream(bool isEndnote)
        {
            MemoryStream stream = new MemoryStream();
            StartPart(stream);
            string itemName = isEndnote ? "endnote" : "footnote";
            c_VGR.WriteStartElement("w", isEndnote ? "endnotes" : "footnotes", WordNamespace);
            c_VGR.WriteAttributeString(XmlnsPrefix, "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            c_VGR.WriteAttributeString(XmlnsPrefix, "v", null, "urn:schemas-microsoft-com:vml");
            c_VGR.WriteAttributeString(XmlnsPrefix, "o", null, "urn:schemas-microsoft-com:office:office");
            c_VGR.WriteAttributeString(XmlnsPrefix, "wp", null, "http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing");
            c_VGR.WriteAttributeString(XmlnsPrefix, "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
            c_VGR.WriteAttributeString(XmlnsPrefix, "pic", null, "http://schemas.openxmlformats.org/drawingml/2006/picture");
            WriteSeparatorNote(itemName, "separator", 0);
            WriteSeparatorNote(itemName, "continuationSeparator", 1);
            List<Stream> kept = isEndnote ? c_U7Q.c_L1X : c_U7Q.c_M1X;
            List<int> ids = isEndnote ? c_XOY : c_WOY;
            if (kept != null)
            {
                for (int i = 0; i < kept.Count && i < ids.Count; i++)
                {
                    CopyKeptNote(kept[i], ids[i].ToString());
                }
            }
            Dictionary<int, Footnote> notes = isEndnote ? c_CTW : c_BTW;
            foreach (int id in notes.Keys)
            {
                c_VGR.WriteStartElement(itemName, WordNamespace);
                c_VGR.WriteAttributeString("w", "id", WordNamespace, id.ToString());
                WriteBodyItems(notes[id].Body.c_FTD, true);
                c_VGR.WriteEndElement();
            }
            c_VGR.WriteEndElement();
            c_VGR.Flush();
            stream.Position = 0;
            return stream;
        }

        // A separator note: one paragraph whose run holds the separator mark.
        private void WriteSeparatorNote(string itemName, string kind, int id)
        {
            c_VGR.WriteStartElement(itemName, WordNamespace);
            c_VGR.WriteAttributeString("w", "type", WordNamespace, kind);
            c_VGR.WriteAttributeString("w", "id", WordNamespace, id.ToString());
            c_VGR.WriteStartElement("p", WordNamespace);
            c_VGR.WriteStartElement("r", WordNamespace);
            c_VGR.WriteStartElement(kind, WordNamespace);
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
            c_VGR.WriteEndElement();
        }

        /// <summary>
        /// Copies a kept note part into the part, its note element's id replaced by the given one (an empty id is
        /// dropped), as DocxDocumentWriter's c_B1Y (which tests IsEmptyElement on the last attribute, where it is always false).
        /// </summary>
        private void CopyKeptNote(Stream source, string id)
        {
            source.Position = 0;
            System.Xml.XmlReader reader = c_FXA.c_OTX(source);
            do
            {
                switch (reader.NodeType)
                {
                    case System.Xml.XmlNodeType.Element:
                        c_VGR.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                        bool isEmpty = reader.IsEmptyElement;
                        if (reader.LocalName == "footnote" || reader.LocalName == "endnote")
                        {
                            for (int i = 0; i < reader.AttributeCount; i++)
                            {
                                reader.MoveToAttribute(i);
                                if (reader.LocalName == "id")
                                {
                                    if (reader.Value != null && reader.Value.Length > 0)
                                    {
                                        c_VGR.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, id);
                                    }
                                }
                                else
                                {
                                    c_VGR.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                                }
                            }
                        }
                        if (isEmpty)
                        {
                            c_VGR.WriteEndElement();
                        }
                        break;
                    case System.Xml.XmlNodeType.Text:
                        c_VGR.WriteString(reader.Value);
                        break;
                    case System.Xml.XmlNodeType.EndElement:
                        c_VGR.WriteEndElement();
                        break;
                    case System.Xml.XmlNodeType.Whitespace:
                        c_VGR.WriteWhitespace(reader.Value);
                        break;
                }
            } while (reader.Read());
        }
    }
}
