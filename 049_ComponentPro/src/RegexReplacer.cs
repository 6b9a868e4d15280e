using System;
using System.Text.RegularExpressions;
using ComponentPro.Word;

/// <summary>
/// Replace Helper for regex query.
/// </summary>
internal class RegexReplacer
{
    /// <summary>
    /// One instance per thread, created lazily by c_XBG.
    /// </summary>
    [ThreadStatic]
    public static RegexReplacer c_Y8W = null;
    public static RegexReplacer c_XBG
    {
        get
        {
            if (RegexReplacer.c_Y8W == null)
                RegexReplacer.c_Y8W = new RegexReplacer();
            return RegexReplacer.c_Y8W;
        }
    }

    public RegexReplacer()
    {
    }

    /// <summary>
    /// Replace regex pattern with specified value. 
    /// </summary>
    public int c_MZG(Paragraph paragraph, Regex regex, string replacement)
    {
        string text = paragraph.Text;
        MatchCollection listMatch = regex.Matches(text);
        if (listMatch.Count > 0)
        {
            // Matches were found in the original text, so offset adds up the net growth of the
            // earlier replacements. Replacing "ab" with "xyz" moves every later match one place
            // right.
            int offset = 0;
            int deleteCount = 0;
            int newCharacterCount = replacement.Length;
            int matchIndex = 0;
            int matchLength = 0;

            // replace in match order.
            foreach (Match match in listMatch)
            {
                matchIndex = match.Index + offset;
                matchLength = match.Length;
                // Despite its name, this is the net growth. It equals replacement length minus
                // match length, so a length-5 match replaced by 2 characters gives -3.
                deleteCount = newCharacterCount - match.Length;
                paragraph.ReplaceCharacters(matchIndex, matchLength, replacement);

                // Get the 1st range contains the 1st char of match.
                TextRange oldRange;
                int oldStart = TextSearchHelper.FindTextRange(paragraph, matchIndex + 1, out oldRange);

                int oldRangeCursor = oldRange.c_DCX + oldRange.c_EH2;
                oldRange.c_YWW = false;

                // insert the same rsid of 1st range at end or in the middle of old range.
                if (oldRangeCursor >= (matchIndex + matchLength))
                {
                    // The first range reaches to the match end or past it, so it alone absorbs
                    // the length change.
                    oldRange.c_EH2 += deleteCount;
                }
                else
                {
                    TextRange testRange;
                    // Otherwise the ranges lying inside the match are removed. A range that
                    // straddles the match end is trimmed to start right after the replacement.
                    RemoveRangesUntil(paragraph, matchIndex + matchLength, oldStart + 1, out testRange);
                    int matchEnd = matchIndex + matchLength;
                    if (testRange != null)
                    {
                        testRange.c_EH2 -= matchEnd - testRange.c_DCX;
                        testRange.c_DCX = matchEnd + deleteCount;
                    }

                    // The first range is extended to end where the replacement ends.
                    oldRange.c_EH2 = matchEnd + deleteCount - oldRange.c_DCX;
                    ++oldStart;
                }
                // move remain range index.
                ShiftItemPositions(paragraph, oldStart + 1, deleteCount);
                offset += deleteCount;
                if (paragraph.Document.ReplaceFirst)
                    break;
            }    
        }

        // This counts every match found in the paragraph, even when ReplaceFirst stopped after the
        // first replacement. Sub-bodies are skipped only when ReplaceFirst is set and a match was
        // found.
        int count = listMatch.Count;

        // Process comments, footnotes and text boxes.
        if (!paragraph.Document.ReplaceFirst || count <= 0)
            count += ReplaceInSubBodies(paragraph, regex, replacement);
        return count;
    }

