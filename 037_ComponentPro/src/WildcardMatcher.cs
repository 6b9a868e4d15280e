/*
 * Tests a name against a pattern where * matches any run of characters, including none, and ?
 * matches exactly one. The literal prefix before the first * is checked first. A loop then walks
 * the rest, remembering the last * so that a failed probe can restart one name character further
 * on.
 */
using System;

/// <summary>
///用通配符（* 和 ?）匹配名称
/// </summary>
internal static class WildcardMatcher
{
    private static readonly char[] WildcardChars = new char[] { '*', '?' };

    /// <summary>
    ///使用模式匹配对比字符串
    /// </summary>
    public static bool IsMatch(string pattern, string name)
    {
        return IsMatch(pattern, name, false);
    }

    /// <summary>
    ///使用模式匹配对比字符串
    /// </summary>
    public static bool IsMatch(string pattern, string name, bool ignoreCase)
    {
        // Accepts any name, including null and names without a dot.
        if (pattern == null || pattern == "*.*")
        {
            return true;
        }

        if (pattern.IndexOfAny(WildcardChars) == -1)
        {
            // No wildcards, so a plain comparison decides; two nulls compare equal.
            return String.Compare(name, pattern, ignoreCase) == 0;
        }

        if (name == null)
        {
            return false;
        }

        if (ignoreCase)
        {
            pattern = pattern.ToLower();
            name = name.ToLower();
        }

        int nameIdx = 0, matchIdx = 0;

        //匹配直到*
        for (; nameIdx < name.Length && (matchIdx < pattern.Length && pattern[matchIdx] != '*'); ++nameIdx, ++matchIdx)
        {
            if (pattern[matchIdx] != name[nameIdx] && pattern[matchIdx] != '?')
            {
                return false;
            }
        }

        //如果模式已经用完，只有长度相同才匹配
        if (matchIdx == pattern.Length)
        {
            // Example: pattern "a?c" with name "abcd" ends here with 3 pattern characters used
            // against a name of length 4, so false.
            return name.Length == pattern.Length;
        }

        int probeNameIdx = 0, probeMatchIdx = 0;

        while (nameIdx < name.Length)
        {
            //如果我们结束在*，匹配
            if (matchIdx < pattern.Length && pattern[matchIdx] == '*')
            {
                if (++matchIdx >= pattern.Length)
                {
                    return true;
                }

                // Resume point after a mismatch: the text after this star, tried against the next
                // name character.
                probeMatchIdx = matchIdx;
                probeNameIdx = nameIdx + 1;
            }
            else //探头
            {
                if (matchIdx < pattern.Length && (pattern[matchIdx] == name[nameIdx] || pattern[matchIdx] == '?'))
                {
                    ++matchIdx;
                    ++nameIdx;
                }
                else
                {
                    // Example: "a*c" against "abc" fails c against b, so it retries from c at name
                    // index 2, where it matches.
                    matchIdx = probeMatchIdx;
                    nameIdx = probeNameIdx++;
                }
            }
        }

        //跳过链中的剩余部分*
        for (; matchIdx < pattern.Length && pattern[matchIdx] == '*'; ++matchIdx)
        {
        }

        // Once the name runs out, only trailing stars may remain, so "ab*" matches "ab".
        return matchIdx >= pattern.Length;
    }
}
