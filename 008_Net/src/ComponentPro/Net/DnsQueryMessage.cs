using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Cryptography;

namespace ComponentPro.Net
{
    /// <summary>
    /// Encapsulates a DNS query message.
    /// </summary>
    public class DnsQueryMessage
    {
        #region Constructors

        /// <summary>
        /// Default DnsQueryMessage constructor.
        /// </summary>
        internal DnsQueryMessage()
        {
            m_queries = new Collection<DnsQuestion>();
            m_AdditionalRecords = new DnsResourceRecordCollection();
            m_Answers = new DnsResourceRecordCollection();
            m_Authorities = new DnsResourceRecordCollection();
            m_header = CreateHeader();
        }
        
        /// <summary>
        /// Initializes a <see cref="DnsQueryMessage"/> with the specified <see cref="DnsQuestion"/>.
        /// </summary>
        /// <param name="question">Specifies the question of the message.</param>
        internal DnsQueryMessage(DnsQuestion question) : this()
        {
            if (question == null) throw new ArgumentNullException("question");
            m_queries.Add(question);
        }

        /// <summary>
        /// Initializes a <see cref="DnsQueryMessage"/> with the specified domain name and 
        /// the default query class <see cref="DnsQueryClass.Internet"/>.
        /// </summary>
        /// <param name="domainName">Specifies the domain name of the query.</param>
        /// <param name="queryType">Specifies the <see cref="DnsRecordType"/> of the query.</param>
        public DnsQueryMessage(string domainName, DnsRecordType queryType)
            : this()
        {
            AddQuery(domainName, queryType, DnsQueryClass.Internet);
        }

        /// <summary>
        /// Initializes a <see cref="DnsQueryMessage"/> with the specified domain name and query class.
        /// </summary>
        /// <param name="domainName">Specifies the domain name of the query.</param>
        /// <param name="queryType">Specifies the <see cref="DnsRecordType"/> of the query.</param>
        /// <param name="queryClass">Specifies the <see cref="DnsQueryClass"/> of the query.</param>
        public DnsQueryMessage(string domainName, DnsRecordType queryType, DnsQueryClass queryClass)
            : this()
        {
            AddQuery(domainName, queryType, queryClass);
        }
        #endregion

        /// <summary>
        /// Add a DNS query to the query collection. 
        /// </summary>
        /// <param name="domainName">Domain name of the query.</param>
        /// <param name="queryType">Recurd type of the query.</param>
        /// <param name="queryClass">Record class of the query.</param>
        public void AddQuery(string domainName, DnsRecordType queryType, DnsQueryClass queryClass)
        {
            if (domainName == null) throw new ArgumentNullException("domainName");
            m_queries.Add(new DnsQuestion(domainName, queryType, queryClass));
        }

        /// <summary>
        /// Add a DNS query to the query collection.
        /// </summary>
        /// <param name="domainName">Domain name of the query.</param>
        /// <param name="queryType">Recurd type of the query.</param>
        public void AddQuery(string domainName, DnsRecordType queryType)
        {
            if (domainName == null) throw new ArgumentNullException("domainName");
            m_queries.Add(new DnsQuestion(
                              domainName,
                              queryType,
                              DnsQueryClass.Internet
                              ));
        }

        /// <summary>
        /// Return true if the message has queries. 
        /// </summary>
        public bool HasQueries
        {
            get
            {
                return (m_queries != null && m_queries.Count > 0);
            }
        }

        #region De/Serialization Methods

        /// <summary>
        /// Reads a DNS message with its header, questions and resource records from the byte buffer.
        /// </summary>
        internal static DnsQueryMessage Parse(byte[] buff, int readIndex, int remaining)
        {
            DnsQueryMessage message = new DnsQueryMessage();
            message.m_header = MessageHeader.ReadStruct(buff, ref readIndex, ref remaining);
            for (int i = 0; i < message.m_header.QDCount; i++)
                message.m_queries.Add(DnsQuestion.ReadStruct(buff, ref readIndex, ref remaining));
            for (int i = 0; i < message.m_header.ANCount; i++)
                message.m_Answers.Add(DnsRecord.ReadRecord(buff, ref readIndex, ref remaining));
            for (int i = 0; i < message.m_header.NSCount; i++)
                message.m_Authorities.Add(DnsRecord.ReadRecord(buff, ref readIndex, ref remaining));
            for (int i = 0; i < message.m_header.ARCount; i++)
                message.m_AdditionalRecords.Add(DnsRecord.ReadRecord(buff, ref readIndex, ref remaining));
            return message;
        }

        private MessageHeader CreateHeader()
        {
            MessageHeader header = new MessageHeader();
            header.Identifier = NextIdentifier();
            header.QDCount = (ushort)m_queries.Count;
            header.RecursionDesired = true;
            header.OptionCode = DnsOptionCode.Query;
            header.NSCount = 0;
            header.ARCount = 0;
            header.ANCount = 0;
            return header;
        }

