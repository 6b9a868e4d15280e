/*
 * Maps a character span of one paragraph onto the text ranges it covers, keeping the first and
 * last ranges together with offsets into them. An end offset of -1 means the selection runs to the
 * end of its last range. GetRanges, GetAsOneRange and Delete each call UpdateIndices and then
 * SplitBoundaryRanges, which cuts partly selected boundary ranges into separate paragraph items so
 * that the selection covers whole ranges. When SelectionList is set, other selections that point
 * at a range being split get their anchors and offsets moved. CacheRanges keeps one cloned
 * snapshot, and InsertCopy inserts further clones of it into another paragraph.
 */
using System;
using System.Collections.Generic;
using System.Collections;
namespace ComponentPro.Word
{
    /// <summary>
    /// Represents the selected text in the document. 
    /// Used by the Find and Replace operations.
    /// If the <see cref="Count"/> property value is greater than one then the text was found in more than one text ranges.
    /// </summary>
    public partial class TextSelection : IEnumerable
    {
        public string SelectedText
        {
            get
            {
                // A selection whose constructor found no start range, or one cleared by Delete,
                // yields an empty string instead of throwing.
                if (startRange == null || endRange == null)
                {
                    return string.Empty;
                }

                int start = startRange.c_DCX;
                if (startOffset != 0 && startRange.c_YWW)
                    start += startOffset;
                
                // For example, with start at 13 and an end range at position 20 with endOffset 4,
                // the length is 20 + 4 - 13 = 11; an endOffset of -1 runs to position 20 plus that
                // range's c_EH2.
                int length = endOffset >= 0 ? (endRange.c_DCX + endOffset) - start : (endRange.c_DCX + endRange.c_EH2) - start;

                // A negative length means the offsets no longer match the paragraph text.
                if (length < 0)
                    throw new Exception("Text selection was modified. This could be done while modification of source document.");

                return paragraph.Text.Substring(start, length);
            }
        }

        /// <summary>
        /// The the text of the text selection item by its index (zero based).
        /// </summary>
        /// <param name="index">The index (zero-based).</param>
        public string this[int index]
        {
            get
            {
                TextRange range = ranges[index];
                string text = range.Text;
                // The first range is trimmed by startOffset and the last by endOffset. For a
                // single range "abcdefgh" with startOffset 2 and endOffset 5, this gives "cdefgh",
                // and the next step cuts it to its first 3 characters, "cde".
                if (index == 0 && startOffset > 0)
                {
                    text = text.Substring(startOffset);
                }
                if (index == ranges.Count - 1 && endOffset != -1)
                {
                    // When one range is both first and last, the first cut already removed
                    // startOffset characters, so the end offset is reduced by that amount.
                    text = text.Substring(0, index == 0 && startOffset > 0 ? endOffset - startOffset : endOffset);
                }

                return text;
            }
            set
            {
                TextRange range = ranges[index];
                string text = value;
                // Only the selected part is replaced: the unselected prefix of the first range and
                // the unselected suffix of the last range are put back around the new value.
                if (index == 0 && startOffset > 0)
                {
                    text = range.Text.Substring(0, startOffset) + text;
                }
                if (index == ranges.Count - 1 && endOffset != -1)
                {
                    text += range.Text.Substring(endOffset);
                }

                range.Text = text;
            }
        }

        /// <summary>
        /// Gets the number of selected text ranges.
        /// </summary>
        public int Count
        {
            get { return ranges.Count; }
        }

        internal Paragraph OwnerParagraph { get { return paragraph; } }
        internal TextRange StartRange { get { return startRange; } }
        internal TextRange EndRange { get { return endRange; } }

        /// <summary>
        /// Holds only TextRange items lying between startIndex and endIndex; other paragraph items
        /// in that span are skipped.
        /// </summary>
        List<TextRange> ranges = new List<TextRange>();


