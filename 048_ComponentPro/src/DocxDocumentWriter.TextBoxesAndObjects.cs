/*
 * Writes text box strokes and insets, kept raw XML runs and OLE objects as WordprocessingML
 * through the shared _writer. Kept items reach SaveKeptXmlItem. There c_R2Y gives every
 * relationship attribute in the kept markup a fresh id from NextRelationshipId. It pairs each new
 * id with the original id in order, then records the original target under the new id in
 * document-wide tables (c_YOY, c_POY) or in per-header/footer tables (c_WSX, c_X1Y). New OLE
 * objects get a VML shape with an OLEObject element. Their embedded payload streams are queued in
 * c_MOY or c_LOY, and flags such as c_ZMY, c_KNY, c_YMY and c_RMY are set along the way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.IO;
using ComponentPro.Word;
using System.Drawing;


namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentWriter
{
    /// <summary>
    /// Writes a v:stroke child only when the dash style or the line style maps to a value, so a
    /// text box with neither gets no stroke element at all.
    /// </summary>
    private void SaveTextBoxStroke(TextBoxFormat format)
    {
        // Either mapping may return null, and a null attribute is simply left out below.
        string g = GetDashStyleValue(format.LineDashing);
        string @as = GetLineStyleValue(format.LineStyle);

        if (g != null || @as != null)
        {
            this._writer.WriteStartElement("stroke", "urn:schemas-microsoft-com:vml");
            if (g != null)
            {
                this._writer.WriteAttributeString("dashstyle", g);
            }
            if (@as != null)
            {
                this._writer.WriteAttributeString("linestyle", @as);
            }
            this._writer.WriteEndElement();
        }
    }
    /// <summary>
    /// Maps the dash styles that have a VML name; every other DashStyle value gives null. Dot is
    /// written as the explicit pattern "1 1" rather than a named style.
    /// </summary>
    private string GetDashStyleValue(DashStyle dashStyle)
    {
        switch (dashStyle)
        {
            case DashStyle.Dot:
                return "1 1";
            case DashStyle.DashGEL:
                return "dash";
            case DashStyle.DashDotGEL:
                return "dashDot";
            case DashStyle.LongDashGEL:
                return "longDash";
            case DashStyle.LongDashDotGEL:
                return "longDashDot";
            case DashStyle.LongDashDotDotGEL:
                return "longDashDotDot";
            default:
                return null;

        }
    }
    /// <summary>
    /// Maps compound line styles to VML linestyle names, for example Double becomes "thinThin" and
    /// Triple becomes "thickBetweenThin"; unlisted styles give null.
    /// </summary>
    private string GetLineStyleValue(TextBoxLineStyle lineStyle)
    {
        switch (lineStyle)
        {
            case TextBoxLineStyle.Double:
                return "thinThin";
            case TextBoxLineStyle.ThinThick:
                return "thinThick";
            case TextBoxLineStyle.ThickThin:
                return "thickThin";
            case TextBoxLineStyle.Triple:
                return "thickBetweenThin";
            default:
                return null;
        }
    }
    /// <summary>
    /// Writes the inset attribute on the element that is currently open, so the caller must have
    /// started that element and not yet written any content into it.
    /// </summary>
    private void SaveTextBoxInset(TextBox textBox)
    {
        float left = textBox.TextBoxFormat.InternalMargin.Left;
        if (left != 0)
        {
            // Rounding to three decimals removes float noise before formatting; for example
            // 7.20001 becomes 7.2. A zero margin skips the call and is written as "0pt".
            left = (float)Math.Round((double)left, 3);
        }
        float right = textBox.TextBoxFormat.InternalMargin.Right;
        if (right != 0)
        {
            right = (float)Math.Round((double)right, 3);
        }
        float top = textBox.TextBoxFormat.InternalMargin.Top;
        if (top != 0)
        {
            top = (float)Math.Round((double)top, 3);
        }
        float bottom = textBox.TextBoxFormat.InternalMargin.Bottom;
        if (bottom != 0)
        {
            bottom = (float)Math.Round((double)bottom, 3);
        }
        // The order written is left, top, right, bottom, not the order the margins are read in.
        // Margins of 7.2, 3.6, 7.2 and 3.6 give "7.2pt,3.6pt,7.2pt,3.6pt". XmlConvert keeps the
        // decimal point independent of culture.
        string str = string.Empty;
        str = str + XmlConvert.ToString(left) + "pt,";
        str = str + XmlConvert.ToString(top) + "pt,";
        str = str + XmlConvert.ToString(right) + "pt,";
        str = str + XmlConvert.ToString(bottom) + "pt";
        this._writer.WriteAttributeString("inset", str);
    }
    /// <summary>
    /// Decides from the c_LLY field stack whether an item is taken as inside an open embed field. A
    /// field or field mark gives true only when the top field is FieldEmbed; a FieldEnd mark also
    /// pops that field. Any other item, including a Picture whose top field is not FieldEmbed,
    /// gives true exactly when the stack is non-null and non-empty.
    /// </summary>
    private bool c_PXY(ParagraphItem item)
    {
        if (item is Picture)
        {
            // A picture directly under an embed field is accepted at once, without the general
            // stack check further down.
            if (this.c_LLY != null && this.c_LLY.Count > 0)
            {
                WordField wordField = this.c_LLY.Peek();
                if (wordField != null && wordField.FieldType == FieldType.FieldEmbed)
                {
                    return true;
                }
            }

        }
        if (item is WordField || item is FieldMark)
        {
            if (this.c_LLY != null && this.c_LLY.Count > 0)
            {
                WordField wordField = this.c_LLY.Peek();
                if (wordField != null && wordField.FieldType == FieldType.FieldEmbed)
                {
                    FieldMark fieldMark = item as FieldMark;
                    // Only the closing mark of the embed field pops it, so the begin and separator
                    // marks leave the field on the stack.
                    if (fieldMark != null && fieldMark.Type == FieldMarkType.FieldEnd)
                    {
                        this.c_LLY.Pop();
                    }
                    return true;
                }
            }


            // A field item whose top field is not FieldEmbed, or that meets an empty stack, is
            // never treated as inside.
            return false;
        }
        else
        {
            if (this.c_LLY == null)
            {
                return false;
            }
            else if (this.c_LLY.Count == 0)
            {
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Writes a kept item as a w:run holding its run properties followed by its stored markup.
    /// Nothing is written when the document has no package (c_CTX), because the kept relationships
    /// can't be resolved without it.
    /// </summary>
    private void SaveKeptXmlItem(KeptXmlItem item)
    {
        if (this._document.c_CTX == null)
        {
            return;
        }
        this._writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        this.SaveRunProperties(item.c_FLW);
        // Relationship ids must be renumbered before the markup is written, since c_R2Y and c_S2Y
        // change XmlContent in place or replace XmlStream.
        this.c_R2Y(item);

        // With no recorded relationships c_R2Y returns at once, so c_S2Y still gives any
        // relationship attributes in the markup fresh ids.
        if (item.c_WYA.Count == 0)
        {
            c_S2Y(item); // incase missing any relationship         
        }
        // XmlContent takes precedence over XmlStream; the stream is only read through an XmlReader
        // when no node is held.
        if (item.XmlContent != null)
        {

            item.XmlContent.WriteTo(this._writer);
        }
        else
        {
            XmlReader xmlReader = c_OTX(item.XmlStream);
            this._writer.WriteNode(xmlReader, false);
        }
        this._writer.WriteEndElement();
    }
    /// <summary>
    /// Pairs the original relationship ids (string2) with the new ids made by c_Y2Y (string1) by
    /// position. This relies on both lists listing the same attributes in the same order, and on
    /// string1 being at least as long as string2.
    /// </summary>
    private void c_R2Y(KeptXmlItem item)
    {
        if (item.c_WYA.Count == 0)
        {
            return;
        }
        List<string> string2 = null;
        List<string> string1 = null;
        if (item.XmlContent != null)
        {
            // The original ids are read before c_Y2Y runs, because c_Y2Y overwrites the attribute
            // values in the node.
            string2 = DocxXmlHelper.GetRelationshipIds(item.XmlContent);
            string1 = new List<string>();
            this.c_Y2Y(item.XmlContent, item, string1);
        }
        else
        {
            // Likewise the old ids are taken from the stream before c_Y2Y swaps item.XmlStream for
            // a rewritten copy.
            string2 = this.c_U7X(item.XmlStream);
            string1 = new List<string>();
            this.c_Y2Y(item.XmlStream, item, string1);
        }



        for (int i = 0, length = string2.Count; i < length; i++)
        {
            string key = string2[i];


            string key2 = string1[i];

            // Each c_WYA entry holds the relationship type as Key and the target as Value, looked
            // up by the original id.
            DictionaryEntry keyValue = item.c_WYA[key];
            // Images stored under media/ are reloaded as Picture objects, so they are written
            // again as new media parts rather than copied as bare relationships.
            if (keyValue.Key.ToString() == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/image" && keyValue.Value.ToString().Contains("media/"))
            {
                c_B3Y(item, key, key2);
            }
            else
            {
                string strKeyName = keyValue.Key.ToString();
                // Every other relationship is recorded under the new id with its original type and
                // target.
                c_C3Y(item, key2, keyValue);

                if (strKeyName == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart" ||
                    strKeyName == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/control")
                {
                    // Charts and controls also need their part paths listed so that those parts
                    // are carried over.
                    c_D3Y(strKeyName, keyValue.Value.ToString());
                }
                else if (strKeyName == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject" ||
                         strKeyName == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package")
                {
                    // Embedded objects and packages set c_ZMY, and c_E3Y is passed the same markup
                    // that was just renumbered.
                    c_ZMY = true;
                    if (item.XmlContent != null)
                    {
                        c_E3Y(item.XmlContent);
                    }
                    else
                    {
                        c_E3Y(item.XmlStream);
                    }
                }
                else
                {
                    // Any remaining relationship type only sets c_KNY.
                    c_KNY = true;
                }
            }
        }
    }
    /// <summary>
    /// Renumbers the relationship attributes of a kept item whose new ids need not be paired with
    /// anything, so the id list is thrown away.
    /// </summary>
    private void c_S2Y(KeptXmlItem item)
    {
        if (item.XmlContent != null)
        {
            this.c_Y2Y(item.XmlContent, item, new List<string>());
        }
        else
        {
            this.c_Y2Y(item.XmlStream, item, new List<string>());
        }
    }
    /// <summary>
    /// Registers a reloaded media image under its new id. If the picture can't be found in the
    /// package, nothing is recorded. The item's c_NLW must be a Paragraph, because the cast throws
    /// otherwise.
    /// </summary>
    private void c_B3Y(KeptXmlItem item, string relationshipId, string newRelationshipId)
    {
        Picture pic = this.c_F3Y(relationshipId, item);
        if (pic == null)
        {
            return;
        }
        else
        {
            // Images in a header or footer belong to that part's relationships; all others go into
            // the main table c_YOY.
            if (((Paragraph)item.c_NLW).Owner is HeaderFooter)
            {
                HeaderFooter hf = ((Paragraph)item.c_NLW).Owner as HeaderFooter;
                c_X1Y(newRelationshipId, hf, pic);
            }
            else
            {

                this.c_YOY.Add(newRelationshipId, pic);
            }

            // c_XYW on the picture chooses which of the two image flags is raised.
            if (pic.c_XYW == true)
            {
                c_YMY = true;
            }
            else
            {
                c_RMY = true;
            }
        }
    }
    /// <summary>
    /// Stores a non-image relationship under its new id, in the owning header or footer's table or
    /// else in c_POY. As in c_B3Y, c_NLW must be a Paragraph.
    /// </summary>
    private void c_C3Y(ParagraphItem item, string newRelationshipId, DictionaryEntry relationship)
    {
        if (((Paragraph)item.c_NLW).Owner is HeaderFooter)
        {
            HeaderFooter hf = ((Paragraph)item.c_NLW).Owner as HeaderFooter;
            c_G3Y(newRelationshipId, hf, relationship);
        }
        else
        {
            this.c_POY.Add(newRelationshipId, relationship);
        }
    }
    private void c_G3Y(string relationshipId, HeaderFooter headerFooter, DictionaryEntry relationship)
    {
        // When FindHeaderFooterKey gives no key for the header or footer, the relationship is dropped without
        // being recorded.
        string key = this.FindHeaderFooterKey(headerFooter);
        if (key == null)
        {
            return;
        }
        else
        {
            // The per-part dictionary is created the first time a header or footer key is seen and
            // reused after that.
            Dictionary<string, DictionaryEntry> dictionary = null;
            if (!this.c_WSX.ContainsKey(key))
            {
                dictionary = new Dictionary<string, DictionaryEntry>();
                this.c_WSX.Add(key, dictionary);
            }
            else
            {
                dictionary = this.c_WSX[key];
            }
            // Dictionary.Add throws ArgumentException if the same new id is recorded twice for one
            // header or footer.
            dictionary.Add(relationshipId, relationship);
        }
    }
    /// <summary>
    /// Walks the node's descendants depth first, in document order; the node passed in is never
    /// checked itself. Each matching element with attributes has its r:id, r:embed, r:href or
    /// relIds attributes replaced by fresh ids, and each new id is appended as it is made. The
    /// result is the same list that was passed in.
    /// </summary>
    private List<string> c_Y2Y(XmlNode node, KeptXmlItem item, List<string> relationshipIds)
    {

        for (int i = 0, length = node.ChildNodes.Count; i < length; i++)
        {
            XmlNode xmlNode = node.ChildNodes[i];
            if (xmlNode.Attributes != null && xmlNode.Attributes.Count > 0)
            {

                if (xmlNode.LocalName == "fill" ||
                    xmlNode.LocalName == "blip" ||
                    xmlNode.LocalName == "relIds" ||
                    xmlNode.LocalName == "chart" ||
                    xmlNode.LocalName == "imagedata" ||
                    xmlNode.LocalName == "stroke" ||
                    xmlNode.LocalName == "control" ||
                    xmlNode.LocalName == "OLEObject")
                {



                    XmlAttribute xmlId = null;
                    XmlAttribute xmlHref = null;
                    switch (xmlNode.LocalName)
                    {
                        case "imagedata":
                        case "chart":
                        case "fill":
                        case "stroke":
                        case "control":
                        case "OLEObject":
                            // These elements carry their relationship in r:id and may also have
                            // r:href, both in the relationships namespace.
                            xmlId = xmlNode.Attributes["id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
                            xmlHref = xmlNode.Attributes["href", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
                            break;
                        case "blip":
                            // A DrawingML blip refers to its image through r:embed instead of
                            // r:id.
                            xmlId = xmlNode.Attributes["embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
                            break;
                        case "relIds":
                            // relIds holds four relationship attributes, which c_N3Y renumbers
                            // itself.
                            c_N3Y(xmlNode, relationshipIds);
                            break;
                    }
                    if (xmlId != null)
                    {
                        xmlId.Value = this.NextRelationshipId();
                        relationshipIds.Add(xmlId.Value);
                    }
                    if (xmlHref != null)
                    {
                        // An href is renumbered only when it equals the item's c_Y7X. Any other
                        // href is removed from the element instead of getting a new id.
                        if (item.c_Y7X == xmlHref.Value)
                        {
                            xmlHref.Value = this.NextRelationshipId();
                            relationshipIds.Add(xmlHref.Value);
                        }
                        else
                        {
                            xmlNode.Attributes.RemoveNamedItem("href", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                        }
                    }
                }
            }
            if (xmlNode.ChildNodes.Count > 0)
            {
                // The recursive call appends to the same list, so ids from nested elements follow
                // their ancestors' ids in document order.
                relationshipIds = this.c_Y2Y(xmlNode, item, relationshipIds);
            }
        }
        return relationshipIds;
    }
    /// <summary>
    /// Stream version of the renumbering. It copies the XML node by node into a new MemoryStream,
    /// rewrites attributes through c_O3Y, and then replaces item.XmlStream with the copy. Only
    /// elements, text, end elements and significant whitespace are copied; other node types such as
    /// comments or CDATA are dropped.
    /// </summary>
    private List<string> c_Y2Y(Stream stream, KeptXmlItem item, List<string> relationshipIds)
    {
        // The stream is rewound because it may already have been read, for example by c_U7X in
        // c_R2Y.
        stream.Position = 0;
        XmlReader xmlReader = c_FXA.c_OTX(stream);
        // The copy starts with the source length as capacity, which the int cast limits to streams
        // under 2 GB.
        MemoryStream memoryStream = new MemoryStream((int)stream.Length);
        XmlWriter xmlWriter = c_FXA.c_CMY(memoryStream, System.Text.Encoding.UTF8);
        do
        {
            switch (xmlReader.NodeType)
            {
                case System.Xml.XmlNodeType.Element:
                    {

                        xmlWriter.WriteStartElement(xmlReader.Prefix, xmlReader.LocalName, xmlReader.NamespaceURI);
                        // Attributes must be written right after the start tag, before any child
                        // content closes it.
                        this.c_O3Y(xmlReader, xmlWriter, ref relationshipIds);

                        // c_O3Y leaves the reader on an attribute. IsEmptyElement is only
                        // meaningful on the element node, so without this move empty elements
                        // would never be closed.
                        xmlReader.MoveToElement();
                        if (xmlReader.IsEmptyElement)
                        {
                            xmlWriter.WriteEndElement();
                        }
                    }
                    break;
                case System.Xml.XmlNodeType.Text:
                    xmlWriter.WriteString(xmlReader.Value);
                    break;
                case System.Xml.XmlNodeType.EndElement:
                    {
                        xmlWriter.WriteEndElement();

                    }
                    break;
                case System.Xml.XmlNodeType.SignificantWhitespace:
                    xmlWriter.WriteWhitespace(xmlReader.Value);
                    break;
                case System.Xml.XmlNodeType.Attribute:
                    break;
            }
        }
        while (xmlReader.Read());
        xmlWriter.Flush();
        memoryStream.Flush();
        item.XmlStream = memoryStream;
        return relationshipIds;
    }
    /// <summary>
    /// Sends each element's attributes to a rewriter chosen by its local name; any namespace is
    /// accepted. Elements that aren't listed have every attribute copied unchanged.
    /// </summary>
    private void c_O3Y(XmlReader reader, XmlWriter writer, ref List<string> relationshipIds)
    {
        if (reader.LocalName == "fill" ||
            reader.LocalName == "chart" ||
            reader.LocalName == "imagedata" ||
            reader.LocalName == "stroke" ||
            reader.LocalName == "control" ||
            reader.LocalName == "OLEObject" ||
            reader.LocalName == "hyperlink"
            )
        {
            // hyperlink is renumbered here but not in the XmlNode version, which doesn't look at
            // hyperlink elements.
            this.c_P3Y(reader, writer, ref relationshipIds);
        }
        else if (reader.LocalName == "blip")
        {
            this.c_Q3Y(reader, writer, ref relationshipIds);
        }
        else if (reader.LocalName == "relIds")
        {
            this.c_R3Y(reader, writer, ref relationshipIds);
        }
        else if (reader.LocalName == "docPr")
        {
            // docPr holds a drawing object id rather than a relationship id, so it is renumbered
            // without touching the relationship list.
            this.c_S3Y(reader, writer);
        }
        else
        {
            for (int i = 0; i < reader.AttributeCount; i++)
            {
                reader.MoveToAttribute(i);
                writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
            }
        }
    }
    /// <summary>
    /// Gives a fresh relationship id to any non-empty attribute whose local name is id or href,
    /// whatever its namespace. Unlike the XmlNode version, href is renumbered here and never
    /// removed.
    /// </summary>
    private void c_P3Y(XmlReader reader, XmlWriter writer, ref List<string> relationshipIds)
    {
        for (int i = 0; i < reader.AttributeCount; i++)
        {
            reader.MoveToAttribute(i);
            switch (reader.LocalName)
            {
                case "id":
                case "href":
                    if (reader.Value != null && reader.Value.Length > 0)
                    {
                        string value = this.NextRelationshipId();
                        writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, value);
                        relationshipIds.Add(value);

                    }
                    else
                    {
                        writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                    }
                    break;
                default:
                    writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                    break;
            }
        }
    }
    /// <summary>
    /// Renumbers a non-empty blip embed attribute and appends the new id; all other blip attributes
    /// are copied as they are.
    /// </summary>
    private void c_Q3Y(XmlReader reader, XmlWriter writer, ref List<string> relationshipIds)
    {
        for (int i = 0; i < reader.AttributeCount; i++)
        {
            reader.MoveToAttribute(i);
            switch (reader.LocalName)
            {
                case "embed":
                    if (reader.Value != null && reader.Value.Length > 0)
                    {
                        string value = this.NextRelationshipId();
                        writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, value);
                        relationshipIds.Add(value);
                    }
                    else
                    {
                        writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                    }
                    break;
                default:
                    writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                    break;
            }
        }
    }
    /// <summary>
    /// Renumbers the four relIds attributes in the order they appear in the markup; empty values
    /// are kept as they are.
    /// </summary>
    private void c_R3Y(XmlReader reader, XmlWriter writer, ref List<string> relationshipIds)
    {
        for (int i = 0; i < reader.AttributeCount; i++)
        {
            reader.MoveToAttribute(i);
            switch (reader.LocalName)
            {
                case "dm":
                case "lo":
                case "qs":
                case "cs":
                    if (reader.Value != null && reader.Value.Length > 0)
                    {
                        string value = NextRelationshipId();
                        writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, value);
                        relationshipIds.Add(value);
                    }
                    else
                    {
                        writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                    }
                    break;
                default:
                    writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                    break;
            }
        }

    }
    /// <summary>
    /// Replaces a non-empty docPr id with the value from c_T3Y. The new id is not added to any
    /// relationship list, so it doesn't shift the pairing done in c_R2Y.
    /// </summary>
    private void c_S3Y(XmlReader reader, XmlWriter writer)
    {
        for (int i = 0; i < reader.AttributeCount; i++)
        {
            reader.MoveToAttribute(i);
            switch (reader.LocalName)
            {
                case "id":
                    if (reader.Value != null && reader.Value.Length > 0)
                    {
                        string text = c_T3Y().ToString();
                        writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, text);

                    }
                    else
                    {
                        writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                    }
                    break;
                default:
                    writer.WriteAttributeString(reader.Prefix, reader.LocalName, reader.NamespaceURI, reader.Value);
                    break;
            }
        }
    }
    /// <summary>
    /// Always checks dm, lo, qs and cs in that fixed order, whatever their order in the markup, and
    /// appends a new id for each one present.
    /// </summary>
    private void c_N3Y(XmlNode node, List<string> relationshipIds)
    {
        XmlAttribute xmlAttribute = null;
        for (int i = 0; i < 4; i++)
        {

            switch (i)
            {
                case 0:
                    xmlAttribute = node.Attributes["dm", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
                    break;
                case 1:
                    xmlAttribute = node.Attributes["lo", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
                    break;
                case 2:
                    xmlAttribute = node.Attributes["qs", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
                    break;
                case 3:
                    xmlAttribute = node.Attributes["cs", "http://schemas.openxmlformats.org/officeDocument/2006/relationships"];
                    break;
            }

            if (xmlAttribute != null)
            {
                xmlAttribute.Value = this.NextRelationshipId();
                relationshipIds.Add(xmlAttribute.Value);
            }
        }
    }

    /// <summary>
    /// Records the part path of a chart or control relative to the package root. For example, a
    /// target of "charts/chart1.xml" gives "word/charts/chart1.xml".
    /// </summary>
    private void c_D3Y(string relationshipType, string target)
    {
        if (relationshipType == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart")
        {
            this.ChartParts.Add("word/" + target);
        }
        else if (relationshipType == "http://schemas.openxmlformats.org/officeDocument/2006/relationships/control")
        {
            this.ControlParts.Add("word/" + target);
        }
    }

    /// <summary>
    /// Looks up the image file for an original relationship id in the source package's word/media/
    /// folder. The target has every "media/" removed, so "media/image2.png" is searched as
    /// "image2.png". Gives null when there is no package, no folder or no such file.
    /// </summary>
    private Picture c_F3Y(string relationshipId, KeptXmlItem item)
    {
        if (item.Document.c_CTX == null)
        {
            return null;
        }
        DictionaryEntry dictionaryEntry = item.c_WYA[relationshipId];
        string obj = dictionaryEntry.Value.ToString();
        obj = obj.Replace("media/", null);
        PackageFolder mediaFolder = item.Document.c_CTX.FindFolder("word/media/");
        if (mediaFolder != null)
        {
            if (mediaFolder.Files.ContainsKey(obj))
            {
                return LoadPicture(mediaFolder.Files[obj]);
            }
        }
        return null;
    }
    /// <summary>
    /// Reads the whole entry stream from its start into a byte array with a single Read call and
    /// builds a new Picture for the document being written. The length cast to int limits entries
    /// to under 2 GB.
    /// </summary>
    private Picture LoadPicture(PackageFile entry)
    {
        int num = (int)entry.c_ZCG.Length;
        byte[] array = new byte[num];
        entry.c_ZCG.Position = 0L;
        entry.c_ZCG.Read(array, 0, num);
        Picture picture = new Picture(this._document);
        picture.LoadImage(array);
        return picture;
    }
    /// <summary>
    /// An object with XmlItem set is written from its kept markup. A stored object with no container
    /// is skipped. Otherwise a new object run is built inside a pushed embed field.
    /// </summary>
    private void SaveOleObject(OleObject oleObject)
    {

        if (oleObject.XmlItem != null)
        {
            // The kept markup is given the OLE object's owner before it is saved.
            oleObject.XmlItem.c_DNW(oleObject.Owner);
            this.SaveKeptXmlItem(oleObject.XmlItem);
        }
        else if (oleObject.Container == null && oleObject.LinkType == OleLinkType.Embed)
        {
            return;
        }
        else
        {
            // The embed field pushed onto c_DPY marks the object run as belonging to an embed
            // field.
            WordField wordField = new WordField(this._document);
            wordField.FieldType = FieldType.FieldEmbed;
            this.c_DPY.Push(wordField);
            this.c_ZMY = true;
            this._writer.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this._writer.WriteStartElement("object", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            this._writer.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
            // The shape id joins the VML shape to its OLEObject; for example, NextShapeId
            // returning 5 gives "_x0000_i5", which is also passed as ShapeID.
            string text = "_x0000_i" + this.NextShapeId().ToString();
            this._writer.WriteAttributeString("id", text);
            this._writer.WriteAttributeString("type", "#_x0000_t75");
            // The picture's size becomes the shape style, and the empty o:ole attribute is written
            // on the shape.
            string text2 = this.GetPictureSizeStyle(oleObject.OlePicture);
            this._writer.WriteAttributeString("style", text2);
            this._writer.WriteAttributeString("ole", "urn:schemas-microsoft-com:office:office", "");
            this.SaveOleImageData(oleObject);
            // The shape is closed first, so the OLEObject element is written next to it inside
            // w:object, not nested in it.
            this._writer.WriteEndElement();
            this.SaveOleObjectElement(oleObject, text);
            this._writer.WriteEndElement();
            this._writer.WriteEndElement();
        }

    }
    /// <summary>
    /// Writes the o:OLEObject element and registers its relationship. c_NOY maps storage names to
    /// relationship ids, so a second embedded object with the same storage name reuses the first id
    /// and queues no new payload. Linked objects always get a new id and are never cached.
    /// </summary>
    private void SaveOleObjectElement(OleObject oleObject, string shapeId)
    {
        this._writer.WriteStartElement("OLEObject", "urn:schemas-microsoft-com:office:office");
        string value = oleObject.LinkType == OleLinkType.Embed ? "Embed" : "Link";
        this._writer.WriteAttributeString("Type", value);
        this._writer.WriteAttributeString("ProgID", oleObject.ObjectType);
        this._writer.WriteAttributeString("ShapeID", shapeId);
        if (oleObject.DisplayAsIcon)
        {
            this._writer.WriteAttributeString("DrawAspect", "Icon");
        }
        else
        {
            this._writer.WriteAttributeString("DrawAspect", "Content");
        }
        string text = null;
        if (this.c_NOY.ContainsKey(oleObject.OleStorageName) && oleObject.LinkType == OleLinkType.Embed)
        {
            text = this.c_NOY[oleObject.OleStorageName];
            // The ObjectID is the storage name with a leading underscore, for example "_1234" for
            // storage name "1234".
            this._writer.WriteAttributeString("ObjectID", "_" + oleObject.OleStorageName);
            this._writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", text);
        }
        else
        {
            text = this.NextRelationshipId();
            this._writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", text);
            if (oleObject.LinkType == OleLinkType.Embed)
            {
                this.c_NOY.Add(oleObject.OleStorageName, text);
            }
            string text2 = null;
            if (oleObject.LinkType == OleLinkType.Embed)
            {
                this._writer.WriteAttributeString("ObjectID", "_" + oleObject.OleStorageName);
                // The part name is worked out once here. It is used both as the key of the queued
                // payload and as the relationship target under embeddings/.
                string keyValue = this.c_F4Y(oleObject.OleType);
                INode iNode = this.c_CYY(oleObject);
                // c_CYY chooses the part the object sits in. Objects in a header or footer queue
                // their payload per header/footer key in c_LOY, and the inner dictionary is
                // created on first use.
                if (iNode.NodeType == NodeType.HeaderFooter)
                {
                    string key = this.FindHeaderFooterKey(iNode as HeaderFooter);
                    if (this.c_LOY.ContainsKey(key))
                    {
                        this.c_LOY[key].Add(keyValue, this.c_H4Y(oleObject));
                    }
                    else
                    {
                        this.c_LOY.Add(key, new Dictionary<string, Stream>());
                        this.c_LOY[key].Add(keyValue, this.c_H4Y(oleObject));
                    }
                }
                else
                {
                    // Objects in the main document queue their payload in c_MOY under the part
                    // name.
                    this.c_MOY.Add(keyValue, this.c_H4Y(oleObject));
                }
                text2 = "embeddings/" + keyValue;
            }
            else
            {
                // Linked objects get UpdateMode and the child elements from c_J4Y, and their
                // target is the link path rather than an embedded part.
                this._writer.WriteAttributeString("UpdateMode", "Always");
                this.c_J4Y();
                text2 = oleObject.LinkPath.Replace(" ", "%20");
                if (!string.IsNullOrEmpty(text2))
                {
                    if (!text2.Contains("file:///"))
                    {
                        text2 = "file:///" + text2;
                    }
                }
            }
            // The relationship type comes from the same OLE type as the part name, so modern
            // Office formats are written as package relationships.
            string relationshipType = this.c_K4Y(oleObject.OleType);
            DictionaryEntry relationship = new DictionaryEntry(relationshipType, text2);
            this.AddItemRelationship(oleObject, text, relationship);
            c_E3Y(oleObject.ObjectType);
        }
        this._writer.WriteEndElement();
    }
    /// <summary>
    /// Writes the v:imagedata for the object's preview picture under a relationship id from c_SZY,
    /// with an empty o:title. It then raises c_YMY or c_RMY according to the picture's c_XYW, in
    /// the same way as c_B3Y.
    /// </summary>
    private void SaveOleImageData(OleObject oleObject)
    {
        Picture oleImage = oleObject.OlePicture;
        string relationshipId = this.c_SZY(oleImage, true, oleObject);
        this._writer.WriteStartElement("imagedata", "urn:schemas-microsoft-com:vml");
        this._writer.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationshipId);
        this._writer.WriteAttributeString("title", "urn:schemas-microsoft-com:office:office", "");
        this._writer.WriteEndElement();
        if (oleImage.c_XYW == true)
        {
            this.c_YMY = true;
        }
        else
        {
            this.c_RMY = true;
        }
    }
    /// <summary>
    /// Builds the payload stream of an embedded object. The listed Office types are written
    /// straight from NativeData. All other types, including PowerPoint_97_2003_Slide, have their
    /// storage rebuilt as a standalone compound file by c_L4Y.
    /// </summary>
    private Stream c_H4Y(OleObject oleObject)
    {
        switch (oleObject.OleType)
        {

            case OleObjectType.Excel_97_2003_Worksheet:
            case OleObjectType.ExcelBinaryWorksheet:
            case OleObjectType.ExcelChart:
            case OleObjectType.ExcelMacroWorksheet:
            case OleObjectType.ExcelWorksheet:
            case OleObjectType.PowerPoint_97_2003_Presentation:
            case OleObjectType.PowerPointMacroPresentation:
            case OleObjectType.PowerPointMacroSlide:
            case OleObjectType.PowerPointPresentation:
            case OleObjectType.PowerPointSlide:
            case OleObjectType.Word_97_2003_Document:
            case OleObjectType.WordDocument:
            case OleObjectType.WordMacroDocument:
                return new MemoryStream(oleObject.NativeData);
            case OleObjectType.PowerPoint_97_2003_Slide:
            default:
                return this.c_L4Y(oleObject);

        }
    }
    /// <summary>
    /// Finds the storage named "_" plus the storage name inside the container's compound file. It
    /// creates a new compound file of the same name, sets the class id of its first directory entry
    /// from the OLE type, copies each stream named in c_MVV into it, and saves the result to a
    /// MemoryStream.
    /// </summary>
    private Stream c_L4Y(OleObject oleObject)
    {
        OleCompoundFile sourceStorage = new OleCompoundFile(oleObject.Container);
        IPartStorage sourceEntry = sourceStorage.c_YUV.c_EVV("_" + oleObject.OleStorageName);
        OleCompoundFile targetStorage = new OleCompoundFile("_" + oleObject.OleStorageName, true);
        targetStorage.CompoundFileDirectory.c_O7V[0].c_T7V = OleProgIds.GetClassId(oleObject.OleType);
        for (int i = 0, length = sourceEntry.c_MVV.Length; i < length; i++)
        {
            CompoundFileStream targetStream = targetStorage.c_YUV.c_NZQ(sourceEntry.c_MVV[i]);
            Stream stream = sourceEntry.c_ZUV(sourceEntry.c_MVV[i]);
            // Each source stream is read whole with one Read call and written to the matching new
            // stream; both streams are closed before the next name is handled.
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            targetStream.Write(buffer, 0, buffer.Length);
            stream.Close();
            stream.Dispose();
            targetStream.Close();
            targetStream.Dispose();
        }
        MemoryStream memoryStream = new MemoryStream();
        targetStorage.c_CBC(memoryStream);
        return memoryStream;
    }
    /// <summary>
    /// Writes the fixed o:LinkType, o:LockedField and o:FieldCodes child elements of a linked
    /// object. The field code is c_JMY repeated twice followed by "f 0".
    /// </summary>
    private void c_J4Y()
    {
        this._writer.WriteStartElement("LinkType", "urn:schemas-microsoft-com:office:office");
        this._writer.WriteString("EnhancedMetaFile");
        this._writer.WriteEndElement();
        this._writer.WriteStartElement("LockedField", "urn:schemas-microsoft-com:office:office");
        this._writer.WriteString("false");
        this._writer.WriteEndElement();
        this._writer.WriteStartElement("FieldCodes", "urn:schemas-microsoft-com:office:office");
        this._writer.WriteString(this.c_JMY+this.c_JMY+"f 0");
        this._writer.WriteEndElement();
    }
    /// <summary>
    /// The file name has a counter from NextPartNumber before the extension. For example, a counter of 3
    /// with an unknown ProgID gives "oleObject3.bin".
    /// </summary>
    private string c_F4Y(OleObjectType objectType)
    {
        // Every branch calls NextPartNumber exactly once, so each call uses one counter value
        // whatever the ProgID is.
        string text = null;
        string progId = OleProgIds.c_EQC(objectType, false);
        string key = progId;
        switch (key)
        {

            // The Excel chart ProgID is given the same 97-2003 worksheet name and .xls extension
            // as Excel.Sheet.8.
            case "Excel.Chart.8":
            case "Excel.Sheet.8":

                text = "Microsoft_Office_Excel_97-2003_Worksheet" + this.NextPartNumber().ToString() + ".xls";
                break;
            case "Excel.Sheet.12":
                text = "Microsoft_Office_Excel_Worksheet" + this.NextPartNumber().ToString() + ".xlsx";
                break;
            case "Excel.SheetMacroEnabled.12":
                text = "Microsoft_Office_Excel_Macro-Enabled_Worksheet" + this.NextPartNumber().ToString() + ".xlsm";
                break;
            case "Excel.SheetBinaryMacroEnabled.12":
                text = "Microsoft_Office_Excel_Binary_Worksheet" + this.NextPartNumber().ToString() + ".xlsb";
                break;

            case "PowerPoint.Show.8":

                text = "Microsoft_Office_PowerPoint_97-2003_Presentation" + this.NextPartNumber().ToString() + ".ppt";
                break;
            case "PowerPoint.Show.12":
                text = "Microsoft_Office_PowerPoint_Presentation" + this.NextPartNumber().ToString() + ".pptx";
                break;
            case "Word.Document.8":
                text = "Microsoft_Office_Word_97-2003_Document" + this.NextPartNumber().ToString() + ".doc";
                break;
            case "Word.Document.12":
                text = "Microsoft_Office_Word_Document" + this.NextPartNumber().ToString() + ".docx";
                break;
            case "Word.DocumentMacroEnabled.12":
                text = "Microsoft_Office_Word_Macro-Enabled_Document" + this.NextPartNumber().ToString() + ".docm";
                break;
            case "PowerPoint.ShowMacroEnabled.12":
                text = "Microsoft_Office_PowerPoint_Macro-Enabled_Presentation" + this.NextPartNumber().ToString() + ".pptm";
                break;
            case "PowerPoint.SlideMacroEnabled.12":
                text = "Microsoft_Office_PowerPoint_Macro-Enabled_Slide" + this.NextPartNumber().ToString() + ".sldm";
                break;
            case "PowerPoint.Slide.12":
                text = "Microsoft_Office_PowerPoint_Slide" + this.NextPartNumber().ToString() + ".sldx";
                break;
            default:
                text = "oleObject" + this.NextPartNumber().ToString() + ".bin";
                break;
        }
        return text;


    }
    /// <summary>
    /// Chooses the relationship type from the ProgID. The nine listed ProgIDs give the package
    /// type, and every other ProgID, including Excel.Sheet.8 and Word.Document.8, gives the
    /// oleObject type.
    /// </summary>
    private string c_K4Y(OleObjectType objectType)
    {
        string text = null;
        string progId = OleProgIds.c_EQC(objectType, false);
        string key = progId;
        switch (key)
        {
            case "Excel.Sheet.12":
                text = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";
                break;
            case "Excel.SheetBinaryMacroEnabled.12":
                text = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";
                break;
            case "PowerPoint.Show.12":
                text = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";
                break;
            case "Word.Document.12":
                text = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";
                break;
            case "Word.DocumentMacroEnabled.12":
                text = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";
                break;
            case "Excel.SheetMacroEnabled.12":
                text = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";
                break;
            case "PowerPoint.ShowMacroEnabled.12":
                text = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";
                break;
            case "PowerPoint.SlideMacroEnabled.12":
                text = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";
                break;
            case "PowerPoint.Slide.12":

                text = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/package";
                break;
            default:
                text = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject";
                break;
        }
        return text;


    }
}
}
