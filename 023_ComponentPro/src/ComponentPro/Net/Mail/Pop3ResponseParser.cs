/*
 * Pulls the sequence number and the second field out of single POP3 LIST and UIDL response lines.
 * The regexes are unanchored, so the first match anywhere in the line is used. For example, "3
 * 1200" gives sequence 3 and size 1200. Digit limits keep the conversions within Int32 and Int64.
 * A line with no match raises a Pop3Exception marked as an invalid response.
 */
namespace ComponentPro.Net.Mail
{
	using System;
	using System.Globalization;
	using System.Text.RegularExpressions;
	
	
	internal sealed class Pop3ResponseParser
	{
		private Pop3ResponseParser()
		{
		}
		
		private static Regex m_ListRegex = new Regex("([0-9]{1,9})\\s{1,8}([0-9]{1,18})");
		/// <summary>
		/// \S* can match nothing, so "5 " yields sequence 5 with an empty unique ID rather than a
		/// failure.
		/// </summary>
		private static Regex m_UidlRegex = new Regex("([0-9]{1,9})\\s{1,8}(\\S*)");
		public static void ParseListResponse(string response, out int sequenceNumber, out long size)
		{
			Match match = m_ListRegex.Match(response);
			if (!match.Success)
			{
				throw new Pop3Exception("Unable to parse server response.", MailClientExceptionStatus.InvalidResponse);
			}
			sequenceNumber = Convert.ToInt32(match.Groups[1].Value, CultureInfo.InvariantCulture);
			size = Convert.ToInt64(match.Groups[2].Value, CultureInfo.InvariantCulture);
		}
		
		public static void ParseUidlResponse(string response, out int sequenceNumber, out string uniqueId)
		{
			Match match = m_UidlRegex.Match(response);
			if (!match.Success)
			{
				throw new Pop3Exception("Unable to parse server response.", MailClientExceptionStatus.InvalidResponse);
			}
			sequenceNumber = Convert.ToInt32(match.Groups[1].Value, CultureInfo.InvariantCulture);
			uniqueId = match.Groups[2].Value;
		}
	}
}
