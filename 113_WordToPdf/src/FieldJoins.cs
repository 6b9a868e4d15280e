// Written from 113's renderer: a field's parts as the Word model lays them out among its paragraph's items (the
// field node, then its result after a separator mark, up to its end mark; a nested field or table of contents
// opens a level of its own), the bookmark a REF or PAGEREF field points at, and a drop-down's shown value.
using System.Collections.Generic;
using System.Text;

namespace ComponentPro.Word
{
    public partial class WordField
    {
        /// <summary>The mark that ends the field; null when the paragraph holds none.</summary>
        internal FieldMark FieldEnd
        {
            get
            {
                FieldMark end;
                CollectResult(out end);
                return end;
            }
        }

        /// <summary>The items of the field's result (after its separator, before its end).</summary>
        internal List<ParagraphItem> Range
        {
            get
            {
                FieldMark end;
                return CollectResult(out end);
            }
        }

        /// <summary>The text of the field's result; the field's own text when it has no result items.</summary>
        internal string FieldResult
        {
            get
            {
                List<ParagraphItem> items = Range;
                if (items.Count == 0)
                    return Text;
                StringBuilder text = new StringBuilder();
                foreach (ParagraphItem item in items)
                {
                    TextRange range = item as TextRange;
                    if (range != null && !(range is WordField))
                        text.Append(range.Text);
                }
                return text.ToString();
            }
        }

        /// <summary>The first text of the field's result, whose format the result is drawn in; the field itself
        /// when its result holds none.</summary>
        internal TextRange GetFirstResultRange()
        {
            foreach (ParagraphItem item in Range)
            {
                TextRange range = item as TextRange;
                if (range != null && !(range is WordField))
                    return range;
            }
            return this;
        }

        /// <summary>The bookmark a REF or PAGEREF field points at (its first argument); false when it names none.</summary>
        internal bool TryGetBookmarkName(ref string bookmarkName)
        {
            string value = FieldValue;
            if (string.IsNullOrEmpty(value))
                return false;
            value = value.Trim().Trim('"');
            int space = value.IndexOf(' ');
            bookmarkName = space < 0 ? value : value.Substring(0, space);
            return bookmarkName.Length > 0;
        }

        /// <summary>Walks the items after the field to its end mark, collecting its result's items.</summary>
        private List<ParagraphItem> CollectResult(out FieldMark end)
        {
            List<ParagraphItem> result = new List<ParagraphItem>();
            end = null;
            bool inResult = false;
            int depth = 0;
            for (Node node = NextSibling as Node; node != null; node = node.NextSibling as Node)
            {
                FieldMark mark = node as FieldMark;
                if (mark != null && depth == 0)
                {
                    if (mark.Type == FieldMarkType.FieldEnd)
                    {
                        end = mark;
                        break;
                    }
                    if (mark.Type == FieldMarkType.FieldSeparator)
                    {
                        inResult = true;
                        continue;
                    }
                }
                if (mark != null && mark.Type == FieldMarkType.FieldEnd)
                    depth--;
                else if (node is WordField || node is TableOfContent)
                    depth++;
                if (inResult && node is ParagraphItem)
                    result.Add((ParagraphItem)node);
            }
            return result;
        }
    }

    public partial class DropDownFormField
    {
        /// <summary>The text of the selected item; empty when none is selected.</summary>
        internal string DropDownValue
        {
            get
            {
                int index = DropDownSelectedIndex;
                return index >= 0 && index < DropDownItems.Count ? DropDownItems[index].Text : string.Empty;
            }
        }
    }
}
