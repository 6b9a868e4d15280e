// Written from its callers (TextSelection, the replacers RegexReplacer and 048's TextReplacer, WordDocument's Find and
// Replace): no part holds it.
using System.Text.RegularExpressions;
using ComponentPro.Word;

/// <summary>
/// The text search helpers: the pattern of a plain search text, and the text range a character position of a
/// paragraph falls in.
/// </summary>
internal class TextSearchHelper
{
    /// <summary>
    /// The pattern that finds the text as it stands (its regular expression characters escaped), as a whole
    /// word only where asked, ignoring case unless asked not to.
    /// </summary>
    internal static Regex CreateSearchPattern(string text, bool caseSensitive, bool wholeWord)
    {
        string pattern = Regex.Escape(text ?? string.Empty);
        if (wholeWord)
        {
            pattern = "\\b" + pattern + "\\b";
        }
        return new Regex(pattern, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
    }

    /// <summary>
    /// The index of the paragraph's text range that holds the character at the position (counted from 1, so a
    /// range ending just before it is not taken), with the range; -1 and null where no range holds it.
    /// </summary>
    internal static int FindTextRange(Paragraph paragraph, int position, out TextRange range)
    {
        for (int i = 0; i < paragraph.Items.Count; i++)
        {
            TextRange candidate = paragraph.Items[i] as TextRange;
            if (candidate != null && candidate.c_DCX < position && position <= candidate.c_DCX + candidate.c_EH2)
            {
                range = candidate;
                return i;
            }
        }
        range = null;
        return -1;
    }
}

/// <summary>
/// 048's name for the same helpers.
/// </summary>
internal class SearchPatternTranslator : TextSearchHelper
{
}

/// <summary>
/// 048's and 049's bodies refuse a replace pattern that matches the empty string (it would match between every
/// two characters): Helper.IsPatternMatchedEmpty and ReUtils.againstTrivialMatch.
/// </summary>
internal static class Helper
{
    internal static bool IsPatternMatchedEmpty(Regex pattern)
    {
        return pattern.Match(string.Empty).Success;
    }
}

internal static class ReUtils
{
    internal static bool againstTrivialMatch(Regex pattern)
    {
        return Helper.IsPatternMatchedEmpty(pattern);
    }
}
