using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// Gets the time from a Time server (RFC 868) over TCP: the server sends the seconds since 1900-01-01 00:00 UTC
    /// as a 32-bit big-endian number and closes the connection.
    /// </summary>
    public class TimeClient : TimeClientBase
    {
        /// <summary>
        /// The Time port.
        /// </summary>
        public const int DefaultPort = 37;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeClient"/> class.
        /// </summary>
        public TimeClient()
            : base(DefaultPort)
        { }

        /// <summary>
        /// Gets the server's time, in UTC, to the second.
        /// </summary>
        public DateTime GetTime()
        {
            byte[] data = ReceiveFromStreamServer();
            if (data.Length != 4)
                throw new TimeException(TimeExceptionStatus.InvalidDateTime);
            ulong seconds = ((ulong)data[0] << 24) | ((ulong)data[1] << 16) | ((ulong)data[2] << 8) | data[3];
            // The 32-bit count wraps in 2036; it is read as an NTP timestamp's seconds, with the same era rule.
            return NtpMessage.ToDateTime(seconds << 32);
        }
    }
}
