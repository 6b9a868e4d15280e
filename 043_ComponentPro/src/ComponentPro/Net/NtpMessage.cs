using System;

namespace ComponentPro.Net
{
    /// <summary>
    /// An NTP/SNTP message (RFC 5905, RFC 4330): the 48-byte header, and for a server's reply the time of its
    /// arrival, the clock offset and the round-trip delay.
    /// </summary>
    public class NtpMessage
    {
        internal const int Length = 48;
        internal const int ClientMode = 3;
        internal const int ServerMode = 4;

        // RFC 4330, section 3: a timestamp whose first bit is set counts from 1900 (era 0), one whose first bit
        // is clear from 2036-02-07 06:28:16 UTC (era 1).
        private static readonly DateTime Era0 = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime Era1 = Era0.AddSeconds(4294967296.0);

        private int _leapIndicator;
        private int _protocolVersion;
        private int _mode;
        private int _stratum;
        private int _pollInterval;
        internal ulong OriginateValue;
        internal ulong ReceiveValue;
        internal ulong TransmitValue;
        internal ulong DestinationValue;

        /// <summary>
        /// A client request (mode 3) of the given protocol version, sent at <paramref name="transmitTime"/>.
        /// </summary>
        internal NtpMessage(int protocolVersion, DateTime transmitTime)
        {
            _protocolVersion = protocolVersion;
            _mode = ClientMode;
            TransmitValue = ToTimestamp(transmitTime);
        }

        /// <summary>
        /// Reads a message from the first 48 bytes of <paramref name="data"/>.
        /// </summary>
        internal NtpMessage(byte[] data, int count)
        {
            if (count < Length)
                throw new TimeException(TimeExceptionStatus.InvalidNtpMessageSize, count);
            _leapIndicator = data[0] >> 6;
            _protocolVersion = (data[0] >> 3) & 7;
            _mode = data[0] & 7;
            _stratum = data[1];
            _pollInterval = (sbyte)data[2];
            OriginateValue = ReadUInt64(data, 24);
            ReceiveValue = ReadUInt64(data, 32);
            TransmitValue = ReadUInt64(data, 40);
        }

        internal byte[] ToBytes()
        {
            byte[] data = new byte[Length];
            data[0] = (byte)((_leapIndicator << 6) | (_protocolVersion << 3) | _mode);
            data[1] = (byte)_stratum;
            data[2] = (byte)_pollInterval;
            WriteUInt64(data, 24, OriginateValue);
            WriteUInt64(data, 32, ReceiveValue);
            WriteUInt64(data, 40, TransmitValue);
            return data;
        }

        /// <summary>
        /// Gets the leap indicator (0: none, 1: last minute has 61 seconds, 2: 59 seconds, 3: clock unsynchronized).
        /// </summary>
        public int LeapIndicator
        {
            get { return _leapIndicator; }
        }

        /// <summary>
        /// Gets the NTP version number of the message.
        /// </summary>
        public int ProtocolVersion
        {
            get { return _protocolVersion; }
        }

        /// <summary>
        /// Gets the association mode (3: client, 4: server).
        /// </summary>
        public int Mode
        {
            get { return _mode; }
        }

        /// <summary>
        /// Gets the stratum of the server (1: primary, 2-15: secondary).
        /// </summary>
        public int Stratum
        {
            get { return _stratum; }
        }

        /// <summary>
        /// Gets the poll interval, in log2 seconds.
        /// </summary>
        public int PollInterval
        {
            get { return _pollInterval; }
        }

        /// <summary>
        /// Gets the UTC time at which the request left the client (T1).
        /// </summary>
        public DateTime OriginateTimestamp
        {
            get { return ToDateTime(OriginateValue); }
        }

        /// <summary>
        /// Gets the UTC time at which the reply arrived at the client (T4).
        /// </summary>
        public DateTime DestinationTimestamp
        {
            get { return ToDateTime(DestinationValue); }
        }

        /// <summary>
        /// Gets the offset of the server's clock from the local clock: ((T2 - T1) + (T3 - T4)) / 2.
        /// </summary>
        public NtpTimeInterval TimeOffset
        {
            get
            {
                return new NtpTimeInterval(NtpTimeInterval.Between(OriginateValue, ReceiveValue).Value / 2
                    + NtpTimeInterval.Between(DestinationValue, TransmitValue).Value / 2);
            }
        }

        /// <summary>
        /// Gets the round-trip delay: (T4 - T1) - (T3 - T2).
        /// </summary>
        public NtpTimeInterval RoundTripDelay
        {
            get
            {
                return new NtpTimeInterval(NtpTimeInterval.Between(OriginateValue, DestinationValue).Value
                    - NtpTimeInterval.Between(ReceiveValue, TransmitValue).Value);
            }
        }

        internal static DateTime ToDateTime(ulong timestamp)
        {
            uint seconds = (uint)(timestamp >> 32);
            ulong fraction = timestamp & 0xFFFFFFFFUL;
            DateTime era = (seconds & 0x80000000U) != 0 ? Era0 : Era1;
            return era.AddTicks(seconds * TimeSpan.TicksPerSecond + (long)((fraction * TimeSpan.TicksPerSecond) >> 32));
        }

        internal static ulong ToTimestamp(DateTime time)
        {
            time = time.ToUniversalTime();
            if (time < Era0)
                throw new ArgumentOutOfRangeException("time", time, string.Format(ErrorMessages.DateBeforeEpoch, time));
            long ticks = (time - (time >= Era1 ? Era1 : Era0)).Ticks;
            ulong seconds = (ulong)(ticks / TimeSpan.TicksPerSecond);
            ulong fraction = ((ulong)(ticks % TimeSpan.TicksPerSecond) << 32) / TimeSpan.TicksPerSecond;
            return (seconds << 32) | fraction;
        }

        private static ulong ReadUInt64(byte[] data, int offset)
        {
            ulong value = 0;
            for (int i = 0; i < 8; i++)
                value = (value << 8) | data[offset + i];
            return value;
        }

        private static void WriteUInt64(byte[] data, int offset, ulong value)
        {
            for (int i = 7; i >= 0; i--, value >>= 8)
                data[offset + i] = (byte)value;
        }
    }
}
