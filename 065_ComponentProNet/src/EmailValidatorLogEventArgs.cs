/*
 * Carries log events from email validation and models one parsed MX record.
 * EmailValidatorLogEventArgs bundles a thread id, a message and an SMTP transcript.
 * MailExchangeRecord reads the common record fields through DnsRecordFactory.ReadRecord, then
 * decodes the preference and exchange name from the record data, leaving the caller's position
 * just past the record.
 */
using System.IO;
using System.Net.Sockets;
using System.Security;

using ComponentPro;
using ComponentPro.Net.Dns;

#pragma warning disable 1591

namespace ComponentPro.Net
{
    // ComponentPro.Net.EmailValidatorLogEventArgs
    public class EmailValidatorLogEventArgs : AsyncEventArgs
    {
        // Fields
        private readonly int _threadId;
        private readonly string _transcript;
        private readonly string message;

        // Methods
        internal EmailValidatorLogEventArgs(System.ComponentModel.AsyncOperation asyncOp, int threadId, string message, string xcript) : base(asyncOp)
        {
            this._threadId = threadId;
            this.message = message;
            this._transcript = xcript;
        }

        // Properties
        public string SmtpTranscript
        {
            get
            {
                return this._transcript;
            }
        }
        public string Message
        {
            get
            {
                return this.message;
            }
        }
        public int ThreadId
        {
            get
            {
                return this._threadId;
            }
        }
    }

    // ComponentPro.Net.MailExchangeRecord
    public class MailExchangeRecord : DnsRecordBase
    {
        // Fields
        private readonly string _exchangeName;
        private readonly int _preference;
        private readonly QueryClass _queryClass;
        private readonly byte[] _rawData;
        private readonly string _recordName;
        private readonly int _timeToLive;
        private readonly DnsRecordType _type;

        // Methods
        internal MailExchangeRecord(byte[] result, ref int pos, ref int responseLenght) 
        {
            // ReadRecord moves pos past the whole record; the end position is saved next so it can
            // be restored once the data has been decoded.
            DnsRecordFactory.ReadRecord(result, ref pos, ref responseLenght, ref this._recordName, ref this._type, ref this._queryClass, ref this._timeToLive, ref this._rawData);
            int pos2 = pos;
            int responseLenght2 = responseLenght;
            // Stepping back by the data length puts pos at the start of the record data. For
            // example, with data at bytes 100 to 109, ReadRecord leaves pos at 110, this step sets
            // it to 100, and the end of the constructor restores 110.
            pos -= this._rawData.Length;
            responseLenght += this._rawData.Length;
            using (BinaryReader reader = new BinaryReader(new MemoryStream(result, pos, responseLenght)))
            {
                // The first two data bytes hold the preference; the exchange name starts right
                // after them.
                this._preference = Primitives.ReadInt16(reader);
                pos += 2;
                responseLenght -= 2;
                this._exchangeName = Text.ReadDnsNameByOffset(result, ref pos, ref responseLenght);
            }
            // Restoring the saved values means the next record starts right after this one,
            // however far the name reader moved.
            responseLenght = responseLenght2;
            pos = pos2;
        }

        public override string ToString()
        {
            return string.Format(null, "MX record: {0}, ExchangeName: {1}, Preference: {2}", new object[] { DnsRecordFactory.ToString(this), this._exchangeName, this._preference });
        }

        // Properties
        public byte[] RawData
        {
            get
            {
                return this._rawData;
            }
        }
        public string Name
        {
            get
            {
                return this._recordName;
            }
        }
        public int TTL
        {
            get
            {
                return this._timeToLive;
            }
        }
        public string ExchangeName
        {
            get
            {
                return this._exchangeName;
            }
        }
        public int Preference
        {
            get
            {
                return this._preference;
            }
        }
    }
}
#pragma warning restore 1591
