using System;

namespace ComponentPro.IO
{
    /// <summary>
    /// Matches a file name against a pattern in which * stands for any run of characters and ? for
    /// exactly one.
    /// </summary>
    static class WildcardMatcher
    {
        public static bool IsMatch(string pattern, string fileName)
        {
            return IsMatch(pattern, fileName, false);
        }

        public static bool IsMatch(string pattern, string fileName, bool ignoreCase)
        {
            // A null pattern and "*.*" match every name, even names without a dot.
            if (pattern == null || pattern == "*.*")
                return true;

            // Without wildcards the match is a plain equality check, honoring ignoreCase.
            if (pattern.IndexOfAny(maskChars) == -1)
                return string.Compare(fileName, pattern, ignoreCase) == 0;

            if (fileName == null)
                return false;

            if (ignoreCase)
            {
                // Both strings are lowercased once so the loops below can compare characters
                // directly.
                pattern = pattern.ToLower();
                fileName = fileName.ToLower();
            }

            // first, test for match portion before the first star
            int i = 0;
            int mask = 0;
            while (i < fileName.Length && mask < pattern.Length && pattern[mask] != '*')
            {
                if (pattern[mask] != fileName[i] && pattern[mask] != '?')
                    return false;
                i++;
                mask++;
            }

            // The pattern has no star, so the name matches only if it is the same length. Example:
            // "a?c" matches "abc" but not "abcd".
            if (mask == pattern.Length)
                return fileName.Length == pattern.Length;
            // else; we've hit a star

            // now, do the match. Mask always points to the
            // char after a star, or to the end.
            // Name is always positioned after the last tested char.
            int m = 0;
            int n = 0;
            while (i < fileName.Length)
            {
                if (mask < pattern.Length && pattern[mask] == '*')
                {
                    mask++;
                    if (mask >= pattern.Length)
                        return true;
                    // else;
                    n = mask;
                    // Remembers where to retry: if a later character fails, the name restarts one
                    // position after the current one.
                    m = i + 1;
                    continue;
                }
                // else; try to advance both so long as they match

                if (mask < pattern.Length && (pattern[mask] == fileName[i] || pattern[mask] == '?'))
                {
                    mask++;
                    i++;
                    continue;
                }
                // else; test for bad match and try a scan

                mask = n;
                i = m++;
            }

            // Trailing stars match an empty remainder. Example: "ab*" matches "ab".
            while (mask < pattern.Length && pattern[mask] == '*')
                mask++;

            return mask >= pattern.Length;
        }

        static readonly char[] maskChars = new char[] { '*', '?' };
    }
}
