#region Using Directives

using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Security.Cryptography;

#endregion

namespace ComponentPro.Net
{
	#region DnsQueryMessage
	#region Docs
	/// <summary>
	/// The class that contains the properties and methods of a Dns message.
	/// </summary>
	#endregion
	public class DnsQueryMessage
	{
		#region Fields
		private MessageHeader _header;
		private readonly DnsResourceRecordCollection _answers;
		private readonly DnsResourceRecordCollection _authorities;
		internal Collection<DnsQuestion> _questions;
		private readonly DnsResourceRecordCollection _additionalRecords;
		private static readonly RandomNumberGenerator _idGenerator = RandomNumberGenerator.Create();
		#endregion

		#region Contructors

		internal DnsQueryMessage()
		{
			_questions = new Collection<DnsQuestion>();
			_additionalRecords = new DnsResourceRecordCollection();
			_answers = new DnsResourceRecordCollection();
			_authorities = new DnsResourceRecordCollection();
			_header = CreateHeader();
		}

		/// <summary>
		/// Used for a message that starts with a single prepared question. A null question is
		/// rejected before anything is added.
		/// </summary>
		internal DnsQueryMessage(DnsQuestion question)
			: this()
		{
			if (question == null)
			{
				throw new ArgumentNullException("question");
			}
			_questions.Add(question);
		}

		#region Docs
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsQueryMessage"/> class.
		/// </summary>
		/// <param name="domainName">The domain name.</param>
		/// <param name="queryType">The query type.</param>
		#endregion
		public DnsQueryMessage(string domainName, DnsRecordType queryType)
			: this()
		{
			AddQuery(domainName, queryType, DnsQueryClass.Internet);
		}

		#region Docs
		/// <summary>
		/// Initializes a new instance of the <see cref="DnsQueryMessage"/> class.
		/// </summary>
		/// <param name="domainName">The domain name.</param>
		/// <param name="queryType">The query type.</param>
		/// <param name="queryClass">The query class.</param>
		#endregion
		public DnsQueryMessage(string domainName, DnsRecordType queryType, DnsQueryClass queryClass)
			: this()
		{
			AddQuery(domainName, queryType, queryClass);
		}

		#region Docs
		/// <summary>
		/// Adds a quey to the message.
		/// </summary>
		/// <param name="domainName">The domain name.</param>
		/// <param name="queryType">The query type.</param>
		/// <param name="queryClass">The query class.</param>
		#endregion
		public void AddQuery(string domainName, DnsRecordType queryType, DnsQueryClass queryClass)
		{
			if (domainName == null)
			{
				throw new ArgumentNullException("domainName");
			}

			_questions.Add(new DnsQuestion(domainName, queryType, queryClass));
		}

		#region Docs
		/// <summary>
		/// Adds a quey to the message.
		/// </summary>
		/// <param name="domainName">The domain name.</param>
		/// <param name="queryType">The query type.</param>
		#endregion
		public void AddQuery(string domainName, DnsRecordType queryType)
		{
			if (domainName == null)
			{
				throw new ArgumentNullException("domainName");
			}

			_questions.Add(new DnsQuestion(domainName, queryType, DnsQueryClass.Internet));
		}

		#region Docs
		/// <summary>
		/// Gets whether there are available queries in this message.
		/// </summary>
		#endregion
		public bool HasQueries
		{
			// True only when at least one question was added. Lookup rejects messages where this
			// is false.
			get { return (_questions != null && _questions.Count > 0); }
		}

		#endregion

		#region Methods

		#region Static Methods