    private static int ReplaceInSubBodies(Paragraph paragraph, Regex regex, string replacement)
    {
        int replacedCount = 0;
        // Processes sub bodies which the paragraph contains: comments, footnotes and text boxes.
        Body subBody;
        Comment comment;
        Footnote footnote;
        TextBox textBox;
        foreach (ParagraphItem item in paragraph.Items)
        {
            subBody = null;
            switch (item.NodeType)
            {
                case NodeType.Comment:
                    comment = (Comment)item;
                    subBody = comment.Body as Body;
                    break;
                case NodeType.Footnote:
                    footnote = (Footnote)item;
                    subBody = footnote.Body as Body;
                    break;
                case NodeType.TextBox:
                    textBox = (TextBox)item;
                    subBody = textBox.Body as Body;
                    break;
            }
            if (subBody != null)
                replacedCount += subBody.c_MZG(regex, replacement);
        }
        return replacedCount;
    }

    /// <summary>
    /// Selections after the first are handled last-to-first. Each is run through CutSelectedText, and its
    /// paragraph goes to c_BLW if it is left empty. Only selection 0 receives the replacement, as
    /// one range.
    /// </summary>
    internal void ReplaceSelections(TextSelection[] selections, string replacement)
    {
        if (selections == null || selections.Length == 0)
            return;
        TextSelection selection = null;
        TextRange range = null;

        int end = selections.Length - 1;
        for (int i = end; i > 0; i--)
        {
            selection = selections[i];
            selection.CutSelectedText();
            this.CleanupParagraph(selection);
        }
        selection = selections[0];
        range = selection.GetAsOneRange();
        range.Text = replacement;
    }

    /// <summary>
    /// The value CutSelectedText returns for selection 0 is the position where the replacement is inserted in
    /// that paragraph.
    /// </summary>
    internal void ReplaceSelections(TextSelection[] selections, TextSelection replacement)
    {
        if (selections == null || selections.Length == 0)
            return;
        TextSelection selection = null;
        int end = selections.Length - 1;
        for (int i = end; i >= 0; i--)
        {
            selection = selections[i];
            int start = selection.CutSelectedText();
            if (i == 0)
            {
                Paragraph ownerPara = selection.c_VEZ as Paragraph;
                replacement.InsertSelectedCopies(ownerPara, start, false, null);
            }
            else
                this.CleanupParagraph(selection);
        }
    }

    /// <summary>
    /// Pastes the part into the owning body at the paragraph's index, at the position CutSelectedText
    /// returned for selection 0.
    /// </summary>
    internal void ReplaceSelections(TextSelection[] selections, ComponentPro.Word.TextBodyPart replacement)
    {
        if (selections == null || selections.Length == 0)
            return;
        TextSelection selection = null;
        int end = selections.Length - 1;
        for (int i = end; i >= 0; i--)
        {
            selection = selections[i];
            int start = selection.CutSelectedText();
            if (i == 0)
            {
                Paragraph ownerPara = selection.c_VEZ as Paragraph;
                replacement.PasteAt(ownerPara.OwnerBody, ownerPara.c_WMW(), start);
            }
            else
                this.CleanupParagraph(selection);
        }
    }

    private void CleanupParagraph(TextSelection selection)
    {
        Paragraph ownerPara = selection.c_VEZ as Paragraph;
        if (ownerPara.Items.Count == 0)
            ownerPara.c_BLW();
    }

    /// <summary>
    /// Removes range at end and from a cursor. 
    /// Assume range already split into 2 at cursor position.
    /// </summary>
    private void RemoveRangesUntil(Paragraph paragraph, int end, int start, out TextRange range)
    {
        int cursor = 0;
        bool isEqual = false;
        range = null;
        for (int i = start; i < paragraph.Items.Count; )
        {
            range = paragraph[i] as TextRange;
            if (range != null)
            {
                cursor = range.c_DCX + range.c_EH2;
                if (cursor > end)
                    break;
                if (cursor == end)
                    isEqual = true;
            }
            paragraph.Items.RemoveItemAt(i);
            if (isEqual)
            {
                range = i < paragraph.Items.Count ? paragraph[i] as TextRange : null;
                break;
            }
        }
    }

    /// <summary>
    /// Adds delete count for range items.
    /// </summary>
    private void ShiftItemPositions(Paragraph paragraph, int start, int deleteCount)
    {
        int count = paragraph.Items.Count;
        for (int i = start; i < count; ++i)
        {
            ParagraphItem item = paragraph[i];
            item.c_DCX = item.c_DCX + deleteCount;
        }
    }
}
