/*
 * Tests whether a string matches a wildcard pattern in which '*' stands for any run of characters
 * and '?' for exactly one. Like works in two phases: it compares the literal prefix up to the
 * first '*', then backtracks to the most recent '*' whenever a later character fails. MatchEx uses
 * the same backtracking but adds a restricted character (the first entry of wildChars) that a
 * single '*' may not run across, while '**' may. MatchEx also reads '^' as a marker in the mask.
 * Both methods lowercase their inputs when ignoreCase is set.
 */
using System;

namespace ComponentPro.Collections.TemplateEngine
{
    /// <summary>
    /// This class allows you to test a string against wildcard (*, ?) definitions.
    /// </summary>
    internal static class WildChars
    {
        /// <summary>
        /// Read only by MatchEx: a lone '^' after a matched character switches the restriction back
        /// on, while "^^" is stepped over so that one '^' is compared literally.
        /// </summary>
        private const char SingleSlash = '^';        

        /// <summary>
        /// Like uses this to decide whether it needs pattern matching at all; MatchEx takes its own
        /// array instead.
        /// </summary>
        internal static readonly char[] WildChar = new char[] { '*', '?' };

        /// <summary>
        /// Determines whether the source string matches a wildcard definition.
        /// </summary>
        /// <param name="wildcard">Defines the wildcard (e.g. *.s?html).</param>
        /// <param name="src">The string to test.</param>
        public static bool Like(string wildcard, string src)
        {
            return Like(wildcard, src, false);
        }

        public static bool Like(string wildcard, string src, bool ignoreCase)
        {
            // A null wildcard, "*.*" or "*" matches any source without scanning it, so "*.*" also
            // matches names that contain no dot.
            if (wildcard == null || (wildcard.Length == 3 && string.CompareOrdinal(wildcard, "*.*") == 0) || (wildcard.Length == 1 && wildcard[0] == '*'))
            {
                return true;
            }

            // With no '*' or '?' the result is a whole-string comparison, and string.Compare here
            // is culture-sensitive, unlike the ordinal check above.
            if (wildcard.IndexOfAny(WildChar) == -1)
            {
                return string.Compare(src, wildcard, ignoreCase) == 0;
            }

            // Lowercasing both strings once lets the loops below compare characters with plain ==.
            if (ignoreCase)
            {
                wildcard = wildcard.ToLower();
                src = src.ToLower();
            }

            //通配符与字符指针
            int iWild = 0, iSrc = 0;

            //通配符循环
            while (iSrc < src.Length && iWild < wildcard.Length)
            {
                // Matches the literal prefix before the first '*', where '?' consumes exactly one
                // source character.
                char ch = wildcard[iWild];

                if (ch == '*')
                {
                    break;
                }

                //如果不是？，则比较相应的字符
                if (ch != src[iSrc])
                {
                    if (ch != '?')
                    {
                        return false;
                    }

                }

                ++iSrc;
                ++iWild;
            }

            // Both indexes advanced together, so equal lengths mean the source is used up as well;
            // for example, "a?c" against "abcd" gives false.
            if (iWild == wildcard.Length)		//如果wild走到尽头，那么就看src是否走到尽头
            {
                return src.Length == wildcard.Length;
            }

            // cpWild is the pattern position just after the latest '*', and cpStr is the next
            // source position that star will be stretched to. This loop is only entered at a '*'
            // or with the source already used up, so both are set before any mismatch falls back
            // on them.
            int cpWild = 0, cpStr = 0;
            while (iSrc < src.Length)
            {
                //首先处理*通配符
                if (iWild < wildcard.Length && wildcard[iWild] == '*')
                {
                    if (++iWild >= wildcard.Length) //处理通配符结尾如果wild走到字符串尾部，则说明成功
                    {
                        // A '*' that ends the pattern absorbs whatever source remains.
                        return true;
                    }

                    //记录*的下一个通配符
                    cpWild = iWild;
                    // Going on with iSrc unchanged tries the star as empty first; a later mismatch
                    // resumes at cpStr.
                    cpStr = iSrc + 1;
                    continue;
                }

                if (iWild < wildcard.Length)
                {
                    if (wildcard[iWild] == src[iSrc] || wildcard[iWild] == '?')
                    {
                        ++iWild;
                        ++iSrc;
                        continue;
                    }
                }

                //不相同时，回到上个通配符的下一个位置继续匹配
                iWild = cpWild;
                // Trace of "a*c" against "abc": the star sets cpWild=2 and cpStr=2, 'c' fails
                // against 'b', and the retry sets iSrc=2 and cpStr=3, so 'c' matches and the
                // result is true.
                iSrc = cpStr++;
            }

            // Once the source is used up, only stars can still match, as empty runs; for example,
            // "ab*" against "ab" is true.
            while (iWild < wildcard.Length && wildcard[iWild] == '*')
            {
                ++iWild;
            }


            return iWild >= wildcard.Length;
        }


   

