// Written from its caller (049's MailMerge, which repeats a group's body range): no part holds it.
using System;

namespace ComponentPro.Word
{
    /// <summary>
    /// A range of a body: from an item of one of its paragraphs (or tables) to an item of a later one.
    /// </summary>
    internal class TextBodySelection
    {
        private readonly Body body;

        internal TextBodySelection(Body body, int itemStartIndex, int itemEndIndex, int paragraphItemStartIndex, int paragraphItemEndIndex)
        {
            this.body = body;
            ItemStartIndex = itemStartIndex;
            ItemEndIndex = itemEndIndex;
            ParagraphItemStartIndex = paragraphItemStartIndex;
            ParagraphItemEndIndex = paragraphItemEndIndex;
        }

        internal Body Body
        {
            get { return body; }
        }

        internal int ItemStartIndex { get; set; }

        internal int ItemEndIndex { get; set; }

        internal int ParagraphItemStartIndex { get; set; }

        internal int ParagraphItemEndIndex { get; set; }

        /// <summary>
        /// Moves the end past what was pasted after it. A single paragraph's items went in right after the end
        /// item, so the end moves past them (paragraphItemIndex is the last of them). After several body items the
        /// end is in the last one pasted, whose items are copies of the template's last paragraph up to its end
        /// item, at the same indexes: the end keeps its item index (plus paragraphItemIndex, which the merge passes
        /// as 0) and moves on by the body items added.
        /// </summary>
        internal void MoveEndPastPasted(int itemCount, int paragraphItemIndex)
        {
            if (itemCount == 0)
            {
                ParagraphItemEndIndex += paragraphItemIndex + 1;
            }
            else
            {
                ItemEndIndex += itemCount;
                ParagraphItemEndIndex += paragraphItemIndex;
            }
        }
    }
}
