/*
 * Searches Word paragraphs, tables and the bodies of comments, footnotes and text boxes for regex
 * matches, and turns the matches into TextSelection objects. c_UUD collects every match in one
 * paragraph, or only the first, and then looks into that paragraph's sub bodies. The c_CA2 and
 * c_DB2 chain walks a body item by item instead. It records each visited paragraph in a
 * per-instance list and matches the regex against the joined text of all recorded paragraphs, so
 * one match can span several paragraphs. That list stays filled between calls on the same
 * per-thread instance until a joined match produces selections.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using ComponentPro.Word;

/// <summary>
/// Finds a regex in paragraph and its siblings.
/// </summary>
/// <remarks>
/// One instance is kept per thread.
/// </remarks>
internal class RegexFinder
{
    private List<Paragraph> collectedParagraphs;
    /// <summary>
    /// Each thread sees its own value of this field, so c_XBG creates one instance per thread and
    /// the collected-paragraph list is never shared between threads.
    /// </summary>
    [ThreadStatic]
    public static RegexFinder c_Y8W = null;
    public static RegexFinder c_XBG
    {
        get
        {
            if (RegexFinder.c_Y8W == null)
                RegexFinder.c_Y8W = new RegexFinder();
            return RegexFinder.c_Y8W;
        }
    }

    /// <summary>
    /// Created on first access. Paragraphs recorded by c_DB2 stay here in visiting order until a
    /// joined match in c_CA2(Regex) yields selections.
    /// </summary>
    internal List<Paragraph> c_QA2
    {
        get
        {
            if (this.collectedParagraphs == null)
                this.collectedParagraphs = new List<Paragraph>();
            return collectedParagraphs;
        }
    }

    /// <summary>
    /// Finds a regex in one paragraph.
    /// </summary>
    public c_GDB c_UUD(Paragraph paragraph, Regex regex, bool isOnlyOne)
    {
        string text = paragraph.Text;
        MatchCollection listMatch = regex.Matches(text);
        c_GDB selections = new c_GDB();

        if (listMatch.Count > 0)
        {
            int start;
            int end;
            TextSelection selection;
            // Each selection points back to the shared result through c_E94. With isOnlyOne set,
            // only the first match is kept.
            foreach (Match match in listMatch)
            {
                start = match.Index;
                end = match.Index + match.Length;
                selection = new TextSelection(paragraph, start, end);
                selection.c_E94 = selections;
                selections.Add(selection);
                if (isOnlyOne)
                    break;
            }
        }
        CollectSubBodyMatches(paragraph, regex, isOnlyOne, selections);

        return selections;
    }

    private static void CollectSubBodyMatches(Paragraph paragraph, Regex regex, bool isOnlyOne, c_GDB result)
    {
        // Sub bodies are searched unless isOnlyOne is set and the paragraph text already matched.
        // In first-only mode, the first sub body that returns a selection ends the search;
        // otherwise the matches of every sub body are appended.
        if (result.Count <= 0 || !isOnlyOne)
        {
            Body body;
            TextSelection selection;
            c_GDB selections;
            foreach (ParagraphItem item in paragraph.Items)
            {
                body = GetSubBody(item);
                if (body == null)
                    continue;
                if (isOnlyOne)
                {
                    selection = body.c_UUD(regex);
                    if (selection != null)
                    {
                        result.Add(selection);
                        break;
                    }
                }
                else
                {
                    selections = body.FindMatches(regex);
                    if (selections != null && selections.Count > 0)
                        result.AddRange(selections);
                }
            }
        }
    }

    private static Body GetSubBody(ParagraphItem item)
    {
        Body subBody = null;
        // Only comment, footnote and text box items carry a sub body. Any other item type, or a
        // Body value that is not a Body, yields null.
        switch (item.NodeType)
        {
            case NodeType.Comment:
                Comment comment = (Comment)item;
                subBody = comment.Body as Body;
                break;
            case NodeType.Footnote:
                Footnote footnote = (Footnote)item;
                subBody = footnote.Body as Body;
                break;
            case NodeType.TextBox:
                TextBox textbox = (TextBox)item;
                subBody = textbox.Body as Body;
                break;
        }
        return subBody;
    }

    public TextSelection[] c_CA2(Body body, Regex regex)
    {
        // An empty body returns null at once, without trying the joined text of previously
        // recorded paragraphs.
        if (body.c_FTD.Count == 0)
            return null;
        return c_CA2(body, regex, 0, body.c_FTD.Count - 1);
    }

    public TextSelection[] c_CA2(Body body, Regex regex, int start, int end)
    {
        TextSelection[] selections = null;
        Paragraph paragraph = null;
        Table table = null;

        // A paragraph is searched through its sub bodies by c_DB2, which also records it, and then
        // through the joined text. A table is searched cell by cell. Other item kinds leave
        // selections null. After the range, the joined text is tried once more.
        for (int i = start; i <= end; i++)
        {
            if (body.c_FTD[i] is Paragraph)
            {
                paragraph = body.c_FTD[i] as Paragraph;
                selections = this.c_DB2(paragraph, regex, 0, paragraph.Items.Count - 1);
                if (selections != null)
                    return selections;
                selections = c_CA2(regex);
            }
            else if (body.c_FTD[i] is Table)
            {
                table = body.c_FTD[i] as Table;
                selections = c_CA2(table, regex);
            }
            if (selections != null)
                return selections;
        }
        return c_CA2(regex);
    }

    internal TextSelection[] c_DB2(Paragraph paragraph, Regex regex, int start, int end)
    {
        // The Contains check keeps a paragraph from being recorded twice, so its text is joined
        // only once. Searches of its sub bodies record their own paragraphs in the same list after
        // it.
        if (!this.c_QA2.Contains(paragraph))
            this.c_QA2.Add(paragraph);

        TextSelection[] selections = null;
        ParagraphItem item = null;
        Body subBody = null;
        for (int i = start; i <= end; i++)
        {
            item = paragraph[i];

            subBody = GetSubBody(item);
            if (subBody != null)
                selections = this.c_CA2(subBody, regex);

            if (selections != null)
                return selections;
        }
        return selections;
    }

    /// <summary>
    /// Matches the regex over the joined text of the collected paragraphs.
    /// </summary>
    internal TextSelection[] c_CA2(Regex regex)
    {
        if (this.collectedParagraphs == null || this.collectedParagraphs.Count == 0)
            return null;
        string text = string.Empty;
        Paragraph paragraph = null;
        Match match = null;
        StringBuilder builder = new StringBuilder();

        // Texts are concatenated with no separator, and the regex runs once, after the last text
        // is appended. For example, "ab" and "cd" give "abcd", where "bc" matches at index 1 with
        // length 2.
        for (int i = 0, count = collectedParagraphs.Count; i < count; i++)
        {
            paragraph = collectedParagraphs[i];
            builder.Append(paragraph.Text);
            if (i == count - 1)
            {
                text = builder.ToString();
                match = regex.Match(text);
            }
        }

        if (match != null && match.Success)
        {
            c_GDB selections;
            int start = match.Index;
            int end = start + match.Length;
            // When the match covers the whole joined text, each non-empty paragraph is selected in
            // full, as is any paragraph whose own length equals the match length.
            if (start == 0 && end == text.Length)
            {
                selections = new c_GDB();
                TextSelection selection;
                foreach (Paragraph item in this.collectedParagraphs)
                {
                    if (match.Length == item.Text.Length || item.Text.Length > 0)
                    {
                        selection = new TextSelection(item, 0, item.Text.Length);
                        selections.Add(selection);
                    }
                }
            }
            else
            {
                selections = SelectMatch(collectedParagraphs, match);
            }

            // The list is cleared only when selections result, so a failed attempt keeps the
            // paragraphs for the next call.
            if (selections != null && selections.Count > 0)
            {
                collectedParagraphs.Clear();
                return selections.ToArray();
            }
        }
        return null;
    }

    internal TextSelection[] c_CA2(Table table, Regex regex)
    {
        TextSelection[] selections = null;
        foreach (TableRow row in table.Rows)
        {
            foreach (TableCell cell in row.Cells)
            {
                // Each cell is searched as a body, and the first cell that yields selections ends
                // the table search.
                selections = this.c_CA2(cell, regex);
                if (selections != null)
                    return selections;
            }
        }
        return selections;
    }

    private c_GDB SelectMatch(List<Paragraph> paragraphs, Match match)
    {
        int matchStart = match.Index;
        int matchEnd = matchStart + match.Length;
        string collectionTxt = string.Empty;
        int start = 0;
        int itemLength = 0;
        c_GDB selections = null;
        int selStart, selEnd;

        // start and itemLength are the offsets where the current paragraph begins and ends in the
        // joined text. For "ab" and "cd" with the match at 1 to 3, "ab" gets selStart 1 and adds
        // (1,2). Then "cd" satisfies 2 ≤ 3 ≤ 4, so selEnd 1 adds (0,1) and the loop stops. A match
        // starting exactly at index 2 sets selStart 2 in "ab" but adds nothing, and "cd" then
        // starts a fresh collection.
        foreach (Paragraph item in paragraphs)
        {
            selStart = -1; selEnd = -1;
            start = collectionTxt.Length;
            collectionTxt += item.Text;
            itemLength = collectionTxt.Length;

            if (start <= matchStart && matchStart <= itemLength)
            {
                selections = new c_GDB();
                selStart = matchStart - start;
            }
            if (start <= matchEnd && matchEnd <= itemLength)
                selEnd = matchEnd - start;

            if (selStart != -1 || selEnd != -1)
            {
                if (selStart != -1 && selEnd != -1)
                {
                    selections.Add(new TextSelection(item, selStart, selEnd));
                    break;
                }
                if (selStart != -1 && selStart < item.Text.Length)
                {
                    selections.Add(new TextSelection(item, selStart, item.Text.Length));
                    continue;
                }
                if (selEnd == -1 || selEnd > item.Text.Length)
                    continue;
                selections.Add(new TextSelection(item, 0, selEnd));
                break;
            }
            // Paragraphs lying wholly between the match's start and end paragraphs are selected in
            // full unless their text is empty.
            if (start > matchStart && itemLength < matchEnd)
            {
                if (item.Text != string.Empty)
                    selections.Add(new TextSelection(item, 0, item.Text.Length));
            }
        }
        return selections;
    }
}
