/*
 * Parses POP3 server response lines with two static regular expressions, throwing Pop3Exception
 * with InvalidResponse status when a line does not match.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Pop3 response methods.
	/// </summary>
	internal sealed class Pop3Parse
	{
		/// <summary>
		/// Prevents from instantiation.
		/// </summary>
		private Pop3Parse()
		{
		}

		/// <summary>
		/// Matches 1 to 9 digits, whitespace, then 1 to 18 digits anywhere in the line, so both
		/// conversions stay in range; for example "2 320" yields a = 2 and b = 320.
		/// </summary>
		public static void ParseIntLong(string line, out int a, out long b)
		{
			Match m = _regexIntLong.Match(line);

			if (!m.Success)
				throw new Pop3Exception("Unable to parse server response.", MailClientExceptionStatus.InvalidResponse);
			a = Convert.ToInt32(m.Groups[1].Value, CultureInfo.InvariantCulture);
			b = Convert.ToInt64(m.Groups[2].Value, CultureInfo.InvariantCulture);
		}

		public static void ParseIntUid(string line, out int n, out string uid)
		{
			Match m = _regexIntUid.Match(line);

			if (!m.Success)
				throw new Pop3Exception("Unable to parse server response.", MailClientExceptionStatus.InvalidResponse);
			n = Convert.ToInt32(m.Groups[1].Value, CultureInfo.InvariantCulture);
			uid = m.Groups[2].Value;
		}

		private static Regex _regexIntLong = new Regex(@"([0-9]{1,9})\s{1,8}([0-9]{1,18})");
		private static Regex _regexIntUid = new Regex(@"([0-9]{1,9})\s{1,8}(\S*)");
	}
}