		internal static DnsQueryMessage Parse(byte[] buffer, int startIndex, int length)
		{
            // The header parse moves startIndex past the 12 header bytes, so the question loop
            // starts right after them. Each loop runs as many times as the matching count read
            // from the header.
            var ret = new DnsQueryMessage {_header = MessageHeader.ParseHeader(buffer, ref startIndex, ref length) };
            for (int i = 0; i < ret._header.QdCount; i++)
			{
				ret._questions.Add(DnsQuestion.Parse(buffer, ref startIndex, ref length));
			}
			for (int i = 0; i < ret._header.AnCount; i++)
			{
				ret._answers.Add(DnsResourceRecord.Parse(buffer, ref startIndex, ref length));
			}
			for (int i = 0; i < ret._header.NsCount; i++)
			{
				ret._authorities.Add(DnsResourceRecord.Parse(buffer, ref startIndex, ref length));
			}
			for (int i = 0; i < ret._header.ArCount; i++)
			{
				ret._additionalRecords.Add(DnsResourceRecord.Parse(buffer, ref startIndex, ref length));
			}
			return ret;
		}
		#endregion
		#region Packet Methods

		/// <summary>
		/// Built once for the message: RD set, opcode Query, zero answer/authority/additional
		/// counts and a new random ID, which the properties can change before the packet is made.
		/// </summary>
		private MessageHeader CreateHeader()
		{
			return new MessageHeader
				{
					Id = GetIdentifier(),
					QdCount = (ushort)_questions.Count,
					RD = true,
					op = DnsOptionCode.Query,
					NsCount = 0,
					ArCount = 0,
					AnCount = 0
				};
		}

		/// <summary>
		/// A random 16-bit ID lets ReceiveResponse match the reply against the first two bytes of
		/// the request. The shared generator is locked because one static instance serves all
		/// messages. The result is big-endian, for example bytes 0x12,0x34 give 0x1234.
		/// </summary>
		internal static ushort GetIdentifier()
		{
			var bytes = new byte[2];
			lock (_idGenerator)
			{
				_idGenerator.GetBytes(bytes);
			}
			return (ushort)((bytes[0] << 8) | bytes[1]);
		}

		/// <summary>
		/// The packet carries the message's own header, so its ID is the one Identifier returns.
		/// </summary>
		internal byte[] GetPacket()
		{
			using (var mem = new MemoryStream(256))
			{
				_header.QdCount = (ushort)_questions.Count;
				byte[] headerPacket = _header.GetPacket();
				mem.Write(headerPacket, 0, headerPacket.Length);
				for (int i = 0; i < _questions.Count; i++)
				{
					_questions[i].WritePacket(mem);
				}
				// ToArray still returns the contents after the stream is closed.
				mem.Close();
				return mem.ToArray();
			}
		}
		#endregion

		#endregion

		#region Properties

		#region AdditionalRecords

		#region Docs
		/// <summary>
		/// Gets the additional records.
		/// </summary>
		#endregion
		public DnsResourceRecordCollection AdditionalRecords { get { return _additionalRecords; } }

		#region Docs
		/// <summary>
		/// Gets whether there are additional records in this message.
		/// </summary>
		#endregion
		public bool HasAdditionalRecords { get { return _header.ArCount > 0; } }
		#endregion

		#region Answers

		#region Docs
		/// <summary>
		/// Gets the answers for the queries.
		/// </summary>
		#endregion
		public DnsResourceRecordCollection Answers { get { return _answers; } }

		#region Docs
		/// <summary>
		/// Gets whether there are answers in this message.
		/// </summary>
		#endregion
		public bool HasAnswers { get { return _header.AnCount > 0; } }
		#endregion

		#region AuthoritativeAnswer

		#region Docs
		/// <summary>
		/// Gets whether the response is from an authoritative server or not.
		/// </summary>
		#endregion
		public bool AuthoritativeAnswer { get { return _header.AA; } }
		#endregion

		#region Authorities

		#region Docs
		/// <summary>
		/// Gets authoritative resource records.
		/// </summary>
		#endregion
		public DnsResourceRecordCollection Authorities { get { return _authorities; } }
		#endregion

		#region Identifier
		#region Docs
		/// <summary>
		/// Gets or sets the identifier.
		/// </summary>
		/// <value> The identifier.</value>
		#endregion
		public int Identifier
		{
			get { return _header.Id; }
			// Values are truncated to 16 bits, for example 70000 becomes 4464.
			set { _header.Id = (ushort)value; }
		}
		#endregion

