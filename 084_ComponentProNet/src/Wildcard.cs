#region

using System;

#endregion

namespace ComponentPro.Net {
    /// <summary>
    ///     This class will test 'wildcard' strings to see if they match another string.
    ///     It allows the use of the standard '*' and '?' filters.
    /// </summary>
    static class Wildcard {
        /// <summary>
        ///     Marker character recognised by <see cref="CompareWithSeparators" />.
        /// </summary>
        const char EscapeChar = '^';

        /// <summary>
        ///     The wildcard characters.
        /// </summary>
        internal static readonly char[] CharsToEscape = new char[] { '*', '?' };

        /// <summary>
        ///     Compares with '*' and '?' support.
        /// </summary>
        /// <returns></returns>
        /// <param name="wildcard">The wildcard.</param>
        /// <param name="s">The string to check against the wildcard.</param>
        public static bool Compare(string wildcard, string s) {
            return Compare(wildcard, s, false);
        }


        /// <summary>
        ///     Compares with '*' and '?' support. Option to ignore case.
        /// </summary>
        /// <returns></returns>
        /// <param name="wildcard">The wildcard.</param>
        /// <param name="s">The string to check against the wildcard.</param>
        /// <param name="ignoreCase"> true to ignore case. </param>
        public static bool Compare(string wildcard, string s, bool ignoreCase) {
            // A null pattern, "*" and "*.*" match anything without looking at s, even a null s.
            if (wildcard == null ||
                (wildcard.Length == 3 && String.CompareOrdinal(wildcard, "*.*") == 0) ||
                (wildcard.Length == 1 && wildcard[0] == '*')) {
                return true;
            }

            // Without wildcard characters this is a plain (culture-sensitive) string comparison,
            // which also handles a null s.
            if (wildcard.IndexOfAny(CharsToEscape) == -1) {
                return String.Compare(s, wildcard, ignoreCase) == 0;
            }
            if (s == null) {
                return false;
            }

            // Both sides are lowered here so the character loops below can compare with == alone.
            if (ignoreCase) {
                wildcard = wildcard.ToLower();
                s = s.ToLower();
            }

            int x = 0, y = 0;

            // Matches the literal prefix up to the first '*', one character at a time; '?' takes
            // any one character.
            while (x < s.Length && y < wildcard.Length) {
                char yc = wildcard[y];
                if (yc == '*') {
                    break;
                }
                if (yc != s[x] && yc != '?') {
                    return false;
                }
                x++;
                y++;
            }

            // The pattern ran out before any '*', so only an exact length match is a hit: "a?c"
            // matches "abc" but not "abcd".
            if (y == wildcard.Length) {
                return s.Length == wildcard.Length;
            }

            // yr and xr record where to retry after a mismatch: the pattern position just past the
            // last '*' and the next input position that star may swallow up to.
            int xr = 0, yr = 0;

            while (x < s.Length) {
                if (y < wildcard.Length && wildcard[y] == '*') {
                    // y is always below the length here, so this test is never true; the increment
                    // itself is what steps past the '*'.
                    if (y++ >= wildcard.Length) {
                        return true;
                    }
                    yr = y;
                    xr = x + 1;
                    continue;
                }
                if (y < wildcard.Length && (wildcard[y] == s[x] || wildcard[y] == '?')) {
                    y++;
                    x++;
                    continue;
                }
                // Backtracking step: the last '*' absorbs one more input character and matching
                // resumes just after it. For "*b" against "aab", the retries start at x = 1, then
                // 2.
                y = yr;
                x = xr++;
            }

            // Trailing stars match the empty rest of the input, so "ab*" matches "ab".
            while (y < wildcard.Length && wildcard[y] == '*') {
                y++;
            }

            return y >= wildcard.Length;
        }

