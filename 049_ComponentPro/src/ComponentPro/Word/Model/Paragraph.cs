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
        private ParagraphItemCollection items;
        private StringBuilder text = new StringBuilder();
        private bool isInsertRevision;
        private bool isDeleteRevision;
        private bool hasFormatRevision;
        private bool hasChildRevisions;
        private ParagraphFormat paragraphFormat;
        private ListFormat listFormat;
        private CharacterFormat breakFormat;
        private string styleName;
        internal bool m_IsDeletedPara;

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
        /// Gets the paragraph's format.
        /// </summary>
        public ParagraphFormat ParagraphFormat
        {
            get
            {
                if (paragraphFormat == null)
                {
                    paragraphFormat = new ParagraphFormat(Document);
                    paragraphFormat.c_DNW(this);
                }
                return paragraphFormat;
            }
        }

        /// <summary>
        /// Gets the paragraph's list format.
        /// </summary>
        public ListFormat ListFormat
        {
            get
            {
                if (listFormat == null)
                {
                    listFormat = new ListFormat(this);
                    listFormat.c_DNW(this);
                }
                return listFormat;
            }
        }

        /// <summary>
        /// Gets the character format of the paragraph mark.
        /// </summary>
        public CharacterFormat ParagraphBreakFormat
        {
            get
            {
                if (breakFormat == null)
                {
                    breakFormat = new CharacterFormat(Document);
                    breakFormat.c_DNW(this);
                }
                return breakFormat;
            }
        }

        /// <summary>
        /// The paragraph's items, mark format, style and body under the names 113's renderer uses.
        /// </summary>
        internal ParagraphItemCollection ChildEntities
        {
            get { return items; }
        }

        internal CharacterFormat BreakCharacterFormat
        {
            get { return ParagraphBreakFormat; }
        }

        internal ParagraphStyle ParaStyle
        {
            get { return GetStyle(); }
        }

        internal Body OwnerTextBody
        {
            get { return OwnerBody; }
        }

        /// <summary>
        /// Gets the name of the paragraph's style.
        /// </summary>
        public string StyleName
        {
            get { return styleName; }
            internal set { styleName = value; }
        }

        /// <summary>
        /// Gets the paragraph's style, or null.
        /// </summary>
        public ParagraphStyle GetStyle()
        {
            return styleName == null ? null : Document.Styles.FindByName(styleName, StyleType.ParagraphStyle) as ParagraphStyle;
        }

        internal ParagraphStyle c_JZX
        {
            get { return GetStyle(); }
        }

        /// <summary>
        /// Applies the style of the name: a paragraph style to the paragraph, a character style to its items.
        /// </summary>
        public void ApplyStyle(string name)
        {
            IStyle style = Document.Styles.FindByName(name);
            if (style != null && style.StyleType == StyleType.CharacterStyle)
            {
                foreach (ParagraphItem item in items)
                {
                    TextRange range = item as TextRange;
                    if (range != null)
                    {
                        range.CharacterFormat.CharStyleName = name;
                    }
                }
                return;
            }
            styleName = name;
        }

        /// <summary>
        /// Applies a built-in style, adding it to the document first where it is missing.
        /// </summary>
        public void ApplyStyle(StyleIdentifier identifier)
        {
            ApplyStyle(Document.AddStyle(identifier).Name);
        }

        internal void c_DGX(IStyle style)
        {
            ApplyStyle(style.Name);
        }

        /// <summary>
        /// Gets whether the paragraph is in a table cell.
        /// </summary>
        public bool IsInCell
        {
            get { return Owner is TableCell; }
        }

        /// <summary>
        /// Gets the body or node that holds the paragraph.
        /// </summary>
        internal Node OwnerBase
        {
            get { return Owner; }
        }

        /// <summary>
        /// Gets the body item the paragraph stands for in its section's body: the outermost table it is in, or itself.
        /// </summary>
        internal BodyItem GetOwnerBodyItem()
        {
            BodyItem item = this;
            for (Node node = Owner; node != null; node = node.Owner)
            {
                if (node is Table)
                {
                    item = (Table)node;
                }
                else if (node is Section || node is HeaderFooter)
                {
                    break;
                }
            }
            return item;
        }

        /// <summary>
        /// Gets the paragraph's index in its body.
        /// </summary>
        internal int GetIndex()
        {
            return c_WMW();
        }

        internal int GetItemIndex()
        {
            return c_WMW();
        }

        internal int IndexOfSelf()
        {
            return c_WMW();
        }

        internal int GetSiblingIndex()
        {
            return c_WMW();
        }

        internal int GetThisNodeIndex()
        {
            return c_WMW();
        }

        internal int c_GMW()
        {
            return c_WMW();
        }

        /// <summary>
        /// Gets the last item, or null.
        /// </summary>
        internal ParagraphItem LastItem
        {
            get { return items.Count > 0 ? items[items.Count - 1] : null; }
        }

        /// <summary>
        /// Set on a paragraph a merge emptied, which the writers leave out while its text is empty.
        /// </summary>
        internal bool IsEmptiedByMerge { get; set; }

        /// <summary>
        /// Tells whether the paragraph has no items.
        /// </summary>
        internal bool IsEmpty()
        {
            return items.Count == 0;
        }

        /// <summary>
        /// Tells whether every item of the paragraph is a deleted revision.
        /// </summary>
        internal bool IsContentDeleted()
        {
            foreach (ParagraphItem item in items)
            {
                if (!item.IsDeleteRevision)
                {
                    return false;
                }
            }
            return items.Count > 0;
        }

        /// <summary>
        /// Every match of the pattern in the paragraph and the bodies its items hold.
        /// </summary>
        internal c_GDB FindMatches(Regex pattern)
        {
            return RegexFinder.c_XBG.c_UUD(this, pattern, false);
        }

        /// <summary>
        /// Creates an item of the type, appends it, and returns it.
        /// </summary>
        internal ParagraphItem AppendItemOfType(ParagraphItemType type)
        {
            ParagraphItem item = Document.CreateParagraphItem(type);
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Appends a field of the type: the field, its separator, a text range of the result, and its end; a merge
        /// or NEXT field holds its result as its own text, with no separator or end (as the .doc and DOCX readers
        /// build it).
        /// </summary>
        public WordField AppendField(string text, FieldType type)
        {
            ParagraphItemType itemType;
            switch (type)
            {
                case FieldType.FieldMergeField:
                    itemType = ParagraphItemType.MergeField;
                    break;
                case FieldType.FieldSequence:
                    itemType = ParagraphItemType.SeqField;
                    break;
                case FieldType.FieldFormTextInput:
                    itemType = ParagraphItemType.TextFormField;
                    break;
                case FieldType.FieldFormCheckBox:
                    itemType = ParagraphItemType.CheckBox;
                    break;
                case FieldType.FieldFormDropDown:
                    itemType = ParagraphItemType.DropDownFormField;
                    break;
                default:
                    itemType = ParagraphItemType.Field;
                    break;
            }
            WordField field = (WordField)AppendItemOfType(itemType);
            field.FieldType = type;
            if (type == FieldType.FieldMergeField || type == FieldType.FieldNext)
            {
                field.Text = text ?? string.Empty;
                return field;
            }
            items.Add(new FieldMark(Document, FieldMarkType.FieldSeparator));
            AppendText(text ?? string.Empty);
            items.Add(new FieldMark(Document, FieldMarkType.FieldEnd));
            return field;
        }

        /// <summary>
        /// Appends a field mark of the type, and returns it.
        /// </summary>
        internal FieldMark AppendFieldMarkOfType(FieldMarkType type)
        {
            FieldMark mark = new FieldMark(Document, type);
            items.Add(mark);
            return mark;
        }

        /// <summary>
        /// Appends a break of the type, and returns it.
        /// </summary>
        public Break AppendBreak(BreakType type)
        {
            Break item = new Break(Document, type);
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Appends a line break whose text is the text the .doc reader found for it, and returns it.
        /// </summary>
        internal Break AppendReadLineBreak(string text)
        {
            Break item = new Break(Document, BreakType.LineBreak);
            item.c_C1W.Text = text ?? string.Empty;
            items.Add(item);
            return item;
        }

        /// <summary>
        /// Appends the start of a bookmark of the name, and returns it.
        /// </summary>
        public BookmarkStart AppendBookmarkStart(string name)
        {
            BookmarkStart start = new BookmarkStart(Document, name);
            items.Add(start);
            return start;
        }

        /// <summary>
        /// Appends the end of a bookmark of the name, and returns it.
        /// </summary>
        public BookmarkEnd AppendBookmarkEnd(string name)
        {
            BookmarkEnd end = new BookmarkEnd(Document, name);
            items.Add(end);
            return end;
        }

        /// <summary>
        /// Appends a symbol of the character code, and returns it.
        /// </summary>
        public Symbol AppendSymbol(byte characterCode)
        {
            Symbol symbol = new Symbol(Document);
            symbol.CharacterCode = characterCode;
            items.Add(symbol);
            return symbol;
        }

        /// <summary>
        /// Appends a picture of the image bytes, and returns it.
        /// </summary>
        public Picture AppendPicture(byte[] imageBytes)
        {
            Picture picture = new Picture(Document);
            picture.LoadImage(imageBytes);
            items.Add(picture);
            return picture;
        }

        /// <summary>
        /// Appends a picture of the image, and returns it.
        /// </summary>
        public Picture AppendPicture(System.Drawing.Image image)
        {
            Picture picture = new Picture(Document);
            picture.LoadImage(image);
            items.Add(picture);
            return picture;
        }

        /// <summary>
        /// Appends a text input form field of the name (a name of its own where null), and returns it.
        /// </summary>
        public TextFormField AppendTextFormField(string name)
        {
            return AppendTextFormField(name, null);
        }

        /// <summary>
        /// Appends a text input form field of the name (a name of its own where null) showing the default text
        /// (five en spaces where null), and returns it.
        /// </summary>
        public TextFormField AppendTextFormField(string name, string defaultText)
        {
            string text = defaultText ?? new string('\u2002', 5);
            TextFormField field = (TextFormField)AppendField(text, FieldType.FieldFormTextInput);
            field.Name = name ?? "Text" + CountFormFields();
            field.DefaultText = text;
            return field;
        }

        /// <summary>
        /// Appends a drop-down form field of a name of its own, and returns it.
        /// </summary>
        public DropDownFormField AppendDropDownFormField()
        {
            DropDownFormField field = (DropDownFormField)AppendField(string.Empty, FieldType.FieldFormDropDown);
            field.Name = "Dropdown" + CountFormFields();
            return field;
        }

        /// <summary>
        /// Appends a check box form field of a name of its own, and returns it.
        /// </summary>
        public CheckBoxFormField AppendCheckBox()
        {
            CheckBoxFormField field = (CheckBoxFormField)AppendField(string.Empty, FieldType.FieldFormCheckBox);
            field.Name = "Check" + CountFormFields();
            return field;
        }

        /// <summary>
        /// The number of form fields in the paragraph's body, the one just appended included.
        /// </summary>
        private int CountFormFields()
        {
            int count = 0;
            foreach (ParagraphItem item in items)
            {
                if (item is FormField)
                {
                    count++;
                }
            }
            Body body = OwnerBody;
            if (body != null)
            {
                foreach (Paragraph paragraph in body.Paragraphs)
                {
                    if (paragraph != this)
                    {
                        foreach (ParagraphItem item in paragraph.Items)
                        {
                            if (item is FormField)
                            {
                                count++;
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Appends a picture of an image (the .doc reader's picture data), and returns it.
        /// </summary>
        internal Picture AppendImagePicture(byte[] imageBytes, bool isMetafile, bool isBitmap)
        {
            return AppendPicture(imageBytes);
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
            items.Add(range);
            range.Text = value ?? string.Empty;
            return range;
        }

        /// <summary>
        /// Puts new text in place of a text range's slice of the paragraph's text, and moves the later items.
        /// </summary>
        internal void ReplaceRangeText(TextRange range, string value)
        {
            ReplaceRangeText(range, range.c_EH2, value);
        }

        /// <summary>
        /// Puts new text in place of the given length of text at an item's start, and moves the later items.
        /// </summary>
        internal void ReplaceRangeText(ParagraphItem item, int length, string value)
        {
            ReplaceCharacters(item.c_DCX, length, value);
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
        internal void ReplaceCharacters(int index, int length, string value)
        {
            text.Remove(index, length);
            text.Insert(index, value);
        }

        /// <summary>
        /// Copies the paragraph with copies of its items and formats.
        /// </summary>
        internal override object c_NV1()
        {
            Paragraph paragraph = (Paragraph)base.c_NV1();
            paragraph.text = new StringBuilder();
            paragraph.items = new ParagraphItemCollection(paragraph);
            items.AddToCollection(paragraph.items);
            paragraph.paragraphFormat = null;
            if (paragraphFormat != null)
            {
                paragraph.ParagraphFormat.c_MMW(paragraphFormat);
            }
            paragraph.breakFormat = null;
            if (breakFormat != null)
            {
                paragraph.ParagraphBreakFormat.c_MMW(breakFormat);
            }
            paragraph.listFormat = null;
            if (listFormat != null)
            {
                paragraph.ListFormat.c_MMW(listFormat);
            }
            return paragraph;
        }

        /// <summary>
        /// The paragraph joins a document: its items take what they need from the source.
        /// </summary>
        internal override void c_WNW(WordDocument document, OwnerHolder owner)
        {
            base.c_WNW(document, owner);
            foreach (ParagraphItem item in items)
            {
                item.c_WNW(document, this);
            }
        }

        #region BodyItem

        public override TextSelection Find(Regex pattern)
        {
            c_GDB selections = FindFirst(pattern);
            return selections != null && selections.Count > 0 ? selections[0] : null;
        }

        public override int Replace(Regex pattern, string replace)
        {
            return RegexReplacer.c_XBG.c_MZG(this, pattern, replace);
        }

        public override int Replace(string given, string replace, bool caseSensitive, bool wholeWord)
        {
            return Replace(TextSearchHelper.CreateSearchPattern(given, caseSensitive, wholeWord), replace);
        }

        public override int Replace(Regex pattern, TextSelection textSelection)
        {
            return Replace(pattern, textSelection, false);
        }

        public override int Replace(Regex pattern, TextSelection textSelection, bool saveFormatting)
        {
            c_GDB selections = RegexFinder.c_XBG.c_UUD(this, pattern, false);
            int count = selections.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                RegexReplacer.c_XBG.ReplaceSelections(new TextSelection[] { selections[i] }, textSelection);
            }
            return count;
        }

        internal override c_GDB FindFirst(Regex pattern)
        {
            return RegexFinder.c_XBG.c_UUD(this, pattern, true);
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
                item.c_ZNB();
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

        /// <summary>
        /// The parts the XML format keeps of a paragraph: its formats and its items; its style by name.
        /// </summary>
        internal override void c_LU1()
        {
            c_K1A.SetStoreValue("paragraph-format", ParagraphFormat);
            c_K1A.SetStoreValue("list-format", ListFormat);
            c_K1A.SetStoreValue("character-format", ParagraphBreakFormat);
            c_K1A.SetStoreValue("items", items);
        }

        internal override void c_EU1(INodeAttributeWriter writer)
        {
            base.c_EU1(writer);
            if (styleName != null)
            {
                writer.WriteAttribute("style", styleName);
            }
        }

        internal override void c_XT1(INodeAttributeReader reader)
        {
            base.c_XT1(reader);
            if (reader.HasAttribute("style"))
            {
                styleName = reader.c_YHE("style");
            }
        }
    }
}
