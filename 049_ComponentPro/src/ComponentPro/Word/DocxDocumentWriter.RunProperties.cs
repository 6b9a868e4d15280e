// Written from its callers (the run writers of the Word 2010 writer DocxDocumentWriter: symbols, merge fields, pictures, text):
// a run's properties (w:rPr), which no part of DocxDocumentWriter holds.
using System;
using System.Globalization;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentWriter
    {
        private const string WordprocessingNamespace = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

        /// <summary>
        /// Writes the run's properties (w:rPr) the format itself sets (IsSet; inherited values are left to the style
        /// and defaults they come from), in the schema's order: character style, fonts, the toggles (written off as
        /// well, where the format turns off what it would inherit), colour, spacing, position, size (in half points),
        /// highlight (c_TCZ's name), underline (GetUnderlineValue), shading, vertical alignment.
        /// </summary>
        private void SaveRunProperties(CharacterFormat format)
        {
            if (format == null)
                return;
            _writer.WriteStartElement("rPr", WordprocessingNamespace);
            if (!string.IsNullOrEmpty(format.CharStyleName))
                WriteValue("rStyle", styleIdOf(format.CharStyleName));
            if (format.IsSet(2) || format.IsSet(68) || format.IsSet(69) || format.IsSet(61))
            {
                _writer.WriteStartElement("rFonts", WordprocessingNamespace);
                string ascii = format.IsSet(68) ? format.FontNameAscii : format.FontName;
                if (!string.IsNullOrEmpty(ascii))
                {
                    _writer.WriteAttributeString("ascii", WordprocessingNamespace, ascii);
                    _writer.WriteAttributeString("hAnsi", WordprocessingNamespace, ascii);
                }
                if (format.IsSet(69) && !string.IsNullOrEmpty(format.FontNameFarEast))
                    _writer.WriteAttributeString("eastAsia", WordprocessingNamespace, format.FontNameFarEast);
                string complex = format.IsSet(61) ? format.FontNameBidi : format.FontName;
                if (!string.IsNullOrEmpty(complex))
                    _writer.WriteAttributeString("cs", WordprocessingNamespace, complex);
                _writer.WriteEndElement();
            }
            WriteSetToggle(format, 4, "b", format.Bold);
            WriteSetToggle(format, 59, "bCs", format.BoldBidi);
            WriteSetToggle(format, 5, "i", format.Italic);
            WriteSetToggle(format, 60, "iCs", format.ItalicBidi);
            WriteSetToggle(format, 54, "caps", format.AllCaps);
            WriteSetToggle(format, 55, "smallCaps", format.SmallCaps);
            WriteSetToggle(format, 6, "strike", format.Strikeout);
            WriteSetToggle(format, 14, "dstrike", format.DoubleStrike);
            WriteSetToggle(format, 71, "outline", format.OutLine);
            WriteSetToggle(format, 50, "shadow", format.Shadow);
            WriteSetToggle(format, 51, "emboss", format.Emboss);
            WriteSetToggle(format, 52, "imprint", format.Engrave);
            WriteSetToggle(format, 53, "vanish", format.Hidden);
            if (format.IsSet(1))
                WriteValue("color", format.TextColor.IsEmpty ? "auto" : ToHexColor(format.TextColor));
            if (format.IsSet(18))
                WriteValue("spacing", ((int)Math.Round(format.CharacterSpacing * 20)).ToString(CultureInfo.InvariantCulture));
            if (format.IsSet(11))
                WriteValue("position", ((int)Math.Round(format.Position * 2)).ToString(CultureInfo.InvariantCulture));
            if (format.IsSet(3))
                WriteValue("sz", ((int)Math.Round(format.FontSize * 2)).ToString(CultureInfo.InvariantCulture));
            if (format.IsSet(62))
                WriteValue("szCs", ((int)Math.Round(format.FontSizeBidi * 2)).ToString(CultureInfo.InvariantCulture));
            if (format.IsSet(63) && !format.HighlightColor.IsEmpty)
                WriteValue("highlight", c_TCZ(format.HighlightColor));
            if (format.IsSet(7))
                WriteValue("u", GetUnderlineValue(format.UnderlineStyle));
            if (format.IsSet(9) && !format.TextBackgroundColor.IsEmpty)
                WriteValue("shd", null, ToHexColor(format.TextBackgroundColor));
            if (format.IsSet(10))
            {
                switch (format.SubSuperScript)
                {
                    case SubSuperScript.SuperScript: WriteValue("vertAlign", "superscript"); break;
                    case SubSuperScript.SubScript: WriteValue("vertAlign", "subscript"); break;
                    default: WriteValue("vertAlign", "baseline"); break;
                }
            }
            WriteSetToggle(format, 58, "rtl", format.Bidi);
            WriteSetToggle(format, 99, "cs", format.ComplexScript);
            _writer.WriteEndElement();
        }

        private void WriteToggle(string name, bool on)
        {
            if (on)
            {
                _writer.WriteStartElement(name, WordprocessingNamespace);
                _writer.WriteEndElement();
            }
        }

        private void WriteValue(string name, string value)
        {
            _writer.WriteStartElement(name, WordprocessingNamespace);
            _writer.WriteAttributeString("val", WordprocessingNamespace, value);
            _writer.WriteEndElement();
        }

        // A shading element: a clear pattern filled with the colour.
        private void WriteValue(string name, string pattern, string fill)
        {
            _writer.WriteStartElement(name, WordprocessingNamespace);
            _writer.WriteAttributeString("val", WordprocessingNamespace, pattern ?? "clear");
            _writer.WriteAttributeString("color", WordprocessingNamespace, "auto");
            _writer.WriteAttributeString("fill", WordprocessingNamespace, fill);
            _writer.WriteEndElement();
        }
    }
}
