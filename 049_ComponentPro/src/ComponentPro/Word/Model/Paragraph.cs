// Written from its callers (048/049's readers, writers, finders, mail merge and samples): no part holds it.
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace ComponentPro.Word
{
    /// <summary>
    /// A paragraph: its items (text ranges, fields, pictures, marks ...) and its text, which the text ranges
    /// are slices of (each item knows its start position in the text).
    /// </summary>
    public partial class Paragraph : BodyItem, ICompositeNode
    {
        private readonly ParagraphItemCollection items;
        private readonly StringBuilder text = new StringBuilder();
        private bool isInsertRevision;
        private bool isDeleteRevision;
        private bool hasFormatRevision;
        private bool hasChildRevisions;

        public Paragraph(WordDocument doc) : base(doc)
        {
            items = new ParagraphItemCollection(this);
        }

        public override NodeType NodeType
        {
            get { return NodeType.Paragraph; }
        }

        /// <summary>
        /// Gets the paragraph's items.
        /// </summary>
        public ParagraphItemCollection Items
        {
            get { return items; }
        }

        /// <summary>
        /// Gets the paragraph's items as child nodes.
        /// </summary>
        public NodeCollection ChildNodes
        {
            get { return items; }
        }

        /// <summary>
        /// Gets the item at the index.
        /// </summary>
        public ParagraphItem this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Gets or sets the paragraph's text; setting it puts one text range in place of the items.
        /// </summary>
        public string Text
        {
            get { return text.ToString(); }
            set
            {
                items.Clear();
                text.Length = 0;
                AppendText(value);
            }
        }

        /// <summary>
        /// Appends a text range of the text, and returns it.
        /// </summary>
        public TextRange AppendText(string value)
        {
            TextRange range = new TextRange(Document);
            range.Text = value ?? string.Empty;
            items.Add(range);
            return range;
        }

        /// <summary>
        /// Puts new text in place of a text range's slice of the paragraph's text, and moves the later items.
        /// </summary>
        internal void c_DP1(TextRange range, string value)
        {
            c_DP1(range, range.c_EH2, value);
        }

        /// <summary>
        /// Puts new text in place of the given length of text at an item's start, and moves the later items.
        /// </summary>
        internal void c_DP1(ParagraphItem item, int length, string value)
        {
            c_HH2(item.c_DCX, length, value);
            int delta = value.Length - length;
            int index = items.IndexOf(item);
            for (int i = index + 1; i < items.Count; i++)
            {
                items[i].c_DCX += delta;
            }
        }

        /// <summary>
        /// Replaces the characters of the text from the index (the items stay where they are).
        /// </summary>
        internal void c_HH2(int index, int length, string value)
        {
            text.Remove(index, length);
            text.Insert(index, value);
        }

        #region BodyItem

        public override TextSelection Find(Regex pattern)
        {
            c_GDB selections = FindFirst(pattern);
            return selections != null && selections.Count > 0 ? selections[0] : null;
        }

        public override int Replace(Regex pattern, string replace)
        {
            return c_U1A.c_XBG.c_MZG(this, pattern, replace);
        }

        public override int Replace(string given, string replace, bool caseSensitive, bool wholeWord)
        {
            return Replace(BuildRegex(given, caseSensitive, wholeWord), replace);
        }

        public override int Replace(Regex pattern, TextSelection textSelection)
        {
            return Replace(pattern, textSelection, false);
        }

        public override int Replace(Regex pattern, TextSelection textSelection, bool saveFormatting)
        {
            c_GDB selections = c_T1A.c_XBG.c_UUD(this, pattern, false);
            int count = selections.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                c_U1A.c_XBG.c_OA2(new TextSelection[] { selections[i] }, textSelection);
            }
            return count;
        }

        internal static Regex BuildRegex(string given, bool caseSensitive, bool wholeWord)
        {
            string pattern = Regex.Escape(given);
            if (wholeWord)
            {
                pattern = "\\b" + pattern + "\\b";
            }
            return new Regex(pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
        }

        internal override c_GDB FindFirst(Regex pattern)
        {
            return c_T1A.c_XBG.c_UUD(this, pattern, true);
        }

        internal override BodyItem GetNextItem()
        {
            BodyItem next = NextSibling as BodyItem;
            if (next != null)
            {
                return next;
            }
            return OwnerBody != null ? GetNextInSection(OwnerBody.Owner as Section) : null;
        }

        internal override void Cleanup()
        {
            foreach (ParagraphItem item in items)
            {
                item.Cleanup();
            }
        }

        internal override void UpdateRevisions(bool accept)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                ParagraphItem item = items[i];
                if (accept ? item.IsDeleteRevision : item.IsInsertRevision)
                {
                    items.RemoveAt(i);
                    continue;
                }
                if (accept)
                {
                    item.AcceptFormatChanges();
                    item.SetInsertRevision(false);
                }
                else
                {
                    item.RejectFormatChanges();
                    item.SetDeleteRevision(false);
                }
            }
            hasChildRevisions = false;
            hasFormatRevision = false;
        }

        internal override bool GetIsInsertRevision()
        {
            return isInsertRevision;
        }

        internal override bool GetIsDeleteRevision()
        {
            return isDeleteRevision;
        }

        internal override bool GetHasFormatRevision()
        {
            return hasFormatRevision;
        }

        internal override bool GetHasChildRevisions()
        {
            return hasChildRevisions;
        }

        internal override void AcceptInsertRevisions()
        {
            isInsertRevision = false;
        }

        internal override void RejectInsertRevisions()
        {
            if (isInsertRevision)
            {
                c_BLW();
            }
        }

        internal override void AcceptDeleteRevisions()
        {
            if (isDeleteRevision)
            {
                c_BLW();
            }
        }

        internal override void RejectDeleteRevisions()
        {
            isDeleteRevision = false;
        }

        internal override bool HasRevision()
        {
            if (isInsertRevision || isDeleteRevision || hasFormatRevision)
            {
                return true;
            }
            foreach (ParagraphItem item in items)
            {
                if (item.HasRevision())
                {
                    return true;
                }
            }
            return false;
        }

        internal override void SetFormatRevision(bool value)
        {
            hasFormatRevision = value;
        }

        internal override void SetChildRevisions(bool value)
        {
            hasChildRevisions = value;
        }

        internal override void SetDeleteRevision(bool value)
        {
            isDeleteRevision = value;
        }

        internal override void SetInsertRevision(bool value)
        {
            isInsertRevision = value;
        }

        #endregion
    }
}
