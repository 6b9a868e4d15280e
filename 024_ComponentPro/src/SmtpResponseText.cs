/*
 * Returns a reply's text without its reply code prefixes and trailing whitespace.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using ComponentPro.Net.Mail;

internal static class SmtpResponseText
{
    public static string GetText(SmtpResponse response)
    {
        if (response.RawResponse == null)
        {
            return null;
        }
        // Removes the code plus hyphen or space at each line start, and trailing blanks: "250-Hi"
        // CRLF "250 OK" becomes "Hi" LF "OK".
        string pattern = String.Format(CultureInfo.InvariantCulture, @"(?:^{0}(?:-{1}| )|[ \t\r]*$)", response.Code, "");
        Regex regex = new Regex(pattern, RegexOptions.Multiline);
        string text = regex.Replace(response.RawResponse, "");
        return text;
    }
}