        /// <summary>
        /// A null mask matches anything, but an empty source fails against any non-empty mask, even
        /// "*".
        /// </summary>
        public static bool MatchEx(string mask, string src, char[] wildChars, bool ignoreCase)
        {
            char wildChar = wildChars[0];

            if (mask == null)
            {
                return true;
            }
            if (src.Length == 0 && mask.Length > 0)
            {
                return false;
            }
            if (ignoreCase)
            {
                src = src.ToLower();
                mask = mask.ToLower();
            }

            int iSrc = 0, iMask = 0;
            char wild;
            // Holds the character that a pending '*' may not cover; 0 means there is no
            // restriction.
            char currWild = (char)0;

            // Hold where matching resumed after a restricted character, so the length check below
            // compares only what remains after that point.
            int restartMaskIndex = 0;
            int restartSrcIndex = 0;

            while (true)
            {
                while (iMask < mask.Length && iSrc < src.Length)
                {
                    wild = mask[iMask];
                    if (wild == '*')
                    {
                        break;
                    }

                    // A literal mask character equal to the restricted one lifts the restriction.
                    if (currWild == wild)
                    {
                        currWild = (char)0;
                    }

                    if (wild != src[iSrc])
                    {
                        if (wild != '?')
                        {
                            return false;
                        }
                    }

                    iSrc++;
                    iMask++;
                }


                if (iMask == mask.Length)
                {
                    // Before any restart both indexes are 0, so the source and mask must have
                    // equal lengths.
                    return (src.Length - restartSrcIndex) == (mask.Length - restartMaskIndex);
                }

                int wildMaskIndex = 0;
                int wildSrcIndex = 0;
                bool restart = false;

                while (iSrc < src.Length)
                {
                    if (iMask < mask.Length)
                    {
                        wild = mask[iMask];
                        if (wild == '*')
                        {
                            // "**" clears the restriction and consumes both stars.
                            if (iMask < mask.Length - 1 && mask[iMask + 1] == '*')
                            {
                                currWild = (char)0;
                                iMask++;
                            }
                            else
                            {
                                currWild = wildChar;
                            }

                            iMask++;
                            wildMaskIndex = iMask;
                            wildSrcIndex = iSrc + 1;
                            continue;
                        }
                    }

                    if (iMask < mask.Length)
                    {
                        if (mask[iMask] == src[iSrc] || mask[iMask] == '?')
                        {
                            iMask++;
                            iSrc++;

                            // check for single slash not for escaped slash - "**^^" 
                            if (iMask < mask.Length && mask[iMask] == SingleSlash)
                            {
                                // Steps onto the second '^', which the next pass compares as an
                                // ordinary character.
                                if ((iMask < mask.Length - 1) && (mask[iMask + 1] == SingleSlash))
                                {
                                    iMask++; // go to next symbol
                                    continue;
                                }
                                else
                                {
                                    // A lone '^' is skipped and turns the restriction back on,
                                    // unless the character after it is the restricted character
                                    // itself.
                                    currWild = wildChar;
                                    wild = ++iMask < mask.Length ? mask[iMask] : (char)0;
                                    //move to the next symbol after the slash

                                    if (wild == currWild)
                                    {
                                        currWild = (char)0;
                                    }
                                }
                            }
                            continue;
                        }
                    }

                    // On a mismatch, the mask returns to just after the last star, and the star
                    // absorbs one more source character.
                    iMask = wildMaskIndex;
                    iSrc = wildSrcIndex++;


                    if (iSrc < src.Length)
                    {
                        // The star would have to swallow the restricted character: that fails
                        // unless the mask continues with that same character. In that case the
                        // outer loop restarts with both indexes on it, so it is matched literally.
                        if (src[iSrc] == currWild)
                        {
                            if (iMask >= mask.Length || mask[iMask] != currWild)
                            {
                                return false;
                            }

                            restartSrcIndex = iSrc;
                            restartMaskIndex = iMask;
                            restart = true;
                            break;
                        }
                    }
                }

                // Without a restart, the loop ended because the source was used up.
                if (!restart)
                {
                    break;
                }
            }

            // The break means at most one '*' or '**' group is consumed here.
            while (iMask < mask.Length)
            {
                if (mask[iMask] != '*')
                {
                    break;
                }

                if (iMask < mask.Length - 1 && mask[iMask + 1] == '*')
                {
                    currWild = (char)0;
                    iMask++;
                }
                else
                {
                    currWild = wildChar;
                }
                iMask++;
                break;
            }


            if (iMask >= mask.Length)
            {
                return true;
            }

            // With the source used up, a remaining mask that starts with a single '^' counts as a
            // match, but "^^" does not.
            if (iSrc >= src.Length && src.Length > 0)
            {
                if (mask[iMask] == SingleSlash && iMask < mask.Length)
                {
                    if (iMask < mask.Length - 1 && mask[iMask + 1] == SingleSlash)
                    {
                        iMask++;
                        return false;
                    }
                    return true;
                }
            }



            return false;
        }
    }
}
