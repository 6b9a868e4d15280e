/*
 * Reads the WordprocessingML styles part, and the picture bullets of the numbering part, from a
 * forward-only XmlReader into the document's style collection. ReadStyles walks the top-level
 * children of styles: docDefaults sets the document's default run and paragraph formats,
 * latentStyles is kept whole as a stream, and each style goes through ReadStyle and
 * ReadStyleProperties, which fill rPr, pPr, table, row, cell and conditional sections through the
 * shared Read* helpers. Style ids are mapped to display names in c_YSX as styles are read, and
 * link or basedOn references that cannot be settled yet are recorded and applied after the loop.
 * The helpers share one cursor rule: each starts on its element's start tag and stops on that
 * element's end tag, or on the element itself when it is empty, so the caller's next Read moves
 * past it.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;

using ComponentPro.Word;

namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentReader
    {

        /// <summary>
        /// Gives a list style a unique generated name whose prefix depends only on whether it is
        /// numbered; for example, a numbered list gets "Numbered_" followed by a new GUID string,
        /// and every other list type gets "Bulleted_".
        /// </summary>
        private void SetListStyleName(ListStyle listStyle)
        {
            if (listStyle.ListType == ListType.Numbered)
            {
                listStyle.Name = "Numbered_" + Guid.NewGuid().ToString();
            }
            else
            {
                listStyle.Name = "Bulleted_" + Guid.NewGuid().ToString();
            }
        }

        #region Methods
        /// <summary>
        /// Reads one numPicBullet entry by scanning forward through nodes rather than parsing the
        /// element tree, so it depends on the shape and imagedata descendants appearing in that
        /// order. On success the loaded picture is stored in c_SSX under the bullet's
        /// numPicBulletId, and the reader is left on the numPicBullet end tag.
        /// </summary>
        private void ReadPictureBullet(XmlReader reader)
        {
            // The bullet id is taken before moving away, because GetAttribute reads only the node
            // the reader is currently on.
            string idStr = reader.GetAttribute("numPicBulletId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // Skips every node, of any depth or type, until one whose local name is shape; the
            // shape's style attribute carries the bullet's size.
            while (reader.LocalName != "shape")
            {
                reader.Read();
            }
            string styleStr = GetShapeStyle(reader);
            // An empty shape has no imagedata child, so no picture is created and only the final
            // scan to numPicBullet runs.
            if (!reader.IsEmptyElement)
            {
                while (reader.LocalName != "imagedata")
                {
                    reader.Read();
                }

                string relationshipId = GetImageRelationshipId(reader);
                // Without a relationship id there is no image to load, so the method returns with
                // the reader still on imagedata and nothing added to c_SSX.
                if (relationshipId == null || relationshipId.Length == 0)
                {
                    return;
                }
                Picture picture = new Picture(this.c_U7Q);

                // The relationship id is passed to c_F2X, and what it returns is what LoadImage
                // loads.
                picture.LoadImage(c_F2X(relationshipId, false, true));

                // The size comes from the shape's style string read earlier, for example
                // "width:9pt;height:9pt".
                ApplyPictureSize(picture, styleStr);
                // An empty bullet id or a null c_XYA on the picture leaves the bullet out of
                // c_SSX.
                if (idStr == string.Empty || picture.c_XYA == null)
                {
                    return;
                }
                c_SSX.Add(idStr, picture);
            }

            // Moves forward to the numPicBullet end tag so the caller resumes after this bullet.
            while (reader.LocalName != "numPicBullet")
            {
                reader.Read();
            }
        }

        /// <summary>
        /// Sets the picture's width and height from a CSS-like style string. Every "pt" is removed
        /// first, the string is split on ';', and each entry starting exactly with "width:" or
        /// "height:" is passed to ParseSize. For "width:9pt;height:12pt" the entries become
        /// "width:9" and "height:12", so the width is parsed from "9" and the height from "12".
        /// Entries with any other prefix are ignored, and a missing width or height leaves that
        /// size unchanged.
        /// </summary>
        private void ApplyPictureSize(Picture picture, string styleText)
        {
            styleText = styleText.Replace("pt", string.Empty);
            string[] sizeAttrs = styleText.Split(new char[] { ';' });
            int i;
            for (i = 0; i < sizeAttrs.Length; i++)
            {
                string sizeAttr = sizeAttrs[i];
                if (sizeAttr.StartsWith("width:"))
                {
                    sizeAttr = sizeAttr.Replace("width:", string.Empty);
                    picture.Width = this.ParseSize(sizeAttr);
                }
                else if (sizeAttr.StartsWith("height:"))
                {
                    sizeAttr = sizeAttr.Replace("height:", string.Empty);
                    picture.Height = this.ParseSize(sizeAttr);
                }
            }
        }

        /// <summary>
        /// Turns one size token into points. A token ending in "in" has the unit removed, is parsed
        /// by c_U4X and converted from inches to points through UnitsConvertor; any other token has
        /// "pt" removed and the number from c_U4X is returned as points.
        /// </summary>
        private float ParseSize(string value)
        {
            if (value.EndsWith("in"))
            {
                // Inches may be fractional, as "0.5in".
                float inch = this.c_U4X(value.Replace("in", string.Empty));
                return (float)UnitsConvertor.Instance.ConvertUnits(inch, PrintUnits.Inch, PrintUnits.Point);
            }
            // ApplyPictureSize has already removed "pt", so this Replace matters only when
            // ParseSize is called with a raw token.
            value = value.Replace("pt", string.Empty);

            return this.c_U4X(value);
        }

        /// <summary>
        /// Returns the r:id attribute of an imagedata node, which names the image part in the
        /// relationships namespace; the result is null when the attribute is absent.
        /// </summary>
        private string GetImageRelationshipId(XmlReader reader)
        {
            // Guards the cursor rule: the reader must sit on imagedata, otherwise an XmlException
            // is thrown.
            if (reader.LocalName != "imagedata")
            {
                throw new XmlException("imagedata - relationship id of shape");
            }

            string relationshipId = reader.GetAttribute("id",
                                  "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            return relationshipId;
        }

        /// <summary>
        /// Returns the unqualified style attribute of a VML shape node, or null when it has none,
        /// and throws if the reader is not on a shape.
        /// </summary>
        private string GetShapeStyle(XmlReader reader)
        {
            if (reader.LocalName != "shape")
            {
                throw new XmlException("shape - Picture bullet");
            }

            string styleString = reader.GetAttribute("style");

            return styleString;
        }

        /// <summary>
        /// Entry point for the styles part. After the child loop it runs three passes in a fixed
        /// order: base styles, then linked styles, then list styles; they run last because they
        /// resolve names recorded while every style was being read.
        /// </summary>
        private void ReadStyles(XmlReader reader)
        {
            if (null == reader)
                throw new ArgumentNullException("reader");

            // Skips the XML declaration, whitespace and comments so the check below sees the root
            // element.
            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            if (reader.LocalName != "styles")
                throw new XmlException("Unexpected xml tag " + reader.LocalName);

            // A self-closing styles element has no children, so the resolution passes are skipped
            // too.
            if (true == reader.IsEmptyElement)
                return;


            // readed records whether the handler already moved the reader past the current
            // element; when it did, the loop must not call Read again or it would skip a sibling.
            bool readed = false;
            reader.Read();
            this.SkipToContent(reader);
            // The loop stops at the first end tag the reader meets, as well as at any node named
            // styles; each handler stops on its own end tag and the Read below moves past it.
            while (reader.NodeType != XmlNodeType.EndElement
                && reader.LocalName != "styles")
            {
                readed = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "docDefaults":
                            // ReadDocDefaults stops on the docDefaults end tag, so readed stays
                            // false and the Read below moves past it.
                            this.ReadDocDefaults(reader);
                            break;

                        case "latentStyles":
                            // ReadLatentStyles consumes the element through ReadElementStream,
                            // which leaves the reader past it, hence readed is set.
                            ReadLatentStyles(reader);
                            readed = true;
                            break;

                        case "style":
                            // ReadStyle returns true only when it handed the element to
                            // ReadElementStream, which is the numbering-style case.
                            readed = ReadStyle(reader);
                            break;
                        default:
                            break;
                    }
                    // Elements with no case here are entered by this Read, and the loop continues
                    // with their first child.
                    if (!readed)
                    {
                        reader.Read();
                    }
                }
                else
                    reader.Skip();

                // Skips whitespace and similar nodes so the loop test and switch see the next
                // element or end tag.
                this.SkipToContent(reader);


            }

            // For each entry in c_MRX, whose key is a style name and whose value is a style id,
            // the id is turned into a display name through c_YSX and set as that style's base.
            ApplyParagraphBaseStyles();

            ApplyLinkedStyles();

            ApplyListStyles();
        }

        /// <summary>
        /// Applies base styles recorded in c_MRX once all styles exist; a missing style or an id
        /// not in c_YSX skips the entry silently. A null c_MRX means nothing was recorded.
        /// </summary>
        private void ApplyParagraphBaseStyles()
        {
            if (null == c_MRX)
                return;

            foreach (string key in c_MRX.Keys)
            {
                Style style = c_U7Q.Styles.FindByName(key) as Style;
                if (null != style && c_YSX.ContainsKey(c_MRX[key]))
                {
                    // The value is looked up twice: c_MRX gives a style id, and c_YSX turns it
                    // into the display name that ApplyBaseStyle takes.
                    style.ApplyBaseStyle(c_YSX[c_MRX[key]]);
                }
            }
        }

        /// <summary>
        /// Repoints the list style of each paragraph style through a two-step name lookup in c_QSX:
        /// c_S9X on the current list style is a key whose value is itself a key in c_QSX. For
        /// example, if c_QSX maps "a" to "b" and "b" to "c", a list style with c_S9X "a" leads to
        /// ApplyStyle("c"). If either lookup fails, the paragraph style keeps its list format.
        /// </summary>
        private void ApplyListStyles()
        {
            foreach (IStyle istyle in c_U7Q.Styles)
            {
                if (istyle is ParagraphStyle)
                {
                    // Only paragraph styles carry a ListFormat, so character and table styles are
                    // skipped by the test above.
                    ListStyle listStyle = (istyle as ParagraphStyle).ListFormat.CurrentListStyle;
                    if (null != listStyle && null != listStyle.c_S9X)
                    {
                        if (c_QSX.ContainsKey(listStyle.c_S9X))
                        {
                            string listStyleName = c_QSX[listStyle.c_S9X];

                            if (c_QSX.ContainsKey(listStyleName))
                            {
                                string actualStyleName = c_QSX[listStyleName];
                                (istyle as ParagraphStyle).ListFormat.ApplyStyle(actualStyleName);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the linked style, c_V4W, for links that named a style not yet read at the time.
        /// Each c_KRX entry pairs a style name with a style id, and the id is translated through
        /// c_YSX; ids still unknown are left unlinked.
        /// </summary>
        private void ApplyLinkedStyles()
        {
            if (null == c_KRX)
                return;

            foreach (string key in c_KRX.Keys)
            {
                Style style = c_U7Q.Styles.FindByName(key) as Style;
                string id = c_KRX[key];
                if (c_YSX.ContainsKey(id))
                {
                    // This is the same assignment ReadStyleProperties makes for a link whose
                    // target was already known.
                    style.c_V4W = c_YSX[id];
                }
            }
        }

        /// <summary>
        /// Creates one style from a style element and adds it to the document. The return value
        /// tells ReadStyles whether the reader was already moved past the element: true only for
        /// numbering styles, which are kept as a raw stream; false for every other path, including
        /// empty elements and elements without attributes.
        /// </summary>
        private bool ReadStyle(XmlReader reader)
        {
            if (null == reader)
                throw new ArgumentNullException("reader");

            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            if (reader.LocalName != "style")
                throw new XmlException("Unexpected xml tag " + reader.LocalName);
            // An empty style element yields no style and leaves the reader on it for the caller's
            // Read.
            if (true == reader.IsEmptyElement)
                return false;

            // A style with no attributes has no type or id; it is stepped into once here, and the
            // caller then reads again.
            if (!reader.HasAttributes)
            {
                reader.Read();
                return false;
            }

            // The type is lowercased so CreateStyle matches "paragraph", "character" or "table"
            // whatever the case in the file.
            string styleType = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main").ToLower();
            if (styleType == "numbering")
            {
                // Numbering styles become no Style object; the element is consumed whole, and
                // returning true stops ReadStyles from calling Read again.
                ReadElementStream(reader);
                return true;
            }
            Style style = this.CreateStyle(styleType);
            // The styleId is used as the name for now; a later name child replaces it with the
            // display name and records the id-to-name pair in c_YSX.
            style.Name = reader.GetAttribute("styleId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            // Puts the reader back on the element node, since ReadStyleProperties expects to start
            // on the style start tag.
            reader.MoveToElement();
            ReadStyleProperties(reader, style);

            // The style is added only after its properties are read, so a later basedOn lookup by
            // display name finds it complete.
            c_U7Q.Styles.Add(style);
            return false;
        }

        /// <summary>
        /// Fills a newly created style from the children of its style element and leaves the reader
        /// on the style end tag. Formatting children go to the matching format object, flags go
        /// through ReadToggle, and name, link and basedOn update the id map and the deferred
        /// reference tables that later passes use.
        /// </summary>
        private void ReadStyleProperties(XmlReader reader, Style style)
        {
            if (null == reader)
                throw new ArgumentNullException("reader");

            if (null == style)
                throw new ArgumentException("style");

            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();
            if (reader.LocalName != "style")
                throw new XmlException("Unexpected xml tag " + reader.LocalName);
            if (true == reader.IsEmptyElement)
                return;

            bool readed = false;
            // Set when a basedOn child is seen. If it is never set, a paragraph style with c_P4W
            // gets RemoveBaseStyle applied at the end.
            bool inherited = false;
            // Steps inside the style element, after its attributes, to reach the first child.
            reader.Read();
            this.SkipToContent(reader);
            // As in ReadStyles, the first end tag reached ends the loop; each child handler stops
            // on its own end tag, so that end tag is consumed by the Read below.
            while (reader.NodeType != XmlNodeType.EndElement
                && reader.LocalName != "style")
            {
                readed = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "rPr":
                            CharacterFormat characterFormat = this.GetCharacterFormat(style);
                            this.ReadRunProperties(reader, characterFormat);
                            break;
                        case "pPr":
                            ParagraphFormat paragraphFormat = this.GetParagraphFormat(style);
                            this.ReadParagraphProperties(reader, paragraphFormat);
                            break;
                        case "tblPr":
                            // The table, row and cell sections cast the style to c_A1A, the type
                            // CreateStyle builds for the "table" type.
                            ReadTableProperties(reader, (style as c_A1A).c_LCY);
                            break;
                        case "trPr":
                            ReadRowProperties(reader, (style as c_A1A).c_OCY);
                            break;
                        case "tcPr":
                            this.ReadCellProperties(reader, (style as c_A1A).c_QCY);
                            break;
                        case "tblStylePr":
                            ReadConditionalFormatting(reader, style);
                            break;
                        case "semiHidden":
                            // semiHidden, unhideWhenUsed and qFormat are each stored as the flag
                            // value returned by ReadToggle.
                            style.c_L4W = ReadToggle(reader);
                            break;
                        case "unhideWhenUsed":
                            style.c_N4W = ReadToggle(reader);
                            break;
                        case "qFormat":
                            style.c_M4W = ReadToggle(reader);
                            break;
                        // A link target is a style id. If c_YSX already knows it, the link is set
                        // to the display name now; otherwise the pair is stored under this style's
                        // current name for a later pass.
                        case "link":
                            string linkName = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (c_YSX.ContainsKey(linkName))
                            {
                                style.c_V4W = c_YSX[linkName];
                            }
                            else
                            {
                                c_ATX.Add(style.Name, linkName);
                            }
                            break;
                        case "name":
                            string name = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            // At this point style.Name still holds the styleId from ReadStyle, so
                            // this adds the id-to-display-name pair to c_YSX, e.g. "Heading1" to
                            // "heading 1". An empty id or one already mapped adds nothing.
                            if (!(string.IsNullOrEmpty(style.Name)) && !c_YSX.ContainsKey(style.Name))
                            {
                                c_YSX.Add(style.Name, name);
                            }
                            // The display name replaces the id, so it must come after the mapping
                            // above or the id would be lost.
                            style.Name = name;
                            this.SetStyleIdentifier(style, name);
                            break;
                        // basedOn names a parent by style id. The base is applied at once only
                        // when the id is mapped and a style with that display name is already in
                        // the collection; otherwise the child's name and the parent id are
                        // recorded in c_XSX.
                        case "basedOn":
                            string basedonStyle = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            inherited = true;

                            if (c_YSX.ContainsKey(basedonStyle))
                            {
                                IStyle istyle = this.c_U7Q.Styles.FindByName(c_YSX[basedonStyle]);
                                if (null == istyle)
                                {
                                    c_XSX.Add(style.Name, basedonStyle);
                                }
                                else
                                {
                                    style.ApplyBaseStyle(c_YSX[basedonStyle]);
                                }
                            }
                            else
                            {
                                c_XSX.Add(style.Name, basedonStyle);
                            }

                            break;
                    }

                    if (!readed)
                    {
                        reader.Read();
                    }
                }
                else
                    reader.Read();

                this.SkipToContent(reader);
            }

            // A paragraph style whose file has no basedOn element loses any base style c_P4W it
            // already had; styles of other kinds keep theirs.
            if (!inherited)
            {
                if (null != style.c_P4W && style is ParagraphStyle)
                {
                    style.RemoveBaseStyle();
                }
            }
        }

        /// <summary>
        /// Only the display name "Normal" sets a value here: c_OQW becomes 0. Every other name
        /// leaves c_OQW as it was.
        /// </summary>
        private void SetStyleIdentifier(Style style, string name)
        {
            switch (name)
            {
                case "Normal":
                    style.c_OQW = 0;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Maps a lowercased style type to a new style object bound to the document: character to
        /// c_X0A, paragraph to ParagraphStyle, table to c_A1A. Any other type string returns null.
        /// </summary>
        private Style CreateStyle(string type)
        {
            Style style = null;
            switch (type)
            {
                case "character":
                    style = new c_X0A(c_U7Q);
                    break;
                case "paragraph":
                    style = new ParagraphStyle(c_U7Q);
                    break;
                case "table":
                    style = new c_A1A(c_U7Q);
                    break;
                default:
                    break;
            }

            return style;
        }

        /// <summary>
        /// Keeps the whole latentStyles element, unparsed, as the document's DocumentStream.
        /// </summary>
        private void ReadLatentStyles(XmlReader reader)
        {
            c_U7Q.DocumentStream = ReadElementStream(reader);
        }
        /// <summary>
        /// Reads the document-wide defaults: the rPr inside rPrDefault becomes a new
        /// CharacterFormat in c_Z4W and the pPr inside pPrDefault becomes a new ParagraphFormat in
        /// c_Y4W. Each is replaced only when its wrapper has content. The loop ends on the
        /// docDefaults end tag, which the caller then reads past.
        /// </summary>
        private void ReadDocDefaults(XmlReader reader)
        {
            if (reader.LocalName != "docDefaults")
                throw new XmlException("docDefaults");
            if (true == reader.IsEmptyElement)
                return;

            reader.Read();
            this.SkipToContent(reader);
            // The loop ends only on a node named docDefaults, so any number of nested levels
            // between here and the end tag are walked through.
            while (reader.LocalName != "docDefaults")
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        // The order of steps matters: Read enters rPrDefault, SkipToContent
                        // reaches rPr for ReadRunProperties, which stops on the rPr end tag; the
                        // Read after it lands on the rPrDefault end tag, and the shared Read below
                        // moves past that.
                        case "rPrDefault":
                            if (true != reader.IsEmptyElement)
                            {
                                reader.Read();
                                this.SkipToContent(reader);
                                // A fresh format is created, so defaults from an earlier
                                // docDefaults are replaced, not merged.
                                c_U7Q.c_Z4W = new CharacterFormat(c_U7Q);
                                this.ReadRunProperties(reader, c_U7Q.c_Z4W);

                                reader.Read();
                            }
                            break;
                        case "pPrDefault":
                            if (true != reader.IsEmptyElement)
                            {
                                reader.Read();
                                this.SkipToContent(reader);
                                // Same cursor steps as rPrDefault, for the paragraph defaults in
                                // pPr.
                                c_U7Q.c_Y4W = new ParagraphFormat(c_U7Q);
                                this.ReadParagraphProperties(reader, c_U7Q.c_Y4W);

                                reader.Read();
                            }
                            break;

                        default:
                            break;
                    }

                    reader.Read();
                }
                else
                    reader.Read();

                this.SkipToContent(reader);
            }
        }

        /// <summary>
        /// Returns the character format that an rPr child fills: a table style's through c_A1A, a
        /// character style's through c_X0A, and for every other style type the style is treated as
        /// a ParagraphStyle.
        /// </summary>
        private CharacterFormat GetCharacterFormat( Style style)
        {
            CharacterFormat newTypeValue = null;
            if (style.StyleType == StyleType.TableStyle)
                newTypeValue = (style as c_A1A).CharacterFormat;
            else if (style.StyleType == StyleType.CharacterStyle)
                newTypeValue = (style as c_X0A).CharacterFormat;
            else
                newTypeValue = (style as ParagraphStyle).CharacterFormat;

            return newTypeValue;
        }

        /// <summary>
        /// Returns the paragraph format for a pPr child: a table style uses c_VCY on c_A1A, and any
        /// other style is treated as a ParagraphStyle.
        /// </summary>
        private ParagraphFormat GetParagraphFormat(Style style)
        {
            ParagraphFormat newTypeValue = null;
            if (style.StyleType == StyleType.TableStyle)
                newTypeValue = (style as c_A1A).c_VCY;
            else
                newTypeValue = (style as ParagraphStyle).ParagraphFormat;

            return newTypeValue;
        }

        /// <summary>
        /// Reads one tblStylePr element into the conditional style of its type on a table style,
        /// for example the first-row or banded-row overrides. The rPr, pPr, tblPr, trPr and tcPr
        /// children each go to the matching format of the conditional style, and the reader ends on
        /// the tblStylePr end tag.
        /// </summary>
        private void ReadConditionalFormatting(XmlReader reader, Style style)
        {
            if (null == reader)
                throw new ArgumentNullException("reader");

            if (null == style)
                throw new ArgumentException("style");

            while (reader.NodeType != XmlNodeType.Element)
                reader.Read();

            // An empty tblStylePr carries no formatting, so no conditional style is fetched or
            // created.
            if (true == reader.IsEmptyElement)
                return;

            string typeName = reader.GetAttribute("type", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            TableStyleOverrideType formattingType = GetConditionalFormattingType(typeName);

            // All tblStylePr elements of the same type go into the object returned by
            // GetOrAddConditionalStyle for that type.
            ConditionalTableStyle conditionalStyle = (style as c_A1A).GetOrAddConditionalStyle(formattingType);


            reader.Read();
            SkipToContent(reader);
            while (reader.NodeType != XmlNodeType.EndElement
                && reader.LocalName != "tblStylePr")
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "rPr":
                            ReadRunProperties(reader, conditionalStyle.CharacterFormat);
                            break;
                        case "pPr":
                            ReadParagraphProperties(reader, conditionalStyle.c_VCY);
                            break;
                        case "tblPr":
                            ReadTableProperties(reader, conditionalStyle.c_LCY);
                            break;
                        case "trPr":
                            ReadRowProperties(reader, conditionalStyle.c_OCY);
                            break;
                        case "tcPr":
                            ReadCellProperties(reader, conditionalStyle.c_QCY);
                            break;
                        default:
                            break;
                    }

                    // Each child reader stops on its own end tag; this Read moves past it, and for
                    // unknown children it steps inside them instead.
                    reader.Read();
                }
                else
                    reader.Read();

                SkipToContent(reader);
            }
        }

        /// <summary>
        /// Maps a conditional formatting type name to TableStyleOverrideType. Unknown or missing names map to
        /// TableStyleOverrideType.A, the same value as firstRow.
        /// </summary>
        private TableStyleOverrideType GetConditionalFormattingType(string type)
        {
            TableStyleOverrideType formattingType = TableStyleOverrideType.A;
            switch (type)
            {
                case "firstRow":
                    formattingType = TableStyleOverrideType.A;
                    break;
                case "lastRow":
                    formattingType = TableStyleOverrideType.B;
                    break;
                case "band1Horz":
                    formattingType = TableStyleOverrideType.C;
                    break;
                case "band2Horz":
                    formattingType = TableStyleOverrideType.D;
                    break;
                case "firstCol":
                    formattingType = TableStyleOverrideType.E;
                    break;
                case "lastCol":
                    formattingType = TableStyleOverrideType.F;
                    break;
                case "band1Vert":
                    formattingType = TableStyleOverrideType.G;
                    break;
                case "band2Vert":
                    formattingType = TableStyleOverrideType.H;
                    break;
                case "neCell":
                    formattingType = TableStyleOverrideType.J;
                    break;
                case "nwCell":
                    formattingType = TableStyleOverrideType.K;
                    break;
                case "seCell":
                    formattingType = TableStyleOverrideType.M;
                    break;
                case "swCell":
                    formattingType = TableStyleOverrideType.L;
                    break;
            }

            return formattingType;
        }

        /// <summary>
        /// Reads table-level settings from the element the reader is on, whichever name it has,
        /// because the end tag to stop at is taken from the start tag. Band sizes and indent are
        /// parsed with the invariant culture; alignment, margins, borders and shading are delegated
        /// to helpers that fill the parts of the format.
        /// </summary>
        private void ReadTableProperties(XmlReader reader, TableStyleTableFormat format)
        {
            if (true == reader.IsEmptyElement)
                return;

            // Capturing the start tag's name lets the same method serve tblPr inside a style and
            // inside tblStylePr.
            string endTag = reader.LocalName;
            reader.Read();
            this.SkipToContent(reader);
            while (reader.NodeType != XmlNodeType.EndElement
                && reader.LocalName != endTag)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "tblStyleRowBandSize":
                            string rowBandSize = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            // Band sizes are whole numbers; for example val "1" means each band is
                            // one row wide.
                            format.c_BDY = long.Parse(rowBandSize, NumberStyles.Integer, CultureInfo.InvariantCulture);
                            break;
                        case "tblStyleColBandSize":
                            string colBandSize = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            format.c_DDY = long.Parse(colBandSize, NumberStyles.Integer, CultureInfo.InvariantCulture);
                            break;
                        case "tblCellSpacing":
                            float spacing = this.ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            // float.MaxValue from ReadTwipsAsPoints marks a missing or unreadable value, and
                            // the current setting is kept in that case.
                            if (spacing != float.MaxValue)
                            {
                                format.c_EDY = spacing;
                            }
                            break;
                        case "tblInd":
                            string ind = reader.GetAttribute("w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                            // tblInd's w is in twentieths of a point, so "360" becomes 360 / 20 =
                            // 18 points.
                            format.c_FDY = int.Parse(ind, NumberStyles.Integer, CultureInfo.InvariantCulture) / 20.0f;
                            break;
                        case "jc":
                            format.c_PZW = this.ReadRowAlignment(reader);
                            break;
                        case "tblCellMar":
                            this.ReadCellMargins(reader, format.c_GDY);
                            break;
                        case "tblBorders":
                            this.ReadBorderCollection(reader, format.c_N4X);
                            break;
                        case "shd":
                            this.ReadShading(reader, format);
                            break;

                        default:
                            break;
                    }

                    reader.Read();
                }
                else
                    reader.Read();

                this.SkipToContent(reader);
            }
        }

        /// <summary>
        /// Reads row-level settings using the same end-tag capture and cursor rule as
        /// ReadTableProperties. hidden, tblHeader and cantSplit are flags read by ReadToggle; cell
        /// spacing and alignment mirror the table-level handling.
        /// </summary>
        private void ReadRowProperties(XmlReader reader, TableStyleRowFormat format)
        {
            if (true == reader.IsEmptyElement)
                return;

            string endTag = reader.LocalName;
            reader.Read();
            this.SkipToContent(reader);
            while (reader.NodeType != XmlNodeType.EndElement
                && reader.LocalName != endTag)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "hidden":
                            format.c_KDY = ReadToggle(reader);
                            break;
                        case "tblHeader":
                            format.c_MDY = ReadToggle(reader);
                            break;
                        case "cantSplit":
                            format.c_LDY = ReadToggle(reader);
                            break;
                        case "tblCellSpacing":
                            float spacing = this.ReadTwipsAsPoints(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            // As at table level, float.MaxValue means there was no readable value
                            // and the spacing is kept.
                            if (spacing != float.MaxValue)
                                format.c_EDY = spacing;
                            break;

                        case "jc":
                            format.c_PZW = this.ReadRowAlignment(reader);
                            break;

                        default:
                            break;
                    }

                    reader.Read();
                }
                else
                    reader.Read();

                this.SkipToContent(reader);
            }
        }

        /// <summary>
        /// Reads cell-level settings, stopping at the end tag that matches the start tag it began
        /// on. Margins and borders are filled into the existing c_GDY and c_N4X objects of the
        /// format, not replaced.
        /// </summary>
        private void ReadCellProperties(XmlReader reader, TableStyleCellFormat format)
        {
            if (true == reader.IsEmptyElement)
                return;

            string endTag = reader.LocalName;
            reader.Read();
            this.SkipToContent(reader);
            while (reader.NodeType != XmlNodeType.EndElement
                && reader.LocalName != endTag)
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "noWrap":
                            // c_NDY holds the opposite of noWrap: a noWrap that ReadToggle reads
                            // as true stores false.
                            format.c_NDY = !ReadToggle(reader);
                            break;
                        case "vAlign":
                            format.c_QZW = this.ReadCellVerticalAlignment(reader);
                            break;
                        case "tcMar":
                            this.ReadCellMargins(reader, format.c_GDY);
                            break;
                        case "tcBorders":
                            this.ReadBorderCollection(reader, format.c_N4X);
                            break;
                        case "shd":
                            this.ReadShading(reader, format);
                            break;
                        default:
                            break;
                    }

                    reader.Read();
                }
                else
                    reader.Read();

                this.SkipToContent(reader);
            }
        }

        /// <summary>
        /// Applies a shd element to a table format. fill goes to c_AAL and color to c_WUN; "auto"
        /// becomes transparent white, ARGB (0, 255, 255, 255), and other values go through c_CWX.
        /// val selects the pattern through ParseShadingPattern. An absent attribute leaves its
        /// field unchanged.
        /// </summary>
        private void ReadShading(XmlReader reader, TableStyleTableFormat format)
        {
            string colorValue = reader.GetAttribute("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (colorValue != null)
            {
                if (colorValue == "auto")
                {
                    format.c_AAL = Color.FromArgb(0, 255, 255, 255);
                }
                else
                {
                    format.c_AAL = c_CWX(colorValue);
                }
            }

            colorValue = reader.GetAttribute("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (colorValue != null)
            {
                if (colorValue == "auto")
                {
                    format.c_WUN = Color.FromArgb(0, 255, 255, 255);
                }
                else
                {
                    format.c_WUN = c_CWX(colorValue);
                }
            }

            string pattern = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (pattern != null)
                format.c_AWX = ParseShadingPattern(pattern);
        }

        /// <summary>
        /// Same rules as the table overload, applied to a cell format: fill to c_AAL, color to
        /// c_WUN, "auto" to transparent white, val to the pattern.
        /// </summary>
        private void ReadShading(XmlReader reader, TableStyleCellFormat format)
        {
            string colorValue = reader.GetAttribute("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (colorValue != null)
            {
                if (colorValue == "auto")
                {
                    format.c_AAL = Color.FromArgb(0, 255, 255, 255);
                }
                else
                {
                    format.c_AAL = c_CWX(colorValue);
                }
            }

            colorValue = reader.GetAttribute("color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (colorValue != null)
            {
                if (colorValue == "auto")
                {
                    format.c_WUN = Color.FromArgb(0, 255, 255, 255);
                }
                else
                {
                    format.c_WUN = c_CWX(colorValue);
                }
            }

            string pattern = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (pattern != null)
                format.c_AWX = ParseShadingPattern(pattern);
        }

        /// <summary>
        /// Fills a CharacterFormat from an rPr element and ends on the rPr end tag. Each toggle
        /// element sets its property from ReadToggle and then calls SetToggleProperty with a
        /// numeric key of its own, the value just read and the reader. Sizes arrive in half-points
        /// and positions and spacing in twips, and any element without a case is stored whole in
        /// DirectCharacterProps.
        /// </summary>
        private void ReadRunProperties(XmlReader reader, CharacterFormat format)
        {
            bool readed = false;
            if (reader.LocalName != "rPr")
                throw new XmlException("Run properties");

            if (null == format)
                throw new ArgumentException("Character Format");

            if (true == reader.IsEmptyElement)
                return;

            reader.Read();
            this.SkipToContent(reader);
            // The loop ends only on a node named rPr, which inside rPr can only be its end tag.
            while (reader.LocalName != "rPr")
            {
                readed = false;
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.LocalName)
                    {
                        case "rFonts":
                            this.ReadFonts(format, reader);
                            break;
                        case "cs":
                            if (reader.NodeType != XmlNodeType.Element)
                                break;
                            format.ComplexScript = ReadToggle(reader);
                            SetToggleProperty(format, 99, format.ComplexScript, reader);
                            break;
                        case "sz":
                            string fontSize = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                            if (fontSize == null)
                                break;

                            // sz is in half-points, so val "24" gives 24 / 2 = 12 points; a
                            // missing val leaves FontSize unchanged.
                            format.FontSize = int.Parse(fontSize, NumberStyles.Integer, CultureInfo.InvariantCulture) / 2.0f;

                            break;
                        case "szCs":
                            string fontSizeBidi = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                            if (fontSizeBidi == null)
                                break;

                            // szCs follows the same half-point rule for complex-script text: "21"
                            // gives 10.5 points.
                            format.FontSizeBidi = int.Parse(fontSizeBidi, NumberStyles.Integer, CultureInfo.InvariantCulture) / 2.0f;

                            break;
                        case "lang":
                            this.ReadLanguage(format, reader);
                            break;
                        case "u":
                            this.ReadUnderline(format, reader);
                            break;
                        case "vertAlign":
                            this.ReadVerticalAlignment(format, reader);
                            break;
                        case "color":
                            string colorValue = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            // "auto" clears the text colour to Color.Empty, and a missing val
                            // changes nothing.
                            if (colorValue == "auto")
                            {
                                format.TextColor = Color.Empty;
                                break;
                            }
                            if (colorValue == null)
                                break;

                            format.TextColor = this.c_CWX(colorValue);
                            break;
                        case "highlight":
                            this.ReadHighlight(format, reader);
                            break;
                        case "outline":
                            format.OutLine = ReadToggle(reader);
                            SetToggleProperty(format, 71, format.OutLine, reader);
                            break;
                        case "position":
                            // Position and character spacing are read by ReadTwipsAsPoints, and
                            // float.MaxValue from it means there was no usable value.
                            float posValue = ReadTwipsAsPoints(reader, "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                            if (posValue == float.MaxValue)
                                break;

                            format.Position = posValue;
                            break;
                        case "spacing":
                            float spaceValue = ReadTwipsAsPoints(reader, "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            if (spaceValue == float.MaxValue)
                                break;

                            format.CharacterSpacing = spaceValue;
                            break;

                        case "rStyle":
                            string styleName = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                            // rStyle names a character style by id. Only ids already mapped in
                            // c_YSX are stored, as display names; an unknown id leaves
                            // CharStyleName unchanged.
                            if (!c_YSX.ContainsKey(styleName))
                                break;

                            format.CharStyleName = c_YSX[styleName];
                            break;
                        case "shd":
                            this.ReadRunShading(reader, format);
                            break;
                        case "bdr":
                            this.ReadBorderCollection(reader, format.Border);
                            break;
                        case "rPrChange":
                            this.c_D1Z(reader, format);
                            break;
                        case "b":
                            format.Bold = ReadToggle(reader);
                            SetToggleProperty(format, 4, format.Bold, reader);
                            break;
                        case "bCs":
                            format.BoldBidi = ReadToggle(reader);
                            SetToggleProperty(format, 59, format.BoldBidi, reader);
                            break;
                        case "caps":
                            format.AllCaps = ReadToggle(reader);
                            SetToggleProperty(format, 54, format.AllCaps, reader);
                            break;
                        case "dstrike":
                            format.DoubleStrike = ReadToggle(reader);
                            SetToggleProperty(format, 14, format.DoubleStrike, reader);
                            break;
                        case "vanish":
                            format.Hidden = ReadToggle(reader);
                            SetToggleProperty(format, 53, format.Hidden, reader);
                            break;
                        case "smallCaps":
                            format.SmallCaps = ReadToggle(reader);
                            SetToggleProperty(format, 55, format.SmallCaps, reader);
                            break;
                        case "imprint":
                            format.Engrave = ReadToggle(reader);
                            SetToggleProperty(format, 52, format.Engrave, reader);

                            break;
                        case "emboss":
                            format.Emboss = ReadToggle(reader);
                            SetToggleProperty(format, 51, format.Emboss, reader);
                            break;

                        case "i":
                            format.Italic = ReadToggle(reader);
                            SetToggleProperty(format, 5, format.Italic, reader);
                            break;
                        case "iCs":
                            format.ItalicBidi = ReadToggle(reader);
                            SetToggleProperty(format, 60, format.ItalicBidi, reader);
                            break;
                        case "strike":
                            format.Strikeout = ReadToggle(reader);
                            SetToggleProperty(format, 6, format.Strikeout, reader);
                            break;

                        case "shadow":
                            format.Shadow = ReadToggle(reader);
                            SetToggleProperty(format, 50, format.Shadow, reader);
                            break;
                        case "noProof":
                            format.c_MEY = ReadToggle(reader);
                            SetToggleProperty(format, 79, format.c_MEY, reader);
                            break;
                        case "rtl":
                            format.Bidi = ReadToggle(reader);
                            SetToggleProperty(format, 58, format.Bidi, reader);
                            break;

                        case "del":
                            // del and ins are revision markers; only their presence is recorded
                            // and their attributes are not read.
                            format.c_O3W = true;
                            break;
                        case "ins":
                            format.c_P3W = true;
                            break;
                        default:
                            // Unrecognised elements are handed to ReadElementStream and added to DirectCharacterProps, and
                            // that call leaves the reader past them, which is why no extra Read
                            // follows.
                            if (reader.LocalName != string.Empty && reader.LocalName != "rPr")
                            {
                                format.DirectCharacterProps.Add(this.ReadElementStream(reader));
                                readed = true;
                            }

                            break;
                    }
                    if (!readed)
                    {

                        reader.Read();
                    }
                }
                else
                {
                    reader.Read();
                }
                // Skips to the next element or end tag so the rPr test and the switch see
                // meaningful nodes.
                SkipToContent(reader);

            }
            
        }

        #endregion
    }
}
