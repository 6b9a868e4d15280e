// Written from their callers (ComponentPro.Word.xml.cs, a part of the Word 2010 writer c_JXA): a merge field's text
// items, a text form field's result, a picture read from a VML shape, and the side text wraps on.
namespace ComponentPro.Word
{
internal partial class c_JXA
{
    /// <summary>
    /// Writes a merge field's text item inside its fldSimple: a text range as a run with its format, a tab as
    /// w:tab. Items of other kinds are not written.
    /// </summary>
    private void c_PYY(ParagraphItem item)
    {
        TextRange range = item as TextRange;
        if (range == null)
        {
            return;
        }

        c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_PTY(range.CharacterFormat);
        if (range.Text == "\t")
        {
            c_VGR.WriteStartElement("tab", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteEndElement();
        }
        else
        {
            c_VGR.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            c_VGR.WriteString(range.Text);
            c_VGR.WriteEndElement();
        }
        c_VGR.WriteEndElement();
    }

    /// <summary>
    /// A text form field's result, at its separator. An unfilled result (empty, or the five en spaces Word shows)
    /// takes the default text, a regular field's in its text format, as does a regular field's own result. The
    /// result range is written with the paragraph's other items; a field with no result range of its own gets its
    /// run here.
    /// </summary>
    private void c_K1Y(TextFormField formField)
    {
        TextRange result = formField.TextRange;
        if (result.Text.Length == 0 || result.Text == "\u2002\u2002\u2002\u2002\u2002")
        {
            if (formField.DefaultText.Length > 0)
            {
                result.Text = formField.Type == TextFormFieldType.Regular
                    ? c_E0A.c_M1Y(formField.TextFormat, formField.DefaultText)
                    : formField.DefaultText;
            }
        }
        else if (formField.Type == TextFormFieldType.Regular)
        {
            result.Text = c_E0A.c_M1Y(formField.TextFormat, result.Text);
        }

        if (result != formField)
        {
            return;
        }

        c_VGR.WriteStartElement("r", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_PTY(result.CharacterFormat);
        if (result.Text != string.Empty)
        {
            c_VGR.WriteStartElement("t", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
            c_VGR.WriteAttributeString("xml", "space", "http://www.w3.org/XML/1998/namespace", "preserve");
            c_VGR.WriteString(result.Text);
            c_VGR.WriteEndElement();
        }
        c_VGR.WriteEndElement();
    }

    /// <summary>
    /// A picture read from a VML shape, written back as one: w:pict with a picture frame shape (#_x0000_t75) of the
    /// picture's scaled size, whose image data refers to the picture by a new relationship id.
    /// </summary>
    private void c_J5Y(Picture picture)
    {
        string relationId = c_SZY(picture, false, null);
        c_VGR.WriteStartElement("pict", "http://schemas.openxmlformats.org/wordprocessingml/2006/main");
        c_VGR.WriteStartElement("shape", "urn:schemas-microsoft-com:vml");
        c_VGR.WriteAttributeString("type", "#_x0000_t75");
        c_VGR.WriteAttributeString("style", c_A4Y(picture));
        c_VGR.WriteStartElement("imagedata", "urn:schemas-microsoft-com:vml");
        c_VGR.WriteAttributeString("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships", relationId);
        c_VGR.WriteAttributeString("title", "urn:schemas-microsoft-com:office:office", string.Empty);
        c_VGR.WriteEndElement();
        c_VGR.WriteEndElement();
        c_VGR.WriteEndElement();
    }

    /// <summary>The wrapText value of wp:wrapSquare (ST_WrapText) for the side text wraps on.</summary>
    private string c_V5Y(TextWrappingType wrappingType)
    {
        switch (wrappingType)
        {
            case TextWrappingType.Left:
                return "left";
            case TextWrappingType.Right:
                return "right";
            case TextWrappingType.Largest:
                return "largest";
            default:
                return "bothSides";
        }
    }
}
}
