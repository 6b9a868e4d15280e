/*
 * Reads footnote and endnote parts, note references with their custom marks, form-field kinds and
 * legacy VML picture elements into the document model held by c_U7Q. Most element readers take an
 * XmlReader on a start element and read its children, switching on their local names, until they
 * reach a node with the same local name as that start element. VML content is first copied into a
 * MemoryStream that is rewound and re-read several times, with FindAttribute resetting the
 * position to 0 before and after each scan. Shared state links the steps: c_URX holds a pending
 * character format that is applied to a marker or picture and is sometimes cleared. The prefix of
 * c_JRX decides the header/footer flag passed to c_F2X when image relationships are resolved.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Globalization;
using System.Xml;


namespace ComponentPro.Word
{
    internal partial class DocxDocumentReader
    {
        /// <summary>
        /// Rewinds the stream and reads its nodes in document order, returning a form field built
        /// from the first node named checkBox, ddList or textInput. If no such node is found it
        /// returns null, and the caller gets no field.
        /// </summary>
        private FormField CreateFormField(Stream stream)
        {
            // The stream may already have been read to its end by earlier work, so it is rewound
            // before a new reader is opened.
            stream.Position = 0;
            XmlReader reader = c_FXA.c_OTX(stream);
            while (reader.Read()) 
            {
                switch (reader.LocalName)
                {
                    case "checkBox":
                        return new CheckBoxFormField(c_U7Q);

                    case "ddList":
                        return new DropDownFormField(c_U7Q);

                    case "textInput":
                        return new TextFormField(c_U7Q);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when c_XSW is one of the three form-field types: check box, drop-down
        /// or text input. Every other field type, including an unset one, gives false.
        /// </summary>
        private bool IsFormField()
        {
            FieldType fieldType = c_XSW.FieldType;
            switch (fieldType)
            {
                case FieldType.FieldFormCheckBox:
                case FieldType.FieldFormDropDown:
                case FieldType.FieldFormTextInput:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Loads word/footnotes.xml or word/endnotes.xml and reads every node that carries a w:id.
        /// Typed notes are kept as raw separator streams. Untyped notes become Footnote objects
        /// paired with their id string and stored in c_WRX or c_XRX. isPositioned records whether
        /// the last step already moved the reader, so the top of the loop does not skip a node.
        /// </summary>
        private void ReadNotes(bool isFootnote)
        {

            string fileName = string.Empty;
            fileName = isFootnote ? "footnotes.xml" : "endnotes.xml";

            PackageFile part = c_ZUX("word/", fileName);
            // A package without a notes part is normal, so the method returns and adds no notes.
            if (part == null)
                return;

            XmlReader reader = c_FXA.c_OTX(part.c_ZCG);
            reader.MoveToContent();
            string id = string.Empty;
            string type = string.Empty;

            bool isPositioned = false;

            do
            {
                if (!isPositioned)
                    reader.Read();

                // Both attributes are looked up in the WordprocessingML main namespace, so
                // unprefixed or foreign-namespace id attributes are not seen.
                id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                type = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                
                
                if (id != null && id != string.Empty)
                {
                    // When a note with id "0" or "1" has a type attribute, it is passed over and
                    // the loop reads on.
                    if (id == "0" || id == "1")
                    {
                        if (type != null && (type != string.Empty || type != "normal"))
                        {
                            isPositioned = false;
                            continue;
                        }
                    }

                    // Any other note with a non-empty type is stored whole by StoreSeparatorNote.
                    // The reader is then treated as already positioned, so the next pass does not
                    // call Read first.
                    if (type != null && type != string.Empty)
                    {
                        StoreSeparatorNote(reader, isFootnote);
                        isPositioned = true;
                    }
                    else
                    {
                        // An untyped note becomes an ordinary note. ReadBody fills it from the
                        // note element. Its id string is kept as the key, and FindNote compares
                        // against that key later.
                        Footnote note = new Footnote(c_U7Q);
                        ReadBody(reader, note);
                        DictionaryEntry entry = new DictionaryEntry(id, note);
                        if (isFootnote)
                            c_WRX.Add(entry);
                        else
                        {
                            // Endnotes share the Footnote class and are marked by FootnoteType.
                            // Footnotes keep their default type.
                            note.FootnoteType = FootnoteType.Endnote;
                            c_XRX.Add(entry);
                        }
                        isPositioned = false;
                    }
                }
                else
                    isPositioned = false;
            } while (!reader.EOF);
        }

        private void StoreSeparatorNote(XmlReader reader, bool isFootnote)
        {
            // The element is copied into its own stream, and a fresh reader is opened on that
            // stream. This lets the content be checked for emptiness and then kept unparsed.
            MemoryStream content = ReadElementStream(reader);
            XmlReader noteReader = c_FXA.c_OTX(content);
            // A self-closing separator element has no content and is dropped.
            if (noteReader.IsEmptyElement)
            {
                return;
            }

            if (isFootnote)
            {
                // The stream itself is stored, not parsed content: footnote separators go to c_M1X
                // and endnote separators to c_L1X.
                c_U7Q.c_M1X.Add(content);
            }
            else
                c_U7Q.c_L1X.Add(content);
        }

        private Footnote ReadNoteReference(XmlReader reader)
        {
            // Reads the reference's w:id and w:customMarkFollows. The element name then decides
            // which note list is searched. For example, footnoteReference sets c_VRX to true and
            // endnoteReference sets it to false.
            string id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string customMarkFollows = reader.GetAttribute("customMarkFollows", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            bool isAutoNumbered = true;
            string elementName = reader.LocalName;
            // c_VRX is updated before the id check, so it changes even when the method returns
            // null for a reference without an id.
            c_VRX = elementName.StartsWith("footnote");

            if (id == null)
                return null;

            // A note stays auto-numbered unless customMarkFollows is present and not "0". For
            // example, "1" or "true" both lead to reading a custom mark.
            if (customMarkFollows != null)
                isAutoNumbered = (customMarkFollows == "0");

            // A missing id in the list gives a null note, and that null is returned as is.
            Footnote note = FindNote(c_VRX, id);

            if (!isAutoNumbered)
            {
                ReadCustomMark(reader, note);
            }
            return note;
        }

        /// <summary>
        /// Searches c_LSX for footnotes or c_OSX for endnotes in order, comparing each key's
        /// ToString with the id. It returns the first match, or null when no key equals the id.
        /// </summary>
        private Footnote FindNote(bool isFootnote, string id)
        {
            Footnote note = null;
            if (isFootnote)
            {
                for (int i = 0, count = c_LSX.Count; i < count; i++)
                {
                    if (c_LSX[i].Key.ToString() == id)
                    {
                        note = (Footnote)c_LSX[i].Value;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0, count = c_OSX.Count; i < count; i++)
                {
                    if (c_OSX[i].Key.ToString() == id)
                    {
                        note = (Footnote)c_OSX[i].Value;
                        break;
                    }
                }
            }

            return note;
        }

        /// <summary>
        /// Turns off auto-numbering, moves to the mark's content element and reads its w:font and
        /// w:char. It then reads the element's inner XML. A symbol mark needs both attributes;
        /// otherwise the inner XML becomes the custom marker text.
        /// </summary>
        private void ReadCustomMark(XmlReader reader, Footnote note)
        {
            note.IsAutoNumbered = false;

            SkipToContent(reader);

            // Both attributes are read before ReadInnerXml, because that call moves the reader
            // past the element.
            string fontName = reader.GetAttribute("font", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string symbol = reader.GetAttribute("char", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            //Custom mark.
            string customMark = reader.ReadInnerXml();

            if (fontName != null && symbol != null)
            {
                note.SymbolFontName = fontName;
                // Symbol codes in the private-use range are written with an "F0" prefix, as in
                // "F0A7"; the leading prefix is dropped so the remaining two hex digits fit in a
                // byte, giving 0xA7 ("F0F0" gives 0xF0).
                if (symbol.Length > 2 && symbol.StartsWith("F0", StringComparison.OrdinalIgnoreCase))
                    symbol = symbol.Substring(2);
                // Codes without the prefix parse as written, so "2A" gives 42. More than two hex
                // digits left after stripping, as in "F0123" leaving 0x123 = 291, overflow a byte
                // and throw.
                byte symbolCode = byte.Parse(symbol, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                note.SymbolCode = symbolCode;
            }
            else if (customMark != null)
                note.CustomMarker = customMark;
        }

        /// <summary>
        /// Builds a one-character run for the note reference mark. When a pending format in c_URX
        /// is set it is applied. Unlike ReadShapePicture, this method does not clear c_URX.
        /// </summary>
        private TextRange CreateNoteMarker()
        {
            TextRange marker = new TextRange(c_U7Q);
            //0x0002  - footnote marker fragment.
            marker.Text = ((char)2).ToString();
            if (c_URX != null)
                marker.ApplyCharacterFormat(c_URX);
            return marker;
        }

        private ParagraphItem ReadPicture(XmlReader reader, Paragraph paragraph)
        {
            // Only a pict element is accepted here. Any other element throws, so callers must
            // dispatch on the name first.
            if (reader.LocalName != "pict")
                throw new XmlException("picture shape element");

            // The pict element is buffered so it can be classified and then read again by
            // whichever reader handles its kind.
            MemoryStream content = ReadElementStream(reader);

            content.Position = 0;
            // GetPictShapeKind reads the buffer from the start. The rewind afterwards gives the
            // chosen reader a fresh start.
            c_GXA shapeKind = GetPictShapeKind(content);

            content.Position = 0;

            c_FXA.c_OTX(content);

            // Kind A is read as a text box, C as a picture and D as a watermark. Any other kind is
            // kept through ReadKeptShape. The watermark branch returns null, so the paragraph
            // receives no item for it.
            switch (shapeKind)
            {
                case c_GXA.A:
                    return ReadTextBox(content);

                case c_GXA.C:
                    content.Position = 0;
                    return ReadShapePicture(content);

                case c_GXA.D:
                    ReadWatermark(content, paragraph);
                    return null;

                default:
                    content.Position = 0;
                    return ReadKeptShape(content);
            }
        }

        /// <summary>
        /// Reads the shape only while Watermark.Type is 0. The id prefix of the first shape element
        /// picks a text or picture watermark, and other ids read nothing. A watermark paragraph
        /// inside a header or footer also sets that part's c_MUW flag, whether or not a watermark
        /// was read.
        /// </summary>
        private void ReadWatermark(MemoryStream content, Paragraph paragraph)
        {
            if (c_U7Q.Watermark.Type == 0)
            {
                string shapeId = FindAttribute(content, "shape", "id", null);
                if (shapeId.StartsWith("PowerPlusWaterMarkObject"))
                    ReadTextWatermark(content);
                else if (shapeId.StartsWith("WordPictureWatermark"))
                    ReadPictureWatermark(content);
            }
            if (paragraph.OwnerBody is HeaderFooter)
            {
                HeaderFooter headerFooter = paragraph.OwnerBody as HeaderFooter;
                if (headerFooter != null)
                {
                    headerFooter.c_MUW = true;
                }
            }
        }

        private void ReadPictureWatermark(MemoryStream content)
        {
            // c_LUW switches the document watermark to the picture kind first, so the cast that
            // follows yields a PictureWatermark.
            c_U7Q.c_LUW(WatermarkType.PictureWatermark);
            PictureWatermark watermark = c_U7Q.Watermark as PictureWatermark;

            string relationId = FindAttribute(content, "imagedata", "id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            Picture picture = new Picture(c_U7Q);
            // The image relationship is always resolved with the header/footer flag set to true,
            // whatever c_JRX holds.
            picture.LoadImage(c_F2X(relationId, true, false));
            watermark.c_O3X = picture;

            string gain = FindAttribute(content, "imagedata", "gain", null);
            string blackLevel = FindAttribute(content, "imagedata", "blacklevel", null);
            // Washout is cleared only when both gain and blacklevel are absent. If either one is
            // present, the current value is left unchanged.
            if (gain == null && blackLevel == null)
                watermark.Washout = false;

            // FindAttribute has rewound the stream, but a new reader is still needed to walk it
            // for the size.
            content.Position = 0;
            XmlReader reader = c_FXA.c_OTX(content);
            ReadPictureWatermarkSize(reader, watermark);
        }

        /// <summary>
        /// Looks for the first shape element and takes its width and height from the style string
        /// through c_U3X. Both must be found before either is applied. For example,
        /// "position:absolute;width:415pt;height:200pt" sets both sizes. A shape without a style
        /// attribute ends the search at once.
        /// </summary>
        private void ReadPictureWatermarkSize(XmlReader reader, PictureWatermark watermark)
        {
            if (reader.IsEmptyElement)
                return;

            string rootName = reader.LocalName;
            reader.Read();
            // The loop ends at the first node with the root's local name, which is normally the
            // root's end tag.
            while (reader.LocalName != rootName)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "shape":
                            string style = reader.GetAttribute("style");
                            if (style == null)
                                return;
                            float width = float.MaxValue;
                            float height = float.MaxValue;
                            string[] styleItems = style.Split(';');
                            string styleItem = null;
                            for (int i = 0, count = styleItems.Length; i < count; i++)
                            {
                                styleItem = styleItems[i];
                                if (styleItem.StartsWith("width:"))
                                {
                                    styleItem = styleItem.Replace("width:", string.Empty);
                                    width = c_U3X(styleItem);
                                }
                                else if (styleItem.StartsWith("height:"))
                                {
                                    styleItem = styleItem.Replace("height:", string.Empty);
                                    height = c_U3X(styleItem);
                                    // Scanning stops at height. If height comes before width,
                                    // width stays at float.MaxValue and the picture size is left
                                    // as loaded.
                                    break;
                                }
                            }
                            if (width != float.MaxValue && height != float.MaxValue)
                            {
                                watermark.c_O3X.Height = height;
                                watermark.c_O3X.Width = width;
                            }

                            reader.Read();
                            break;

                        default:
                            reader.Read();
                            break;
                    }
                }
                else
                {
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// Switches the document watermark to the text kind. Semitransparent is cleared when no
        /// fill element carries an opacity. FindAttribute leaves the stream at position 0, so the
        /// new reader starts at the beginning.
        /// </summary>
        private void ReadTextWatermark(Stream content)
        {
            c_U7Q.c_LUW(WatermarkType.TextWatermark);
            TextWatermark watermark = c_U7Q.Watermark as TextWatermark;
            string opacity = FindAttribute(content, "fill", "opacity", null);
            if (opacity == null)
                watermark.Semitransparent = false;
            XmlReader reader = c_FXA.c_OTX(content);
            ReadTextWatermarkShape(reader, watermark);
        }

        /// <summary>
        /// A shape element supplies the colour and box size, and a textpath element supplies the
        /// text and font. A shape without fillcolor ends the whole read, so any textpath after it
        /// is skipped.
        /// </summary>
        private void ReadTextWatermarkShape(XmlReader reader, TextWatermark watermark)
        {
            if (reader.IsEmptyElement)
                return;

            string rootName = reader.LocalName;
            reader.Read();
            while (reader.LocalName != rootName)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "textpath":
                            if (reader.GetAttribute("string") != null)
                            {
                                watermark.Text = reader.GetAttribute("string");
                            }
                            if (reader.GetAttribute("style") != null)
                            {
                                // The box size already read from the shape style is captured here.
                                // ReadTextWatermarkFont writes it back after assigning Size, so
                                // the shape's values are kept.
                                int height = watermark.c_Y3X;
                                int width = watermark.c_A4X;
                                ReadTextWatermarkFont(reader, watermark, height, width);
                            }

                            break;

                        case "shape":
                            string fillColor = reader.GetAttribute("fillcolor");
                            if (fillColor == null)
                                return;
                            {
                                // The VML value "auto" is mapped to white. Any other value is
                                // converted by c_CWX.
                                if (fillColor == "auto")
                                {
                                    watermark.Color = Color.White;
                                }
                                else
                                {
                                    watermark.Color = c_CWX(fillColor);
                                }
                                ReadTextWatermarkStyle(reader, watermark);
                            }
                            break;
                    }
                    reader.Read();
                }
                else
                {
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// Reads width and height from the shape style and scales c_U3X's result by 20. For
        /// example, a parsed 468 is stored as 9360. Layout is set to Horizontal only when no item
        /// starts with "rotation"; otherwise it is left as it was.
        /// </summary>
        private void ReadTextWatermarkStyle(XmlReader reader, TextWatermark watermark)
        {
            string style = reader.GetAttribute("style");
            if (style.Length == 0)
                return;

            string[] styleItems = style.Split(';');

            string styleItem = null;
            bool isHorizontal = true;
            for (int i = 0, count = styleItems.Length; i < count; i++)
            {
                styleItem = styleItems[i];

                if (styleItem.StartsWith("width:"))
                {
                    styleItem = styleItem.Replace("width:", string.Empty);
                    watermark.c_A4X = (int)(c_U3X(styleItem) * 20);
                }
                else if (styleItem.StartsWith("height:"))
                {
                    styleItem = styleItem.Replace("height:", string.Empty);
                    watermark.c_Y3X = (int)(c_U3X(styleItem) * 20);
                }
                else if (styleItem.StartsWith("rotation"))
                    isHorizontal = false;
            }
            if (isHorizontal)
                watermark.Layout = WatermarkLayout.Horizontal;
        }

        /// <summary>
        /// Takes the font family from the first style item, removing quotes and the property name,
        /// so font-family:"Calibri" gives Calibri. The size is read only when there are exactly two
        /// items. "font-size:2in" becomes 144, that is 2 inches at 72 points each. Any other size
        /// goes through c_U3X.
        /// </summary>
        private void ReadTextWatermarkFont(XmlReader reader, TextWatermark watermark, int height, int width)
        {
            string style = reader.GetAttribute("style");
            if (style.Length == 0)
                return;

            string[] styleItems = style.Split(';');
            string fontFamily = styleItems[0];
            fontFamily = fontFamily.Replace("\"", string.Empty);
            watermark.FontName = fontFamily.Replace("font-family:", string.Empty);
            string fontSize = styleItems.Length == 2 ? styleItems[1] : string.Empty;
            if (fontSize != string.Empty)
            {
                if (fontSize == "font-size:2in")
                    watermark.Size = 144;
                else
                {
                    fontSize = fontSize.Replace("font-size:", string.Empty);
                    watermark.Size = c_U3X(fontSize);
                }
                // The width and height captured by the caller are restored only when a size item
                // was present.
                watermark.c_Y3X = height;
                watermark.c_A4X = width;
            }
        }

        /// <summary>
        /// Scans the buffered XML from the start and returns the named attribute of the first
        /// element with a matching local name that has it. If none does, it returns null. Either
        /// way the stream is rewound to 0, so callers can open a new reader or search again.
        /// </summary>
        private string FindAttribute(Stream content, string elementName, string attributeName, string namespaceUri)
        {
            content.Position = 0;
            XmlReader reader = c_FXA.c_OTX(content);
            while (reader.Read())
            {
                if (reader.LocalName == elementName)
                {
                    string value = reader.GetAttribute(attributeName, namespaceUri);
                    if (value != null)
                    {
                        content.Position = 0;
                        return value;
                    }
                }
            }
            content.Position = 0;
            return null;
        }

        /// <summary>
        /// Creates the picture and passes any pending c_URX to its c_BWW.c_MMW. c_URX is then
        /// cleared so a later item does not pick it up.
        /// </summary>
        private Picture ReadShapePicture(MemoryStream content)
        {
            XmlReader reader = c_FXA.c_OTX(content);
            Picture picture = new Picture(c_U7Q);
            if (c_URX != null)
                picture.c_BWW.c_MMW(c_URX);
            c_URX = null;
            ReadShapePicture(reader, picture);
            return picture;
        }

        /// <summary>
        /// Only shape children are handled. Their style is applied before their children are read,
        /// so that ReadPictureChildren can save and restore the style-derived size around
        /// LoadImage. The node must be a Picture, since the cast result is used directly.
        /// </summary>
        private void ReadShapePicture(XmlReader reader, INode node)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            string rootName = reader.LocalName;
            reader.Read();
            while (reader.LocalName != rootName)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "shape":
                            ReadPictureStyle(reader, node);
                            Picture picture = node as Picture;
                            picture.c_YYW = true;
                            ReadPictureChildren(reader, node);
                            break;
                    }
                    reader.Read();
                }
                else
                {
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// Reads the imagedata, wrap and border children of a picture shape. Children come after
        /// the shape's style, so a wrap child overrides the wrapping style that z-index set.
        /// </summary>
        private void ReadPictureChildren(XmlReader reader, INode node)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            string rootName = reader.LocalName;
            reader.Read();

            Picture picture = node as Picture;

            while (reader.LocalName != rootName)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {

                    string relationId;
                    int inHeaderFooter;

                    switch (reader.LocalName)
                    {
                        case "imagedata":
                            relationId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                            // An imagedata element without a relationship id loads no image and
                            // leaves the picture empty.
                            if (relationId == null || relationId == string.Empty)
                            {
                                break;
                            }

                            // A c_JRX value beginning with "header" or "footer", for example
                            // "header1.xml", makes c_F2X resolve the id as header/footer content.
                            if (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer"))
                                inHeaderFooter = 1;
                            else
                                inHeaderFooter = 0;

                            bool isHeaderFooter = inHeaderFooter == 0 ? false : true;
                            // The size taken from the shape style is saved and restored around
                            // LoadImage. This keeps the document's size in place of whatever size
                            // LoadImage sets from the image.
                            float width = picture.Width;
                            float height = picture.Height;
                            picture.LoadImage(c_F2X(relationId, isHeaderFooter, false));
                            picture.Width = width;
                            picture.Height = height;
                            break;

                        case "wrap":
                            string wrapType = reader.GetAttribute("type");
                            if (wrapType != null)
                                picture.TextWrappingStyle = GetTextWrappingStyle(wrapType);
                            string wrapSide = reader.GetAttribute("side");
                            if (wrapSide != null)
                                picture.TextWrappingType = GetTextWrappingType(wrapSide);
                            break;

                        case "bordertop":
                            ReadPictureBorder(reader, picture.c_N4X.Top);
                            break;

                        case "borderleft":
                            ReadPictureBorder(reader, picture.c_N4X.Left);
                            break;

                        case "borderbottom":
                            ReadPictureBorder(reader, picture.c_N4X.Bottom);
                            break;

                        case "borderright":
                            ReadPictureBorder(reader, picture.c_N4X.Right);
                            break;
                    }

                    reader.Read();
                }
                else
                {
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// Sets the border type through c_NPQ and the line width from the VML width divided by 20.
        /// For example, "40" gives 2.0. A width that is not an integer throws a FormatException.
        /// </summary>
        private void ReadPictureBorder(XmlReader reader, Border border)
        {
            string value = reader.GetAttribute("type");
            if (value != null)
                border.BorderType = c_NPQ(value, border);

            value = reader.GetAttribute("width");
            if (value != null)
            {
                border.LineWidth = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20f;
            }
        }

        /// <summary>
        /// Splits the trimmed style on ';' and lets c_L4Z turn each item into a name and a value.
        /// Items it returns null for are skipped, and unknown names are ignored. The alt text is
        /// assigned even when the attribute is absent.
        /// </summary>
        private void ReadPictureStyle(XmlReader reader, INode node)
        {
            Picture picture = node as Picture;
            string style = reader.GetAttribute("style");
            if (style != null)
            {
                style = style.Trim();
                char[] separators = new char[1] { ';' };
                string[] stringValues = style.Split(separators);
                string[] property = new string[2];
                for (int i = 0, count = stringValues.Length; i < count; i++)
                {
                    property = c_L4Z(stringValues[i]);
                    if (property != null)
                        ApplyPictureStyleProperty(picture, property[0], property[1]);
                }
            }
            picture.AlternativeText = reader.GetAttribute("alt");
        }

        /// <summary>
        /// Applies one style property. Items are applied in string order, so a later item can
        /// override an earlier one. For example, "position:absolute" sets Column/Paragraph origins,
        /// and a later mso-position-*-relative item replaces them.
        /// </summary>
        private void ApplyPictureStyleProperty(Picture picture, string name, string value)
        {
            switch (name)
            {

                case "margin-left":
                    picture.HorizontalPosition = c_U4X(value);
                    break;

                case "margin-top":
                    picture.VerticalPosition = c_U4X(value);
                    break;

                case "width":
                    picture.Width = c_U4X(value);
                    break;

                case "height":
                    picture.Height = c_U4X(value);
                    break;

                case "z-index":
                    // A positive z-index puts the picture in front of the text. Zero or a negative
                    // value, such as -251658240, puts it behind. Either way the wrapping style is
                    // overwritten, and a non-integer value throws.
                    int zIndex = int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                    picture.c_V4X = zIndex;
                    picture.IsBelowText = zIndex > 0 ? false : true;
                    if (picture.IsBelowText)
                        picture.TextWrappingStyle = TextWrappingStyle.Behind;
                    else
                        picture.TextWrappingStyle = TextWrappingStyle.InFrontOfText;
                    break;
                case "mso-position-horizontal":
                    picture.HorizontalAlignment = ParseHorizontalAlignment(value);
                    break;

                case "mso-position-vertical":
                    picture.VerticalAlignment = ParseVerticalAlignment(value);
                    break;

                case "mso-position-vertical-relative":
                    picture.VerticalOrigin = ParseVerticalOrigin(value);
                    break;

                case "mso-position-horizontal-relative":
                    picture.HorizontalOrigin = ParseHorizontalOrigin(value);
                    break;

                case "position":
                    if (!string.IsNullOrEmpty(value) && value == "absolute")
                    {
                        picture.HorizontalOrigin = HorizontalOrigin.Column;
                        picture.VerticalOrigin = VerticalOrigin.Paragraph;
                    }
                    break;
            }
        }

        /// <summary>
        /// Rewinds the buffer, because ReadPicture may have left it after classification, and reads
        /// it into a new text box.
        /// </summary>
        private TextBox ReadTextBox(MemoryStream content)
        {
            content.Position = 0;
            XmlReader reader = c_FXA.c_OTX(content);
            TextBox textBox = new TextBox(c_U7Q);
            ReadTextBox(reader, textBox);
            return textBox;
        }

        /// <summary>
        /// Skips the root start tag and any non-content nodes, then handles each shape child. Its
        /// style is applied before its children are read.
        /// </summary>
        private void ReadTextBox(XmlReader reader, INode node)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            string rootName = reader.LocalName;

            reader.Read();
            SkipToContent(reader);

            while (reader.LocalName != rootName)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {

                    switch (reader.LocalName)
                    {
                        case "shape":
                            ReadTextBoxStyle(reader, node);
                            ReadTextBoxShape(reader, node);
                            break;
                    }

                    reader.Read();
                }
                else
                {
                    reader.Read();
                }
            }
        }

        /// <summary>
        /// Reads a text box shape's fill, stroke, inner textbox and wrap children. Unlike the other
        /// walkers, this loop stops at the first end element of any name.
        /// </summary>
        private void ReadTextBoxShape(XmlReader reader, INode node)
        {
            if (reader.IsEmptyElement)
            {
                return;
            }

            string rootName = reader.LocalName;
            reader.Read();

            bool isPositioned = false;

            while (reader.NodeType != XmlNodeType.EndElement && reader.LocalName != rootName)
            {
                // Reset on every pass, so only a fill reader that consumed its element can stop
                // the next Read.
                isPositioned = false;
                if (reader.NodeType == XmlNodeType.Element)
                {

                    string wrapType;
                    switch (reader.LocalName)
                    {
                        case "fill":
                            isPositioned = ReadTextBoxFill(reader, node as TextBox);
                            break;

                        case "stroke":
                            ReadTextBoxStroke(reader, node as TextBox);
                            break;


                        case "textbox":
                            ReadTextBoxInset(reader, node as TextBox);
                            c_E5X(reader, node as TextBox);
                            // c_URX is cleared before the text box content is read, so a pending
                            // format is not carried into the box's paragraphs.
                            c_URX = null;
                            ReadTextBoxContent(reader, node);
                            break;

                        case "wrap":
                            wrapType = reader.GetAttribute("type");
                            if (wrapType != null)
                                (node as TextBox).TextBoxFormat.TextWrappingStyle = GetTextWrappingStyle(wrapType);
                            break;
                    }
                    if (!isPositioned)
                        reader.Read();
                }
                else
                {
                    reader.Read();
                }
            }
        }


        /// <summary>
        /// Sends tile and frame fills to ReadPictureFill, gradient fills to ReadGradientFill and
        /// pattern fills to ReadPatternFill. It returns true when the reader was already moved past
        /// the fill element, which tells the caller not to read again. An opacity of "0" clears the
        /// fill colour.
        /// </summary>
        private bool ReadTextBoxFill(XmlReader reader, TextBox textBox)
        {
            bool isPositioned = false;
            string fillType = reader.GetAttribute("type");

            if (fillType != null)
            {

                switch (fillType)
                {
                    case "tile":
                    case "frame":
                        ReadPictureFill(reader, textBox, fillType);
                        break;

                    case "gradient":
                    case "gradientRadial":
                        ReadGradientFill(reader, textBox.TextBoxFormat.FillEfects);
                        // A radial fill reads the element's inner XML, which leaves the reader past
                        // it, so the caller must not read again.
                        isPositioned = fillType == "gradientRadial";
                        break;

                    case "pattern":
                        ReadPatternFill(reader, textBox.TextBoxFormat.FillEfects);
                        // The pattern fill is read as a whole node, which moves the reader on.
                        isPositioned = true;
                        break;
                }
            }
            string opacity = reader.GetAttribute("opacity");
            if (opacity == "0")
                textBox.TextBoxFormat.FillColor = Color.Empty;
            return isPositioned;
        }

        /// <summary>
        /// Marks the background as a gradient and sets both colours. A gradientRadial type is read
        /// as radial; every other type, including "gradient", is read as linear.
        /// </summary>
        private void ReadGradientFill(XmlReader reader, Background background)
        {
            string fillType = reader.GetAttribute("type");
            background.Type = BackgroundType.Gradient;
            ReadGradientColors(reader, background);
            if (fillType == "gradientRadial")
                ReadRadialGradient(reader, background.Gradient);
            else
                ReadLinearGradient(reader, background.Gradient);
        }

        /// <summary>
        /// Color1 comes from the background's current colour, or white when it is Color.Empty.
        /// Color2 comes from the color2 attribute, or black when absent.
        /// </summary>
        private void ReadGradientColors(XmlReader reader, Background background)
        {
            BackgroundGradient gradient = background.Gradient;
            if (background.Color == Color.Empty)
                gradient.Color1 = Color.White;
            else
                gradient.Color1 = background.Color;
            string color2 = reader.GetAttribute("color2");
            if (color2 == null)
                gradient.Color2 = Color.Black;
            else
                gradient.Color2 = c_CWX(color2);
        }

        /// <summary>
        /// An absent angle gives Horizontal, "-90" Vertical, "-135" DiagonalUp and "-45"
        /// DiagonalDown. Any other angle leaves ShadingStyle unchanged, while the variant is always
        /// set from focus.
        /// </summary>
        private void ReadLinearGradient(XmlReader reader, BackgroundGradient gradient)
        {
            string focus = reader.GetAttribute("focus");
            string angle = reader.GetAttribute("angle");
            if (angle == null)
                gradient.ShadingStyle = GradientShadingStyle.Horizontal;
            else if (angle == "-90")
                gradient.ShadingStyle = GradientShadingStyle.Vertical;
            else if (angle == "-135")
                gradient.ShadingStyle = GradientShadingStyle.DiagonalUp;
            else if (angle == "-45")
                gradient.ShadingStyle = GradientShadingStyle.DiagonalDown;
        
            gradient.ShadingVariant = GetShadingVariant(focus);
        }

        private void ReadRadialGradient(XmlReader reader, BackgroundGradient gradient)
        {
            // The attributes are read first because ReadInnerXml moves the reader past the fill
            // element.
            string focusPosition = reader.GetAttribute("focusposition");
            string focus = reader.GetAttribute("focus");
            string innerXml = reader.ReadInnerXml();
            // A fill with child content counts as from-corner. Its focusposition maps as follows:
            // absent gives up, "1" down, "1,1" middle, ",1" out. Other values leave the variant
            // unchanged. An empty fill counts as from-center and takes its variant from focus.
            if (innerXml != string.Empty)
            {
                gradient.ShadingStyle = GradientShadingStyle.FromCorner;
                if (focusPosition == null)
                    gradient.ShadingVariant = GradientShadingVariant.ShadingUp;
                else if (focusPosition == "1")
                    gradient.ShadingVariant = GradientShadingVariant.ShadingDown;
                else if (focusPosition == "1,1")
                    gradient.ShadingVariant = GradientShadingVariant.ShadingMiddle;
                else if (focusPosition == ",1")
                    gradient.ShadingVariant = GradientShadingVariant.ShadingOut;
            }
            else
            {
                gradient.ShadingStyle = GradientShadingStyle.FromCenter;
                gradient.ShadingVariant = GetShadingVariant(focus);
            }
       }

        /// <summary>
        /// Maps focus to a variant: null gives ShadingDown, "100%" ShadingUp and "50%"
        /// ShadingMiddle. Any other value, such as "-50%", gives ShadingOut.
        /// </summary>
        private GradientShadingVariant GetShadingVariant(string focus)
        {
            if (focus == null)
                return GradientShadingVariant.ShadingDown;
            else if (focus == "100%")
                return GradientShadingVariant.ShadingUp;
            else if (focus == "50%")
                return GradientShadingVariant.ShadingMiddle;
            else return GradientShadingVariant.ShadingOut;
        }

        private void ReadPatternFill(XmlReader reader, Background background)
        {
            // The relationship id is read while the reader is still on the fill element, because
            // the node is read whole on the next line.
            string relationId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            // The fill element is kept whole (as 048's c_M5X keeps it) for the DOCX writer to write back.
            background.c_R1Y = c_XWT.ReadNode(reader);

            if (relationId != null)
            {
                int inHeaderFooter;
                if (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer"))
                    inHeaderFooter = 1;
                else
                    inHeaderFooter = 0;

                // The header/footer flag follows c_JRX's prefix, as in ReadPictureChildren. The
                // image is stored in c_X5X only when an id exists.
                bool isHeaderFooter = inHeaderFooter == 0 ? false : true;
                background.c_X5X = c_F2X(relationId, isHeaderFooter, false);
            }
        }

        /// <summary>
        /// A fill with a relationship id becomes a Picture fill for "frame" and a Texture fill for
        /// "tile". Its image is resolved through c_F2X. Without an id the fill effects are left
        /// unchanged.
        /// </summary>
        private void ReadPictureFill(XmlReader reader, TextBox textBox, string fillType)
        {
            string relationId = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            if (relationId != null)
            {
                int inHeaderFooter;
                if (c_JRX.StartsWith("header") || c_JRX.StartsWith("footer"))
                    inHeaderFooter = 1;
                else
                    inHeaderFooter = 0;

                bool isHeaderFooter = inHeaderFooter == 0 ? false : true;
                if (fillType == "frame")
                    textBox.TextBoxFormat.FillEfects.Type = BackgroundType.Picture;
                else
                    textBox.TextBoxFormat.FillEfects.Type = BackgroundType.Texture;
                textBox.TextBoxFormat.FillEfects.c_T0W = c_F2X(relationId, isHeaderFooter, false);
            }
        }
        /// <summary>
        /// Maps a VML wrap type to a wrapping style. "none" gives Inline, and any unlisted or
        /// unknown value gives InFrontOfText.
        /// </summary>
        private TextWrappingStyle GetTextWrappingStyle(string wrapType)
        {

            switch (wrapType)
            {
                case "square":
                    return TextWrappingStyle.Square;

                case "tight":
                    return TextWrappingStyle.Tight;

                case "through":
                    return TextWrappingStyle.Through;

                case "topAndBottom":
                    return TextWrappingStyle.TopAndBottom;

                case "none":
                    return TextWrappingStyle.Inline;
            }

            return TextWrappingStyle.InFrontOfText;
        }


        /// <summary>
        /// "left" and "right" map directly. Any other side value gives Both.
        /// </summary>
        private TextWrappingType GetTextWrappingType(string wrapSide)
        {
            switch (wrapSide)
            {

                case "left":
                    return TextWrappingType.Left;

                case "right":
                    return TextWrappingType.Right;
            }
            return TextWrappingType.Both;
        }

    }
}