		#region MessageType
		#region Docs
		/// <summary>
		/// Gets the message type.
		/// </summary>
		#endregion
		public DnsMessageType MessageType
		{
			get { return _header.MessageType; }
			set { _header.MessageType = value; }
		}
		#endregion

		#region NameServersCount
		#region Docs
		/// <summary>
		/// Gets or sets the message name servers count.
		/// </summary>
		#endregion
		public int NameServersCount
		{
			get { return _header.NsCount; }
			set { _header.NsCount = (ushort)value; }
		}
		#endregion

		#region OptionCode
		#region Docs
		/// <summary>
		/// Gets or sets the OptionCode code.
		/// </summary>
		#endregion
		public DnsOptionCode OptionCode
		{
			get { return _header.op; }
			set { _header.op = value; }
		}
		#endregion

		#region QueriesCount
		#region Docs
		/// <summary>
		/// Gets or sets the number of queries.
		/// </summary>
		/// <value> The queries count.</value>
		#endregion
		public int QueriesCount
		{
			get { return _header.QdCount; }
			set { _header.QdCount = (ushort)value; }
		}
		#endregion

		#region RecursionAvailable
		#region Docs
		/// <summary>
		/// Gets or sets whether recursive query is supported.
		/// </summary>
		#endregion
		public bool RecursionAvailable
		{
			get { return _header.RA; }
			set { _header.RA = value; }
		}
		#endregion

		#region RecursionDesired
		#region Docs
		/// <summary>
		/// Gets or sets whether recursive query support is desired.
		/// </summary>
		#endregion
		public bool RecursionDesired
		{
			get { return _header.RD; }
			set { _header.RD = value; }
		}
		#endregion

		#region Reserved
		#region Docs
		/// <summary>
		/// Reserved blank.
		/// </summary>
		#endregion
		public int Reserved
		{
			get { return _header.Z; }
			set { _header.Z = value; }
		}
		#endregion

		#region ResponseCode
		#region Docs
		/// <summary>
		/// Get the response code.
		/// </summary>
		#endregion
		public DnsResponseCode ResponseCode
		{
			get { return _header.rCode; }
		}
		#endregion

		#region Truncation
		#region Docs
		/// <summary>
		/// Gets or sets whether the message was truncated.
		/// </summary>
		#endregion
		public bool Truncation
		{
			get { return _header.TC; }
			set { _header.TC = value; }
		}
		#endregion
		#endregion

		#region Embeded Types
		private class MessageHeader
		{
			/// <summary>
			/// Reads the fixed header: a 16-bit ID, a 16-bit flags word and four 16-bit counts, all
			/// in network byte order. startIndex and length are advanced by the bytes consumed.
			/// </summary>
			internal static MessageHeader ParseHeader(byte[] buffer, ref int startIndex, ref int length)
			{
				// The reader is opened over the whole buffer, so it reads from offset 0 whatever
				// startIndex says. Callers in this file pass 0.
				using (var reader = new BinaryReader(new MemoryStream(buffer)))
				{
                    var ret = new MessageHeader {Id = ComputerIndependent.ReadNetworkShort(reader) };
                    // The 16-bit flags word goes into the low half of the BitVector32. The section
                    // layout below splits it into fields.
                    ret._bitvector = new BitVector32(ComputerIndependent.ReadNetworkShort(reader));
                    startIndex = startIndex + 4;
					length -= 4;
					// The four counts are read only when more than 8 bytes remain after the ID and
					// flags. Otherwise they stay 0, and Parse reads no questions or records.
					if (length > 8)
					{
						ret.QdCount = ComputerIndependent.ReadNetworkShort(reader);
						ret.AnCount = ComputerIndependent.ReadNetworkShort(reader);
						ret.NsCount = ComputerIndependent.ReadNetworkShort(reader);
						ret.ArCount = ComputerIndependent.ReadNetworkShort(reader);
						startIndex = startIndex + 8;
						length = length - 8;
					}
					return ret;
				}
			}

