using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using System.Xml.Schema;

namespace ComponentPro.Word
{
    // for format reader
    partial class DocxDocumentReader
    {
        /// <summary>
        /// Returns the inline item built from the next element, or null when the element was
        /// consumed as a watermark picture and adds nothing to the paragraph.
        /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
        private ParagraphItem c_OZX(XmlReader reader, Paragraph paragraph)
        {
            XmlNode node = ReadElementNode(reader);
            bool isRun = HasGraphicNode(node);
            if (isRun)
            {
                return c_P3Z(node);
            }

            // Drawing is tested before picture and picture before shape, so an element that
            // matches more than one test is handled by the first match.
            bool isDrawing = IsTextBoxShape(node);
            bool isPicture = c_F5Z(node);
            bool isShape = IsVmlPicture(node);
            if (isDrawing)
            {
                return c_B5X(node);
            }
            else if (isPicture)
            {
                // A picture element produces no paragraph item; it may set the document watermark
                // and marks a header or footer owner.
                c_J3X(node, paragraph);
            }
            else if (isShape)
            {
                return c_H3X(node);
            }
            else
                return c_P3Z(node);
            // Only the picture branch reaches this point.
            return null;
        }
#endif

        private WordHorizontalAlignment ParseHorizontalAlignment(string value)
        {
            switch (value)
            {
                case "center":
                    return WordHorizontalAlignment.Center;
                case "left":
                    return WordHorizontalAlignment.Left;
                case "right":
                    return WordHorizontalAlignment.Right;
                case "inside":
                    return WordHorizontalAlignment.Inside;
                case "outside":
                    return WordHorizontalAlignment.Outside;
            }
            return WordHorizontalAlignment.None;
        }
        private WordVerticalAlignment ParseVerticalAlignment(string value)
        {
            switch (value)
            {
                case "top":
                    return WordVerticalAlignment.Top;
                case "bottom":
                    return WordVerticalAlignment.Bottom;
                case "center":
                    return WordVerticalAlignment.Center;
                case "inside":
                    return WordVerticalAlignment.Inside;
                case "inline":
                    return WordVerticalAlignment.Inline;
                case "outside":
                    return WordVerticalAlignment.Outside;
            }
            return WordVerticalAlignment.None;
        }
        private VerticalOrigin ParseVerticalOrigin(string value)
        {
            switch (value)
            {
                case "page":
                    return VerticalOrigin.Page;
                case c_SZZ:
                    return VerticalOrigin.Paragraph;
                case "text":
                case "line":
                    return VerticalOrigin.Line;
            }
            return VerticalOrigin.Margin;
        }
        private HorizontalOrigin ParseHorizontalOrigin(string value)
        {
            switch (value)
            {
                case "page":
                    return HorizontalOrigin.Page;
                case "column":
                    return HorizontalOrigin.Column;
                case "char":
                case c_TZZ:
                    return HorizontalOrigin.Character;
            }
            return HorizontalOrigin.Margin;
        }
        private TextWrappingStyle ParseWrappingStyle(string value)
        {
            switch (value)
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
        private TextWrappingType ParseWrappingType(string value)
        {
            switch (value)
            {
                case "left":
                    return TextWrappingType.Left;
                case "right":
                    return TextWrappingType.Right;
            }
            return TextWrappingType.Both;
        }
        private DashStyle ParseDashStyle(string value)
        {
            switch (value)
            {
                case "1 1":
                    return DashStyle.Dot;
                case "dash":
                    return DashStyle.DashGEL;
                case "dashDot":
                    return DashStyle.DashDot;
                case "longDash":
                    return DashStyle.LongDashGEL;
                case "longDashDot":
                    return DashStyle.LongDashDotGEL;
                case "longDashDotDot":
                    return DashStyle.LongDashDotDotGEL;
            }
            return DashStyle.Solid;
        }
        private TextBoxLineStyle ParseLineStyle(string value)
        {
            switch (value)
            {
                case "thinThin":
                    return TextBoxLineStyle.Double;
                case "thinThick":
                    return TextBoxLineStyle.ThinThick;
                case "thickThin":
                    return TextBoxLineStyle.ThickThin;
                case "thickBetweenThin":
                    return TextBoxLineStyle.Triple;
            }
            return TextBoxLineStyle.Simple;
        }

#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
        private void c_L4X(XmlReader reader, Border border)
        {
            string value = reader.GetAttribute("type");
            if (value != null)
                border.BorderType = c_NPQ(value, border);
            value = reader.GetAttribute("width");
            if (value != null)
                border.LineWidth = ((float)int.Parse(value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture)) / 20.0f;
        }
#endif

        /// <summary>
        /// Only the first watermark picture found is applied, because the check runs only while the
        /// document still has no watermark. The shape id prefix selects a text or a picture
        /// watermark; any other id is ignored.
        /// </summary>
        private void c_J3X(XmlNode node, Paragraph paragraph)
        {
            if (c_U7Q.Watermark.Type == WatermarkType.None)
            {
                XmlAttribute idAttribute = DocxXmlHelper.FindElementAttribute(node, "shape", "id", null);
                if (idAttribute.Value.StartsWith("PowerPlusWaterMarkObject"))
                    c_M3X(node);
                else if (idAttribute.Value.StartsWith("WordPictureWatermark"))
                    CreatePictureWatermark(node);
            }

            // Runs even when no watermark was read, so any picture in a header or footer sets this
            // flag on its owner.
            if (paragraph.OwnerBody is HeaderFooter)
            {
                if ((paragraph.OwnerBody as HeaderFooter) != null)
                    (paragraph.OwnerBody as HeaderFooter).c_MUW = true;
            }
        }

        private void c_M3X(XmlNode node)
        {
            // The watermark object is created by this call, so it must come before reading
            // Watermark.
            c_U7Q.c_LUW(WatermarkType.TextWatermark);
            TextWatermark watermark = c_U7Q.Watermark as TextWatermark;

            // A fill with no opacity attribute means the text is drawn opaque.
            XmlAttribute opacity = DocxXmlHelper.FindElementAttribute(node, "fill", "opacity", null);
            if (opacity == null)
            {
                watermark.Semitransparent = false;
            }

            // Walks a separate reader over the shape's own markup, leaving the outer reader where
            // it is.
            XmlTextReader shapeReader = new XmlTextReader(node.OuterXml, XmlNodeType.Element, null);
            c_J0Z(shapeReader, new c_VXA(c_H5Z), watermark);
        }

        private void c_H5Z(XmlReader reader, INode node)
        {
            TextWatermark wmark = node as TextWatermark;

            switch (reader.LocalName)
            {
                case "textpath":
                    if (reader.GetAttribute("string") != null)
                        wmark.Text = reader.GetAttribute("string");
                    if (reader.GetAttribute("style") != null)
                    {
                       // Size from the shape style is saved here and restored after the font is
                       // read.
                       int height = wmark.c_Y3X;
                       int width = wmark.c_A4X;
                       c_B4X(reader, node, height, width);
                    }
                    break;
                case "shape":
                    string fillColor = reader.GetAttribute("fillcolor");
                    if (fillColor == null)
                        break;
                    // The value "auto" maps to white and is not passed to the colour parser.
                    if (fillColor == "auto")
                        wmark.Color = Color.White;
                    else
                        wmark.Color = ParseColor(fillColor);
                    // Width and height are read only when a fill colour is present, because the
                    // missing-colour case breaks out above.
                    c_C4X(reader, node);
                    break;
            }
        }

        /// <summary>
        /// Reads width and height from the shape style and sets a horizontal layout only when no
        /// rotation entry appears. With a rotation the layout keeps its previous value.
        /// </summary>
        private void c_C4X(XmlReader reader, INode node)
        {
            TextWatermark wmark = node as TextWatermark;
            string style = reader.GetAttribute("style");
            // Assumes the style attribute is present; an empty style leaves size and layout
            // unchanged.
            if (style.Length == 0)
                return;

            string[] parts = style.Split(';');
            string part = null;
            bool horizontal = true;
            for (int i = 0, count = parts.Length; i < count; i++)
            {
                part = parts[i];
                if (part.StartsWith("width:"))
                {
                    part = part.Replace("width:", string.Empty);
                    // Sizes are stored times 20; for example a width of 5.5 becomes 110.
                    wmark.c_A4X = (int)(c_U3X(part) * 20.0f);
                }
                else if (part.StartsWith("height:"))
                {
                    part = part.Replace("height:", string.Empty);
                    wmark.c_Y3X = (int)(c_U3X(part) * 20.0f);
                }
                else if (part.StartsWith("rotation"))
                    horizontal = false;
            }

            if (horizontal)
                wmark.Layout = WatermarkLayout.Horizontal;
        }

        /// <summary>
        /// Takes the font family from the first style entry and the size from the second. Size and
        /// saved dimensions are set only when the style has exactly two entries.
        /// </summary>
        private void c_B4X(XmlReader reader, INode node,int height,int width)
        {
            TextWatermark wmark = node as TextWatermark;
            string style = reader.GetAttribute("style");
            if (style.Length == 0)
                return;

            string[] parts = style.Split(';');
            string temp = parts[0];
            // Quotes around the family name are removed so only the bare name is kept.
            temp = temp.Replace("\"", string.Empty);
            wmark.FontName =temp.Replace("font-family:", string.Empty);

            string fontSize = parts.Length == 2 ? parts[1] : string.Empty;
            if (fontSize != string.Empty)
            {
                // Two inches is stored directly as 144 points, at 72 points per inch.
                if (fontSize == "font-size:2in")
                    wmark.Size = 144.0f;
                else
                {
                    fontSize = fontSize.Replace("font-size:", string.Empty);
                    wmark.Size = c_U3X(fontSize);
                }

                // Writes back the width and height captured before this call.
                wmark.c_Y3X = height;
                wmark.c_A4X = width;
            }
        }

        /// <summary>
        /// Sets up a picture watermark from the shape's image data and returns it.
        /// </summary>
        private PictureWatermark CreatePictureWatermark(XmlNode node)
        {
            c_U7Q.c_LUW(WatermarkType.PictureWatermark);
            PictureWatermark watermark = c_U7Q.Watermark as PictureWatermark;

            // The reader is built from the markup string before the href attribute is removed
            // below, so that later change does not reach it.
            XmlTextReader shapeReader = new XmlTextReader(node.OuterXml, XmlNodeType.Element, null);
            XmlAttribute idAttribute = DocxXmlHelper.FindElementAttribute(node, "imagedata", "id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            if (idAttribute.ParentNode != null && idAttribute.ParentNode.Attributes.Count>0)
            {
                // Removes the href relationship attribute from the image data node, so only the id
                // attribute remains on it.
                idAttribute.ParentNode.Attributes.RemoveNamedItem("href", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            }

            Picture picture = new Picture(c_U7Q);
            picture.LoadImage(c_F2X(idAttribute.Value, true, false));
            watermark.c_O3X = picture;

            XmlAttribute gain = DocxXmlHelper.FindElementAttribute(node, "imagedata", "gain", null);
            XmlAttribute blackLevel = DocxXmlHelper.FindElementAttribute(node, "imagedata", "blacklevel", null);
            // Washout is turned off only when the image data has neither gain nor black level.
            if (gain == null && blackLevel == null)
            {
                watermark.Washout = false;
            }

            c_J0Z(shapeReader, new c_VXA(c_L5Z), watermark);
            return watermark;
        }

        private void c_L5Z(XmlReader reader, INode node)
        {
            PictureWatermark watermark = node as PictureWatermark;

            switch (reader.LocalName)
            {
                case "shape":
                    string style = reader.GetAttribute("style");
                    if (style == null)
                        return;
                    // float.MaxValue marks a size not found; the picture is resized only when both
                    // width and height were read.
                    float width = float.MaxValue;
                    float height = float.MaxValue;
                    string[] parts = style.Split(';');
                    string s = null;
                    for (int i = 0, count = parts.Length; i < count; i++)
                    {
                        s = parts[i];
                        if (s.StartsWith("width:"))
                        {
                            s = s.Replace("width:", string.Empty);
                            width = c_U3X(s);
                        }
                        else if (s.StartsWith("height:"))
                        {
                            s = s.Replace("height:", string.Empty);
                            height = c_U3X(s);
                            // The scan stops at height, so a width entry placed after height is
                            // never read.
                            break;
                        }
                    }

                    if (width != float.MaxValue && height != float.MaxValue)
                    {
                        watermark.c_O3X.Height = height;
                        watermark.c_O3X.Width = width;
                    }
                    break;
            }
        }

        /// <summary>
        /// Colours are set before the shading, and the radial branch reads the inner markup of the
        /// element.
        /// </summary>
        private void c_K5X(XmlReader reader, Background background)
        {
            string type = reader.GetAttribute("type");
            background.Type = BackgroundType.Gradient;
            c_N5X(reader, background);

            //Gradient type.
            if (type == "gradientRadial")
                c_O5X(reader, background.Gradient);
            else
                c_P5X(reader, background.Gradient);
        }

        private void c_N5X(XmlReader reader, Background background)
        {
            BackgroundGradient gradient = background.Gradient;
            // An empty background colour gives white as the first gradient colour; a missing
            // color2 gives black.
            if (background.Color == Color.Empty)
                gradient.Color1 = Color.White;
            else
                gradient.Color1 = background.Color;

            string color2 = reader.GetAttribute("color2");
            if (color2 == null)
                gradient.Color2 = Color.Black;
            else
                gradient.Color2 = ParseColor(color2);
        }

        /// <summary>
        /// Maps the angle to a shading style. Angles other than none, -90, -135 and -45 leave the
        /// style unchanged.
        /// </summary>
        private void c_P5X(XmlReader reader, BackgroundGradient gradient)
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

            gradient.ShadingVariant = ParseGradientVariant(focus);
        }

        /// <summary>
        /// Any child content makes this a corner gradient whose focus position sets the variant;
        /// with no children it is a centre gradient.
        /// </summary>
        private void c_O5X(XmlReader reader, BackgroundGradient gradient)
        {
            string focusPosition = reader.GetAttribute("focusposition");
            string focus = reader.GetAttribute("focus");
            // Reads the element's children and moves the reader past the element.
            string innerXml = reader.ReadInnerXml();
            // Set once the inner markup has been consumed.
            c_VYZ = true;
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
                gradient.ShadingVariant = ParseGradientVariant(focus);
            }
        }

        /// <summary>
        /// null gives ShadingDown, "100%" gives ShadingUp, "50%" gives ShadingMiddle, and every
        /// other value gives ShadingOut.
        /// </summary>
        private GradientShadingVariant ParseGradientVariant(string focus)
        {
            if (focus == null)
                return GradientShadingVariant.ShadingDown;
            else if (focus == "100%")
                return GradientShadingVariant.ShadingUp;
            else if (focus == "50%")
                return GradientShadingVariant.ShadingMiddle;
            return GradientShadingVariant.ShadingOut;
        }

        private void c_J9X(XmlReader reader, FormatBase format)
        {
            ParagraphFormat paragraphFormat = format as ParagraphFormat;
            // Without an owner there is no list format to fill, so nothing is read.
            if (paragraphFormat.c_NLW == null)
                return;

            bool isStyle = false;
            c_Y5A entry = new c_Y5A(9738);
            if (paragraphFormat.PropertySprms == null)
            {
                paragraphFormat.PropertySprms = new SprmList();
            }
            // The entry is added before the list properties are read.
            paragraphFormat.PropertySprms.c_JEC(entry);

            ListFormat listFormat = null;
            if (paragraphFormat.c_NLW is Paragraph)
                listFormat = (paragraphFormat.c_NLW as Paragraph).ListFormat;
            else if ((paragraphFormat.c_NLW as ParagraphStyle) != null)
            {
                listFormat = (paragraphFormat.c_NLW as ParagraphStyle).ListFormat;
                isStyle = true;
            }

            c_O9X(reader, listFormat);

            // For a paragraph style the list level is tied back to the style, either through its
            // id or through a list style on a base style.
            if (isStyle)
            {

                string styleId = null;
                if (listFormat.CurrentListLevel != null)
                {
                    // Looks up the style id whose mapped name matches this style's name; styleId
                    // stays null when none matches.
                    foreach (KeyValuePair<string, string> pair in c_YSX)
                    {
                        if (pair.Value == (paragraphFormat.c_NLW as ParagraphStyle).Name)
                        {
                            styleId = pair.Key;
                            break;
                        }
                    }
                    listFormat.CurrentListLevel.c_UHX = styleId;
                }
                else if (paragraphFormat.c_NLW is ParagraphStyle && listFormat.ListLevelNumber > 0)
                {
                    ListStyle listStyle = c_R9X(paragraphFormat.c_NLW as ParagraphStyle);
                    if (listStyle != null)
                    {
                        styleId = (paragraphFormat.c_NLW as ParagraphStyle).Name.Replace(" ", string.Empty);
                        listStyle.Levels[listFormat.ListLevelNumber].c_UHX = styleId;//The style name cannot contain blank spaces.
                    }
                }
            }
        }

        /// <summary>
        /// Returns the list style of the nearest base style that has one, walking up the base
        /// chain, or null when none does.
        /// </summary>
        private ListStyle c_R9X(ParagraphStyle style)
        {
            ParagraphStyle baseStyle = style.BaseStyle;
            while (baseStyle != null)
            {
                if (baseStyle.ListFormat.CurrentListStyle != null)
                    return baseStyle.ListFormat.CurrentListStyle;
                baseStyle = baseStyle.BaseStyle;
            }
            return null;
        }

        /// <summary>
        /// Reads children until the reader returns to an element with the same local name as the
        /// one it started on.
        /// </summary>
        private void c_O9X(XmlReader reader, ListFormat listFormat)
        {
            string elementName = reader.LocalName;
            reader.Read();
            while (reader.LocalName != elementName)
            {
                int levelNumber = 0;
                string numId = null;
                string styleName = null;
                ListStyle listStyle = null;
                switch (reader.LocalName)
                {
                    case "ilvl":
                        // Level numbers above 8 are clamped to 8; for example 12 becomes 8.
                        levelNumber = int.Parse(reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                        //The Max ListLevelNumber is 8.
                        if (levelNumber > 8)
                            levelNumber = 8;

                        listFormat.ListLevelNumber = levelNumber;
                        break;
                    case "numId":
                        numId = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        //The value('0') of numId  indicates that does not take on the list.
                        if (numId == "0")
                        {
                            listFormat.c_Y7W = true;
                            break;
                        }

                        // An unknown numId leaves the list format without a style.
                        if (c_QSX.ContainsKey(numId))
                        {
                            styleName = c_QSX[numId];
                            listStyle = c_U7Q.ListStyles.FindByName(styleName);
                            // A list with a style link is redirected to the list registered for
                            // the linked numbering id, when that id is known.
                            if (c_SRX != null && listStyle.c_S9X != null && listStyle.c_S9X != string.Empty && c_SRX.ContainsKey(listStyle.c_S9X))
                            {
                                string linkedNumId = c_SRX[listStyle.c_S9X];
                                if (c_QSX.ContainsKey(linkedNumId))
                                {
                                    styleName = c_QSX[linkedNumId];
                                }
                            }

                            if (styleName != null)
                                listFormat.ApplyStyle(styleName);

                            // Attaches level overrides registered for this numId.
                            if (c_PSX.ContainsKey(numId))
                            {
                                listFormat.c_U9X = c_PSX[numId];
                            }
                        }
                        break;
                }

                reader.Read();
            }
        }

        /// <summary>
        /// Reads the numbering part; returns without change when the part is missing or empty.
        /// </summary>
        private void ReadNumberingPart()
        {
            PackageFile part = c_ZUX("word/", "numbering.xml");
            if (part == null || part.c_ZCG == null || part.c_ZCG.Length==0)
                return;

            XmlTextReader numberingReader = new XmlTextReader(part.c_ZCG);
            numberingReader.MoveToContent();
            c_J0Z(numberingReader, new c_VXA(c_P5Z), null);
        }

        private void c_P5Z(XmlReader reader, INode node)
        {
            switch (reader.LocalName)
            {
                case "numPicBullet":
                    c_Q5Z(reader);
                    break;
                case "abstractNum":
                    c_R5Z(reader);
                    break;
                case "num":
                    ReadNumberingInstance(reader);
                    break;
            }
        }

        /// <summary>
        /// Loads a picture bullet and records it by bullet id, but only when the id is not empty
        /// and an image was loaded.
        /// </summary>
        private void c_Q5Z(XmlReader reader)
        {
            string bulletId = reader.GetAttribute("numPicBulletId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            XmlNode bulletNode = ReadElementNode(reader);
            string imageId = DocxXmlHelper.GetPictureBulletImageId(bulletNode);
            if (imageId == null || imageId == string.Empty)
                return;

            Picture picture = new Picture(c_U7Q);
            picture.LoadImage(c_F2X(imageId, false, true));

            XmlAttribute styleAttribute = DocxXmlHelper.FindElementAttribute(bulletNode, "shape", "style", null);
            // The shape style is applied before the id and image checks below.
            ReadPictureStyle(picture, styleAttribute.Value);

            if (bulletId == string.Empty || picture.Image == null)
                return;

            c_SSX.Add(bulletId, picture);
        }

        /// <summary>
        /// Links a numbering id to the list style of its abstract definition. The abstract
        /// definition must already be read; otherwise the numId gets no list style.
        /// </summary>
        private void ReadNumberingInstance(XmlReader reader)
        {
            string numId = reader.GetAttribute("numId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            string elementName = reader.LocalName;
            reader.Read();
            while (reader.LocalName != elementName)
            {
                switch (reader.LocalName)
                {
                    case "abstractNumId":
                        string abstractNumId = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                        if (c_RSX.ContainsKey(abstractNumId))
                            c_QSX.Add(numId, c_RSX[abstractNumId]);
                        break;
                    case "lvlOverride":
                        c_AAY(reader, numId);
                        break;
                }

                // Moves the reader on; the loop ends at the closing element with the same local
                // name.
                Advance(reader);
            }
        }

        /// <summary>
        /// Builds a list style from an abstract definition, adds it to the document, and records
        /// its name under the abstract id for later num elements.
        /// </summary>
        private void c_R5Z(XmlReader reader)
        {
            string abstractNumId = reader.GetAttribute("abstractNumId", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            ListStyle listStyle = new ListStyle(c_U7Q);
            c_J0Z(reader, new c_XXA(c_R5Z), listStyle);
            c_U7Q.ListStyles.Add(listStyle);
            c_OAY(listStyle);

            c_PAY(listStyle);

            // Set only when the definition has exactly one level.
            listStyle.c_V8W = listStyle.Levels.Count == 1 ? true : false;
            c_RSX.Add(abstractNumId, listStyle.Name);
        }

        private void c_R5Z(XmlReader reader, IStyle style)
        {
            ListStyle listStyle = style as ListStyle;
            switch (reader.LocalName)
            {
                case "multiLevelType":
                    string levelType = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (levelType == "hybridMultilevel")
                    {
                        listStyle.c_U8W = true;
                    }
                    break;
                case "lvl":
                    ListLevel level = new ListLevel(listStyle);
                    listStyle.Levels.c_JEC(level);
                    c_T5Z(reader, level);
                    break;
                case "numStyleLink":
                    listStyle.c_S9X = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    break;
            }
        }

        /// <summary>
        /// All overrides of one numId share a single override set; its name includes a new GUID so
        /// each set's name is unique.
        /// </summary>
        private void c_AAY(XmlReader reader, string numId)
        {
            c_MZA overrides = null;
            string levelText = reader.GetAttribute("ilvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            if (!c_PSX.ContainsKey(numId))
            {
                overrides = new c_MZA(c_U7Q);
                overrides.Name = "LfoStyle_" + Guid.NewGuid().ToString();
                c_PSX.Add(numId, overrides.Name);
                c_U7Q.ListOverrides.c_JEC(overrides);
            }
            else
            {
                overrides = c_U7Q.ListOverrides.FindOverrideStyle(c_PSX[numId]);
            }

            OverrideLevelFormat overrideLevel = new OverrideLevelFormat(c_U7Q);
            if (reader.GetAttribute("ilvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main") != null)
                levelText = reader.GetAttribute("ilvl", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

            if (levelText != null)
            {
                // An index within the current count inserts at that index; any larger index
                // appends to the end.
                int levelIndex = int.Parse(levelText);
                if (levelIndex < overrides.OverrideLevels.Count)
                    overrides.OverrideLevels.c_ULW.Insert(levelIndex, overrideLevel);
                else
                    overrides.OverrideLevels.c_JEC(overrideLevel);

                if (reader.LocalName == "lvlOverride")
                    c_AAY(reader, overrideLevel);
            }
        }

        private void c_AAY(XmlReader reader, OverrideLevelFormat overrideLevel)
        {
            XmlNode overrideNode = ReadElementNode(reader);

            // An override with no children adds nothing to the level.
            if (overrideNode.InnerXml.Length == 0)
                return;

            string outerXml = overrideNode.OuterXml;
            ListLevel level = overrideLevel.OverridedFormat;

            XmlTextReader overrideReader = new XmlTextReader(outerXml, XmlNodeType.Element, null);
            overrideReader.Read();

            // A start override sets only the start value and marks the override as such; the level
            // definition is then not read.
            if (outerXml.Contains("startOverride"))
            {
                SkipToNamedNode(overrideReader);
                if (overrideReader.LocalName == "startOverride")
                {
                    string startValue = overrideReader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (startValue != null)
                        overrideLevel.c_HAY = int.Parse(startValue);
                }

                SkipToNamedNode(overrideReader);
                c_VYZ = true;
                overrideLevel.IsStart = true;
                return;
            }

            // Without a start override the whole level definition is read into the override.
            overrideLevel.IsOverrideLevel = true;
            c_T5Z(overrideReader, overrideLevel.OverridedFormat);
            c_VYZ = true;
        }

        /// <summary>
        /// Reads at least one child, and stops at the end of input or at the closing element with
        /// the same name.
        /// </summary>
        private void c_T5Z(XmlReader reader, ListLevel level)
        {
            string elementName = reader.LocalName;
            reader.Read();

            do
            {
                c_MAY(reader, level);
                Advance(reader);
            }
            while (!reader.EOF && reader.LocalName != elementName);
        }

        private void c_MAY(XmlReader reader, ListLevel level)
        {
            ListLevel listLevel = level;
            switch (reader.LocalName)
            {
                case "start":
                    listLevel.StartAt = int.Parse(reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main"));
                    break;
                case "numFmt":
                    string numberFormat = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    listLevel.PatternType = ParseNumberFormat(numberFormat);
                    break;
                case "lvlText":
                    //It controls how the list labels are displayed
                    string levelText = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    ParseLevelText(listLevel, levelText);
                    break;
                case "lvlJc":
                    string alignment = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    listLevel.NumberAlignment = c_D6Z(alignment);
                    break;
                case "pPr":
                    c_J0Z(reader, new c_WXA(ReadParagraphProperty), listLevel.ParagraphFormat);
                    break;
                case "rPr":
                    c_J0Z(reader, new c_WXA(ReadCharacterProperty), listLevel.CharacterFormat);
                    break;
                case "isLgl":
                    listLevel.IsLegalStyleNumbering = true;
                    break;
                case "lvlRestart":
                    string restart = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    // A restart value of "0" means this level does not restart after a higher
                    // level.
                    if (restart == "0")
                        listLevel.NoRestartByHigher = true;
                    break;
                case "pStyle":
                    string styleId = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (c_YSX.ContainsKey(styleId))
                        listLevel.c_UHX = c_YSX[styleId];
                    break;
                case "suff":
                    string suffix = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    listLevel.FollowCharacter = c_F6Z(suffix);
                    break;
                case "lvlPicBulletId":
                    string bulletId = c_W0Z(reader, "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    // Only bullets loaded into the picture bullet table are applied, so picture
                    // bullets must be read before the levels that use them.
                    if (c_SSX.ContainsKey(bulletId))
                        listLevel.c_S2W = (c_SSX[bulletId]);
                    break;
            }
        }
    }
}
