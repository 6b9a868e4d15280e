using System;

internal static class WildcardMatch
{
    private const char MaskPrefix = '^';

    /// <summary>
    /// Indicates whether the specified source matches the specified pattern, case-sensitively.
    /// </summary>
    /// <param name="pattern">Matching pattern. You can use ? for single character wildcard and * for multiple character wild card.</param>
    /// <param name="source">String to be matched.</param>
    /// <returns>True if match, otherwise, return false.</returns>
    public static bool IsMatch(string pattern, string source)
    {
        return IsMatch(pattern, source, false);
    }

    /// <summary>
    /// Indicates whether the specified pattern match the source file.
    /// </summary>
    /// <param name="pattern">Matching pattern. You can use ? for single character wildcard and * for multiple character wild card.</param>
    /// <param name="source">File name to be matched.</param>
    /// <param name="ignoreCase">Indicates whether to ignore the pattern case or not</param>
    /// <returns>True if pattern match, otherwise, false.</returns>
    public static bool IsMatch(string pattern, string source, bool ignoreCase)
    {
        if (pattern == null || pattern.Length == 3 &&
            String.CompareOrdinal(pattern, "*.*") == 0 ||
            pattern.Length == 1 && pattern[0] == '*')
        {
            return true;
        }

        if (pattern.IndexOfAny(WildcardChars) == -1)
        {
            return String.Compare(source, pattern, ignoreCase) == 0;
        }

        if (source == null)
        {
            return false;
        }

        if (ignoreCase)
        {
            pattern = pattern.ToLower();
            source = source.ToLower();
        }

        int i = 0, j = 0;
        while (i < source.Length && j < pattern.Length && pattern[j] != '*')
        {
            if (pattern[j] != source[i] && pattern[j] != '?')
            {
                return false;
            }

            i++;
            j++;
        }

        if (j == pattern.Length)
        {
            return source.Length == pattern.Length;
        }

        int k = 0, m = 0;
        while (i < source.Length)
        {
            if (j < pattern.Length && pattern[j] == '*')
            {
                if (j++ >= pattern.Length)
                    return true;

                m = j;
                k = i + 1;
            }
            else if (j < pattern.Length && (pattern[j] == source[i] || pattern[j] == '?'))
            {
                j++;
                i++;
            }
            else
            {
                j = m;
                i = k++;
            }
        }

        while (j < pattern.Length && pattern[j] == '*') j++;

        return j >= pattern.Length;
    }

    /// <summary>
    /// Indicates whether the specified pattern match the source file.
    /// </summary>
    /// <param name="pattern">Matching pattern. You can use ? for single character wildcard and * for multiple character wild card.</param>
    /// <param name="source">File name to be matched.</param>
    /// <param name="maskChars">Characters whose first element is used as the mask symbol.</param>
    /// <param name="ignoreCase">Indicates whether to ignore the pattern case or not</param>
    /// <returns>True if pattern match, otherwise, false.</returns>
    public static bool IsMatchWithMask(string pattern, string source, char[] maskChars, bool ignoreCase)
    {
        char intentionalSymbol = maskChars[0];

        if (pattern == null)
        {
            return true;
        }

        if (source.Length == 0 && pattern.Length > 0)
        {
            return false;
        }

        if (ignoreCase)
        {
            pattern = pattern.ToLower();
            source = source.ToLower();
        }

        int i = 0, j = 0;
        char c;
        char mask = '\0';
        int skippedCharacters = 0, skippedMasks = 0;

        while (true)
        {
            while (i < source.Length && j < pattern.Length && (c = pattern[j]) != '*')
            {
                if (c == mask)
                {
                    mask = '\0';
                }

                if (c != source[i] && c != '?')
                {
                    return false;
                }

                i++;
                j++;
            }

            if (j == pattern.Length)
            {
                return source.Length - skippedCharacters == pattern.Length - skippedMasks;
            }

            int k = 0, m = 0;
            bool restart = false;
            while (i < source.Length)
            {
                if (j < pattern.Length)
                {
                    if ((c = pattern[j]) == '*')
                    {
                        if (j < pattern.Length - 1 && pattern[j + 1] == '*')
                        {
                            mask = '\0';
                            j++;
                        }
                        else
                        {
                            mask = intentionalSymbol;
                        }

                        if (j++ >= pattern.Length)
                        {
                            return true;
                        }

                        m = j;
                        k = i + 1;

                        continue;
                    }
                }

                if (j < pattern.Length &&
                    (pattern[j] == source[i] || pattern[j] == '?'))
                {
                    j++;
                    i++;

                    if (j < pattern.Length && pattern[j] == '^')
                    {
                        if (j < pattern.Length - 1 && pattern[j + 1] == '^')
                        {
                            j++;
                            continue;
                        }

                        mask = intentionalSymbol;
                        j++;
                        c = j < pattern.Length ? pattern[j] : '\0';
                        if (c == mask)
                        {
                            mask = '\0';
                        }
                    }
                    continue;
                }

                j = m;
                i = k++;

                if (i < source.Length && source[i] == mask)
                {
                    if (j >= pattern.Length || pattern[j] != mask)
                    {
                        return false;
                    }

                    skippedCharacters = i;
                    skippedMasks = j;
                    restart = true;

                    break;
                }
            }

            if (!restart)
            {
                break;
            }
        }

        while (j < pattern.Length)
        {
            if ((c = pattern[j]) != '*')
            {
                break;
            }

            if (j < pattern.Length - 1 && pattern[j + 1] == '*')
            {
                mask = '\0';
                j++;
            }
            else
            {
                mask = intentionalSymbol;
            }

            j++;
            break;
        }

        if (j >= pattern.Length)
        {
            return true;
        }

        if (i >= source.Length &&
            source.Length > 0 && pattern[j] == '^')
        {
            if (j < pattern.Length && pattern[j] == '^')
            {
                if (j < pattern.Length - 1 && pattern[j + 1] == '^')
                {
                    j++;
                    return false;
                }

                return true;
            }
        }

        return false;
    }

    internal static readonly char[] WildcardChars = new char[] { '*', '?' };
}
