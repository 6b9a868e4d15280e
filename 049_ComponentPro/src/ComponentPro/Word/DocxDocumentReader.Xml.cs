// Written from their callers (the parts of the DOCX reader DocxDocumentReader): its XML reading helpers, which no part holds.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentReader
    {
        private const string WordNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        // The fields its parts read and set and no part declares: the relationships part of the part being read
        // ("header1.xml.rels", ... ; empty for the main document), the run's character format (the 048 copy's name
        // of c_URX), the text held back while a merge field's code is read, and the flag that tells the reading
        // loop its reader has already been advanced.
        private string c_JRX = string.Empty;
        // The 048 copy's name of the run's character format (049's c_URX).
        private CharacterFormat c_OYZ
        {
            get { return c_URX; }
            set { c_URX = value; }
        }
        private StringBuilder c_ASX = new StringBuilder();
        private bool c_VYZ;
        // The document ReadElementNode loads an element's subtree with.
        private readonly XmlDocument c_XWT = new XmlDocument();

        // The element and attribute names its 048 copy's readers compare with and no part declares, as the branches
        // they open read them: a table, a paragraph's section properties, a run's drawing and comment reference, a
        // hyperlink, and the character and paragraph anchors of a shape's position.
        private const string c_FZZ = "tbl";
        private const string c_GZZ = "sectPr";
        private const string c_KZZ = "drawing";
        private const string c_RZZ = "commentReference";
        private const string c_MZZ = "hyperlink";
        private const string c_TZZ = "character";
        private const string c_SZZ = "paragraph";

        /// <summary>
        /// A paragraph's properties (w:pPr) into the format, as the 048 copy reads them (c_S1Z, through
        /// ReadParagraphProperty: the style, numbering, tabs, frame, a section break's properties, the break's run
        /// format, spacing, indentation, alignment, shading, borders, the toggles). The reader is left on the closing
        /// tag, as ReadRunProperties leaves it on its own.
        /// </summary>
        private void ReadParagraphProperties(XmlReader reader, ParagraphFormat format)
        {
            if (reader.LocalName != "pPr")
                throw new XmlException("Paragraph properties");
            if (format == null)
                throw new ArgumentException("Paragraph Format");
            c_S1Z(reader, format);
        }

        // The text of the element the reader is on; the reader is left after it.
        private string ReadElementText(XmlReader reader)
        {
            return reader.ReadElementContentAsString();
        }

        // Steps over whitespace, comments and processing instructions to the next element, text or end tag.
        private void SkipToContent(XmlReader reader)
        {
            while (!reader.EOF && (reader.NodeType == XmlNodeType.Whitespace || reader.NodeType == XmlNodeType.SignificantWhitespace
                || reader.NodeType == XmlNodeType.Comment || reader.NodeType == XmlNodeType.ProcessingInstruction
                || reader.NodeType == XmlNodeType.XmlDeclaration))
                reader.Read();
        }

        // A measure in twentieths of a point (twips) as points; float.MaxValue when the attribute is missing or no number.
        private float ReadTwipsAsPoints(XmlReader reader, string name, string ns)
        {
            string value = reader.GetAttribute(name, ns);
            float twips;
            if (value == null || !float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out twips))
                return float.MaxValue;
            return twips / 20f;
        }

        // A toggle property: on unless its val says off ("false", "0", "off").
        private bool ReadToggle(XmlReader reader)
        {
            string value = reader.GetAttribute("val", WordNamespace);
            return value == null || (value != "false" && value != "0" && value != "off");
        }

        // A colour as "RRGGBB", "#RRGGBB" or a colour name; "auto" or none gives Color.Empty.
        private Color c_CWX(string value)
        {
            if (string.IsNullOrEmpty(value) || value == "auto")
                return Color.Empty;
            int rgb;
            string hex = value.StartsWith("#") ? value.Substring(1) : value;
            if (hex.Length == 6 && int.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb))
                return Color.FromArgb(255, Color.FromArgb(rgb));
            try
            {
                return ColorTranslator.FromHtml(value);
            }
            catch (Exception)
            {
                return Color.Empty;
            }
        }

        // The element the reader is on, whole, as XML in a stream; the reader is left after it.
        private MemoryStream ReadElementStream(XmlReader reader)
        {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.CloseOutput = false;
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
                writer.WriteNode(reader, false);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// One border element (w:top, w:left, ... of a border set, or a run's w:bdr): its line style (val), width in
        /// eighths of a point (sz), distance from the text in points (space), colour and shadow. ReadBorderCollection
        /// reads each border of a set through it.
        /// </summary>
        private void ReadBorderCollection(XmlReader reader, Border border)
        {
            string style = reader.GetAttribute("val", WordNamespace);
            if (style != null)
                border.BorderType = ParseBorderStyle(style);
            float size;
            string value = reader.GetAttribute("sz", WordNamespace);
            if (value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out size))
                border.LineWidth = size / 8f;
            value = reader.GetAttribute("space", WordNamespace);
            if (value != null && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out size))
                border.Space = size;
            value = reader.GetAttribute("color", WordNamespace);
            if (value != null)
                border.Color = c_CWX(value);
            value = reader.GetAttribute("shadow", WordNamespace);
            if (value != null)
                border.Shadow = value != "false" && value != "0" && value != "off";
        }

        /// <summary>
        /// A border element into a run's border, or into the border of a set its name picks (top, left, bottom,
        /// right, insideH or between, insideV or bar, tl2br, tr2bl), as c_J0Z hands each child of a border set.
        /// </summary>
        private void ReadBorderElement(XmlReader reader, FormatBase format)
        {
            Border border = format as Border;
            BorderCollection borders = format as BorderCollection;
            if (borders != null)
            {
                switch (reader.LocalName)
                {
                    case "top": border = borders.Top; break;
                    case "left": border = borders.Left; break;
                    case "bottom": border = borders.Bottom; break;
                    case "right": border = borders.Right; break;
                    case "between":
                    case "insideH": border = borders.Horizontal; break;
                    case "bar":
                    case "insideV": border = borders.Vertical; break;
                    case "tl2br": border = borders.DiagonalDown; break;
                    case "tr2bl": border = borders.DiagonalUp; break;
                }
            }
            if (border != null)
                ReadBorderCollection(reader, border);
        }

        /// <summary>
        /// One w:tab of a paragraph's w:tabs (c_J0Z hands each): its alignment (val), position in twips (pos) and
        /// leader, added to the paragraph's tabs; a cleared tab adds none.
        /// </summary>
        private void ReadTab(XmlReader reader, FormatBase formatBase)
        {
            ParagraphFormat format = formatBase as ParagraphFormat;
            if (format == null || reader.LocalName != "tab")
                return;
            string kind = reader.GetAttribute("val", WordNamespace);
            float position = ReadTwipsAsPoints(reader, "pos", WordNamespace);
            if (kind == "clear" || position == float.MaxValue)
                return;
            TabJustification justification = TabJustification.Left;
            switch (kind)
            {
                case "center": justification = TabJustification.Centered; break;
                case "right":
                case "end": justification = TabJustification.Right; break;
                case "decimal": justification = TabJustification.Decimal; break;
                case "bar": justification = TabJustification.Bar; break;
            }
            TabLeader leader = TabLeader.NoLeader;
            switch (reader.GetAttribute("leader", WordNamespace))
            {
                case "dot":
                case "middleDot": leader = TabLeader.Dotted; break;
                case "hyphen": leader = TabLeader.Hyphenated; break;
                case "underscore": leader = TabLeader.Single; break;
                case "heavy": leader = TabLeader.Heavy; break;
            }
            format.Tabs.AddTab(position, justification, leader);
        }

        // A border line style (ST_Border) as the style it names; an unknown one reads as a single line.
        private static BorderStyle ParseBorderStyle(string style)
        {
            switch (style)
            {
                case "nil":
                case "none": return BorderStyle.None;
                case "single": return BorderStyle.Single;
                case "thick": return BorderStyle.Thick;
                case "double": return BorderStyle.Double;
                case "dotted": return BorderStyle.Dot;
                case "dashed": return BorderStyle.DashLargeGap;
                case "dotDash": return BorderStyle.DotDash;
                case "dotDotDash": return BorderStyle.DotDotDash;
                case "triple": return BorderStyle.Triple;
                case "thinThickSmallGap": return BorderStyle.ThinThickSmallGap;
                case "thickThinSmallGap": return BorderStyle.ThickThinSmallGap;
                case "thinThickThinSmallGap": return BorderStyle.ThinThickThinSmallGap;
                case "thinThickMediumGap": return BorderStyle.ThinThickMediumGap;
                case "thickThinMediumGap": return BorderStyle.ThickThinMediumGap;
                case "thinThickThinMediumGap": return BorderStyle.ThinThickThinMediumGap;
                case "thinThickLargeGap": return BorderStyle.ThinThickLargeGap;
                case "thickThinLargeGap": return BorderStyle.ThickThinLargeGap;
                case "thinThickThinLargeGap": return BorderStyle.ThinThickThinLargeGap;
                case "wave": return BorderStyle.Wave;
                case "doubleWave": return BorderStyle.DoubleWave;
                case "dashSmallGap": return BorderStyle.DashSmallGap;
                case "dashDotStroked": return BorderStyle.DashDotStroker;
                case "threeDEmboss": return BorderStyle.Emboss3D;
                case "threeDEngrave": return BorderStyle.Engrave3D;
                case "outset": return BorderStyle.Outset;
                case "inset": return BorderStyle.Inset;
            }
            return BorderStyle.Single;
        }

        // A shading pattern (w:shd's val) as the texture it names.
        private TextureStyle ParseShadingPattern(string pattern)
        {
            switch (pattern)
            {
                case "clear": return TextureStyle.TextureNone;
                case "solid": return TextureStyle.TextureSolid;
                case "horzStripe": return TextureStyle.TextureDarkHorizontal;
                case "vertStripe": return TextureStyle.TextureDarkVertical;
                case "reverseDiagStripe": return TextureStyle.TextureDarkDiagonalUp;
                case "diagStripe": return TextureStyle.TextureDarkDiagonalDown;
                case "horzCross": return TextureStyle.TextureDarkCross;
                case "diagCross": return TextureStyle.TextureDarkDiagonalCross;
                case "thinHorzStripe": return TextureStyle.TextureHorizontal;
                case "thinVertStripe": return TextureStyle.TextureVertical;
                case "thinReverseDiagStripe": return TextureStyle.TextureDiagonalUp;
                case "thinDiagStripe": return TextureStyle.TextureDiagonalDown;
                case "thinHorzCross": return TextureStyle.TextureCross;
                case "thinDiagCross": return TextureStyle.TextureDiagonalCross;
                case "nil": return TextureStyle.TextureNil;
            }
            // pct5 ... pct95 as Texture5Percent ...; pct12, pct37, pct62 and pct87 are the half percents (12.5 ...).
            if (pattern != null && pattern.StartsWith("pct"))
            {
                string percent = pattern.Substring(3);
                if (percent == "12" || percent == "37" || percent == "62" || percent == "87")
                    percent += "Pt5";
                string name = "Texture" + percent + "Percent";
                if (Enum.IsDefined(typeof(TextureStyle), name))
                    return (TextureStyle)Enum.Parse(typeof(TextureStyle), name);
            }
            return TextureStyle.TextureNone;
        }
    }
}