        public TextSelection(Paragraph para, int startCharPos, int endCharPos)
        {
            paragraph = para;
            // An empty paragraph leaves every field at its default; GetRanges, GetAsOneRange and
            // Delete check for this case themselves.
            if (paragraph.Items.Count == 0)
            {
                return;
            }

            TextRange range;

            // get the first paragraph item index and its offset in the text selection result
            startIndex = TextSearchHelper.FindTextRange(paragraph, startCharPos + 1, out range);
            if (range == null)
            {
                return;
            }

            // The start offset is measured from the found range's c_DCX position.
            startOffset = startCharPos - range.c_DCX;
            startRange = range;

            endIndex = TextSearchHelper.FindTextRange(paragraph, endCharPos, out range);
            // If the end lookup fails or lands before the start, the last TextRange of the
            // paragraph is used as the end, and the offset is taken one character lower than in
            // the normal case.
            if (endIndex < startIndex || range == null)
            {
                for (int i = para.Items.Count; i > 0; i--)
                {
                    ParagraphItem item = para[i - 1];
                    if (item is TextRange)
                    {
                        range = item as TextRange;
                        endIndex = i - 1;
                        break;
                    }
                }
                endOffset = endCharPos - range.c_DCX - 1;
            }
            else
            {
                endOffset = endCharPos - range.c_DCX;
            }
            endRange = range;

            // An end offset equal to the range's c_EH2 is stored as -1, so that no trailing split
            // is made.
            if (endOffset == range.c_EH2)
            {
                endOffset = -1;
            }

            for (int i = startIndex; i <= endIndex; i++)
            {
                range = paragraph.Items[i] as TextRange;
                if (range != null)
                {
                    ranges.Add(range);
                }
            }
        }//end constructor


        public TextRange[] GetRanges()
        {
            if (paragraph.Items.Count == 0)
            {
                return null;
            }

            // Indices are refreshed first because earlier edits may have moved the boundary ranges
            // within the paragraph.
            UpdateIndices();
            if (startOffset > 0 || endOffset != -1)
            {
                SplitBoundaryRanges();
            }

            return ranges.ToArray();
        }

        public TextRange GetAsOneRange()
        {
            if (paragraph.Items.Count == 0)
            {
                return null;
            }

            UpdateIndices();
            if (startOffset > 0 || endOffset != -1)
            {
                SplitBoundaryRanges();
            }

            if (this.Count > 1)
            {
                // The combined text must be read while all ranges still exist, since SelectedText
                // reads it from the paragraph.
                string text = SelectedText;

                while (ranges.Count > 1)
                {
                    // Every range after the first gets c_BLW and is dropped from the list, and the
                    // first range then takes the whole text.
                    ranges[1].c_BLW();
                    ranges.RemoveAt(1);
                }
                startRange.Text = text;
                endRange = startRange;
            }

            return ranges[0];
        }

        internal int Delete()
        {
            if (paragraph.Items.Count == 0)
            {
                return 0;
            }

            UpdateIndices();
            if (startOffset > 0 || endOffset != -1)
            {
                SplitBoundaryRanges();
            }

            if (this.Count > 0)
            {
                while (ranges.Count > 0)
                {
                    ranges[0].c_BLW();
                    ranges.RemoveAt(0);
                }
                startRange = null;
                endRange = startRange;
            }

            // After the boundary split, startIndex is the paragraph position where the removed
            // ranges began.
            return startIndex;
        }

        
        
        internal void CacheRanges()
        {
            // The snapshot is taken only once. Later calls, and InsertCopy, reuse it even if the
            // paragraph has changed since then.
            if (clonedRanges == null)
            {
                TextRange[] ranges = GetRanges();
                if (ranges == null)
                    return;
                clonedRanges = new TextRange[ranges.Length];
                for (int i = 0; i < ranges.Length; i++)
                {
                    clonedRanges[i] = (TextRange)ranges[i].Clone();
                }
            }
        }

