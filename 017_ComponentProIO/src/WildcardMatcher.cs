/*
 * Matches file names against masks in which '*' stands for any run of characters and '?' for
 * exactly one, with optional case folding. A mask without wildcards uses a plain string
 * comparison. Otherwise a prefix loop handles the text before the first star, and a backtracking
 * loop handles the rest.
 */
using System;

namespace ComponentPro.IO
{
    internal static class WildcardMatcher
    {
        public static bool IsMatch(string mask, string name)
        {
            return WildcardMatcher.IsMatch(mask, name, false);
        }

        public static bool IsMatch(string mask, string name, bool ignoreCase)
        {
            bool result;
            // A null mask or "*.*" matches everything, including null names and names with no dot.
            if (mask == null || mask == "*.*")
            {
                result = true;
            }
            else if (mask.IndexOfAny(WildcardChars) == -1)
            {
                result = (string.Compare(name, mask, ignoreCase) == 0);
            }
            else if (name == null)
            {
                result = false;
            }
            else
            {
                if (ignoreCase)
                {
                    // ToLower here uses the current culture.
                    mask = mask.ToLower();
                    name = name.ToLower();
                }
                int i = 0;
                int j = 0;
                while (i < name.Length)
                {
                    if (j >= mask.Length || mask[j] == '*')
                    {
                        break;
                    }
                    if (mask[j] != name[i] && mask[j] != '?')
                    {
                        return false;
                    }
                    i++;
                    j++;
                }
                // No star was reached, so the mask matched as a prefix and the lengths must agree;
                // "a?c" against "abcd" consumes three characters and fails because 4 != 3.
                if (j == mask.Length)
                {
                    result = (name.Length == mask.Length);
                }
                else
                {
                    // starMaskIndex is the mask position just after the last star, and
                    // nextNameIndex is the name position to retry from. On a mismatch both rewind,
                    // so "*b" against "ab" first fails at 'a', retries from index 1 and matches.
                    int nextNameIndex = 0;
                    int starMaskIndex = 0;
                    while (i < name.Length)
                    {
                        if (j < mask.Length && mask[j] == '*')
                        {
                            if (j++ >= mask.Length)
                            {
                                return true;
                            }
                            starMaskIndex = j;
                            nextNameIndex = i + 1;
                        }
                        else
                        {
                            if (j < mask.Length && (mask[j] == name[i] || mask[j] == '?'))
                            {
                                j++;
                                i++;
                                continue;
                            }
                            j = starMaskIndex;
                            i = nextNameIndex++;
                        }
                    }
                    // Trailing stars match empty text, so "abc*" accepts "abc".
                    while (j < mask.Length && mask[j] == '*')
                    {
                        j++;
                    }
                    result = (j >= mask.Length);
                }
            }
            return result;
        }

        private static readonly char[] WildcardChars = new char[]
        {
            '*', '?'
        };
    }
}
