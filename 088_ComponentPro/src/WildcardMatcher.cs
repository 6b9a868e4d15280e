/*
 * Matches names and paths against wildcard patterns in which '*' matches any run of characters and
 * '?' matches exactly one. IsMatch handles plain names. It matches the literal prefix up to the
 * first '*', then backtracks by recording a retry point at each '*' and letting the star swallow
 * one more character after each mismatch. IsPathMatch uses the same scheme and adds separator
 * rules: a single '*' may not cross a separator, '**' may, '**' followed by a separator may also
 * match zero directories, and a single '^' after a matched character changes which separators
 * restrict the next star. When a retry lands on a separator, IsPathMatch restarts from there with
 * anchored lengths.
 */
using System;

internal static class WildcardMatcher {
    /// <summary>
    /// A single caret is a marker in path patterns; a doubled caret stands for a literal caret.
    /// </summary>
    private const char CaretChar = '^';
    public static bool IsMatch(string pattern, string name) {
        return IsMatch(pattern, name, false);
    }
    public static bool IsMatch(string pattern, string name, bool ignoreCase) {
        // A null pattern, "*.*" or "*" accepts any name, including null.
        if (pattern == null || (pattern.Length == 3 && string.CompareOrdinal(pattern, "*.*") == 0 || pattern.Length == 1 && pattern[0] == '*')) {
            return true;
        }
        // Without wildcards this is a plain string comparison, so "a.txt" matches only "a.txt",
        // ignoring case when asked.
        if (pattern.IndexOfAny(Wildcards) == -1) {
            return string.Compare(name, pattern, ignoreCase) == 0;
        }
        if (name == null) {
            return false;
        }
        // Both strings are lowercased with the current culture so that the character comparisons
        // below become case-insensitive.
        if (ignoreCase) {
            pattern = pattern.ToLower();
            name = name.ToLower();
        }
        int namePos = 0;
        int patternPos = 0;
        char ch;
        // Consumes the literal prefix before the first '*'. A '?' matches any single character
        // here.
        while (namePos < name.Length && patternPos < pattern.Length && (ch = pattern[patternPos]) != '*') {
            if (ch != name[namePos] && ch != '?') {
                return false;
            }
            namePos++;
            patternPos++;
        }
        // The pattern had no star, so the whole name must have been consumed too. For example,
        // "a?c" against "abcd" fails because the lengths are 3 and 4.
        if (patternPos == pattern.Length) {
            return name.Length == pattern.Length;
        }
        int nameRetry = 0;
        int patternRetry = 0;
        // Backtracking phase. The first loop only stops with characters left in the name when it
        // has reached a '*', so a retry point is set before any mismatch.
        while (namePos < name.Length) {
            if (patternPos < pattern.Length && pattern[patternPos] == '*') {
                if (patternPos++ >= pattern.Length) {
                    return true;
                }
                // Remember where to resume in the pattern, and that the star should take one more
                // name character on the next mismatch.
                patternRetry = patternPos;
                nameRetry = namePos + 1;
            } else {
                if (patternPos < pattern.Length) {
                    if (pattern[patternPos] == name[namePos] || pattern[patternPos] == '?') {
                        patternPos++;
                        namePos++;
                        continue;
                    }
                }
                // On a mismatch, return to just after the last star and let it absorb one more
                // character. For "*.txt" against "a.txt", the star takes "a" and the rest matches
                // literally.
                patternPos = patternRetry;
                namePos = nameRetry++;
            }
        }
        // Trailing stars match an empty rest, so "abc*" still matches "abc".
        for (; patternPos < pattern.Length && pattern[patternPos] == '*'; patternPos++) {
        }
        // The match succeeds only when the whole pattern was used once the name ran out.
        return patternPos >= pattern.Length;
    }
    /// <summary>
    /// path must be non-null. When separators has more than one entry, any two characters that
    /// IsDirectorySeparator accepts as separators match each other.
    /// </summary>
    public static bool IsPathMatch(string pattern, string path, char[] separators, bool ignoreCase) {
        if (pattern == null) {
            return true;
        }
        int patternLength = pattern.Length;
        // For an empty path, a one-character pattern fails, even "*", while a longer pattern
        // matches only if it is made entirely of stars, such as "**".
        if (path.Length == 0 && patternLength > 0) {
            if (patternLength == 1) {
                return false;
            }
            for (int h = 0; h < patternLength; h++) {
                if (pattern[h] != '*') {
                    return false;
                }
            }
            return true;
        }
        if (ignoreCase) {
            pattern = pattern.ToLower();
            path = path.ToLower();
        }
        int pathPos = 0;
        int patternPos = 0;
        char ch;
        // activeSeparators is the set a backtracking star may not cross. A single '*' or a lone
        // '^' sets it to separators, and '**' or a following separator resets it to NoSeparators.
        char[] activeSeparators = NoSeparators;
        int pathAnchor = 0;
        int patternAnchor = 0;
        while (true) {
            while (pathPos < path.Length && patternPos < patternLength && (ch = pattern[patternPos]) != '*') {
                if (ComponentPro.IO.FileSystemPath.IsDirectorySeparator(ch, activeSeparators)) {
                    activeSeparators = NoSeparators;
                }
                if (ch != path[pathPos] && ch != '?') {
                    // A literal mismatch is forgiven only when both characters are separators and
                    // more than one separator kind was given.
                    if (separators.Length <= 1 || !ComponentPro.IO.FileSystemPath.IsDirectorySeparator(ch, separators) || !ComponentPro.IO.FileSystemPath.IsDirectorySeparator(path[pathPos], separators)) {
                        return false;
                    }
                }
                pathPos++;
                patternPos++;
            }
            if (patternPos == patternLength) {
                // With anchors at 0 this requires equal lengths, so "ab" does not match "abc".
                // After a restart, only the parts after the anchors are compared.
                return path.Length - pathAnchor == patternLength - patternAnchor;
            }
            int pathRetry = 0;
            int patternRetry = 0;
            // The path is used up while the pattern still sits on a star. The star handling below
            // decides whether the rest of the pattern can still match an empty remainder.
            if (pathPos == path.Length && patternPos < patternLength && pattern[patternPos] == '*') {
                if (patternPos < patternLength - 1 && pattern[patternPos + 1] == '*') {
                    activeSeparators = NoSeparators;
                    patternPos++;
                    if (patternPos < patternLength - 1 && ComponentPro.IO.FileSystemPath.IsDirectorySeparator(pattern[patternPos + 1], separators)) {
                        patternPos += pathPos < path.Length && ComponentPro.IO.FileSystemPath.IsDirectorySeparator(path[pathPos], separators) ? 1 : 2;
                    }
                } else {
                    activeSeparators = separators;
                }
                if (patternPos >= patternLength) {
                    return true;
                }
                if (pattern[patternPos] == '*') {
                    patternPos++;
                }
                patternRetry = patternPos;
                pathRetry = pathPos + 1;
            }
            bool restart = false;
            while (pathPos < path.Length) {
                if (patternPos < patternLength && pattern[patternPos] == '*') {
                    if (patternPos < patternLength - 1 && pattern[patternPos + 1] == '*') {
                        activeSeparators = NoSeparators;
                        patternPos++;
                        if (patternPos < patternLength - 1 && ComponentPro.IO.FileSystemPath.IsDirectorySeparator(pattern[patternPos + 1], separators)) {
                            patternPos += ComponentPro.IO.FileSystemPath.IsDirectorySeparator(path[pathPos], separators) ? 1 : 2;
                        }
                    } else {
                        activeSeparators = separators;
                    }
                    if (patternPos >= patternLength) {
                        return true;
                    }
                    if (pattern[patternPos] == '*') {
                        patternPos++;
                    }
                    patternRetry = patternPos;
                    pathRetry = pathPos + 1;
                    continue;
                }
                if (patternPos < patternLength) {
                    if (pattern[patternPos] == path[pathPos] || pattern[patternPos] == '?' || ComponentPro.IO.FileSystemPath.IsDirectorySeparator(pattern[patternPos], separators) && ComponentPro.IO.FileSystemPath.IsDirectorySeparator(path[pathPos], separators)) {
                        patternPos++;
                        pathPos++;
                        // After a matched character, a following "^^" is consumed as one literal
                        // caret, while a lone '^' is consumed as a marker.
                        if (patternPos >= patternLength || pattern[patternPos] != CaretChar) {
                            continue;
                        }
                        if (patternPos < patternLength - 1 && pattern[patternPos + 1] == CaretChar) {
                            patternPos++;
                            continue;
                        }
                        // A lone '^' makes the given separators active unless the character after
                        // it is itself a separator.
                        activeSeparators = separators;
                        ch = ++patternPos < patternLength ? pattern[patternPos] : '\0';
                        if (ComponentPro.IO.FileSystemPath.IsDirectorySeparator(ch, activeSeparators)) {
                            activeSeparators = NoSeparators;
                        }
                        continue;
                    }
                }
                // On a mismatch, resume after the last star with the star taking one more path
                // character.
                patternPos = patternRetry;
                pathPos = pathRetry++;
                // The star would have to swallow an active separator, which is not allowed, so the
                // match fails.
                if (pathPos > 0 && ComponentPro.IO.FileSystemPath.IsDirectorySeparator(path[pathPos - 1], activeSeparators)) {
                    return false;
                }
                if (pathPos < path.Length && ComponentPro.IO.FileSystemPath.IsDirectorySeparator(path[pathPos], activeSeparators)) {
                    if (patternPos >= patternLength || !ComponentPro.IO.FileSystemPath.IsDirectorySeparator(pattern[patternPos], activeSeparators)) {
                        return false;
                    }
                    // The retry point reached a separator that the pattern also has, so matching
                    // restarts literally from here. The anchors make the final length check count
                    // only what follows.
                    pathAnchor = pathPos;
                    patternAnchor = patternPos;
                    restart = true;
                    break;
                }
            }
            if (!restart) {
                break;
            }
        }
        while (patternPos < patternLength) {
            ch = pattern[patternPos];
            if (patternPos <= patternLength - 3 && ComponentPro.IO.FileSystemPath.IsDirectorySeparator(ch, separators) && pattern[patternPos + 1] == '*' && pattern[patternPos + 2] == '*') {
                patternPos += 3;
            } else {
                if (ch != '*') {
                    break;
                }
                if (patternPos < patternLength - 1 && pattern[patternPos + 1] == '*') {
                    patternPos++;
                }
                patternPos++;
                break;
            }
        }
        if (patternPos >= patternLength) {
            return true;
        }
        // A pattern ending in a lone '^' matches once the whole non-empty path has been consumed,
        // while a doubled caret there means a literal caret and fails.
        if (pathPos >= path.Length && path.Length > 0 && pattern[patternPos] == CaretChar) {
            if (patternPos < patternLength - 1 && pattern[patternPos + 1] == CaretChar) {
                return false;
            }
            return true;
        }
        return false;
    }
    internal static readonly char[] Wildcards = new char[]{'*', '?'};
    /// <summary>
    /// The value used when no separator restriction is in force.
    /// </summary>
    private static char[] NoSeparators = new char[1];
}
