namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentReader
{
    /// <summary>
    /// Maps a conditional table-style type name to its TableStyleOverrideType value. Any name not listed, including
    /// null, falls back to TableStyleOverrideType.A, the same value as "firstRow".
    /// </summary>
    private ComponentPro.Word.TableStyleOverrideType GetConditionalStyleType(string typeName)
    {
        ComponentPro.Word.TableStyleOverrideType styleType = ComponentPro.Word.TableStyleOverrideType.A;
        string name = typeName;

        switch (name)
        {
            case "firstRow":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.A;
                    break;
                }

            case "lastRow":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.B;
                    break;
                }

            case "band1Horz":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.C;
                    break;
                }

            case "band2Horz":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.D;
                    break;
                }

            case "firstCol":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.E;
                    break;
                }

            case "lastCol":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.F;
                    break;
                }

            case "band1Vert":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.G;
                    break;
                }

            case "band2Vert":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.H;
                    break;
                }

            // The corner cells do not follow letter order. neCell maps to J, nwCell to K, seCell
            // to M and swCell to L, so keep these pairs as written when editing.
            case "neCell":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.J;
                    break;
                }

            case "nwCell":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.K;
                    break;
                }

            case "seCell":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.M;
                    break;
                }

            case "swCell":
                {
                    styleType = ComponentPro.Word.TableStyleOverrideType.L;
                    break;
                }
        }

        return styleType;
    }

    /// <summary>
    /// Reads the children of a table-properties element into tableFormat. An empty element carries
    /// no children, so nothing is read and tableFormat keeps its values.
    /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private void ReadTableProperties(System.Xml.XmlReader reader, TableStyleTableFormat tableFormat)
    {
        if (reader.IsEmptyElement) {
            return;
        }

        c_R0Z(reader);
        string elementName = reader.LocalName;
        c_V0Z(reader, reader.LocalName);
        // The loop stops at the closing tag or at a node with the same local name as the
        // container. When the reader already sits on either, the body is skipped.
        if (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != elementName) {
            do {
                // Nodes with an empty local name, such as text or whitespace, are stepped over
                // without being matched.
                if (reader.LocalName != string.Empty) {
                    switch (reader.LocalName) {
                        case "tblStyleRowBandSize":
                            {
                                string rowBandSize = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // The band size is parsed with the invariant culture, so digits
                                // read the same under any current culture. A missing or
                                // non-numeric value throws here.
                                tableFormat.c_BDY = long.Parse(rowBandSize, System.Globalization.NumberStyles.Integer, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            }

                        case "tblStyleColBandSize":
                            {
                                string columnBandSize = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                tableFormat.c_DDY = long.Parse(columnBandSize, System.Globalization.NumberStyles.Integer, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            }

                        case "tblCellSpacing":
                            {
                                float cellSpacing = ReadTwipsAttribute(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // ReadTwipsAttribute returns float.MaxValue to mean no usable value. In that
                                // case the spacing already on tableFormat is kept.
                                if (cellSpacing == float.MaxValue) {
                                    break;
                                }

                                tableFormat.c_EDY = cellSpacing;
                                break;
                            }

                        case "tblInd":
                            {
                                string indent = c_W0Z(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                // The indent is in twentieths of a point and is stored in points.
                                // For example, 720 / 20f gives 36.
                                tableFormat.c_FDY = int.Parse(indent, System.Globalization.NumberStyles.Integer, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture) / 20f;
                                break;
                            }

                        case "jc":
                            {
                                tableFormat.c_PZW = c_X0Z(reader);
                                break;
                            }

                        case "tblCellMar":
                            {
                                // Each cell-margin child is handed to ReadPadding, which fills the
                                // Paddings held in c_GDY.
                                c_J0Z(reader, new DocxDocumentReader.c_WXA(ReadPadding), (ComponentPro.Word.FormatBase)tableFormat.c_GDY);
                                break;
                            }

                        case "tblBorders":
                            {
                                c_J0Z(reader, new DocxDocumentReader.c_WXA(ReadBorderElement), (ComponentPro.Word.FormatBase)tableFormat.c_N4X);
                                break;
                            }

                        case "shd":
                            {
                                ReadShading(reader, tableFormat);
                                break;
                            }
                    }
                }

                // Advance is called once per pass, after the current node has been handled, and
                // moves the loop to the next node. Without it the same node would be read again.
                Advance(reader);
            }
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != elementName);
        }
    }
#endif

    /// <summary>
    /// Reads row-level settings in the same loop shape as ReadTableProperties. Elements not listed
    /// are stepped over without being stored.
    /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private void ReadRowProperties(System.Xml.XmlReader reader, TableStyleRowFormat rowFormat)
    {
        if (reader.IsEmptyElement) {
            return;
        }

        c_R0Z(reader);
        string elementName = reader.LocalName;
        c_V0Z(reader, reader.LocalName);
        if (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != elementName) {
            do {
                if (reader.LocalName != string.Empty) {
                    float cellSpacing;
                    string name;
                    if ((name = reader.LocalName) != null) {
                        switch (name) {
                            case "hidden":
                                {
                                    // hidden, tblHeader and cantSplit are all read as on/off
                                    // values through ReadOnOff.
                                    rowFormat.c_KDY = ReadOnOff(reader);
                                    break;

                                }

                            case "tblHeader":
                                {
                                    rowFormat.c_MDY = ReadOnOff(reader);
                                    break;

                                }

                            case "cantSplit":
                                {
                                    rowFormat.c_LDY = ReadOnOff(reader);
                                    break;

                                }

                            case "tblCellSpacing":
                                {
                                    cellSpacing = ReadTwipsAttribute(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                                    // The float.MaxValue sentinel again means no usable value, so
                                    // the row spacing is left untouched.
                                    if (cellSpacing == float.MaxValue) {
                                        break;
                                    }

                                    rowFormat.c_EDY = cellSpacing;
                                    break;

                                }

                            case "jc":
                                {
                                    rowFormat.c_PZW = c_X0Z(reader);
                                    break;

                                }
                        }
                    }
                }

                Advance(reader);
            }
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != elementName);
        }
    }
#endif

    /// <summary>
    /// Reads cell-level settings into cellFormat, using the same loop and end condition as the
    /// table and row readers.
    /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private void ReadCellProperties(System.Xml.XmlReader reader, TableStyleCellFormat cellFormat)
    {
        if (reader.IsEmptyElement) {
            return;
        }

        c_R0Z(reader);
        string elementName = reader.LocalName;
        c_V0Z(reader, reader.LocalName);
        if (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != elementName) {
            do {
                if (reader.LocalName != string.Empty) {
                    string name;
                    if ((name = reader.LocalName) != null) {
                        switch (name) {
                            case "noWrap":
                                {
                                    // The value is inverted before it is stored. A set noWrap
                                    // element therefore stores false in c_NDY.
                                    cellFormat.c_NDY = !ReadOnOff(reader);
                                    break;

                                }

                            case "vAlign":
                                {
                                    cellFormat.c_QZW = c_Z0Z(reader);
                                    break;

                                }

                            case "tcMar":
                                {
                                    c_J0Z(reader, new DocxDocumentReader.c_WXA(ReadPadding), (ComponentPro.Word.FormatBase)cellFormat.c_GDY);
                                    break;

                                }

                            case "tcBorders":
                                {
                                    c_J0Z(reader, new DocxDocumentReader.c_WXA(ReadBorderElement), (ComponentPro.Word.FormatBase)cellFormat.c_N4X);
                                    break;

                                }

                            case "shd":
                                {
                                    ReadShading(reader, cellFormat);
                                    break;

                                }
                        }
                    }
                }

                Advance(reader);
            }
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement && reader.LocalName != elementName);
        }
    }
#endif

    /// <summary>
    /// Handles one margin child, either top, left, bottom or right. Any other name changes nothing.
    /// </summary>
    private void ReadPadding(System.Xml.XmlReader reader, ComponentPro.Word.FormatBase formatBase)
    {
        // The as cast gives null when formatBase is not a Paddings. A matched side would then fail
        // when it is assigned.
        ComponentPro.Word.Paddings paddings = formatBase as ComponentPro.Word.Paddings;
        float value = float.MaxValue;

        switch (reader.LocalName) {
            case "top":
                {
                    value = ReadTwipsAttribute(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    // A side is written only when ReadTwipsAttribute returns a real value, so a side that was
                    // left out keeps its earlier margin.
                    if (value != float.MaxValue) {
                        paddings.Top = value;
                    }

                    break;
                }

            case "left":
                {
                    value = ReadTwipsAttribute(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (value != float.MaxValue) {
                        paddings.Left = value;
                    }

                    break;
                }

            case "bottom":
                {
                    value = ReadTwipsAttribute(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (value != float.MaxValue) {
                        paddings.Bottom = value;
                    }

                    break;
                }

            case "right":
                {
                    value = ReadTwipsAttribute(reader, "w", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (value != float.MaxValue) {
                        paddings.Right = value;
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Reads the fill colour, pattern colour and pattern of a table shading element. Each attribute
    /// that is absent leaves its property unchanged.
    /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private void ReadShading(System.Xml.XmlReader reader, TableStyleTableFormat tableFormat)
    {
        string value = c_W0Z(reader, "fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (value != null) {
            if (value == "auto") {
                // "auto" becomes white with alpha 0, which is fully transparent, rather than
                // Color.Empty.
                tableFormat.c_AAL = System.Drawing.Color.FromArgb(0, 255, 255, 255);
            }
            else {
                tableFormat.c_AAL = ParseColor(value);
            }
        }

        value = c_W0Z(reader, "color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (value != null) {
            if (value == "auto") {
                tableFormat.c_WUN = System.Drawing.Color.FromArgb(0, 255, 255, 255);
            }
            else {
                tableFormat.c_WUN = ParseColor(value);
            }
        }

        value = c_W0Z(reader, "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (value != null) {
            tableFormat.c_AWX = ParseShadingPattern(value);
        }
    }
#endif

    /// <summary>
    /// This overload does the same work for a cell format. Both overloads map "auto" to transparent
    /// white, so change them together.
    /// </summary>
#if WORD_DUPLICATE // the same member stands in another part of DocxDocumentReader (048's pieces are its 048 copy), which is kept
    private void ReadShading(System.Xml.XmlReader reader, TableStyleCellFormat cellFormat)
    {
        string value = c_W0Z(reader, "fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (value != null) {
            if (value == "auto") {
                cellFormat.c_AAL = System.Drawing.Color.FromArgb(0, 255, 255, 255);
            }
            else {
                cellFormat.c_AAL = ParseColor(value);
            }
        }

        value = c_W0Z(reader, "color", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (value != null) {
            if (value == "auto") {
                cellFormat.c_WUN = System.Drawing.Color.FromArgb(0, 255, 255, 255);
            }
            else {
                cellFormat.c_WUN = ParseColor(value);
            }
        }

        value = c_W0Z(reader, "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (value != null) {
            cellFormat.c_AWX = ParseShadingPattern(value);
        }
    }
#endif

    /// <summary>
    /// Applies one child of a run-properties element to a CharacterFormat. The as cast gives null
    /// for any other format type.
    /// </summary>
    private void ReadCharacterProperty(System.Xml.XmlReader reader, ComponentPro.Word.FormatBase formatBase)
    {
        ComponentPro.Word.CharacterFormat format = formatBase as ComponentPro.Word.CharacterFormat;
        string fontSize, fontSizeBidi, color;
        float position, spacing;
        string styleId;

        switch (reader.LocalName) {
            case "rFonts":
                {
                    ReadFonts(format, reader);
                    break;
                }

            case "cs":
                {
                    // The toggle is only read on an element node, so a closing cs tag does not
                    // reset ComplexScript.
                    if (reader.NodeType != System.Xml.XmlNodeType.Element) {
                        break;
                    }

                    format.ComplexScript = ReadOnOff(reader);
                    // Each toggle is also passed to SetToggleProperty with its numeric key, so it
                    // is compared with the value set by the style. The keys must match the ones
                    // RegisterUsedFont checks, for example 4 for bold and 5 for italic.
                    SetToggleProperty(format, 99, format.ComplexScript, reader);
                    break;
                }

            case "b":
                {
                    format.Bold = ReadOnOff(reader);
                    SetToggleProperty(format, 4, format.Bold, reader);
                    break;
                }

            case "bCs":
                {
                    format.BoldBidi = ReadOnOff(reader);
                    SetToggleProperty(format, 59, format.BoldBidi, reader);
                    break;
                }

            case "i":
                {
                    format.Italic = ReadOnOff(reader);
                    SetToggleProperty(format, 5, format.Italic, reader);
                    break;
                }

            case "iCs":
                {
                    format.ItalicBidi = ReadOnOff(reader);
                    SetToggleProperty(format, 60, format.ItalicBidi, reader);
                    break;
                }

            case "u":
                {
                    ReadUnderline(format, reader);
                    break;
                }

            case "strike":
                {
                    format.Strikeout = ReadOnOff(reader);
                    SetToggleProperty(format, 6, format.Strikeout, reader);
                    break;
                }

            case "shadow":
                {
                    format.Shadow = ReadOnOff(reader);
                    SetToggleProperty(format, 50, format.Shadow, reader);
                    break;
                }

            case "sz":
                {
                    fontSize = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (fontSize == null) {
                        break;
                    }

                    // Font sizes are in half-points. A value of 24 gives 12f, and an odd value
                    // such as 21 gives 10.5f.
                    format.FontSize = int.Parse(fontSize, System.Globalization.NumberStyles.Integer, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture) / 2f;
                    break;
                }

            case "szCs":
                {
                    fontSizeBidi = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (fontSizeBidi == null) {
                        break;
                    }

                    format.FontSizeBidi = int.Parse(fontSizeBidi, System.Globalization.NumberStyles.Integer, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture) / 2f;
                    break;
                }

            case "vertAlign":
                {
                    ReadVerticalAlignment(format, reader);
                    break;
                }

            case "color":
                {
                    color = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    // "auto" is tested before null and clears the colour to Color.Empty. This
                    // differs from shading, where "auto" gives white.
                    if (color == "auto") {
                        format.TextColor = System.Drawing.Color.Empty;
                        break;
                    }

                    if (color == null) {
                        break;
                    }

                    format.TextColor = ParseColor(color);
                    break;
                }

            case "highlight":
                {
                    ReadHighlight(format, reader);
                    break;
                }

            case "emboss":
                {
                    format.Emboss = ReadOnOff(reader);
                    SetToggleProperty(format, 51, format.Emboss, reader);
                    break;
                }

            case "imprint":
                {
                    format.Engrave = ReadOnOff(reader);
                    SetToggleProperty(format, 52, format.Engrave, reader);
                    break;
                }

            case "vanish":
                {
                    format.Hidden = ReadOnOff(reader);
                    SetToggleProperty(format, 53, format.Hidden, reader);
                    break;
                }

            case "dstrike":
                {
                    format.DoubleStrike = ReadOnOff(reader);
                    SetToggleProperty(format, 14, format.DoubleStrike, reader);
                    break;
                }

            case "caps":
                {
                    format.AllCaps = ReadOnOff(reader);
                    SetToggleProperty(format, 54, format.AllCaps, reader);
                    break;
                }

            case "smallCaps":
                {
                    format.SmallCaps = ReadOnOff(reader);
                    SetToggleProperty(format, 55, format.SmallCaps, reader);
                    break;
                }

            case "outline":
                {
                    format.OutLine = ReadOnOff(reader);
                    SetToggleProperty(format, 71, format.OutLine, reader);
                    break;
                }

            case "position":
                {
                    position = ReadTwipsAttribute(reader, "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (position == float.MaxValue) {
                        break;
                    }

                    format.Position = position;
                    break;
                }

            case "spacing":
                {
                    spacing = ReadTwipsAttribute(reader, "val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (spacing == float.MaxValue) {
                        break;
                    }

                    format.CharacterSpacing = spacing;
                    break;
                }

            case "noProof":
                {
                    format.c_MEY = ReadOnOff(reader);
                    break;
                }

            case "rStyle":
                {
                    styleId = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    // Only style ids already in c_YSX are applied. An unknown id leaves
                    // CharStyleName unchanged.
                    if (!c_YSX.ContainsKey(styleId)) {
                        break;
                    }

                    format.CharStyleName = c_YSX[styleId];
                    break;
                }

            case "shd":
                {
                    string fill = reader.GetAttribute("fill", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    string pattern = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");

                    // The pattern is stored before the fill is checked, so a pattern with no fill
                    // attribute is still kept.
                    if (pattern != null) {
                        format.c_AWX = ParseShadingPattern(pattern);
                    }

                    if (fill == null) {
                        break;
                    }

                    if (fill == "auto") {
                        // For run shading, "auto" gives opaque white. Table and cell shading give
                        // transparent white instead.
                        format.TextBackgroundColor = System.Drawing.Color.White;
                        break;
                    }

                    format.TextBackgroundColor = ParseColor(fill);
                    break;
                }

            case "bdr":
                {
                    ReadBorderElement(reader, format.Border);
                    break;
                }

            case "rtl":
                {
                    format.Bidi = ReadOnOff(reader);
                    SetToggleProperty(format, 58, format.Bidi, reader);
                    break;
                }

            case "lang":
                {
                    ReadLanguage(format, reader);
                    break;
                }

            case "rPrChange":
                {
                    // Revision data for run properties is handed to c_D1Z together with the same
                    // format.
                    c_D1Z(reader, format);
                    break;
                }

            case "del":
                {
                    format.c_O3W = true;
                    break;
                }

            case "ins":
                {
                    format.c_P3W = true;
                    break;
                }

            default:
                {
                    // Unhandled element names are kept in c_RCZ. The rPr wrapper and nameless
                    // nodes are excluded so they are not stored as content.
                    if (reader.LocalName != string.Empty && reader.LocalName != "rPr") {
                        format.c_RCZ.Add(ReadElementNode(reader));
                    }

                    break;
                }
        }
    }

    /// <summary>
    /// Records the font a run uses, at a fixed 11 points and with the style flags that are actually
    /// set, in c_U7Q.Fonts. A format without a font name under key 68 is skipped.
    /// </summary>
    private void RegisterUsedFont(ComponentPro.Word.CharacterFormat format)
    {
        string fontName = format.IsSet(68) ? format.GetStringValue(68) : null;
        if (string.IsNullOrEmpty(fontName)) {
            return;
        }

        // These two font names force Italic on the format itself before the style is built, so the
        // stored font includes Italic.
        if (fontName == "Monotype Corsiva" || fontName == "Brush Script MT") {
            format.Italic = true;
        }

        System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;

        // Each flag counts only when its key is present in the format. A default false value never
        // adds a style bit.
        if (format.IsSet(4) && format.Bold) {
            fontStyle |= System.Drawing.FontStyle.Bold;
        }

        if (format.IsSet(5) && format.Italic) {
            fontStyle |= System.Drawing.FontStyle.Italic;
        }

        if (format.IsSet(7) && format.UnderlineStyle != ComponentPro.Word.UnderlineStyle.None) {
            fontStyle |= System.Drawing.FontStyle.Underline;
        }

        if (format.IsSet(6) && format.Strikeout) {
            fontStyle |= System.Drawing.FontStyle.Strikeout;
        }

        System.Drawing.Font font = new System.Drawing.Font(fontName, 11f, fontStyle);
        // Font equality covers name, size and style, so the same face in another style is stored
        // as a separate entry.
        if (!c_U7Q.Fonts.Contains(font)) {
            c_U7Q.Fonts.Add(font);
        }
    }

    private void ReadLanguage(ComponentPro.Word.CharacterFormat format, System.Xml.XmlReader reader)
    {
        string language = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // Language tags are matched to c_TDB member names after hyphens become underscores, so
        // "en-US" is looked up as "en_US". Tags with no matching member are ignored.
        if (!string.IsNullOrEmpty(language) && System.Enum.IsDefined(typeof(ComponentPro.Word.c_TDB), language.Replace('-', '_'))) {
            format.LocaleIdASCII = (short)(ComponentPro.Word.c_TDB)System.Enum.Parse(typeof(ComponentPro.Word.c_TDB), language.Replace('-', '_'));
        }

        language = reader.GetAttribute("eastAsia", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        string bidiLanguage = reader.GetAttribute("bidi", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The eastAsia language sets LocaleIdFarEast, also when a bidi language is given; the bidi
        // language sets it only when eastAsia is missing or not a known tag.
        if (!string.IsNullOrEmpty(language) && System.Enum.IsDefined(typeof(ComponentPro.Word.c_TDB), language.Replace('-', '_'))) {
            format.LocaleIdFarEast = (short)(ComponentPro.Word.c_TDB)System.Enum.Parse(typeof(ComponentPro.Word.c_TDB), language.Replace('-', '_'));
            return;
        }

        if (!string.IsNullOrEmpty(bidiLanguage) && System.Enum.IsDefined(typeof(ComponentPro.Word.c_TDB), bidiLanguage.Replace('-', '_'))) {
            format.LocaleIdFarEast = (short)(ComponentPro.Word.c_TDB)System.Enum.Parse(typeof(ComponentPro.Word.c_TDB), bidiLanguage.Replace('-', '_'));
        }
    }

    /// <summary>
    /// Walks every attribute of an rFonts element. MoveToAttribute leaves the reader on an
    /// attribute, not on the element.
    /// </summary>
    private void ReadFonts(ComponentPro.Word.CharacterFormat format, System.Xml.XmlReader reader)
    {
        for (int i = 0, count = reader.AttributeCount; i < count; i++) {
            reader.MoveToAttribute(i);
            string fontName, theme, attributeName;

            if ((attributeName = reader.LocalName) != null) {
                switch (attributeName) {
                    case "ascii":
                        {
                            fontName = reader.GetAttribute(i);
                            format.c_E1W = fontName;
                            // The ascii font sets both c_E1W and FontName. The other slots are
                            // stored separately and do not change FontName.
                            format.FontName = fontName;
                            continue;

                        }

                    case "hAnsi":
                        {
                            format.c_E5W = reader.GetAttribute(i);
                            continue;

                        }

                    case "eastAsia":
                        {
                            format.c_C5W = reader.GetAttribute(i);
                            continue;

                        }

                    case "cs":
                        {
                            format.FontNameBidi = reader.GetAttribute(i);
                            continue;

                        }

                    case "asciiTheme":
                        {
                            theme = reader.GetAttribute(i);
                            // Theme fonts resolve to c_DRX or c_CRX. When those are null they fall
                            // back to fixed face names, and any other theme name leaves FontName
                            // unchanged.
                            if (theme == "minorHAnsi") {
                                if (c_DRX == null) {
                                    format.FontName = "Calibri";
                                }
                                else {
                                    format.FontName = c_DRX;
                                }
                            }
                            else if (theme == "majorHAnsi") {
                                if (c_CRX == null) {
                                    format.FontName = "Cambria";
                                }
                                else {
                                    format.FontName = c_CRX;
                                }
                            }

                            continue;
                        }
                }
            }
        }
    }

    private void ReadVerticalAlignment(ComponentPro.Word.CharacterFormat format, System.Xml.XmlReader reader)
    {
        string value = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (value == null) {
            return;
        }

        // Any value other than subscript, superscript or baseline leaves SubSuperScript unchanged.
        if (value == "subscript") {
            format.SubSuperScript = ComponentPro.Word.SubSuperScript.SubScript;
            return;
        }

        if (value == "superscript") {
            format.SubSuperScript = ComponentPro.Word.SubSuperScript.SuperScript;
            return;
        }

        if (value == "baseline") {
            format.SubSuperScript = ComponentPro.Word.SubSuperScript.None;
        }
    }

    private void ReadUnderline(ComponentPro.Word.CharacterFormat format, System.Xml.XmlReader reader)
    {
        string value = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (value == null) {
            return;
        }

        string underline = value;
        switch (underline) {
            case "single":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Single;
                    return;
                }

            case "words":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Words;
                    return;
                }

            case "double":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Double;
                    return;
                }

            case "dotted":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Dotted;
                    return;
                }

            case "thick":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Thick;
                    return;
                }

            case "dash":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Dash;
                    return;
                }

            case "dotDash":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.DotDash;
                    return;
                }

            case "dotDotDash":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.DotDotDash;
                    return;
                }

            case "wave":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.Wavy;
                    return;
                }

            case "dashLong":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.DashLong;
                    return;
                }

            case "dottedHeavy":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.DottedHeavy;
                    return;
                }

            case "dashedHeavy":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.DashHeavy;
                    return;
                }

            case "dashLongHeavy":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.DashLongHeavy;
                    return;
                }

            case "dashDotHeavy":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.DotDashHeavy;
                    return;
                }

            case "dashDotDotHeavy":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.DotDotDashHeavy;
                    return;
                }

            case "wavyHeavy":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.WavyHeavy;
                    return;
                }

            case "wavyDouble":
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.WavyDouble;
                    return;
                }

            // Any unlisted underline value, including "none", sets UnderlineStyle.None.
            default:
                {
                    format.UnderlineStyle = ComponentPro.Word.UnderlineStyle.None;
                    return;
                }
        }
    }

    private void ReadHighlight(ComponentPro.Word.CharacterFormat format, System.Xml.XmlReader reader)
    {
        string value = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        if (value == null) {
            return;
        }

        // The comparison ignores case here, but the value is then passed to Color.FromName as
        // written.
        if (value.ToLower() == "darkyellow") {
            format.HighlightColor = System.Drawing.Color.Gold;
            return;
        }

        format.HighlightColor = System.Drawing.Color.FromName(value);
    }

    /// <summary>
    /// Stores how a toggle relates to what it inherits. 128 means it matches the inherited value
    /// and 129 means it differs. The character style is checked first, then the base format, and
    /// with neither one present true gives 129 and false gives 128. Formats owned by a ListLevel
    /// get nothing stored.
    /// </summary>
    private void SetToggleProperty(ComponentPro.Word.FormatBase formatBase, short propertyKey, bool value, System.Xml.XmlReader reader)
    {
        byte toggle = (byte)0;
        if (!(formatBase.c_NLW is ComponentPro.Word.ListLevel)) {
            ComponentPro.Word.CharacterFormat format = formatBase as ComponentPro.Word.CharacterFormat;
            ComponentPro.Word.Style characterStyle = c_U7Q.Styles.FindByName(format.CharStyleName) as ComponentPro.Word.Style;
            ComponentPro.Word.CharacterFormat baseFormat = formatBase.BaseFormat as ComponentPro.Word.CharacterFormat;
            bool inheritedValue = false;

            if (characterStyle != null && characterStyle.CharacterFormat.IsSet(propertyKey)) {
                inheritedValue = (bool)characterStyle.CharacterFormat.c_R6W(propertyKey);
                toggle = value == inheritedValue ? (byte)128 : (byte)129;
            }
            else if (baseFormat != null && baseFormat.IsSet(propertyKey)) {
                inheritedValue = (bool)baseFormat.c_R6W(propertyKey);
                toggle = value == inheritedValue ? (byte)128 : (byte)129;
            }
            else {
                toggle = value ? (byte)129 : (byte)128;
            }
        }

        // A zero toggle, which only occurs for list levels, is never stored.
        if (toggle != 0) {
            formatBase.SetToggle(propertyKey, toggle);
        }
    }

    /// <summary>
    /// Applies one child of a paragraph-properties element to a ParagraphFormat.
    /// </summary>
    private void ReadParagraphProperty(System.Xml.XmlReader reader, ComponentPro.Word.FormatBase formatBase)
    {
        ComponentPro.Word.ParagraphFormat format = formatBase as ComponentPro.Word.ParagraphFormat;
        string styleId;
        ComponentPro.Word.Paragraph paragraph;
        string styleName;
        ComponentPro.Word.Paragraph ownerParagraph;
        ComponentPro.Word.CharacterFormat breakFormat;
        string levelText;
        int level;

        switch (reader.LocalName) {
            case c_GZZ:
                {
                    // The element matching c_GZZ is read into the last section before a new
                    // section is added. Reversing these steps would write the settings into the
                    // new section.
                    c_J0Z(reader, new DocxDocumentReader.c_VXA(ReadSectionProperty), (ComponentPro.Word.INode)c_U7Q.LastSection);
                    c_U7Q.AddSection();
                    break;
                }

            case "pStyle":
                {
                    styleId = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (string.IsNullOrEmpty(styleId)) {
                        break;
                    }

                    // The id is trimmed before lookup, so surrounding spaces still find the style.
                    // Formats not owned by a Paragraph get no style.
                    styleId = styleId.Trim();

                    paragraph = format.c_NLW as ComponentPro.Word.Paragraph;
                    if (paragraph == null || !c_YSX.ContainsKey(styleId)) {
                        break;
                    }

                    styleName = c_YSX[styleId];
                    paragraph.ApplyStyle(styleName);
                    break;
                }

            case "framePr":
                {
                    ReadFrameProperties(reader, format);
                    break;
                }

            case "rPr":
                {
                    ownerParagraph = format.c_NLW as ComponentPro.Word.Paragraph;
                    if (ownerParagraph == null) {
                        break;
                    }

                    // An rPr inside paragraph properties applies to the paragraph break's
                    // character format, not to the runs.
                    breakFormat = ownerParagraph.ParagraphBreakFormat;
                    c_J0Z(reader, new DocxDocumentReader.c_WXA(ReadCharacterProperty), breakFormat);
                    break;
                }

            case "tabs":
                {
                    // An empty tabs element has no children to walk, so it is skipped.
                    if (reader.IsEmptyElement) {
                        break;
                    }

                    c_J0Z(reader, new DocxDocumentReader.c_WXA(ReadTab), format);
                    break;
                }

            case "pageBreakBefore":
                {
                    format.PageBreakBefore = ReadOnOff(reader);
                    break;
                }

            case "keepLines":
                {
                    format.Keep = ReadOnOff(reader);
                    break;
                }

            case "outlineLvl":
                {
                    levelText = reader.GetAttribute("val", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
                    if (levelText == null) {
                        break;
                    }

                    level = int.Parse(levelText, System.Globalization.NumberStyles.Integer, (System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture);
                    // Outline levels outside 0 to 9 are clamped to 9. For example, -1 and 12 both
                    // become 9.
                    format.OutlineLevel = (ComponentPro.Word.OutlineLevel)(level >= 0 && level <= 9 ? level : 9);
                    break;
                }

            case "keepNext":
                {
                    format.KeepFollow = ReadOnOff(reader);
                    break;
                }

            case "jc":
                {
                    ReadJustification(reader, format);
                    break;
                }

            case "ind":
                {
                    ReadIndentation(reader, format);
                    break;
                }

            case "spacing":
                {
                    ReadSpacing(reader, format);
                    break;
                }

            case "shd":
                {
                    ReadShading(reader, format);
                    break;
                }

            case "bidi":
                {
                    format.Bidi = ReadOnOff(reader);
                    break;
                }

            case "widowControl":
                {
                    format.WidowControl = ReadOnOff(reader);
                    break;
                }

            case "pBdr":
                {
                    // The border set of the paragraph's or the style's format, as ReadParagraphProperties reads it.
                    ReadBorderCollection(reader, format.Borders);
                    break;
                }

            case "numPr":
                {
                    c_J9X(reader, format);
                    break;
                }

            case "contextualSpacing":
                {
                    if (formatBase == null) {
                        break;
                    }

                    ((ComponentPro.Word.ParagraphFormat)formatBase).c_YFY = true;
                    break;
                }

            case "pPrChange":
                {
                    c_S1Z(reader, format);
                    break;
                }

            case "cnfStyle":
                {
                    // cnfStyle is ignored on purpose so that it does not end up in the unhandled
                    // list in c_RCZ.
                    break;
                }

            default:
                {
                    if (reader.LocalName != string.Empty) {
                        // Any other named element is kept in c_RCZ, the same list the character
                        // reader uses.
                        format.c_RCZ.Add(ReadElementNode(reader));
                    }

                    break;
                }
        }
    }

    private void ReadFrameProperties(System.Xml.XmlReader reader, ComponentPro.Word.ParagraphFormat format)
    {
        // c_AGY is set before the frame attributes are read, so the format is marked as framed
        // even when no anchor is recognised.
        format.c_AGY = true;
        ReadFramePosition(reader, format);
        // get anchor
        ReadFrameAnchors(reader, format);
    }

    private void ReadFrameAnchors(System.Xml.XmlReader reader, ComponentPro.Word.ParagraphFormat format)
    {
        // read "hanchor"
        string horizontalAnchor = reader.GetAttribute("hAnchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // An empty or unknown anchor leaves c_FGY unchanged. margin maps to 1, page to 2 and
        // column to 0.
        if (!(horizontalAnchor == null || horizontalAnchor == string.Empty)) {
            switch (horizontalAnchor) {
                case "margin":
                    {
                        format.c_FGY = 1;
                        break;
                    }

                case "page":
                    {
                        format.c_FGY = 2;
                        break;
                    }

                case "column":
                    {
                        format.c_FGY = 0;
                        break;
                    }
            }
        }

        // read "vanchor"
        string verticalAnchor = reader.GetAttribute("vAnchor", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        // The vertical anchor uses its own numbering, with margin 0, page 1 and text 2. It does
        // not line up with the horizontal values.
        if (!(verticalAnchor == null || verticalAnchor == string.Empty)) {
            switch (verticalAnchor) {
                case "margin":
                    {
                        format.c_HGY = 0;
                        break;
                    }

                case "page":
                    {
                        format.c_HGY = 1;
                        break;
                    }

                case "text":
                    {
                        format.c_HGY = 2;
                        break;
                    }
            }
        }
    }
}
}