        /// <summary>
        ///     Compares with '*' and '?' support, where a single '*' does not match past the separator
        ///     character while '**' does.
        /// </summary>
        /// <returns></returns>
        /// <param name="wildcard">The wildcard.</param>
        /// <param name="s">The string to check against the wildcard.</param>
        /// <param name="separators">The separator characters; the first one is used.</param>
        /// <param name="ignoreCase"> true to ignore case. </param>
        public static bool CompareWithSeparators(string wildcard, string s, char[] separators, bool ignoreCase) {
            // Only the first separator is used; an empty array throws IndexOutOfRangeException
            // before any other check.
            char separator = separators[0];
            if (wildcard == null) {
                return true;
            }

            // An empty input never matches a non-empty pattern here, even "*", which differs from
            // Compare.
            if (s.Length == 0 && wildcard.Length > 0) {
                return false;
            }

            if (ignoreCase) {
                wildcard = wildcard.ToLower();
                s = s.ToLower();
            }

            int x = 0, y = 0;
            char yc;
            // stopChar holds the separator while a single '*' is active; '\0' means the current
            // star may cross separators.
            char stopChar = '\0';
            // After backtracking hits a separator, the anchors mark where matching restarted, so
            // the final length check counts only the part after it.
            int xAnchor = 0, yAnchor = 0;

            while (true) {
                while (x < s.Length && y < wildcard.Length && (yc = wildcard[y]) != '*') {
                    if (yc == stopChar) {
                        stopChar = '\0';
                    }
                    if (yc != s[x] && yc != '?') {
                        return false;
                    }
                    x++;
                    y++;
                }

                if (y == wildcard.Length) {
                    // Compares the remaining lengths from the anchors, not whole strings, because
                    // everything before the anchors has already matched.
                    return s.Length - xAnchor == wildcard.Length - yAnchor;
                }

                int xr = 0, yr = 0;
                bool anchored = false;

                while (x < s.Length) {
                    if (y < wildcard.Length && wildcard[y] == '*') {
                        // "**" clears the stop character so the star may run past separators; a
                        // single '*' sets it to the separator.
                        if (y < wildcard.Length - 1 && wildcard[y + 1] == '*') {
                            stopChar = '\0';
                            y++;
                        } else {
                            stopChar = separator;
                        }
                        if (y++ >= wildcard.Length) {
                            return true;
                        }
                        yr = y;
                        xr = x + 1;
                        continue;
                    }
                    if (y < wildcard.Length && (wildcard[y] == s[x] || wildcard[y] == '?')) {
                        y++;
                        x++;
                        // A '^' after a matched character marks a place where a separator may end
                        // the match; "^^" stands for a literal '^' and is skipped over.
                        if (y >= wildcard.Length || wildcard[y] != EscapeChar) {
                            continue;
                        }
                        if (y < wildcard.Length - 1 && wildcard[y + 1] == EscapeChar) {
                            y++;
                            continue;
                        }
                        stopChar = separator;
                        // Reads the character after the '^' marker ('\0' at the pattern's end); if it
                        // is the separator itself, the stop is lifted again.
                        yc = ++y < wildcard.Length ? wildcard[y] : '\0';
                        if (yc == stopChar) {
                            stopChar = '\0';
                        }
                        continue;
                    }
                    y = yr;
                    x = xr++;
                    if (x > 0 && s[x - 1] == stopChar) {
                        return false;
                    }
                    // A single '*' may not swallow a separator. The pattern must also have the
                    // separator at this point, and matching restarts from both positions as a new
                    // anchored segment.
                    if (x < s.Length && s[x] == stopChar) {
                        if (y >= wildcard.Length || wildcard[y] != stopChar) {
                            return false;
                        }
                        xAnchor = x;
                        yAnchor = y;
                        anchored = true;
                        break;
                    }
                }

                // No anchor was set, so the input is used up or matching failed; either way the
                // outer loop ends.
                if (!anchored) {
                    break;
                }
            }

            // One trailing '*' or "**" matches the empty rest.
            if (y < wildcard.Length && wildcard[y] == '*') {
                if (y < wildcard.Length - 1 && wildcard[y + 1] == '*') {
                    y++;
                }
                y++;
            }

            if (y >= wildcard.Length) {
                return true;
            }

            // The input is fully used and the pattern stops at a single '^' marker, which counts
            // as a match; "^^" still needs a literal '^'.
            if (x >= s.Length && s.Length > 0 && wildcard[y] == EscapeChar) {
                return !(y < wildcard.Length - 1 && wildcard[y + 1] == EscapeChar);
            }

            return false;
        }
    }
}
