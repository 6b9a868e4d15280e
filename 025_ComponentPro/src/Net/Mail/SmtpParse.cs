using System.Globalization;
using System.Text.RegularExpressions;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Smtp response methods.
	/// </summary>
	internal sealed class SmtpParse
	{
		/// <summary>
		/// Prevents from instantiation.
		/// </summary>
		private SmtpParse()
		{
		}

		/// <summary>
		/// Simplifies the response from server.
		/// Removes white spaces at the end and at the beginning of each line.
		/// Removes the response code. Combines multiple lines into a single line
		/// using colon as a separator.
		/// </summary>
		/// <param name="response"></param>
		/// <returns>The response string as a one line.</returns>
		public static string SimplifyResponse(SmtpResponse response)
		{
			if (response.RawResponse == null)
				return null;
			// Removes the code plus "-" or a space at each line start, and trailing spaces, tabs
			// and CR at each line end. "250-a\r\n250 b" becomes "a\nb".
			string s = string.Format(CultureInfo.InvariantCulture, @"(?:^{0}(?:-{1}| )|[ \t\r]*$)", response.Code, "");
			Regex regex = new Regex(s, RegexOptions.Multiline);
			return regex.Replace(response.RawResponse, "");
		}
	}
}
