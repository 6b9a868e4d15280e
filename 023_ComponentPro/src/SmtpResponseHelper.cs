/*
 * Strips the reply code with its hyphen or space from each line start, and trailing spaces, tabs
 * and CRs from each line end; null raw text gives null.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using ComponentPro.Net.Mail;

internal sealed class SmtpResponseHelper {

    private SmtpResponseHelper() {
    }

    public static string GetResponseText( SmtpResponse response ) {

        if ( response.RawResponse == null ) {
            return null;
        }

        // For code 250, "250-a\r\n250 b" becomes "a\nb".
        String _RegexSpace =
            String.Format( CultureInfo.InvariantCulture, "(?:^{0}(?:-{1}| )|[ \t\r]*$)", response.Code, "" );

        Regex _flash = new Regex( _RegexSpace, RegexOptions.Multiline );
        String _TotalResp = _flash.Replace( response.RawResponse, "" );

        return _TotalResp;
    }

} // class SmtpResponseHelper
