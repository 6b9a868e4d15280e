using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// The DNS Query Message.
    /// </summary>
    public class DnsQueryMessage
    {
        private Hdr header; // Header
        private readonly DnsResourceRecordCollection answers; // Answer ResourceRecords
        private readonly DnsResourceRecordCollection authorities; // Authority ResourceRecords
        internal Collection<Question> queries; // Queries
        private readonly DnsResourceRecordCollection additionalRecords; // Additional ResourceRecords
        private static ushort lastIdentifier; // Last query id

        internal DnsQueryMessage()
        {
            queries = new Collection<Question>();
            additionalRecords = new DnsResourceRecordCollection();
            answers = new DnsResourceRecordCollection();
            authorities = new DnsResourceRecordCollection();
            header = CreateHeader();
        }

        internal DnsQueryMessage(Question question)
            : this()
        {
            if (question == null) { throw new ArgumentNullException("question"); }

            queries.Add(question);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsQueryMessage"/> class.
        /// </summary>
        /// <param name="domainName">Name of the domain.</param>
        /// <param name="queryType"><see cref="DnsRecordType"/></param>
        public DnsQueryMessage(string domainName, DnsRecordType queryType)
            : this()
        {
            AddQuery(domainName, queryType, DnsQueryClass.Internet);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsQueryMessage"/> class.
        /// </summary>
        /// <param name="domainName">Name of the domain.</param>
        /// <param name="queryType"><see cref="DnsRecordType"/></param>
        /// <param name="queryClass"><see cref="DnsQueryClass"/></param>
		public DnsQueryMessage(string domainName, DnsRecordType queryType, DnsQueryClass queryClass)
            : this()
        {
            AddQuery(domainName, queryType, queryClass);
        }

        /// <summary>
        /// Appends a new query.
        /// </summary>
        /// <param name="domainName">Name of the domain.</param>
        /// <param name="queryType"><see cref="DnsRecordType"/></param>
        /// <param name="queryClass"><see cref="DnsQueryClass"/></param>
        public void AddQuery(string domainName, DnsRecordType queryType, DnsQueryClass queryClass)
        {
            if (domainName == null) { throw new ArgumentNullException("domainName"); }

            queries.Add(new Question(domainName, queryType, queryClass));
        }

        /// <summary>
        /// Appends a new query.
        /// </summary>
        /// <param name="domainName">Name of the domain.</param>
        /// <param name="queryType"><see cref="DnsRecordType"/></param>
        public void AddQuery(string domainName, DnsRecordType queryType)
        {
            if (domainName == null) { throw new ArgumentNullException("domainName"); }

            queries.Add(new Question(domainName, queryType, DnsQueryClass.Internet));
        }

        /// <summary>
        /// Gets the flag that indicates whether the instance has queries.
        /// </summary>
        public bool HasQueries
        {
            get
            {
                return queries != null && queries.Count > 0;
            }
        }

        internal static DnsQueryMessage Parse(byte[] data, int startIndex, int len)
        {
            DnsQueryMessage dns = new DnsQueryMessage();

            dns.header = Hdr.Parse(data, ref startIndex, ref len);

            for (int i = 0; i < dns.header.get_QueriesCount(); i++)
            {
                dns.queries.Add(Question.Parse(data, ref startIndex, ref len));
            }

            for (int i = 0; i < dns.header.get_AnswerResourceRecordCount(); i++)
            {
                dns.answers.AddRecord(Record.GetStandardResourceRecord(data, ref startIndex, ref len));
            }

            for (int i = 0; i < dns.header.get_AuthorityResourceRecordsCount(); i++)
            {
                dns.authorities.AddRecord(Record.GetStandardResourceRecord(data, ref startIndex, ref len));
            }

            for (int i = 0; i < dns.header.get_AdditionalResourceRecordsCount(); i++)
            {
                dns.additionalRecords.AddRecord(Record.GetStandardResourceRecord(data, ref startIndex, ref len));
            }

            return dns;
        }

        private Hdr CreateHeader()
        {
            Hdr hdr = new Hdr();

            hdr.set_Identifier(NextIdentifier());
            hdr.set_QueriesCount((UInt16)queries.Count);
            hdr.set_RecursionDesired(true);
            hdr.set_OptionCode(DnsOptionCode.Query);
            hdr.set_AuthorityResourceRecordsCount(0);
            hdr.set_AdditionalResourceRecordsCount(0);
            hdr.set_AnswerResourceRecordCount(0);

            return hdr;
        }

        internal static UInt16 NextIdentifier()
        {
            lastIdentifier++;

            if (lastIdentifier > 65535)
            {
                int num = 100;

                lastIdentifier = (UInt16)num;

                return (UInt16)num;
            }

            return lastIdentifier;
        }

        // This method creates a dns query request that would be send to dns server.
        internal byte[] ToBytes()
        {
            using (MemoryStream memoryStream = new MemoryStream(0x100))
            {
                header.set_QueriesCount((UInt16)queries.Count);
                byte[] array = header.ToBytes();

                memoryStream.Write(array, 0, array.Length);

                for (int i = 0; i < queries.Count; i++)
                {
                    queries[i].WriteTo(memoryStream);
                }

                memoryStream.Close();

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Gets a collection of the additional resource records.
        /// </summary>
        public DnsResourceRecordCollection AdditionalRecords
        {
            get
            {
                return additionalRecords;
            }
        }

        /// <summary>
        /// Gets the flag that indicates whether the dns query message has additional
        /// records.
        /// </summary>
        public bool HasAdditionalRecords
        {
            get
            {
                return header.get_AdditionalResourceRecordsCount() > 0;
            }
        }

        /// <summary>
        /// Gets a collection of the answers.
        /// </summary>
        public DnsResourceRecordCollection Answers
        {
            get
            {
                return answers;
            }
        }

        /// <summary>
        /// Gets the flag that indicates whether the dns query message has answers.
        /// </summary>
        public bool HasAnswers
        {
            get
            {
                return header.get_AnswerResourceRecordCount() > 0;
            }
        }

        /// <summary>
        /// Gets the flag that indicates whether the dns query message is authoritative answer.
        /// </summary>
        public bool AuthoritativeAnswer
        {
            get
            {
                return header.get_AuthoritativeAnswer();
            }
        }

        /// <summary>
        /// Gets a collection of the authorities.
        /// </summary>
        public DnsResourceRecordCollection Authorities
        {
            get
            {
                return authorities;
            }
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        public int Identifier
        {
            get
            {
                return (int)header.get_Identifier();
            }
            set
            {
                header.set_Identifier((UInt16)value);
            }
        }

        /// <summary>
		/// Gets or sets the message type.
		/// </summary>
        public DnsMessageType MessageType
        {
            get
            {
                return header.get_MessageType();
            }

            set
            {
                header.set_MessageType(value);
            }
        }

        /// <summary>
        /// Gets or sets the number of the name servers.
        /// </summary>
        public int NameServersCount
        {
            get
            {
                return (int)header.get_AuthorityResourceRecordsCount();
            }

            set
            {
                header.set_AuthorityResourceRecordsCount((ushort)value);
            }
        }

        /// <summary>
        /// Gets or sets the option code.
        /// </summary>
        public DnsOptionCode OptionCode
        {
            get
            {
                return header.get_OptionCode();
            }

            set
            {
                header.set_OptionCode(value);
            }
        }

        /// <summary>
        /// Gets or sets the number of the queries.
        /// </summary>
        public int QueriesCount
        {
            get
            {
                return (int)header.get_QueriesCount();
            }

            set
            {
                header.set_QueriesCount((ushort)value);
            }
        }

        /// <summary>
        /// Gets or sets the flag that indicates whether it is recursion available.
        /// </summary>
        public bool RecursionAvailable
        {
            get
            {
                return header.get_RecursionAvailable();
            }

            set
            {
                header.set_RecursionAvailable(value);
            }
        }

        /// <summary>
        /// Gets or sets the flag that indicates whether it is recursion desired.
        /// </summary>
        public bool RecursionDesired
        {
            get
            {
                return header.get_RecursionDesired();
            }

            set
            {
                header.set_RecursionDesired(value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the reserved bit.
        /// </summary>
        public int Reserved
        {
            get
            {
                return header.get_Reserved();
            }

            set
            {
                header.set_Reserved(value);
            }
        }

        /// <summary>
        /// Gets the response code of the DNS message.
        /// </summary>
        public DnsResponseCode ResponseCode
        {
            get
            {
                return header.get_ResponseCode();
            }
        }

        /// <summary>
        /// Gets or sets the flag that indicates whether the DNS message is truncated.
        /// </summary>
        public bool Truncation
        {
            get
            {
                return header.get_Truncation();
            }

            set
            {
                header.set_Truncation(value);
            }
        }

        /// Header information's object
        private class Hdr
        {
            // The whole header value as BitVector32.
            private BitVector32 flags;

            // Identifier and record counts.
            private readonly ushort[] values = new ushort[6];

            private static readonly BitVector32.Section responseCodeSection = BitVector32.CreateSection(0xF);

            private static readonly BitVector32.Section reservedSection = BitVector32.CreateSection(0x7, responseCodeSection);

            private static readonly BitVector32.Section recursionAvailableSection = BitVector32.CreateSection(0x1, reservedSection);

            private static readonly BitVector32.Section recursionDesiredSection = BitVector32.CreateSection(0x1, recursionAvailableSection);

            private static readonly BitVector32.Section truncationSection = BitVector32.CreateSection(0x1, recursionDesiredSection);

            private static readonly BitVector32.Section authoritativeAnswerSection = BitVector32.CreateSection(0x1, truncationSection);

            private static readonly BitVector32.Section optionCodeSection = BitVector32.CreateSection(0xF, authoritativeAnswerSection);

            private static readonly BitVector32.Section messageTypeSection = BitVector32.CreateSection(0x1, optionCodeSection);

            internal static Hdr Parse(byte[] data, ref int startIndex, ref int length)
            {
                using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(data)))
                {
                    Hdr hdr = new Hdr();

                    hdr.set_Identifier(DnsDataHelper.ReadUInt16(binaryReader));
                 
                    hdr.flags = new BitVector32(DnsDataHelper.ReadUInt16(binaryReader));

                    startIndex += 4;
                    length -= 4;

                    if (length > 8)
                    {
                        hdr.set_QueriesCount(DnsDataHelper.ReadUInt16(binaryReader));
                        hdr.set_AnswerResourceRecordCount(DnsDataHelper.ReadUInt16(binaryReader));
                        hdr.set_AuthorityResourceRecordsCount(DnsDataHelper.ReadUInt16(binaryReader));
                        hdr.set_AdditionalResourceRecordsCount(DnsDataHelper.ReadUInt16(binaryReader));

                        startIndex += 8;
                        length -= 8;
                    }

                    return hdr;
                }
            }

            internal virtual byte[] ToBytes()
            {
                byte[] array = new byte[12];
                int offset = 0;

                DnsDataHelper.WriteUInt16(array, ref offset, get_Identifier());
                DnsDataHelper.WriteUInt16(array, ref offset, (ushort)flags.Data);
                DnsDataHelper.WriteUInt16(array, ref offset, get_QueriesCount());
                DnsDataHelper.WriteUInt16(array, ref offset, get_AnswerResourceRecordCount());
                DnsDataHelper.WriteUInt16(array, ref offset, get_AuthorityResourceRecordsCount());
                DnsDataHelper.WriteUInt16(array, ref offset, get_AdditionalResourceRecordsCount());

                return array;
            }

            /// <summary>
            /// Gets the identifier of the message.
            /// </summary>
            internal ushort get_Identifier()
            {
                return values[0];
            }

            /// <summary>
            /// Sets the identifier of the message.
            /// </summary>
            /// <param name="value">Identifier</param>
            internal void set_Identifier(ushort value)
            { 
                values[0] = value;
            }

            /// <summary>
            /// Gets the <see cref="DnsOptionCode"/> of the operation.
            /// </summary>
            internal DnsOptionCode get_OptionCode()
            {
                return (DnsOptionCode)flags[optionCodeSection];
            }

            /// <summary>
            /// Sets the <see cref="DnsOptionCode"/> of the operation.
            /// </summary>
            /// <param name="value"><see cref="DnsOptionCode"/></param>
            internal void set_OptionCode(DnsOptionCode value)
            {
                flags[optionCodeSection] = (int)value;
            }
            
            /// <summary>
            /// Gets the flag that indicates whether recursion is desired.
            /// </summary>
            internal bool get_RecursionDesired()
            {
                return flags[recursionDesiredSection] == 1;
            }

            /// <summary>
            /// Sets the flag that indicates whether recursion is desired.
            /// </summary>
            /// <param name="value">True or False.</param>
            internal void set_RecursionDesired(bool value)
            {
                flags[recursionDesiredSection] = value ? 1 : 0;
            }

            /// <summary>
            /// Gets the <see cref="DnsMessageType"/> of the message.
            /// </summary>
            internal DnsMessageType get_MessageType()
            {
                return (DnsMessageType)flags[messageTypeSection];
            }

            /// <summary>
            /// Sets the <see cref="DnsMessageType"/> of the message.
            /// </summary>
            /// <param name="value">1, 0</param>
            internal void set_MessageType(DnsMessageType value)
            {
                flags[messageTypeSection] = (int)value;
            }

            /// <summary>
            /// Gets the <see cref="DnsResponseCode"/> of the message.
            /// </summary>
            internal DnsResponseCode get_ResponseCode()
            {
                return (DnsResponseCode)flags[responseCodeSection];
            }
            
            /// <summary>
            /// Gets the reserved bits of the message.
            /// </summary>
            internal int get_Reserved()
            {
                return flags[reservedSection];
            }

            /// <summary>
            /// Sets the reserved bits of the message.
            /// </summary>
            /// <param name="value">The reserved bits.</param>
            internal void set_Reserved(int value)
            {
                flags[reservedSection] = value;
            }
            
            /// <summary>
            /// Gets the flag that indicates whether the message is authoritative answer.
            /// </summary>
            internal bool get_AuthoritativeAnswer()
            {
                return flags[authoritativeAnswerSection] == 1;
            }

            /// <summary>
            /// Gets the number of the answers.
            /// </summary>
            internal ushort get_AnswerResourceRecordCount()
            {
                return values[3];
            }

            /// <summary>
            /// Sets the number of the answers.
            /// </summary>
            /// <param name="value">answersCount</param>
            internal void set_AnswerResourceRecordCount(ushort value)
            {
                values[3] = value;
            }

            /// <summary>
            /// Gets the number of the queries.
            /// </summary>
            internal ushort get_QueriesCount()
            {
                return values[2];
            }

            /// <summary>
            /// Sets the number of the queries.
            /// </summary>
            /// <param name="value">queriesCount</param>
            internal void set_QueriesCount(ushort value)
            {
                values[2] = value;
            }

            /// <summary>
            /// Gets the flag that indicates whether message is truncated.
            /// </summary>
            internal bool get_Truncation()
            {
                return flags[truncationSection] == 1;
            }

            /// <summary>
            /// Sets the flag that indicates whether message is truncated.
            /// </summary>
            /// <param name="value">True or False</param>
            internal void set_Truncation(bool value)
            {
                flags[truncationSection] = value ? 1 : 0;
            }

            /// <summary>
            /// Gets the count of the resource records.
            /// </summary>
            internal ushort get_AuthorityResourceRecordsCount()
            {
                return values[4];
            }

            /// <summary>
            /// Sets the count of the resource records.
            /// </summary>
            /// <param name="value">The count of the resource records.</param>
            internal void set_AuthorityResourceRecordsCount(ushort value)
            {
                values[4] = value;
            }

            /// <summary>
            /// Gets the flag that indicates whether recursion is available.
            /// </summary>
            internal bool get_RecursionAvailable()
            {
                return flags[recursionAvailableSection] == 1;
            }

            /// <summary>
            /// Sets the flag that indicates whether recursion is available.
            /// </summary>
            /// <param name="value">True or False.</param>
            internal void set_RecursionAvailable(bool value)
            {
                flags[recursionAvailableSection] = value ? 1 : 0;
            }

            /// <summary>
            /// Gets total additional resource records count.
            /// </summary>
            internal ushort get_AdditionalResourceRecordsCount()
            {
                return values[5];
            }

            /// <summary>
            /// Sets total additional resource records count.
            /// </summary>
            /// <param name="value">Count of the additional resource records.</param>
            internal void set_AdditionalResourceRecordsCount(ushort value)
            {
                values[5] = value;
            }
        }
    }
}
