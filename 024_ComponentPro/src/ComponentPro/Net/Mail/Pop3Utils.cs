/*
 * Parses POP3 STAT and UIDL reply bodies with unanchored regexes, so the first matching number
 * pair anywhere in the text is used. A failed match throws an InvalidResponse Pop3Exception.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;



namespace ComponentPro.Net.Mail {
	static class Pop3Utils {
		/// <summary>
		/// The digit limits keep conversions in range: 9 digits fit Int32 and 18 fit Int64. For
		/// example, "3 1200" yields count 3 and size 1200.
		/// </summary>
		private static Regex statusResponseRegex = new Regex(@"([0-9]{1,9})\s{1,8}([0-9]{1,18})");
		public static void ParseStatusResponse(string responseBody, out int count, out long size) {
			Match match = statusResponseRegex.Match(responseBody);
			if (!match.Success) {
				throw new Pop3Exception("Unable to parse server response.", MailClientExceptionStatus.InvalidResponse);
			}
			count = Convert.ToInt32(match.Groups[1].Value, CultureInfo.InvariantCulture);
			size = Convert.ToInt64(match.Groups[2].Value, CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// The ID group accepts zero or more non-space characters after the sequence number.
		/// </summary>
		private static Regex uidlResponseRegex = new Regex(@"([0-9]{1,9})\s{1,8}(\S*)");
		public static void ParseUidlResponse(string responseBody, out int sno, out string uid) {
			Match match = uidlResponseRegex.Match(responseBody);
			if (!match.Success) {
				throw new Pop3Exception("Unable to parse server response.", MailClientExceptionStatus.InvalidResponse);
			}
			sno = Convert.ToInt32(match.Groups[1].Value, CultureInfo.InvariantCulture);
			uid = match.Groups[2].Value;
		}
	}
}
