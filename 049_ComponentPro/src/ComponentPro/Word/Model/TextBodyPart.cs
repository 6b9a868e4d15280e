// Written from its callers (048/049's bodies and replacers, 049's MailMerge): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// Copies of body items (paragraphs and tables) kept apart from any document's text, pasted into a body
    /// where a replace or a repeated merge group puts them.
    /// </summary>
    public class TextBodyPart
    {
        private Body body;

        public TextBodyPart()
        {
        }

        public TextBodyPart(WordDocument doc)
        {
            body = new Body(doc, null);
        }

        /// <summary>
        /// Gets the items.
        /// </summary>
        public BodyItemCollection BodyItems
        {
            get { return body != null ? body.ItemCollection : null; }
        }

        private void EnsureBody(WordDocument doc)
        {
            if (body == null)
            {
                body = new Body(doc, null);
            }
        }

        /// <summary>
        /// Takes copies of the items of a body range: the first and last paragraph only from and up to the
        /// selected items.
        /// </summary>
        internal void Copy(TextBodySelection selection)
        {
            EnsureBody(selection.Body.Document);
            BodyItems.Clear();
            BodyItemCollection source = selection.Body.ItemCollection;
            for (int i = selection.ItemStartIndex; i <= selection.ItemEndIndex && i < source.Count; i++)
            {
                BodyItem copy = (BodyItem)source[i].Clone();
                Paragraph paragraph = copy as Paragraph;
                if (paragraph != null)
                {
                    int last = i == selection.ItemEndIndex ? selection.ParagraphItemEndIndex : int.MaxValue;
                    int first = i == selection.ItemStartIndex ? selection.ParagraphItemStartIndex : 0;
                    for (int j = paragraph.Items.Count - 1; j >= 0; j--)
                    {
                        if (j < first || j > last)
                        {
                            paragraph.Items.RemoveAt(j);
                        }
                    }
                }
                BodyItems.Add(copy);
            }
        }

        /// <summary>
        /// Takes copies of all the items of a body.
        /// </summary>
        internal void initByBody(Body source, bool keepFormatting)
        {
            EnsureBody(source.Document);
            foreach (BodyItem item in source.ItemCollection)
            {
                BodyItems.Add(item.Clone());
            }
        }

        internal void Add(Body source, bool keepFormatting)
        {
            initByBody(source, keepFormatting);
        }

        /// <summary>
        /// Pastes copies of the items into the paragraph at the body's index, at the paragraph item index (the
        /// position the replacers get back from CutSelectedText, as TextSelection.InsertCopy takes it): one paragraph's
        /// items go into that paragraph; more items split it there, the first's items joining its head and the
        /// last's its tail. At a body item that is not a paragraph, the copies go in after it.
        /// </summary>
        public void PasteAt(Body target, int itemIndex, int paragraphItemIndex)
        {
            Paste(target, itemIndex, paragraphItemIndex, null);
        }

        internal void Insert(Body target, int itemIndex, int paragraphItemIndex, CharacterFormat format, bool keepFormatting)
        {
            Paste(target, itemIndex, paragraphItemIndex, keepFormatting ? null : format);
        }

        internal void replace(Body target, int itemIndex, int paragraphItemIndex, CharacterFormat format, bool keepFormatting)
        {
            Paste(target, itemIndex, paragraphItemIndex, keepFormatting ? null : format);
        }

        private void Paste(Body target, int itemIndex, int paragraphItemIndex, CharacterFormat format)
        {
            if (body == null || BodyItems.Count == 0)
            {
                return;
            }
            BodyItemCollection items = target.ItemCollection;
            Paragraph anchor = itemIndex >= 0 && itemIndex < items.Count ? items[itemIndex] as Paragraph : null;
            if (anchor == null)
            {
                int at = Math.Min(Math.Max(itemIndex + 1, 0), items.Count);
                foreach (BodyItem item in BodyItems)
                {
                    items.Insert(at++, item.Clone());
                }
                return;
            }
            int split = Math.Min(Math.Max(paragraphItemIndex, 0), anchor.Items.Count);
            Paragraph tail = null;
            if (BodyItems.Count > 1)
            {
                tail = new Paragraph(target.Document);
                while (anchor.Items.Count > split)
                {
                    ParagraphItem moved = anchor.Items[split];
                    anchor.Items.RemoveAt(split);
                    tail.Items.Add(moved);
                }
            }
            int bodyIndex = itemIndex + 1;
            for (int i = 0; i < BodyItems.Count; i++)
            {
                BodyItem copy = (BodyItem)BodyItems[i].Clone();
                Paragraph paragraph = copy as Paragraph;
                if (paragraph != null && (i == 0 || i == BodyItems.Count - 1))
                {
                    Paragraph into = i == 0 ? anchor : tail;
                    int at = i == 0 ? split : 0;
                    while (paragraph.Items.Count > 0)
                    {
                        ParagraphItem moved = paragraph.Items[0];
                        paragraph.Items.RemoveAt(0);
                        ApplyFormat(moved, format);
                        into.Items.Insert(at++, moved);
                    }
                    continue;
                }
                items.Insert(bodyIndex++, copy);
            }
            if (tail != null)
            {
                items.Insert(bodyIndex, tail);
            }
        }

        private static void ApplyFormat(ParagraphItem item, CharacterFormat format)
        {
            TextRange range = item as TextRange;
            if (format != null && range != null)
            {
                range.ApplyCharacterFormat(format);
            }
        }
    }
}
