using System;

/// <summary>
/// Matches a literal against a pattern where '*' stands for any run of characters and '?' for
/// exactly one.
/// </summary>
internal static class Wildcard {
        private const char GLOB_FLEX_OFF = '^';

		internal static readonly char [] glob_chars = new char [] { '*', '?' };
		
		#region Glob Methods
		/// <summary>
		/// Performs a CP/M-style wild card comparison.
		/// </summary>
		public static bool Glob (string pattern, string literal) {
			return Glob (pattern, literal, false);
		}

        /// <summary>
        /// Performs a CP/M-style wild card comparison.
        /// </summary>
		/// <param name="pattern">
		/// A string with CP/M-style recognized wild card characters
		/// </param>
		/// <param name="literal">
		/// Text expected to be matched
		/// </param>
		/// <param name="ignoreCase">
		/// If true, converts both the pattern and literal to lower case
		/// </param>
        public static bool Glob(string pattern, string literal, bool ignoreCase) {
            // Check for the shortcut star sequence
            if(pattern == null || (pattern.Length == 3 && string.CompareOrdinal(pattern, "*.*")==0) || (pattern.Length == 1 && pattern[0]=='*'))
                return true;

            // With no wildcard characters the pattern is compared whole; the ignoreCase flag is
            // passed on so case folding is not needed here.
            if (pattern.IndexOfAny(glob_chars) == -1) {
                return string.Compare(literal, pattern, ignoreCase) == 0;
            }
            if (literal == null) {
                return false;
            }

			// Both strings are lowered before walking so that the character comparisons below can
			// stay exact.
			if(ignoreCase) {
				pattern = pattern.ToLower ();
				literal = literal.ToLower ();
			}

			// search ahead for matches	- this is for ordinary char or ?
			int x = 0, p = 0; 
			
			// walk the pattern 
			char	c;
			// Walks the fixed prefix up to the first '*'; a mismatch there can never be recovered,
			// so it returns false at once.
			while(x < literal.Length && p < pattern.Length && (c=pattern[p])!='*') {
				if( c != literal[x] && c != '?')
					return false;
				++x;	++p;
			}

			// With no '*' in the pattern, both strings must end together; "ab?" matches "abc" but
			// not "abcd".
			if(p == pattern.Length)				//pattern exhausted
				return literal.Length == pattern.Length;

			// complex glob expression
			int nexttry = 0, lastglob = 0;
			// Backtracking: each '*' records where the pattern resumes and the next literal
			// position to try, so a later mismatch makes that star swallow one more character.
			while(x < literal.Length) {
				if (p < pattern.Length && pattern[p] == '*') {
					++p;
					// star found check ahead.
					lastglob = p;
					nexttry = x+1;
				}
				else {
                    if (p < pattern.Length && (pattern[p] == literal[x] || pattern[p] == '?'))
                    {
						++p; ++x;
						continue;
					}

                    // fail this try and try again as appropriate
                    p = lastglob;
                    // Retry from the last star with one more literal character consumed by it;
                    // before any star, lastglob and nexttry are zero.
                    x = nexttry++;
				}
			}

            // Trailing stars match the empty string, so "a*" matches "a".
            for (; p < pattern.Length && pattern[p] == '*'; ++p) ; // skip terminal multi chars

            return p >= pattern.Length;
        }

		/// <summary>
		/// Variant where globChars[0] acts as a separator that a single '*' cannot cross and '**'
		/// can, and '^' in the pattern marks an optional tail.
		/// </summary>
		public static bool Glob(string pattern, string literal, char [] globChars, bool ignoreCase) 
		{
			char multiglob	= globChars [0];
			if(pattern==null)
				return true;

			// An empty literal never matches a non-empty pattern, not even "*".
			if(literal.Length==0 && pattern.Length>0)
				return false;

            if (ignoreCase)
            {
                pattern = pattern.ToLower();
                literal = literal.ToLower();
            }

			int x = 0, p = 0;
			
			char	c;
			char terminalGlob	= (char) 0;
			int		lastHeaderLit = 0, lastHeaderPattern=0;

			while (true) {
				// walk the pattern 
				while(x < literal.Length && p < pattern.Length && (c=pattern[p])!='*') {
					if(c == terminalGlob) 
						terminalGlob	= (char) 0;
					if( c != literal[x] && c != '?')
						return false;
					++x;	++p;
				}
				// track progress
				if(p == pattern.Length)					//pattern exhausted
					return literal.Length - lastHeaderLit == pattern.Length - lastHeaderPattern;

				// complex glob expression
				int	nexttry = 0, lastglob=0;
				bool headerFound = false;
				while(x < literal.Length) {
					if (p < pattern.Length && pattern[p] == '*') {
						// a ** sequence clears the terminal glob, a single * sets it
						if(p < pattern.Length-1 && pattern[p+1] == '*') {
							terminalGlob	= (char) 0;
							++p;
						}
						else
							terminalGlob	= multiglob;
						++p;
						// star found check ahead.
						lastglob = p;
						nexttry = x+1;
						continue;
					}

                    if (p < pattern.Length && (pattern[p] == literal[x] || pattern[p] == '?'))
                    {
						++p; ++x;
						// A '^' after a matched character turns stopping at the separator back on;
						// "^^" is skipped over as a pair.
						if (p >= pattern.Length || pattern[p] != GLOB_FLEX_OFF)
							continue;
						if (p < pattern.Length-1 && pattern[p+1] == GLOB_FLEX_OFF) {
							++p;
							continue;
						}
						terminalGlob = multiglob;
						if (++p >= pattern.Length)
							continue;
						c = pattern[p];
						if (c == terminalGlob)
							terminalGlob = (char) 0;
						continue;
					}

                    // fail this try and try again as appropriate
                    p = lastglob;
                    x = nexttry++;
					if (x > 0 && literal[x - 1] == terminalGlob)
						return false;

					// A single star reached a separator in the literal: the pattern must also have
					// the separator here, or the match fails.
					if (x < literal.Length && literal[x] == terminalGlob) {
						if (p >= pattern.Length || pattern[p] != terminalGlob)
							return false;
						// The positions are saved and the outer loop restarts, matching the next
						// segment afresh from the separator.
						lastHeaderLit = x;
						lastHeaderPattern = p;
						headerFound = true;
						break;
					}
				}

				if (!headerFound)
					break;
			}
			
			// pattern end - skip a trailing glob
			if (p < pattern.Length && pattern[p] == '*') {
				if (p < pattern.Length-1 && pattern[p+1] == '*')
					++p;
				++p;
			}

			if (p >= pattern.Length)
				return true;

			// Literal used up while the pattern still holds a single '^': the rest is optional and
			// the match succeeds; "^^" does not count.
			if (x >= literal.Length && literal.Length > 0 && pattern[p] == GLOB_FLEX_OFF) {
				if (p < pattern.Length-1 && pattern[p+1] == GLOB_FLEX_OFF)
					return false;
				return true;
			}
			return false;
		}
		#endregion 
    }
