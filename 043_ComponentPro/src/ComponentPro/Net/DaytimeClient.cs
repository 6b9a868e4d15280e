using System;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace ComponentPro.Net
{
    /// <summary>
    /// Gets the time from a Daytime server (RFC 867) over TCP: the server sends the date and time as one line of
    /// ASCII text and closes the connection.
    /// </summary>
    public class DaytimeClient : TimeClientBase
    {
        /// <summary>
        /// The Daytime port.
        /// </summary>
        public const int DefaultPort = 13;

        // RFC 867 fixes no syntax; these are the ones servers use: ctime ("Mon Dec 14 14:16:39 2026", local time)
        // and the SMTP/RFC 822 style the RFC suggests ("14 DEC 2026 14:16:39 UTC").
        private static readonly string[] Formats =
        {
            "ddd MMM d HH:mm:ss yyyy",
            "d MMM yyyy HH:mm:ss",
            "d MMM yy HH:mm:ss",
            "dddd, MMMM d, yyyy HH:mm:ss",
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="DaytimeClient"/> class.
        /// </summary>
        public DaytimeClient()
            : base(DefaultPort)
        { }

        /// <summary>
        /// Gets the server's time, in UTC. A reply without a time zone is taken as local time.
        /// </summary>
        public DateTime GetTime()
        {
            byte[] data = ReceiveFromStreamServer();
            string text = Regex.Replace(Encoding.ASCII.GetString(data).Trim(), @"\s+", " ");
            DateTimeStyles styles = DateTimeStyles.AdjustToUniversal;
            // A trailing UTC or GMT zone; other zone names are not understood.
            Match zone = Regex.Match(text, @"^(.*?)\s*-?\b(UTC|GMT|UT|Z)$", RegexOptions.IgnoreCase);
            if (zone.Success)
            {
                text = zone.Groups[1].Value;
                styles |= DateTimeStyles.AssumeUniversal;
            }
            else
            {
                styles |= DateTimeStyles.AssumeLocal;
            }

            DateTime time;
            if (DateTime.TryParseExact(text, Formats, CultureInfo.InvariantCulture, styles, out time)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, styles, out time))
                return time;
            throw new TimeException(TimeExceptionStatus.InvalidDateTime);
        }
    }
}
