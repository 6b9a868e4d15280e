/// <summary>
/// Matches text against wildcard patterns, where '?' stands for one character and '*' for any run,
/// including an empty one. IsMatch returns true at once for a null pattern, "*" or "*.*". It
/// compares a pattern with no wildcard to the text as a whole string. Otherwise it lowercases both
/// when ignoring case, walks them in step, and on a mismatch after a '*' restarts one text
/// character further on. IsPathMatch takes the same walk using only the first separator: a single
/// '*' may not run across that separator, '**' lifts this limit, and '^' in the pattern has its own
/// separator handling.
/// </summary>
internal static class WildcardMatcher
{
	// Fields
	internal static readonly char[] WildcardChars = new char[] { '*', '?' };

	private const char SeparatorMarker = '^';

	// Methods
	public static bool IsMatch(string pattern, string text)
	{
		return IsMatch(pattern, text, false);
	}

	public static bool IsMatch(string pattern, string text, bool ignoreCase)
	{
		// A null pattern, "*" or "*.*" matches anything without looking at the text, even a null
		// one.
		if (pattern == null || (pattern.Length == 3 && string.CompareOrdinal(pattern, "*.*") == 0) || (pattern.Length == 1 && pattern[0] == '*'))
		{
			return true;
		}

		if (pattern.IndexOfAny(WildcardChars) == -1)
		{
			return string.Compare(text, pattern, ignoreCase) == 0;
		}

		if (text == null)
		{
			return false;
		}

		if (ignoreCase)
		{
			pattern = pattern.ToLower();
			text = text.ToLower();
		}

		int textIndex = 0;
		int patternIndex = 0;
		while (textIndex < text.Length && patternIndex < pattern.Length)
		{
			char current;
			if ((current = pattern[patternIndex]) == '*')
			{
				break;
			}

			if (current != text[textIndex] && current != '?')
			{
				return false;
			}

			textIndex++;
			patternIndex++;
		}

		if (patternIndex == pattern.Length)
		{
			return text.Length == pattern.Length;
		}

		int backtrackText = 0;
		int backtrackPattern = 0;
		while (textIndex < text.Length)
		{
			if (patternIndex < pattern.Length && pattern[patternIndex] == '*')
			{
				if (patternIndex++ >= pattern.Length)
				{
					return true;
				}

				backtrackPattern = patternIndex;
				backtrackText = textIndex + 1;
				continue;
			}

			if (patternIndex < pattern.Length && (pattern[patternIndex] == text[textIndex] || pattern[patternIndex] == '?'))
			{
				patternIndex++;
				textIndex++;
				continue;
			}

			patternIndex = backtrackPattern;
			textIndex = backtrackText++;
		}

		while (patternIndex < pattern.Length)
		{
			if (pattern[patternIndex] != '*')
			{
				break;
			}

			patternIndex++;
		}

		return patternIndex >= pattern.Length;
	}

	public static bool IsPathMatch(string pattern, string text, char[] separators, bool ignoreCase)
	{
		char separator = separators[0];
		if (pattern == null)
		{
			return true;
		}

		if (text.Length == 0 && pattern.Length > 0)
		{
			return false;
		}

		if (ignoreCase)
		{
			pattern = pattern.ToLower();
			text = text.ToLower();
		}

		int textIndex = 0;
		int patternIndex = 0;
		char pendingSeparator = '\0';
		int textAnchor = 0;
		int patternAnchor = 0;
		char current;
		while (true)
		{
			while (textIndex < text.Length && patternIndex < pattern.Length && (current = pattern[patternIndex]) != '*')
			{
				if (current == pendingSeparator)
				{
					pendingSeparator = '\0';
				}

				if (current != text[textIndex] && current != '?')
				{
					return false;
				}

				textIndex++;
				patternIndex++;
			}

			if (patternIndex == pattern.Length)
			{
				return text.Length - textAnchor == pattern.Length - patternAnchor;
			}

			int backtrackText = 0;
			int backtrackPattern = 0;
			bool restart = false;
			while (textIndex < text.Length)
			{
				if (patternIndex < pattern.Length && (current = pattern[patternIndex]) == '*')
				{
					if (patternIndex < pattern.Length - 1 && pattern[patternIndex + 1] == '*')
					{
						pendingSeparator = '\0';
						patternIndex++;
					}
					else
					{
						pendingSeparator = separator;
					}

					if (patternIndex++ >= pattern.Length)
					{
						return true;
					}

					backtrackPattern = patternIndex;
					backtrackText = textIndex + 1;
					continue;
				}

				if (patternIndex < pattern.Length && (pattern[patternIndex] == text[textIndex] || pattern[patternIndex] == '?'))
				{
					patternIndex++;
					textIndex++;
					if (patternIndex >= pattern.Length || pattern[patternIndex] != '^')
					{
						continue;
					}

					if (patternIndex < pattern.Length - 1 && pattern[patternIndex + 1] == '^')
					{
						patternIndex++;
						continue;
					}

					pendingSeparator = separator;
					current = (patternIndex = patternIndex + 1) < pattern.Length ? pattern[patternIndex] : '\0';
					if (current != pendingSeparator)
					{
						continue;
					}

					pendingSeparator = '\0';
					continue;
				}

				patternIndex = backtrackPattern;
				textIndex = backtrackText++;
				if (textIndex > 0 && text[textIndex - 1] == pendingSeparator)
				{
					return false;
				}
				if (textIndex >= text.Length || text[textIndex] != pendingSeparator)
				{
					continue;
				}

				if (patternIndex >= pattern.Length || pattern[patternIndex] != pendingSeparator)
				{
					return false;
				}

				textAnchor = textIndex;
				patternAnchor = patternIndex;
				restart = true;
				break;
			}

			if (!restart)
			{
				break;
			}
		}

		while (patternIndex < pattern.Length)
		{
			current = pattern[patternIndex];
			if (current != '*')
			{
				break;
			}

			if (patternIndex < pattern.Length - 1 && pattern[patternIndex + 1] == '*')
			{
				pendingSeparator = '\0';
				patternIndex++;
			}
			else
			{
				pendingSeparator = separator;
			}

			patternIndex++;
			break;
		}

		if (patternIndex >= pattern.Length)
		{
			return true;
		}

		if (textIndex >= text.Length && text.Length > 0 && pattern[patternIndex] == '^' && patternIndex < pattern.Length && pattern[patternIndex] == '^')
		{
			if (patternIndex < pattern.Length - 1 && pattern[patternIndex + 1] == '^')
			{
				patternIndex++;
				return false;
			}

			return true;
		}

		return false;
	}
}
