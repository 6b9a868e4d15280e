// Written from their callers (the Word 2010 writer DocxDocumentWriter's field, field mark and picture writers): a field's code
// word and text-case switch, a text form field's result, a VML picture, a VML wrapping and a wrapping side, which no part of DocxDocumentWriter
// holds.
using System.Globalization;

namespace ComponentPro.Word
{
    internal partial class DocxDocumentWriter
    {
        // A field code's word for the type, between spaces (" PAGE "), as the field writers write the words they
        // know (" NEXT ", " ADVANCE ").
        private string GetFieldCodeWord(FieldType fieldType)
        {
            return " " + FieldCodes.GetCodeWord(fieldType) + " ";
        }

        // A field code's text-case switch (\* Upper, \* Lower, \* Caps, \* FirstCap), or nothing.
        private string GetTextCaseSwitch(TextFormat textFormat)
        {
            if (textFormat == TextFormat.None)
            {
                return string.Empty;
            }
            string name = c_B1X(textFormat);
            return name.Length == 0 ? string.Empty : c_JMY + "* " + name + " ";
        }

        /// <summary>
        /// A text form field's result, after its separator: the entered text, or, when nothing was entered (empty or
        /// the five en spaces Word shows), the default text; a regular field's text in its text case. As 048's twin
        /// DocxPartWriter writes it (c_UC0, c_AJ0).
        /// </summary>
        private void SaveTextFormFieldResult(TextFormField field)
        {
            TextRange result = field.TextRange;
            string text = result.Text;
            if (text.Length == 0 || text == "\u2002\u2002\u2002\u2002\u2002")
            {
                if (field.DefaultText.Length > 0)
                {
                    text = field.Type == TextFormFieldType.Regular ? FormFieldDataConverter.ApplyTextFormat(field.TextFormat, field.DefaultText) : field.DefaultText;
                }
            }
            else if (field.Type == TextFormFieldType.Regular)
            {
                text = FormFieldDataConverter.ApplyTextFormat(field.TextFormat, text);
            }
            result.Text = text;
            _writer.WriteStartElement("r", WordprocessingNamespace);
            SaveRunProperties(result.CharacterFormat);
            SaveRunText(text, result.CharacterFormat != null && result.CharacterFormat.c_O3W);
            _writer.WriteEndElement();
        }

        /// <summary>
        /// A picture read from a VML shape, written back as one (w:pict, v:shape with its size and position, its
        /// image by relationship id, its wrapping).
        /// </summary>
        private void SaveVmlPicture(Picture picture)
        {
            if (picture.ImageBytes == null)
            {
                return;
            }
            string id = c_SZY(picture, false, null);
            string style = GetPictureSizeStyle(picture);
            if (picture.TextWrappingStyle != TextWrappingStyle.Inline)
            {
                style = "position:absolute;margin-left:" + picture.HorizontalPosition.ToString(CultureInfo.InvariantCulture)
                    + "pt;margin-top:" + picture.VerticalPosition.ToString(CultureInfo.InvariantCulture) + "pt;" + style;
            }
            _writer.WriteStartElement("pict", WordprocessingNamespace);
            _writer.WriteStartElement("v", "shape", "urn:schemas-microsoft-com:vml");
            _writer.WriteAttributeString("id", "_x0000_i" + NextShapeId().ToString(CultureInfo.InvariantCulture));
            _writer.WriteAttributeString("type", "#_x0000_t75");
            _writer.WriteAttributeString("style", style);
            _writer.WriteStartElement("v", "imagedata", "urn:schemas-microsoft-com:vml");
            _writer.WriteAttributeString("r", "id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", id);
            _writer.WriteAttributeString("o", "title", "urn:schemas-microsoft-com:office:office", string.Empty);
            _writer.WriteEndElement();
            // An inline picture has no wrapping element.
            string wrap = picture.TextWrappingStyle == TextWrappingStyle.Inline ? null : vmlWrapTypeOf(picture.TextWrappingStyle);
            if (wrap != null)
            {
                _writer.WriteStartElement("w10", "wrap", "urn:schemas-microsoft-com:office:word");
                _writer.WriteAttributeString("type", wrap);
                if (picture.TextWrappingType == TextWrappingType.Left || picture.TextWrappingType == TextWrappingType.Right)
                {
                    _writer.WriteAttributeString("side", GetWrapSide(picture.TextWrappingType));
                }
                _writer.WriteEndElement();
            }
            _writer.WriteEndElement();
            _writer.WriteEndElement();
        }

        // A VML shape's wrapping (w10:wrap's type): none for inline, nothing for a style it has no word for.
        private static string vmlWrapTypeOf(TextWrappingStyle style)
        {
            switch (style)
            {
                case TextWrappingStyle.Inline:
                    return "none";
                case TextWrappingStyle.Square:
                    return "square";
                case TextWrappingStyle.Tight:
                    return "tight";
                case TextWrappingStyle.Through:
                    return "through";
                case TextWrappingStyle.TopAndBottom:
                    return "topAndBottom";
            }
            return null;
        }

        // The side text wraps on (wp:wrapSquare's wrapText).
        private string GetWrapSide(TextWrappingType type)
        {
            switch (type)
            {
                case TextWrappingType.Left:
                    return "left";
                case TextWrappingType.Right:
                    return "right";
                case TextWrappingType.Largest:
                    return "largest";
            }
            return "bothSides";
        }
    }
}
