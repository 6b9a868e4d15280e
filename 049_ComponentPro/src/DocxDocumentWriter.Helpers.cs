/*
 * Small helpers for the DOCX writer: control-character escaping and line-break normalization, page
 * number format names, three running id counters, walks up or across the node tree to find the
 * enclosing section, header/footer or field, gathering of relationship ids referenced in an XML
 * part, and a check for a default table style. Apart from the counters and the relationship
 * entries added by AddItemRelationship, they only read state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ComponentPro.Word;

namespace ComponentPro.Word // one class with its part declared in ComponentPro.Word, whose callers name it there
{
internal partial class DocxDocumentWriter
{
    private string c_NAZ(string value)
    {
        string text = value;

        // Each control character from 0 to 8 becomes a percent code one higher, so \0 gives %1 and
        // \x0008 gives %9; a\x0001b becomes a%2b.
        text = text.Replace("\0", "%1");
        text = text.Replace("\x0001", "%2");
        text = text.Replace("\x0002", "%3");
        text = text.Replace("\x0003", "%4");
        text = text.Replace("\x0004", "%5");
        text = text.Replace("\x0005", "%6");
        text = text.Replace("\x0006", "%7");
        text = text.Replace("\x0007", "%8");
        text = text.Replace("\x0008", "%9");
        return text;
    }

    private string GetPageNumberFormat(PageNumberStyle style)
    {
        PageNumberStyle pageNumberStyle = style;
        // Results are WordprocessingML number format names; any style other than the four listed
        // falls back to decimal.
        switch (pageNumberStyle)
        {
            case PageNumberStyle.LowercaseRoman: return "lowerRoman";
            case PageNumberStyle.UppercaseRoman: return "upperRoman";
            case PageNumberStyle.LowercaseLetter: return "lowerLetter";
            case PageNumberStyle.UppercaseLetter: return "upperLetter";
            default: return "decimal";
        }
    }

    /// <summary>
    /// Each counter is pre-incremented, so consecutive calls return consecutive values starting one
    /// above the field's current value.
    /// </summary>
    private int c_Q6Y()
        => c_NMY = c_NMY + 1;

    private int c_T3Y()
        => c_OMY = c_OMY + 1;

    private int NextShapeId()
        => c_PMY = c_PMY + 1;

    private string c_BZX(string text)
    {
        char lineFeed = '\n';
        char carriageReturn = '\r';
        // The platform newline is replaced first so a CR LF pair becomes one CR rather than two;
        // any lone LF then becomes CR, so a CR LF b LF c ends as a CR b CR c, and characters 7 and
        // 8 are dropped.
        text = text.Replace(System.Environment.NewLine, carriageReturn.ToString());
        text = text.Replace(lineFeed, carriageReturn);
        text = text.Replace("\x0007", string.Empty);
        text = text.Replace("\x0008", string.Empty);
        return text;
    }

    private Node c_CYY(Node node)
    {
        Node parent = node;
        while (true)
        {
            // The starting node itself is never tested; if the owner chain ends before a Section
            // or HeaderFooter, the topmost node reached is returned.
            if (parent.Owner == null)
                return parent;
            parent = parent.Owner;
            if (parent is Section || parent is HeaderFooter)
                break;
        }
        return parent;
    }

    private void AddItemRelationship(ParagraphItem item, string key, DictionaryEntry entry)
    {
        // Items inside a header or footer have their relationship recorded for that part through
        // c_G3Y; all others go into c_POY.
        if (c_CYY(item) is HeaderFooter)
        {
            var header = c_CYY(item) as HeaderFooter;
            c_G3Y(key, header, entry);
        }
        else
            c_POY.Add(key, entry);
    }

    private ParagraphItem c_D5Y(ParagraphItem item)
    {
        var numIncrement = 0;
        // Walks left over siblings counting FieldEnd marks; each field passed while the count is
        // above zero closes one of those ends. With siblings FieldA, FieldB, FieldEnd and then the
        // item, the end raises the count to 1, FieldB brings it back to 0, and FieldA is returned.
        for (var prevNode = item.PreviousSibling; prevNode != null; prevNode = prevNode.PreviousSibling)
        {
            var field = prevNode as WordField;
            var toc = prevNode as TableOfContent;
            var mark = prevNode as FieldMark;
            if (field != null || toc != null)
            {
                if (numIncrement == 0)
                {
                    // For a table of contents its c_K2W is returned in place of the node itself.
                    if (toc != null)
                        return toc.c_K2W;
                    return field;
                }
                numIncrement--;
            }
            if (mark != null && mark.Type == FieldMarkType.FieldEnd)
                numIncrement++;
        }
        return null;
    }

    private List<string> c_U7X(Stream stream)
    {
        // Rewinds so the whole part is scanned even if the stream was already read.
        stream.Position = 0;
        var reader = c_FXA.c_OTX(stream);
        List<string> output = new List<string>();
        bool done = false;
        do
        {
            done = false;
            reader.Read();
            string id = string.Empty, idHRef = string.Empty;
            switch (reader.LocalName)
            {
                case "blip":
                    id = reader.GetAttribute("embed", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                    break;
                case "hyperlink":
                case "OLEObject":
                case "fill":
                case "chart":
                case "imagedata":
                case "stroke":
                case "control":
                    id = reader.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                    idHRef = reader.GetAttribute("href", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                    break;
                // relIds carries up to four ids, each added when non-empty; done stops the last
                // one, still held in id, from being added again after the switch.
                case "relIds":
                    id = reader.GetAttribute("dm", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                    if (!string.IsNullOrEmpty(id))
                        output.Add(id);
                    id = reader.GetAttribute("lo", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                    if (!string.IsNullOrEmpty(id))
                        output.Add(id);
                    id = reader.GetAttribute("qs", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                    if (!string.IsNullOrEmpty(id))
                        output.Add(id);
                    id = reader.GetAttribute("cs", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
                    if (!string.IsNullOrEmpty(id))
                        output.Add(id);
                    done = true;
                    break;
            }
            // The r:id elements can add both an id and an href, and nothing removes duplicates
            // from the list.
            if (id != null && id != string.Empty && !done)
                output.Add(id);
            if (idHRef != null && idHRef != string.Empty)
                output.Add(idHRef);

        }
        while (!reader.EOF);
        return output;
    }

    private bool c_ECZ()
    {
        var temp = _document.Styles.FindByName("Normal Table") as Style;
        Style style = temp;
        // Tries four spellings of the default table style in turn; a name that is missing or names
        // a non-table style moves on to the next, and true means one spelling resolved to a table
        // style.
        if (temp == null || (style != null && style.StyleType != StyleType.TableStyle))
        {
            temp = _document.Styles.FindByName("NormalTable") as Style;
            style = temp;
            if (temp == null || (style != null && style.StyleType != StyleType.TableStyle))
            {
                temp = _document.Styles.FindByName("Table Normal") as Style;
                style = temp;
                if (temp == null || (style != null && style.StyleType != StyleType.TableStyle))
                {
                    temp = _document.Styles.FindByName("TableNormal") as Style;
                    style = temp;
                    if (temp == null || (style != null && style.StyleType != StyleType.TableStyle))
                        return false;
                }
            }
        }
        return true;
    }
}
}
