using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// A signed time interval in the NTP 64-bit fixed-point format (32 bits of seconds, 32 bits of fraction),
    /// the difference of two NTP timestamps (RFC 5905, section 6).
    /// </summary>
    public struct NtpTimeInterval
    {
        private readonly long _value;

        internal NtpTimeInterval(long value)
        {
            _value = value;
        }

        /// <summary>
        /// The interval from timestamp <paramref name="from"/> to timestamp <paramref name="to"/>; the unsigned
        /// difference read as signed is right across an era wrap while the two are less than 68 years apart.
        /// </summary>
        internal static NtpTimeInterval Between(ulong from, ulong to)
        {
            return new NtpTimeInterval(unchecked((long)(to - from)));
        }

        internal long Value
        {
            get { return _value; }
        }

        /// <summary>
        /// Converts the interval to a <see cref="TimeSpan"/>.
        /// </summary>
        public TimeSpan ToTimeSpan()
        {
            long seconds = _value >> 32;
            long fraction = _value & 0xFFFFFFFFL;
            return new TimeSpan(seconds * TimeSpan.TicksPerSecond + ((fraction * TimeSpan.TicksPerSecond) >> 32));
        }
    }
}
