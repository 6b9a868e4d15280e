using System;
using System.Text;
using System.Globalization;

namespace ComponentPro.Net.Terminal
{
	/// <summary>
	/// Provides utility functions for terminal emulator.
	/// </summary>
	public static class TerminalUtil
	{
		/// <summary>
		/// Converts mask to regular expression.
		/// </summary>
		/// <param name="mask">Automation mask.</param>
		/// <returns>A string containing regular expression equivalent to the specified mask.</returns>
		/// <exception cref="ArgumentException"><paramref name="mask"/> contains unsupported character.</exception>
		/// <remarks>
		/// <para>This method attempts to convert string to regular expression syntax.
		/// String being equivalent to a mask means that:
		/// <list type="bullet">
		/// <item>length of the string is the same as length of the mask</item>
		/// <item>all characters of the string except those where the mask contains '?' are the same as the corresponding characters of the mask</item>
		/// <item>in the areas where the mask contains '?' the corresponding string areas are not empty and do not contain any carriage return (\r), line feed (\n), space (' ') or tab (\t)</item>
		/// </list>
		/// </para>
		/// <para>The result of this method is suitable for <see cref="System.Text.RegularExpressions.Regex"/> class constructor.</para>
		/// </remarks>
		public static string MaskToRegex(string mask)
		{
			// A null mask throws NullReferenceException on mask.Length, and an empty mask yields
			// just "$".
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < mask.Length; i++)
			{
				Char c = mask[i];
				// Control characters below space cannot appear in a prompt, so they are rejected
				// together with their position.
				if (c < ' ')
				{
					// NOTE: Throw exception if mask contains unsupported character
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Prompt contains invalid character 0x{0:X2} at position {1}.", (int)c, i), "mask");
				}
				else
				{
					// Regex metacharacters are escaped. '*' becomes ".*", which matches any run
					// including an empty one, and '?' becomes '.', which matches one character.
					// For example, "a?b*" gives "a.b.*$".
					if ("$()+.[\\^{}|".IndexOf(c) >= 0)
					{
						sb.Append('\\');
					}
					else if (c == '*')
					{
						sb.Append('.');
					}
					else if (c == '?')
					{
						c = '.';
					}
					sb.Append(c);
				}
			}
			// The pattern is anchored only at the end, so the mask matches the tail of the
			// received text.
			sb.Append('$');
			return sb.ToString();
		}

		/// <summary>
		/// This does the same as MaskToRegex, but it also escapes '*' and '?', so the whole string
		/// matches literally.
		/// </summary>
		internal static string MaskToRegexEncode(string str)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < str.Length; i++)
			{
				Char c = str[i];
				if (c < ' ')
				{
					// NOTE: Throw exception if mask contains unsupported character
					throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Prompt contains invalid character 0x{0:X2} at position {1}.", (int)c, i), "mask");
				}
				else
				{
					if ("$()+.[\\^{}|*?".IndexOf(c) >= 0)
					{
						sb.Append('\\');
					}
					sb.Append(c);
				}
			}
			sb.Append('$');
			return sb.ToString();
		}

		/// <summary>
		/// This appends '$' unless the string already ends with an unescaped '$'.
		/// </summary>
		internal static string MaskToRegexAddEnd(string str)
		{
			// if does not endwith....
			if (!str.EndsWith("$"))
				return str + "$";
			else
			{
				// it ends with '$', but i need to check if the '$' was escaped!
				int pos = str.Length - 2;
				// Counting backslashes before the final '$': an even count means the '$' is a real
				// anchor. For "a\$", pos stops at 0 and 3 - 0 is odd, so "$" is appended. For
				// "a\\$", 4 - 0 is even, so the string is returned unchanged.
				for (; pos >= 0; pos--)
				{
					if (str[pos] != '\\')
						break;
				}
				if ((str.Length - pos) % 2 != 0)
					return str + "$";
				else
					return str;
			}

		}
	}
}
