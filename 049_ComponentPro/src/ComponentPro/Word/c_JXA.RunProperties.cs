// Written from its callers (the run writers of the Word 2010 writer c_JXA: symbols, merge fields, pictures, text):
// a run's properties (w:rPr), which no part of c_JXA holds.
using System.Drawing;
using System.Globalization;

namespace ComponentPro.Word
{
    internal partial class c_JXA
    {
        private const string WordprocessingNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// Writes the run's properties the format sets: font, bold, italic, caps, strike, hidden, colour, spacing, size
        /// (in half points), highlight, underline and vertical alignment. A format with none of them writes nothing.
        /// </summary>
        private void c_PTY(CharacterFormat format)
        {
            if (format == null)
                return;
            c_VGR.WriteStartElement("rPr", WordprocessingNamespace);
            if (!string.IsNullOrEmpty(format.FontName))
            {
                c_VGR.WriteStartElement("rFonts", WordprocessingNamespace);
                c_VGR.WriteAttributeString("ascii", WordprocessingNamespace, format.FontName);
                c_VGR.WriteAttributeString("hAnsi", WordprocessingNamespace, format.FontName);
                c_VGR.WriteAttributeString("cs", WordprocessingNamespace, format.FontName);
                c_VGR.WriteEndElement();
            }
            WriteToggle("b", format.Bold);
            WriteToggle("i", format.Italic);
            WriteToggle("caps", format.AllCaps);
            WriteToggle("smallCaps", format.SmallCaps);
            WriteToggle("strike", format.Strikeout);
            WriteToggle("dstrike", format.DoubleStrike);
            WriteToggle("vanish", format.Hidden);
            if (!format.TextColor.IsEmpty)
                WriteValue("color", ColorText(format.TextColor));
            if (format.CharacterSpacing != 0)
                WriteValue("spacing", ((int)(format.CharacterSpacing * 20)).ToString(CultureInfo.InvariantCulture));
            if (format.FontSize > 0)
            {
                string halfPoints = ((int)(format.FontSize * 2)).ToString(CultureInfo.InvariantCulture);
                WriteValue("sz", halfPoints);
                WriteValue("szCs", halfPoints);
            }
            if (!format.HighlightColor.IsEmpty)
                WriteValue("shd", null, ColorText(format.HighlightColor));
            if (format.UnderlineStyle != UnderlineStyle.None)
                WriteValue("u", UnderlineText(format.UnderlineStyle));
            if (format.SubSuperScript != SubSuperScript.None)
                WriteValue("vertAlign", format.SubSuperScript == SubSuperScript.SuperScript ? "superscript" : "subscript");
            c_VGR.WriteEndElement();
        }

        private void WriteToggle(string name, bool on)
        {
            if (on)
            {
                c_VGR.WriteStartElement(name, WordprocessingNamespace);
                c_VGR.WriteEndElement();
            }
        }

        private void WriteValue(string name, string value)
        {
            c_VGR.WriteStartElement(name, WordprocessingNamespace);
            c_VGR.WriteAttributeString("val", WordprocessingNamespace, value);
            c_VGR.WriteEndElement();
        }

        // A shading element: a clear pattern filled with the colour.
        private void WriteValue(string name, string pattern, string fill)
        {
            c_VGR.WriteStartElement(name, WordprocessingNamespace);
            c_VGR.WriteAttributeString("val", WordprocessingNamespace, pattern ?? "clear");
            c_VGR.WriteAttributeString("color", WordprocessingNamespace, "auto");
            c_VGR.WriteAttributeString("fill", WordprocessingNamespace, fill);
            c_VGR.WriteEndElement();
        }

        private static string ColorText(Color color)
        {
            return (color.ToArgb() & 0xFFFFFF).ToString("X6", CultureInfo.InvariantCulture);
        }

        // ST_Underline's name for the style.
        private static string UnderlineText(UnderlineStyle style)
        {
            switch (style)
            {
                case UnderlineStyle.Words: return "words";
                case UnderlineStyle.Double: return "double";
                case UnderlineStyle.Dotted: return "dotted";
                case UnderlineStyle.Thick: return "thick";
                case UnderlineStyle.Dash: return "dash";
                case UnderlineStyle.DotDash: return "dotDash";
                case UnderlineStyle.DotDotDash: return "dotDotDash";
                case UnderlineStyle.Wavy: return "wave";
                case UnderlineStyle.DottedHeavy: return "dottedHeavy";
                case UnderlineStyle.DashHeavy: return "dashedHeavy";
                case UnderlineStyle.DotDashHeavy: return "dashDotHeavy";
                case UnderlineStyle.DotDotDashHeavy: return "dashDotDotHeavy";
                case UnderlineStyle.WavyHeavy: return "wavyHeavy";
                case UnderlineStyle.DashLong: return "dashLong";
                case UnderlineStyle.WavyDouble: return "wavyDouble";
                case UnderlineStyle.DashLongHeavy: return "dashLongHeavy";
            }
            return "single";
        }
    }
}
