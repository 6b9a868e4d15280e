// Written from its callers (048's RTF reader and field layout, 125's sample): no part holds it.
using System;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    /// <summary>
    /// A view of a HYPERLINK field: what it leads to (a web or e-mail address, a file or a bookmark), held in the
    /// field's code, and the text or picture it shows.
    /// </summary>
    public class Hyperlink
    {
        private static readonly Regex targetRegex = new Regex("\"(?<target>[^\"]*)\"", RegexOptions.Compiled);

        private readonly WordField linkField;
        private HyperlinkType type;

        public Hyperlink(WordField field)
        {
            if (field == null)
            {
                throw new ArgumentNullException("field");
            }
            linkField = field;
            string code = linkField.FormattedResult ?? string.Empty;
            string target = Target;
            if (code.Contains("\\l"))
            {
                type = HyperlinkType.Bookmark;
            }
            else if (target.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
            {
                type = HyperlinkType.EMailLink;
            }
            else if (target.Length > 0)
            {
                type = target.IndexOf("://", StringComparison.Ordinal) > 0 || target.StartsWith("www", StringComparison.OrdinalIgnoreCase)
                    ? HyperlinkType.WebLink : HyperlinkType.FileLink;
            }
        }

        /// <summary>
        /// The hyperlink's field.
        /// </summary>
        internal WordField c_NKL
        {
            get { return linkField; }
        }

        /// <summary>
        /// Gets or sets what the hyperlink leads to.
        /// </summary>
        public HyperlinkType Type
        {
            get { return type; }
            set { type = value; }
        }

        /// <summary>
        /// Gets or sets the web or e-mail address (a "mailto:" is put before an e-mail address that lacks it).
        /// </summary>
        public string Uri
        {
            get { return type == HyperlinkType.WebLink || type == HyperlinkType.EMailLink ? Target : null; }
            set
            {
                string uri = value ?? string.Empty;
                if (type == HyperlinkType.EMailLink && !uri.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
                {
                    uri = "mailto:" + uri;
                }
                SetCode(uri, false);
            }
        }

        /// <summary>
        /// Gets or sets the path of the linked file.
        /// </summary>
        public string FilePath
        {
            get { return type == HyperlinkType.FileLink ? Target : null; }
            set
            {
                type = HyperlinkType.FileLink;
                SetCode(value, false);
            }
        }

        /// <summary>
        /// Gets or sets the name of the linked bookmark.
        /// </summary>
        public string BookmarkName
        {
            get { return type == HyperlinkType.Bookmark ? Target : null; }
            set
            {
                type = HyperlinkType.Bookmark;
                SetCode(value, true);
            }
        }

        /// <summary>
        /// Gets or sets the text the hyperlink shows (the field's result: the text range after its separator).
        /// </summary>
        public string TextToDisplay
        {
            get
            {
                TextRange result = Result;
                return result != null ? result.Text : string.Empty;
            }
            set
            {
                TextRange result = Result;
                if (result != null)
                {
                    result.Text = value ?? string.Empty;
                }
            }
        }

        private TextRange Result
        {
            get
            {
                for (INode node = linkField.NextSibling; node != null; node = node.NextSibling)
                {
                    FieldMark mark = node as FieldMark;
                    if (mark != null && mark.Type == FieldMarkType.FieldEnd)
                    {
                        break;
                    }
                    if (node is TextRange && !(node is WordField))
                    {
                        return (TextRange)node;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets or sets the picture the hyperlink shows instead of text: the field's result is the picture.
        /// </summary>
        public Picture PictureToDisplay
        {
            get
            {
                for (INode node = linkField.NextSibling; node != null && !IsEnd(node); node = node.NextSibling)
                {
                    if (node is Picture)
                    {
                        return (Picture)node;
                    }
                }
                return null;
            }
            set
            {
                Paragraph paragraph = linkField.OwnerParagraph;
                if (paragraph == null || value == null)
                {
                    return;
                }
                TextRange result = Result;
                int index;
                if (result != null)
                {
                    index = paragraph.Items.IndexOf(result);
                    paragraph.Items.RemoveAt(index);
                }
                else
                {
                    index = paragraph.Items.IndexOf(linkField) + 1;
                    while (index < paragraph.Items.Count && !IsEnd(paragraph.Items[index]))
                    {
                        index++;
                    }
                }
                paragraph.Items.Insert(index, value);
            }
        }

        private static bool IsEnd(INode node)
        {
            FieldMark mark = node as FieldMark;
            return mark != null && mark.Type == FieldMarkType.FieldEnd;
        }

        private string Target
        {
            get
            {
                Match match = targetRegex.Match(linkField.FormattedResult ?? string.Empty);
                return match.Success ? match.Groups["target"].Value : string.Empty;
            }
        }

        private void SetCode(string target, bool local)
        {
            linkField.FormattedResult = "HYPERLINK " + (local ? "\\l " : string.Empty) + "\"" + (target ?? string.Empty) + "\"";
            linkField.ParseFieldCode(linkField.FormattedResult);
        }
    }
}