        TextRange[] clonedRanges;
        internal void InsertCopy(Paragraph target, int index, bool applyFormat, CharacterFormat format)
        {
            CacheRanges();
            TextRange range;
            // Each cached range is cloned again so that repeated inserts never share item
            // instances. The index moves forward after each insert so that order is kept.
            foreach (TextRange tr in clonedRanges)
            {
                range = (TextRange)tr.Clone();
                if (applyFormat && format != null)
                {
                    range.CharacterFormat.c_MMW(format);
                }
                target.Items.Insert(index, range);
                index++;
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Enumerates a snapshot of the per-range texts taken through the indexer, not the live
            // ranges.
            string[] arr = new string[Count];
            for (int i = 0, end = Count; i < end; i++) arr[i] = this[i];
            return arr.GetEnumerator();
        }
        







        Paragraph paragraph;
        TextRange startRange, endRange;
        int startOffset, endOffset;
        int startIndex, endIndex;

        void UpdateIndices()
        {
            // The boundary ranges must still belong to this paragraph; otherwise the stored
            // offsets and indices mean nothing.
            if (startRange.Owner != paragraph || endRange.Owner != paragraph)
                throw new InvalidOperationException();

            int itemsCount = paragraph.Items.Count;

            // A stored index is trusted only while it is in range and still points at the same
            // range; otherwise it is recomputed with c_WMW.
            if (startIndex >= itemsCount || startRange != paragraph.Items[startIndex])
                startIndex = startRange.c_WMW();

            if (endIndex >= itemsCount || endRange != paragraph.Items[endIndex])
                endIndex = endRange.c_WMW();
        }

        internal void SplitBoundaryRanges()
        {
            // For example, with "abcdefgh", startOffset 2 and endOffset 5: "ab" becomes a new item
            // before startRange, which keeps "cdefgh", and endOffset becomes 3. The end split then
            // puts "fgh" after it and leaves "cde".
            if (startOffset > 0) // split start
            {
                TextRange range = new TextRange(paragraph.Document);
                range.Text = startRange.Text.Substring(0, startOffset);
                range.CharacterFormat.c_MMW(startRange.CharacterFormat);
                startRange.Text = startRange.Text.Substring(startOffset);
                // Inserting before the start shifts both stored indices by one.
                paragraph.Items.Insert(startIndex, range);
                startIndex++;
                endIndex++;

                // update other ts
                if (SelectionList != null)
                    UpdateOtherSelections(true);

                if (Count == 1 && endOffset >= 0)
                    endOffset -= startOffset;

                startOffset = 0;
            }

            if (endOffset > 0) // split end
            {
                TextRange range = new TextRange(paragraph.Document);
                range.Text = endRange.Text.Substring(endOffset);
                range.CharacterFormat.c_MMW(endRange.CharacterFormat);
                endRange.Text = endRange.Text.Substring(0, endOffset);
                paragraph.Items.Insert(endIndex + 1, range);

                // update other ts
                if (SelectionList != null)
                    UpdateOtherSelections(false);

                endOffset = -1;
            }
        }

        internal List<TextSelection> SelectionList;

        /// <summary>
        /// A start split shortens the shared range from the front, so offsets of other selections
        /// into it drop by the split length. An end split moves the text after endOffset into the
        /// next sibling, so selections anchored to this range are moved onto that sibling and their
        /// offsets shifted back.
        /// </summary>
        void UpdateOtherSelections(bool atStart)
        {
            foreach (TextSelection ts in SelectionList)
            {
                if (ts != this)
                {
                    TextRange tr = atStart ? startRange : endRange;
                    int len = atStart ? startOffset : endOffset;

                    if (ts.startRange == tr)
                    {
                        if (!atStart) // whole range splitted
                        {
                            ts.startRange = (TextRange)endRange.NextSibling;
                            ts.ranges[0] = ts.startRange;
                        }
                        ts.startOffset -= len;
                    }

                    if (ts.endRange == tr)
                    {
                        if (!atStart) // whole range splitted
                        {
                            ts.endRange = (TextRange)endRange.NextSibling;
                            ts.ranges[ts.ranges.Count - 1] = ts.endRange;
                        }
                        // An end offset of -1 still means "to the range end" and is left as it is.
                        if (ts.endOffset >= 0)
                            ts.endOffset -= len;
                    }
                }
            }
        }
        

    }

    /// <summary>
    /// List of TextSelection objects. Is used internally to keep track of all selected parts of the document.
    /// </summary>
    class TextSelectionList : List<TextSelection>
    {
    }
}
