/*
 * Matches a file name against a wildcard pattern where '*' stands for any run of characters and
 * '?' for exactly one. Literal parts are compared directly, then the text after the first '*' is
 * scanned, backing up to the last star on a mismatch; case is ignored by lowercasing both strings.
 */
using System;

static class WildcardMatcher {
    static readonly char[] WildcardChars = { '*', '?' };


    public static bool IsMatch(string pattern, string name)
    {
        return IsMatch(pattern, name, false);
    }

    public static bool IsMatch(string pattern, string name, bool ignoreCase)
    {
        if (pattern == null || pattern == "*.*") {
            return true;
        }

        if (pattern.IndexOfAny(WildcardChars) == -1) {
            return string.Compare(name, pattern, ignoreCase) == 0;
        }

        if (name == null) {
            return false;
        }

        if (ignoreCase) {
            pattern = pattern.ToLower();
            name = name.ToLower();
        }

        int nameIndex = 0;
        int patternIndex = 0;

        // Walks the literal prefix before the first '*', with '?' taking any single character.
        for (; nameIndex < name.Length && patternIndex < pattern.Length && pattern[patternIndex] != '*'; nameIndex++, patternIndex++) {
            if (pattern[patternIndex] != name[nameIndex] && pattern[patternIndex] != '?') {
                return false;
            }
        }

        // The pattern had no '*', so it matches only if the name is used up too; "a?" fails
        // against "abc".
        if (patternIndex == pattern.Length) {
            return name.Length == pattern.Length;
        }

        int nextNameIndex = 0;
        int starPatternIndex = 0;
        while (nameIndex < name.Length) {
            if (patternIndex < pattern.Length && pattern[patternIndex] == '*') {
                if (++patternIndex >= pattern.Length) {
                    return true;
                }
                // Resume points: pattern after the star, and the name one character further, so
                // each retry lets the star absorb one more character.
                starPatternIndex = patternIndex;
                nextNameIndex = nameIndex + 1;
            }
            else {
                if (patternIndex < pattern.Length && (pattern[patternIndex] == name[nameIndex] || pattern[patternIndex] == '?')) {
                    patternIndex++;
                    nameIndex++;
                }
                else {
                    // Mismatch: return to the last star; for "a*c" against "abc", 'b' fails
                    // against 'c', the star takes 'b', then 'c' matches.
                    patternIndex = starPatternIndex;
                    nameIndex = nextNameIndex++;
                }
            }
        }

        // Trailing stars match an empty remainder, so "ab*" matches "ab".
        while (patternIndex < pattern.Length && pattern[patternIndex] == '*') {
            patternIndex++;
        }

        return patternIndex >= pattern.Length;
    }
}