        internal static ushort NextIdentifier()
        {
            byte[] bytes = new byte[2];
            lock (m_identifierRandom)
            {
                m_identifierRandom.GetBytes(bytes);
            }
            m_lastIdentifier = (ushort)((bytes[0] << 8) | bytes[1]);
            return m_lastIdentifier;
        }

        internal byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream(256))
            {
                m_header.QDCount = (ushort)m_queries.Count;
                byte[] header = m_header.ToBytes();
                stream.Write(header, 0, header.Length);
                for (int i = 0; i < m_queries.Count; i++)
                    m_queries[i].ToBytes(stream);
                stream.Close();
                return stream.ToArray();
            }
        }

        #endregion

        #region Message Header
        /// <summary>
        /// Message header, which is a 12-byte array.
        /// </summary>
        private class MessageHeader
        {
            #region Constructors

            public MessageHeader() { }

            #endregion

            #region De/Serialization Methods

            internal static MessageHeader ReadStruct(byte[] buff, ref int readIndex,
                                                              ref int remaining)
            {
                using (BinaryReader reader =
                    new BinaryReader(new MemoryStream(buff)))
                {
                    MessageHeader msg = new MessageHeader();
                    msg.Identifier = ByteOrderConstants.UnsignedShortToHostOrder(reader);
                    msg.m_Flags = new BitVector32(ByteOrderConstants.UnsignedShortToHostOrder(reader));
                    readIndex = readIndex + 4;
                    remaining = remaining - 4;
                    if (remaining > 8)
                    {
                        msg.QDCount = ByteOrderConstants.UnsignedShortToHostOrder(reader);
                        msg.ANCount = ByteOrderConstants.UnsignedShortToHostOrder(reader);
                        msg.NSCount = ByteOrderConstants.UnsignedShortToHostOrder(reader);
                        msg.ARCount = ByteOrderConstants.UnsignedShortToHostOrder(reader);
                        readIndex = readIndex + 8;
                        remaining = remaining - 8;
                    }
                    return msg;
                }
            }

            internal virtual byte[] ToBytes()
            {
                byte[] msg = new byte[12];
                int index = 0;
                ByteOrderConstants.UnsignedShortToNetOrder(msg, ref index, Identifier);
                ByteOrderConstants.UnsignedShortToNetOrder(msg, ref index, (ushort) m_Flags.Data);
                ByteOrderConstants.UnsignedShortToNetOrder(msg, ref index, QDCount);
                ByteOrderConstants.UnsignedShortToNetOrder(msg, ref index, ANCount);
                ByteOrderConstants.UnsignedShortToNetOrder(msg, ref index, NSCount);
                ByteOrderConstants.UnsignedShortToNetOrder(msg, ref index, ARCount);
                return msg;
            }

            #endregion

            #region Properties

            [SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "short", Justification = "For .NET 1.0 compact framework compatibility.")]
            internal ushort Identifier
            {
                get { return m_items[0]; }
                set { m_items[0] = value; }
            }

            internal DnsOptionCode OptionCode
            {
                get { return (DnsOptionCode)m_Flags[m_OptionCode]; }
                set { m_Flags[m_OptionCode] = (int)value; }
            }

            internal bool RecursionDesired
            {
                get { return m_Flags[m_RecursionDesired] == 1; }
                set { m_Flags[m_RecursionDesired] = (value) ? 1 : 0; }
            }

            internal DnsMessageType MessageType
            {
                get { return (DnsMessageType)m_Flags[m_MessageType]; }
                set { m_Flags[m_MessageType] = (int)value; }
            }

            internal DnsResponseCode ResponseCode
            {
                get { return (DnsResponseCode)m_Flags[m_ResponseCode]; }
            }

            internal int Reserved
            {
                get { return m_Flags[m_Reserved]; }
                set { m_Flags[m_Reserved] = value; }
            }

            internal bool AuthoritativeAnswer
            {
                get { return m_Flags[m_AuthoritativeAnswer] == 1; }
            }

            internal ushort ANCount
            {
                get { return m_items[3]; }
                set { m_items[3] = value; }
            }

            internal ushort QDCount
            {
                get { return m_items[2]; }
                set { m_items[2] = value; }
            }

            internal bool Truncation
            {
                get { return m_Flags[m_Truncation] == 1; }
                set { m_Flags[m_Truncation] = (value) ? 1 : 0; }
            }

            internal ushort NSCount
            {
                get { return m_items[4]; }
                set { m_items[4] = value; }
            }

            internal bool RecursionAvailable
            {
                get { return m_Flags[m_RecursionAvailable] == 1; }
                set { m_Flags[m_RecursionAvailable] = (value) ? 1 : 0; }
            }

            internal ushort ARCount
            {
                get { return m_items[5]; }
                set { m_items[5] = value; }
            }
            #endregion

            #region Fields

            static readonly BitVector32.Section m_ResponseCode = BitVector32.CreateSection(0xf);
            static readonly BitVector32.Section m_Reserved = BitVector32.CreateSection(0x7, m_ResponseCode);
            static readonly BitVector32.Section m_RecursionAvailable = BitVector32.CreateSection(0x1, m_Reserved);
            static readonly BitVector32.Section m_RecursionDesired = BitVector32.CreateSection(0x1, m_RecursionAvailable);
            static readonly BitVector32.Section m_Truncation = BitVector32.CreateSection(0x1, m_RecursionDesired);
            static readonly BitVector32.Section m_AuthoritativeAnswer = BitVector32.CreateSection(0x1, m_Truncation);
            static readonly BitVector32.Section m_OptionCode = BitVector32.CreateSection(0xf, m_AuthoritativeAnswer);
            static readonly BitVector32.Section m_MessageType = BitVector32.CreateSection(0x1, m_OptionCode);

            private BitVector32 m_Flags;
            private readonly ushort[] m_items = new ushort[0x6];
            #endregion
        }

        #endregion Message Header

        #region Public properties

        /// <summary>
        /// Section A of a DNS response.
        /// </summary>
        public DnsResourceRecordCollection AdditionalRecords
        {
            get
            {
                return m_AdditionalRecords;
            }
        }

        /// <summary>
        /// Return true if a DNS response has (section A) additional records.
        /// </summary>
        public bool HasAdditionalRecords
        {
            get { return m_header.ARCount > 0; }
        }

        /// <summary>
        /// Section B (Answer section) of a DNS response.
        /// </summary>
        public DnsResourceRecordCollection Answers
        {
            get
            {
                return m_Answers;
            }
        }

        /// <summary>
        /// Returns true if a DNS response has (section B) answers.
        /// </summary>
        public bool HasAnswers
        {
            get { return m_header.ANCount > 0; }
        }

        /// <summary>
        /// Is an aluthoritative answer. AA is valid in response packets only.
        /// </summary>
        public bool AuthoritativeAnswer
        {
            get { return m_header.AuthoritativeAnswer; }
        }

        /// <summary>
        /// Gets Section C (Authoritative name servers) of a DNS response.
        /// </summary>
        public DnsResourceRecordCollection Authorities
        {
            get
            {
                return m_Authorities;
            }
        }

        /// <summary>
        /// Gets or sets the flag identifier of the query. A 16-bit identifier is used to identify 
        /// a query message. Any reply to this message returns with the same id.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Int", Justification = "For .NET 1.0 compact framework compatibility.")]
        public int Identifier
        {
            get { return m_header.Identifier; }
            set { m_header.Identifier = (ushort)value; }
        }

        /// <summary>
        /// Gets or sets the message type of the query.
        /// </summary>
        public DnsMessageType MessageType
        {
            get { return m_header.MessageType; }
            set { m_header.MessageType = value; }
        }

        /// <summary>
        /// Gets or sets the name servers count of a DNS query message.
        /// </summary>
        public int NameServersCount
        {
            get { return m_header.NSCount; }
            set { m_header.NSCount = (ushort)value; }
        }

        /// <summary>
        /// Gets or sets the option code of the query.
        /// </summary>
        public DnsOptionCode OptionCode
        {
            get { return m_header.OptionCode; }
            set { m_header.OptionCode = value; }
        }

        /// <summary>
        /// Gets or sets the queries count of a DNS query message.
        /// </summary>
        public int QueriesCount
        {
            get { return m_header.QDCount; }
            set { m_header.QDCount = (ushort)value; }
        }

        /// <summary>
        /// Gets or sets the recursion availability of a DNS query message.
        /// </summary>
        public bool RecursionAvailable
        {
            get { return m_header.RecursionAvailable; }
            set { m_header.RecursionAvailable = value; }
        }

        /// <summary>
        /// Gets or sets the recursion flag of a DNS query message.
        /// </summary>
        public bool RecursionDesired
        {
            get { return m_header.RecursionDesired; }
            set { m_header.RecursionDesired = value; }
        }

        /// <summary>
        /// Gets or sets the reserved bit of a DNS query message.
        /// </summary>
        public int Reserved
        {
            get { return m_header.Reserved; }
            set { m_header.Reserved = value; }
        }
        /// <summary>
        /// Returned only in response messages.
        /// </summary>
        public DnsResponseCode ResponseCode
        {
            get { return m_header.ResponseCode; }
        }

        /// <summary>
        /// Gets or sets the truncation flag of a DNS query message.
        /// </summary>
        public bool Truncation
        {
            get { return m_header.Truncation; }
            set { m_header.Truncation = value; }
        }
        #endregion

        #region Fields

        private MessageHeader m_header;
        private readonly DnsResourceRecordCollection m_Answers;
        private readonly DnsResourceRecordCollection m_Authorities;
        internal Collection<DnsQuestion> m_queries;
        private readonly DnsResourceRecordCollection m_AdditionalRecords;
        private static ushort m_lastIdentifier;
        private static readonly RandomNumberGenerator m_identifierRandom = RandomNumberGenerator.Create();

        #endregion
    }
}
