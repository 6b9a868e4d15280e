/*
 * Builds DNS query messages to send over UDP and parses responses, turning their MX records into
 * MailExchangeRecord objects. A DnsMessage holds a header, a list of questions and three record
 * collections. GetBytes writes a freshly built 12-byte header followed by each question. Parse
 * reads the header first and uses its four counts to decide how many questions and records to read
 * next. Every reader takes one offset and remaining-count pair by reference, so each step starts
 * where the previous one stopped and the calls must follow the wire layout. A comparer orders MX
 * records by preference, a UdpClient subclass adds a receive timeout, and a list-based cache maps
 * domain names to MX record arrays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Data;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Security;
using ComponentPro;
using ComponentPro.Net;
using System.Text;
using System.IO;

#pragma warning disable 1591

namespace ComponentPro.Net {
    using ComponentPro.Net.Dns;
    using System.Net.Sockets;

    // ComponentPro.Net.DnsMessage
    internal class DnsMessage
    {
        // Fields
        private DnsMessage.Header _header;
        /// <summary>
        /// Parse fills the answer, authority and additional collections; GetBytes writes none of
        /// them, only the header and Queries.
        /// </summary>
        private readonly DnsRecordCollection _answers;
        private readonly DnsRecordCollection _authorities;
        /// <summary>
        /// Questions in wire order. GetBytes writes them in list order and takes QueriesCount from
        /// the list size, so adding to this list is enough to include a question.
        /// </summary>
        internal Collection<DnsQuery> Queries;
        private readonly DnsRecordCollection _additionalRecords;
        /// <summary>
        /// Static, so one counter is shared by every message; each GetBytes call takes the next
        /// value from it.
        /// </summary>
        private static ushort _lastIdentifier;

        // Methods
        internal DnsMessage()
        {
            // Every collection and the header exist from construction on, so the getters below
            // never return null unless Queries is replaced later.
            this.Queries = new Collection<DnsQuery>();
            this._additionalRecords = new DnsRecordCollection();
            this._answers = new DnsRecordCollection();
            this._authorities = new DnsRecordCollection();
            this._header = new DnsMessage.Header();
        }

        internal DnsMessage(DnsQuery question) : this()
        {
            if (question == null)
            {
                throw new ArgumentNullException("question");
            }
            this.Queries.Add(question);
        }

        /// <summary>
        /// Fixes the class to Internet; otherwise the same as the three-argument form.
        /// </summary>
        public DnsMessage(string domainName, DnsRecordType type) : this()
        {
            this.AddQuery(domainName, type, QueryClass.Internet);
        }

        public DnsMessage(string domainName, DnsRecordType type, QueryClass queryClass) : this()
        {
            this.AddQuery(domainName, type, queryClass);
        }

        /// <summary>
        /// Each call appends one more question, so one message can carry several.
        /// </summary>
        public void AddQuery(string domainName, DnsRecordType type, QueryClass queryClass)
        {
            if (domainName == null)
            {
                throw new ArgumentNullException("domainName");
            }
            this.Queries.Add(new DnsQuery(domainName, type, queryClass));
        }

        public void AddQuery(string domainName, DnsRecordType type)
        {
            if (domainName == null)
            {
                throw new ArgumentNullException("domainName");
            }
            this.Queries.Add(new DnsQuery(domainName, type, QueryClass.Internet));
        }

        /// <summary>
        /// Reads sections in wire order: header, questions, answers, authorities, additional. Each
        /// reader advances offset and count, so the loops must stay in this order. The loop bounds
        /// come from the parsed header; for example, a response with 1 question and 2 answers runs
        /// the first loop once and the second twice.
        /// </summary>
        internal static DnsMessage Parse(byte[] buffer, int offset, int count)
        {
            DnsMessage message = new DnsMessage();
            // When the counts are read, Header.Parse advances offset by 12, leaving it at the
            // first question. If 8 or fewer bytes follow the first 4, only 4 are consumed, every
            // count stays zero and no loop below runs.
            message._header = DnsMessage.Header.Parse(buffer, ref offset, ref count);
            for (int i = 0; i < message._header.QueriesCount; i++)
            {
                message.Queries.Add(DnsQuery.Parse(buffer, ref offset, ref count));
            }
            for (int i = 0; i < message._header.AnswerResourceRecordCount; i++)
            {
                // For types other than MX the factory returns null, and that null is still added,
                // so each collection's Count equals its header count.
                message._answers.AddRecord(DnsRecordFactory.CreateFromRawData(buffer, ref offset, ref count));
            }
            for (int i = 0; i < message._header.AuthorityResourceRecordsCount; i++)
            {
                message._authorities.AddRecord(DnsRecordFactory.CreateFromRawData(buffer, ref offset, ref count));
            }
            for (int i = 0; i < message._header.AdditionalResourceRecordsCount; i++)
            {
                message._additionalRecords.AddRecord(DnsRecordFactory.CreateFromRawData(buffer, ref offset, ref count));
            }
            return message;
        }

        /// <summary>
        /// Builds a new request header instead of using _header, so values set through Identifier,
        /// OptionCode and the other setters do not reach the bytes GetBytes produces. Among the
        /// one-bit flags only RecursionDesired is set, and all three record counts are written as
        /// zero.
        /// </summary>
        private DnsMessage.Header CreateHeader()
        {
            DnsMessage.Header header = new DnsMessage.Header();
            header.Identifier = NextIdentifier();
            header.QueriesCount = (ushort)this.Queries.Count;
            header.RecursionDesired = true;
            header.OptionCode = OptionCode.Query;
            header.AuthorityResourceRecordsCount = 0;
            header.AdditionalResourceRecordsCount = 0;
            header.AnswerResourceRecordCount = 0;
            return header;
        }

        /// <summary>
        /// Pre-increments the shared counter, so the first identifier handed out is 1.
        /// </summary>
        internal static ushort NextIdentifier()
        {
            _lastIdentifier++;
            if (_lastIdentifier <= 65535)
            {
                return _lastIdentifier;
            }
            int identifier = 100;
            _lastIdentifier = (ushort)identifier;
            return (ushort)identifier;
        }

        /// <summary>
        /// Serializes the header, then the questions, into one stream; 256 is only the starting
        /// capacity and the stream grows as needed. Each call draws a new identifier, so encoding
        /// the same message twice gives two different identifiers.
        /// </summary>
        internal byte[] GetBytes()
        {
            byte[] headerBytes, result;
            using (MemoryStream stream = new MemoryStream(256))
            {
                headerBytes = this.CreateHeader().GetBytes();
                stream.Write(headerBytes, 0, headerBytes.Length);
                foreach (DnsQuery query in this.Queries)
                {
                    query.WriteTo(stream);
                }
                // ToArray still works on a closed MemoryStream, so closing first keeps the written
                // bytes.
                stream.Close();
                result = stream.ToArray();
            }
            return result;
        }

        // Properties
        public bool HasQueries
        {
            // Queries is a writable field, so the null check covers the case where it has been
            // replaced with null.
            get
            {
                return this.Queries != null && this.Queries.Count > 0;
            }
        }
        public DnsRecordCollection AdditionalRecords
        {
            get
            {
                return this._additionalRecords;
            }
        }
        public bool HasAdditionalRecords
        {
            get
            {
                // Reads the header count rather than the collection. On a parsed message it
                // follows the response; on a message built by the constructors it is false.
                return this._header.AdditionalResourceRecordsCount > 0;
            }
        }
        public DnsRecordCollection Answers
        {
            get
            {
                return this._answers;
            }
        }
        public bool HasAnswers
        {
            get
            {
                // Same rule as HasAdditionalRecords: the answer count comes from the header, not
                // from Answers.Count.
                return this._header.AnswerResourceRecordCount > 0;
            }
        }
        public bool AuthoritativeAnswer
        {
            get
            {
                return this._header.AuthoritativeAnswer;
            }
        }
        public DnsRecordCollection Authorities
        {
            get
            {
                return this._authorities;
            }
        }
        /// <summary>
        /// Reads and writes _header only; GetBytes sends a newly drawn identifier instead of this
        /// value.
        /// </summary>
        public int Identifier
        {
            get
            {
                return this._header.Identifier;
            }
            set
            {
                this._header.Identifier = (ushort)value;
            }
        }
        public MessageType MessageType
        {
            get
            {
                return this._header.MessageType;
            }
            set
            {
                this._header.MessageType = value;
            }
        }
        /// <summary>
        /// Despite its name, this is backed by the authority record count in the header.
        /// </summary>
        public int NameServersCount
        {
            get
            {
                return this._header.AuthorityResourceRecordsCount;
            }
            set
            {
                this._header.AuthorityResourceRecordsCount = (ushort)value;
            }
        }
        public OptionCode OptionCode
        {
            get
            {
                return this._header.OptionCode;
            }
            set
            {
                this._header.OptionCode = value;
            }
        }
        public int QueriesCount
        {
            get
            {
                return this._header.QueriesCount;
            }
            set
            {
                this._header.QueriesCount = (ushort)value;
            }
        }
        public bool RecursionAvailable
        {
            get
            {
                return this._header.RecursionAvailable;
            }
            set
            {
                this._header.RecursionAvailable = value;
            }
        }
        public bool RecursionDesired
        {
            get
            {
                return this._header.RecursionDesired;
            }
            set
            {
                this._header.RecursionDesired = value;
            }
        }
        /// <summary>
        /// The reserved section is 3 bits wide, so it holds the values 0 to 7.
        /// </summary>
        public int Reserved
        {
            get
            {
                return this._header.Reserved;
            }
            set
            {
                this._header.Reserved = value;
            }
        }
        /// <summary>
        /// Read-only; it carries a value only after Parse has filled the header.
        /// </summary>
        public ResponseCode ResponseCode
        {
            get
            {
                return this._header.ResponseCode;
            }
        }
        public bool Truncation
        {
            get
            {
                return this._header.Truncation;
            }
            set
            {
                this._header.Truncation = value;
            }
        }

        // ComponentPro.Net.DnsMessage.Header
        private class Header
        {
            // Fields
            private static readonly BitVector32.Section ResponseCodeSection = BitVector32.CreateSection(15);
            /// <summary>
            /// Each section starts right after the previous one, counting from the lowest bit:
            /// response code in bits 0-3, reserved 4-6, recursion available 7, recursion desired 8,
            /// truncation 9, authoritative answer 10, option code 11-14 and message type 15.
            /// Together they fill the 16-bit flags word of a DNS header; for example,
            /// RecursionDesired set alone gives the flags value 256.
            /// </summary>
            private static readonly BitVector32.Section ReservedSection = BitVector32.CreateSection(7, ResponseCodeSection);
            private static readonly BitVector32.Section RecursionAvailableSection = BitVector32.CreateSection(1, ReservedSection);
            private static readonly BitVector32.Section RecursionDesiredSection = BitVector32.CreateSection(1, RecursionAvailableSection);
            private static readonly BitVector32.Section TruncationSection = BitVector32.CreateSection(1, RecursionDesiredSection);
            private static readonly BitVector32.Section AuthoritativeAnswerSection = BitVector32.CreateSection(1, TruncationSection);
            private static readonly BitVector32.Section OptionCodeSection = BitVector32.CreateSection(15, AuthoritativeAnswerSection);
            private static readonly BitVector32.Section MessageTypeSection = BitVector32.CreateSection(1, OptionCodeSection);

            /// <summary>
            /// Only the low 16 bits are used, because GetBytes casts Data to ushort.
            /// </summary>
            private BitVector32 _flags;
            /// <summary>
            /// Index 0 holds the identifier, and indexes 2 to 5 hold the question, answer,
            /// authority and additional counts in that order. Each property below uses its own
            /// slot.
            /// </summary>
            private readonly ushort[] _counters = new ushort[6];

            // Methods
            internal static Header Parse(byte[] buffer, ref int offset, ref int count)
            {
                // The identifier and flags take 4 bytes and the four counts 8 more, matching the
                // 12 bytes GetBytes writes.
                using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer)))
                {
                    Header header = new Header();
                    header.Identifier = Primitives.ReadInt16(reader);
                    // The 16-bit flags value is widened to int so the BitVector32 sections can
                    // address it.
                    header._flags = new BitVector32((int)Primitives.ReadInt16(reader));
                    offset += 4;
                    count -= 4;
                    // Counts are read only when more than 8 bytes remain. A 12-byte message leaves
                    // count at 8, so its counts stay zero.
                    if (count > 8)
                    {
                        header.QueriesCount = Primitives.ReadInt16(reader);
                        header.AnswerResourceRecordCount = Primitives.ReadInt16(reader);
                        header.AuthorityResourceRecordsCount = Primitives.ReadInt16(reader);
                        header.AdditionalResourceRecordsCount = Primitives.ReadInt16(reader);
                        offset += 8;
                        count -= 8;
                    }
                    return header;
                }
            }

            internal virtual byte[] GetBytes()
            {
                // Six 16-bit fields fill exactly the 12 bytes allocated: identifier, flags, then
                // the question, answer, authority and additional counts.
                byte[] buffer = new byte[12];
                int pos = 0;
                Primitives.WriteInt16(buffer, ref pos, this.Identifier);
                Primitives.WriteInt16(buffer, ref pos, (ushort)this._flags.Data);
                Primitives.WriteInt16(buffer, ref pos, this.QueriesCount);
                Primitives.WriteInt16(buffer, ref pos, this.AnswerResourceRecordCount);
                Primitives.WriteInt16(buffer, ref pos, this.AuthorityResourceRecordsCount);
                Primitives.WriteInt16(buffer, ref pos, this.AdditionalResourceRecordsCount);
                return buffer;
            }

            // Properties
            internal ushort Identifier
            {
                get
                {
                    return this._counters[0];
                }
                set
                {
                    this._counters[0] = value;
                }
            }
            internal OptionCode OptionCode
            {
                get
                {
                    return (OptionCode)this._flags[OptionCodeSection];
                }
                set
                {
                    this._flags[OptionCodeSection] = (int)value;
                }
            }
            internal bool RecursionDesired
            {
                get
                {
                    // A one-bit section holds 0 or 1, so comparing with 1 turns it into a bool;
                    // the same holds for the other flag properties.
                    return this._flags[RecursionDesiredSection] == 1;
                }
                set
                {
                    this._flags[RecursionDesiredSection] = value ? 1 : 0;
                }
            }
            internal MessageType MessageType
            {
                get
                {
                    return (MessageType)this._flags[MessageTypeSection];
                }
                set
                {
                    this._flags[MessageTypeSection] = (int)value;
                }
            }
            internal ResponseCode ResponseCode
            {
                get
                {
                    return (ResponseCode)this._flags[ResponseCodeSection];
                }
            }
            internal int Reserved
            {
                get
                {
                    return this._flags[ReservedSection];
                }
                set
                {
                    this._flags[ReservedSection] = value;
                }
            }
            internal bool AuthoritativeAnswer
            {
                get
                {
                    return this._flags[AuthoritativeAnswerSection] == 1;
                }
            }
            internal ushort AnswerResourceRecordCount
            {
                get
                {
                    return this._counters[3];
                }
                set
                {
                    this._counters[3] = value;
                }
            }
            internal ushort QueriesCount
            {
                get
                {
                    return this._counters[2];
                }
                set
                {
                    this._counters[2] = value;
                }
            }
            internal bool Truncation
            {
                get
                {
                    return this._flags[TruncationSection] == 1;
                }
                set
                {
                    this._flags[TruncationSection] = value ? 1 : 0;
                }
            }
            internal ushort AuthorityResourceRecordsCount
            {
                get
                {
                    return this._counters[4];
                }
                set
                {
                    this._counters[4] = value;
                }
            }
            internal bool RecursionAvailable
            {
                get
                {
                    return this._flags[RecursionAvailableSection] == 1;
                }
                set
                {
                    this._flags[RecursionAvailableSection] = value ? 1 : 0;
                }
            }
            internal ushort AdditionalResourceRecordsCount
            {
                get
                {
                    return this._counters[5];
                }
                set
                {
                    this._counters[5] = value;
                }
            }
        }
    }

    // ComponentPro.Net.DnsQuery
    internal sealed class DnsQuery
    {
        // Fields
        private string _domainName;
        private QueryClass _queryClass;
        private DnsRecordType _queryType;

        // Methods
        public DnsQuery()
        {
            // QueryType keeps its default enum value. With the empty name, WriteTo writes nothing
            // for this query until DomainName is set.
            this.DomainName = string.Empty;
            this.QueryClass = QueryClass.Internet;
        }

        public DnsQuery(string domainName)
        {
            this.DomainName = domainName;
            this.QueryClass = QueryClass.Internet;
        }

        public DnsQuery(string domainName, DnsRecordType type)
        {
            this.DomainName = domainName;
            this.QueryType = type;
            this.QueryClass = QueryClass.Internet;
        }

        public DnsQuery(string domainName, DnsRecordType type, QueryClass queryClass)
        {
            this.DomainName = domainName;
            this.QueryType = type;
            this.QueryClass = queryClass;
        }

        /// <summary>
        /// The name reader moves offset past the encoded name first, so the BinaryReader built
        /// afterwards starts at the 2-byte type, followed by the 2-byte class. The 4 bytes are then
        /// added by hand, because the reader works on its own stream and does not move offset.
        /// </summary>
        internal static DnsQuery Parse(byte[] buffer, ref int offset, ref int count)
        {
            DnsQuery query = new DnsQuery();
            query._domainName = Primitives.ReadDomainName(buffer, ref offset, ref count);
            using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer, offset, count)))
            {
                query._queryType = (DnsRecordType)Primitives.ReadInt16(reader);
                query._queryClass = (QueryClass)Primitives.ReadInt16(reader);
                offset += 4;
                count -= 4;
            }
            return query;
        }

        internal void WriteTo(MemoryStream stream)
        {
            // A null or empty name makes this query add no bytes at all, not even its type and
            // class.
            if (!string.IsNullOrEmpty(this._domainName))
            {
                // leaveOpen is true, so disposing the writer leaves the shared stream open for the
                // next query and for ToArray in DnsMessage.GetBytes.
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.UTF8, true))
                {
                    // The name is split on dots into labels; for example, mail.example.com gives
                    // mail, example and com, each passed through EncodeLabel. A zero byte then
                    // ends the name.
                    foreach (string label in this._domainName.Split('.'))
                    {
                        writer.Write(Primitives.EncodeLabel(label));
                    }
                    writer.Write((byte)0);
                    Primitives.WriteInt16(writer, (ushort)this._queryType);
                    Primitives.WriteInt16(writer, (ushort)this._queryClass);
                }
            }
        }

        // Properties
        public string DomainName
        {
            get
            {
                return this._domainName;
            }
            set
            {
                this._domainName = value;
            }
        }
        public QueryClass QueryClass
        {
            get
            {
                return this._queryClass;
            }
            set
            {
                this._queryClass = value;
            }
        }
        public DnsRecordType QueryType
        {
            get
            {
                return this._queryType;
            }
            set
            {
                this._queryType = value;
            }
        }
    }

    // ComponentPro.Net.DnsRecordCollection
    internal partial class DnsRecordCollection : ICollection, ICollection<DnsRecordBase>, ISerializable
    {
        // Fields
        private readonly ArrayList _list = new ArrayList();

        // Methods
        internal void AddRecord(DnsRecordBase record)
        {
            // AddRecord is the only way to add records. The generic Add and Remove throw, so
            // outside code cannot insert or remove single items, though Clear still empties the
            // list.
            this._list.Add(record);
        }

        void ICollection<DnsRecordBase>.Add(DnsRecordBase item)
        {
            throw new NotSupportedException("ReadonlyCollection does not support this method.");
        }

        public void CopyTo(DnsRecordBase[] array, int index)
        {
            this._list.CopyTo(array, index);
        }

        public IEnumerator GetRecordEnumerator()
        {
            return this._list.GetEnumerator();
        }

        public int IndexOf(DnsRecordBase record)
        {
            return this._list.IndexOf(record);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            this._list.CopyTo(array, index);
        }

        public void Clear()
        {
            this._list.Clear();
        }

        bool ICollection<DnsRecordBase>.Remove(DnsRecordBase item)
        {
            throw new NotSupportedException("ReadonlyCollection does not support this method.");
        }

        public bool Contains(DnsRecordBase record)
        {
            return this._list.Contains(record);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this._list.GetEnumerator();
        }

        /// <summary>
        /// Casts each stored item on the way out; a null entry comes through as null.
        /// </summary>
        IEnumerator<DnsRecordBase> IEnumerable<DnsRecordBase>.GetEnumerator()
        {
            foreach (object item in this._list)
                yield return (DnsRecordBase)item;
        }

        /// <summary>
        /// Stores the backing list under the single key "list".
        /// </summary>
        [SecurityCritical]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            info.AddValue("list", this._list);
        }

        // Properties
        public int Count
        {
            get
            {
                return this._list.Count;
            }
        }
        public bool IsReadOnly
        {
            get
            {
                // Reports true to match the throwing Add and Remove, although Clear and AddRecord
                // still change the contents.
                return true;
            }
        }
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }
        public DnsRecordBase this[int index]
        {
            get
            {
                return (DnsRecordBase)this._list[index];
            }
        }
        public object SyncRoot
        {
            get
            {
                return this._list.SyncRoot;
            }
        }
        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }
    }

    // ComponentPro.Net.DnsRecordFactory
    internal class DnsRecordFactory
    {
        // Methods
        public static void ReadRecord(byte[] result, ref int pos, ref int responseLenght, ref string recordName, ref DnsRecordType type, ref QueryClass queryClass, ref int timeToLive, ref byte[] rawData)
        {
            // Reads one resource record in wire order: name, 2-byte type, 2-byte class, 4-byte
            // TTL, 2-byte data length, then that many data bytes copied into rawData. pos and
            // responseLenght move together past every field, so on return pos points at the next
            // record. For example, a length field of 10 copies 10 bytes and leaves pos 10 past the
            // start of the data. The checks first reject an empty buffer, a negative position or
            // length, and a range running past the array end.
            if ((result == null) || (result.Length <= 0))
            {
                throw new ArgumentNullException("buffer");
            }
            if (pos < 0)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            if (responseLenght < 0)
            {
                throw new ArgumentOutOfRangeException("count");
            }
            if ((pos + responseLenght) > result.Length)
            {
                throw new ArgumentException("IndexOutOfRange");
            }
            recordName = Text.ReadDnsNameByOffset(result, ref pos, ref responseLenght);
            type = (DnsRecordType)Primitives.ReadInt16(result, ref pos, ref responseLenght);
            queryClass = (QueryClass)Primitives.ReadInt16(result, ref pos, ref responseLenght);
            timeToLive = (int)Primitives.ReadInt32(result, ref pos, ref responseLenght);
            int length = Primitives.ReadInt16(result, ref pos, ref responseLenght);
            // A zero length gives an empty array and does not move pos.
            rawData = new byte[length];
            Buffer.BlockCopy(result, pos, rawData, 0, length);
            pos += length;
            responseLenght -= length;
        }

        public static string ToString(DnsRecordBase record)
        {
            // Formats the Name and TTL part common to records; MailExchangeRecord.ToString builds
            // its text on it.
            return string.Format(null, "Name={0}, TTL={1}", new object[] { record.Name, record.TTL });
        }

        /// <summary>
        /// Peeks at the record type using copies of pos and the length. Only MX records are built.
        /// Every other type is read past, so the caller's position still moves, and returns null.
        /// </summary>
        internal static DnsRecordBase CreateFromRawData(byte[] result, ref int pos, ref int responseLength)
        {
            // Because the peek below works on copies, the caller's pos stays at the record's name,
            // and whichever reader runs next reads the record from its start.
            int offset = pos;
            int count = responseLength;
            Text.ReadDnsNameByOffset(result, ref offset, ref count);
            DnsRecordType type;
            // The two bytes right after the name hold the record type.
            using (BinaryReader reader = new BinaryReader(new MemoryStream(result, offset, count)))
            {
                type = (DnsRecordType)Primitives.ReadInt16(reader);
            }
            if (type == DnsRecordType.MX)
            {
                // MailExchangeRecord reads the whole record itself and leaves pos just after it.
                return new MailExchangeRecord(result, ref pos, ref responseLength);
            }
            string recordName = null;
            QueryClass queryClass = QueryClass.Internet;
            int timeToLive = 0;
            byte[] rawData = null;
            // Without this read, Parse would start the next record inside this one.
            ReadRecord(result, ref pos, ref responseLength, ref recordName, ref type, ref queryClass, ref timeToLive, ref rawData);
            return null;
        }

    }

    // ComponentPro.Net.MailExchangeRecordComparer
    internal class MailExchangeRecordComparer : IComparer<MailExchangeRecord>
    {
        public int Compare(MailExchangeRecord x, MailExchangeRecord y)
        {
            // Sorts in ascending order of preference: comparing 10 with 20 gives -10, so the
            // exchange with preference 10 comes first.
            return x.Preference - y.Preference;
        }
    }

    // ComponentPro.Net.DnsUdpClient
    internal class DnsUdpClient : UdpClient
    {
        internal void SetReceiveTimeout(int timeout)
        {
            // timeout is in milliseconds, as the socket option expects; nothing is set when there
            // is no underlying socket.
            if (this.Client != null)
            {
                this.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, timeout);
            }
        }
    }

    // ComponentPro.Net.MailExchangeCacheEntry
    internal class MailExchangeCacheEntry
    {
        public MailExchangeRecord[] Records;
        public string DomainName;
    }

    // ComponentPro.Net.MailExchangeCache
    internal class MailExchangeCache : ArrayList
    {
        public MailExchangeCacheEntry this[string domainName]
        {
            get
            {
                // A linear scan that returns the first entry whose DomainName matches exactly,
                // using ordinal, case-sensitive string equality, or null when none does. Every
                // stored item must be a MailExchangeCacheEntry, or the foreach cast throws.
                foreach (MailExchangeCacheEntry entry in this)
                {
                    if (entry.DomainName == domainName)
                    {
                        return entry;
                    }
                }
                return null;
            }
        }
    }
}
#pragma warning restore 1591