			/// <summary>
			/// Always 12 bytes: ID, flags and four counts, each written big-endian as two bytes.
			/// </summary>
			internal virtual byte[] GetPacket()
			{
				var packet = new byte[12];
				int index = 0;
				ComputerIndependent.EncodeNetworkShort(packet, ref index, Id);
				// Only the low 16 bits carry flags, so the cast to ushort keeps every defined
				// field.
				ComputerIndependent.EncodeNetworkShort(packet, ref index, (ushort)_bitvector.Data);
				ComputerIndependent.EncodeNetworkShort(packet, ref index, QdCount);
				ComputerIndependent.EncodeNetworkShort(packet, ref index, AnCount);
				ComputerIndependent.EncodeNetworkShort(packet, ref index, NsCount);
				ComputerIndependent.EncodeNetworkShort(packet, ref index, ArCount);
				return packet;
			}

			internal ushort Id
			{
				// Slot 0 holds the ID and slots 2 to 5 hold the counts. Slot 1 is never used,
				// because the flags live in _bitvector.
				get { return _header[0]; }
				set { _header[0] = value; }
			}

			internal DnsOptionCode op
			{
				get { return (DnsOptionCode)_bitvector[_opSec]; }
				set { _bitvector[_opSec] = (int)value; }
			}
			internal bool RD
			{
				get { return _bitvector[_askRec] == 1; }
				set { _bitvector[_askRec] = value ? 1 : 0; }
			}
			internal DnsMessageType MessageType
			{
				get { return (DnsMessageType)_bitvector[_msgSec]; }
				set { _bitvector[_msgSec] = (int)value; }
			}
			internal DnsResponseCode rCode
			{
				get { return (DnsResponseCode)_bitvector[_rcodeSec]; }
			}
			internal int Z
			{
				get { return _bitvector[_ZSec]; }
				set { _bitvector[_ZSec] = value; }
			}
			internal bool AA
			{
				get { return _bitvector[_authAnsBits] == 1; }
			}
			internal ushort AnCount
			{
				get { return _header[3]; }
				set { _header[3] = value; }
			}
			internal ushort QdCount
			{
				get { return _header[2]; }
				set { _header[2] = value; }
			}
			internal bool TC
			{
				get { return _bitvector[_truncationBits] == 1; }
				set { _bitvector[_truncationBits] = value ? 1 : 0; }
			}
			internal ushort NsCount
			{
				get { return _header[4]; }
				set { _header[4] = value; }
			}
			internal bool RA
			{
				get { return _bitvector[_recAvailableBits] == 1; }
				set { _bitvector[_recAvailableBits] = value ? 1 : 0; }
			}
			internal ushort ArCount
			{
				get { return _header[5]; }
				set { _header[5] = value; }
			}

			/// <summary>
			/// Six 16-bit words, matching the six words of the wire header.
			/// </summary>
			private readonly ushort[] _header = new ushort[6];
			private BitVector32 _bitvector;

			/// <summary>
			/// Sections are laid out from the least significant bit upward: rcode takes 4 bits (a
			/// max of 15 needs 4 bits), Z takes 3, then RA, RD, TC and AA take 1 bit each, opcode
			/// takes 4 and the message-type bit takes 1. That makes 16 bits in total, and the order
			/// must not change or the flags word will be misread.
			/// </summary>
			private static readonly BitVector32.Section _rcodeSec = BitVector32.CreateSection(15);
			private static readonly BitVector32.Section _ZSec = BitVector32.CreateSection(7, _rcodeSec);
			private static readonly BitVector32.Section _recAvailableBits = BitVector32.CreateSection(1, _ZSec);
			private static readonly BitVector32.Section _askRec = BitVector32.CreateSection(1, _recAvailableBits);
			private static readonly BitVector32.Section _truncationBits = BitVector32.CreateSection(1, _askRec);
			private static readonly BitVector32.Section _authAnsBits = BitVector32.CreateSection(1, _truncationBits);
			private static readonly BitVector32.Section _opSec = BitVector32.CreateSection(15, _authAnsBits);
			private static readonly BitVector32.Section _msgSec = BitVector32.CreateSection(1, _opSec);

		}
		#endregion
	}
	#endregion
}
