/*
 * Models a DNS message in both directions: it builds a query from questions and serializes it, or
 * it parses received bytes into a header, questions and three record collections. Parse drives the
 * nested Header, question and record parsers in wire order, passing offset and size by reference
 * so each parser starts where the previous one stopped. ToArray writes only a header and the
 * questions, and it builds that header afresh through CreateHeader rather than using _header,
 * which the properties read and write. The nested Header keeps the flag word in a BitVector32 and
 * the id and section counts in an array.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;

namespace ComponentPro.Net.Dns
{
	/// <summary>
	/// Represents a DNS message made of a header, questions and resource records.
	/// </summary>
	internal class DnsMessage
	{
		/// <summary>
		/// Filled by Parse and left at defaults on a new query. The Has* properties and the
		/// accessors below read it, so on a query they show defaults, not the questions added.
		/// </summary>
		private Header _header;
		private readonly DnsRecordCollection _answerRecords;
		private readonly DnsRecordCollection _authorityRecords;
		internal Collection<DnsQuestion> Questions;
		private readonly DnsRecordCollection _additionalRecords;
		/// <summary>
		/// Shared by all instances. NextId increments it, and as a ushort it wraps from 65535 to 0
		/// in an unchecked context.
		/// </summary>
		private static ushort _lastId;

		internal DnsMessage()
		{
			Questions = new Collection<DnsQuestion>();
			_additionalRecords = new DnsRecordCollection();
			_answerRecords = new DnsRecordCollection();
			_authorityRecords = new DnsRecordCollection();
			_header = new Header();
		}

		internal DnsMessage(DnsQuestion question) : this()
		{
			// Rejecting null here means ToArray never meets a null question.
			if (question == null)
				throw new ArgumentNullException("question");
			Questions.Add(question);
		}

		public DnsMessage(string domainName, DnsRecordType recordType) : this()
		{
			AddQuestion(domainName, recordType, DnsClass.Internet);
		}

		public DnsMessage(string domainName, DnsRecordType recordType, DnsClass queryClass) : this()
		{
			AddQuestion(domainName, recordType, queryClass);
		}

		public void AddQuestion(string domainName, DnsRecordType recordType, DnsClass queryClass)
		{
			if (domainName == null)
				throw new ArgumentNullException("domainName");
			Questions.Add(new DnsQuestion(domainName, recordType, queryClass));
		}

		public void AddQuestion(string domainName, DnsRecordType recordType)
		{
			if (domainName == null)
				throw new ArgumentNullException("domainName");
			Questions.Add(new DnsQuestion(domainName, recordType, DnsClass.Internet));
		}

		public bool HasQuestions
		{
			get { return Questions != null && Questions.Count > 0; }
		}

		/// <summary>
		/// Parses an array of bytes into a DNS message.
		/// </summary>
		internal static DnsMessage Parse(byte[] message, int offset, int size)
		{
			// The sections must be read in this order, because each parser continues at the offset
			// left by the one before it.
			DnsMessage dnsMessage = new DnsMessage();
			// Get Header info
			dnsMessage._header = Header.Parse(message, ref offset, ref size);

			// Each loop runs exactly as many times as the parsed header count says; a count of 0
			// leaves that collection empty.
			for (int i = 0; i < dnsMessage._header.QuestionCount; i++)
			{
				dnsMessage.Questions.Add(DnsQuestion.Parse(message, ref offset, ref size));
			}
			for (int i = 0; i < dnsMessage._header.AnswerRecordCount; i++)
			{
				dnsMessage._answerRecords.AddInternal(DnsRecordHelper.CreateRecord(message, ref offset, ref size));
			}
			for (int i = 0; i < dnsMessage._header.AuthorityRecordCount; i++)
			{
				dnsMessage._authorityRecords.AddInternal(DnsRecordHelper.CreateRecord(message, ref offset, ref size));
			}
			for (int i = 0; i < dnsMessage._header.AdditionalRecordCount; i++)
			{
				dnsMessage._additionalRecords.AddInternal(DnsRecordHelper.CreateRecord(message, ref offset, ref size));
			}
			return dnsMessage;
		}

		private Header CreateHeader()
		{
			// Only the id, question count, recursion-desired bit and opcode carry information. The
			// three record counts are written as zero because ToArray writes no records.
			return new Header
			{
				Id = NextId(),
				QuestionCount = (ushort)Questions.Count,
				RecursionDesired = true,
				OpCode = DnsOpcode.Query,
				AuthorityRecordCount = 0,
				AdditionalRecordCount = 0,
				AnswerRecordCount = 0
			};
		}

		internal static ushort NextId()
		{
			// Every call gives a new id, so two ToArray calls on the same message produce
			// different ids, for example 41 and then 42.
			_lastId++;
			return _lastId;
		}

		/// <summary>
		/// Writes the header and the questions of the message into an array of bytes.
		/// </summary>
		internal byte[] ToArray()
		{
			byte[] result;
			using (MemoryStream stream = new MemoryStream(256))
			{
				// The header comes from CreateHeader, not from _header, so values set through Id,
				// RecursionDesired and the other setters are not written.
				byte[] header = CreateHeader().ToArray();
				stream.Write(header, 0, header.Length);
				foreach (DnsQuestion question in Questions)
				{
					question.WriteTo(stream);
				}
				// MemoryStream.ToArray still returns the contents after Close.
				stream.Close();
				result = stream.ToArray();
			}
			return result;
		}

		public DnsRecordCollection AdditionalRecords
		{
			get { return _additionalRecords; }
		}

		public bool HasAdditionalRecords
		{
			// Reads the count declared in the parsed header, not the size of the collection.
			get { return _header.AdditionalRecordCount > 0; }
		}

		public DnsRecordCollection AnswerRecords
		{
			get { return _answerRecords; }
		}

		public bool HasRecord
		{
			// True only when the parsed header declares at least one answer; DnsQueryPacket uses
			// this to decide whether a query succeeded.
			get { return _header.AnswerRecordCount > 0; }
		}

		public bool IsAuthoritativeAnswer
		{
			get { return _header.IsAuthoritativeAnswer; }
		}

		public DnsRecordCollection AuthorityRecords
		{
			get { return _authorityRecords; }
		}

		public int Id
		{
			get { return _header.Id; }
			// The cast keeps only the low 16 bits, so 65537 becomes 1.
			set { _header.Id = (ushort)value; }
		}

		public DnsMessageType MessageType
		{
			get { return _header.MessageType; }
			set { _header.MessageType = value; }
		}

		public int AuthorityRecordCount
		{
			get { return _header.AuthorityRecordCount; }
			set { _header.AuthorityRecordCount = (ushort)value; }
		}

		public DnsOpcode OpCode
		{
			get { return _header.OpCode; }
			set { _header.OpCode = value; }
		}

		public int QuestionCount
		{
			get { return _header.QuestionCount; }
			set { _header.QuestionCount = (ushort)value; }
		}

		public bool RecursionAvailable
		{
			get { return _header.RecursionAvailable; }
			set { _header.RecursionAvailable = value; }
		}

		public bool RecursionDesired
		{
			get { return _header.RecursionDesired; }
			set { _header.RecursionDesired = value; }
		}

		public int Reserved
		{
			get { return _header.Reserved; }
			set { _header.Reserved = value; }
		}

		public DnsResponseCode ResponseCode
		{
			get { return _header.ResponseCode; }
		}

		public bool IsTruncated
		{
			get { return _header.IsTruncated; }
			set { _header.IsTruncated = value; }
		}

		/// <summary>
		/// The 12 byte header of a DNS message.
		/// </summary>
		private class Header
		{
			private BitVector32 _flags;

			/// <summary>
			/// Reads the 2-byte id and the 2-byte flag word. It then reads the four 2-byte counts
			/// only if more than 8 bytes remain; otherwise the counts stay 0. Example: with a
			/// 20-byte message, size is 16 after the first step, so the counts are read and offset
			/// ends up 12 bytes further on.
			/// </summary>
			internal static Header Parse(byte[] message, ref int offset, ref int size)
			{
				using (BinaryReader reader = new BinaryReader(new MemoryStream(message)))
				{
					Header header = new Header();
					header.Id = WireFormat.ReadUInt16(reader);
					header._flags = new BitVector32(WireFormat.ReadUInt16(reader));
					offset += 4;
					size -= 4;
					if (size > 8)
					{
						header.QuestionCount = WireFormat.ReadUInt16(reader);
						header.AnswerRecordCount = WireFormat.ReadUInt16(reader);
						header.AuthorityRecordCount = WireFormat.ReadUInt16(reader);
						header.AdditionalRecordCount = WireFormat.ReadUInt16(reader);
						offset += 8;
						size -= 8;
					}
					return header;
				}
			}

			internal virtual byte[] ToArray()
			{
				// Writes the six 16-bit fields big-endian in wire order, 12 bytes in all: id,
				// flags, then the question, answer, authority and additional counts.
				byte[] buffer = new byte[12];
				int position = 0;
				WireFormat.WriteUInt16(buffer, ref position, Id);
				WireFormat.WriteUInt16(buffer, ref position, (ushort)_flags.Data);
				WireFormat.WriteUInt16(buffer, ref position, QuestionCount);
				WireFormat.WriteUInt16(buffer, ref position, AnswerRecordCount);
				WireFormat.WriteUInt16(buffer, ref position, AuthorityRecordCount);
				WireFormat.WriteUInt16(buffer, ref position, AdditionalRecordCount);
				return buffer;
			}

			internal ushort Id
			{
				get { return _counts[0]; }
				set { _counts[0] = value; }
			}

			internal DnsOpcode OpCode
			{
				get { return (DnsOpcode)_flags[OpCodeSection]; }
				set { _flags[OpCodeSection] = (int)value; }
			}

			internal bool RecursionDesired
			{
				get { return _flags[RecursionDesiredSection] == 1; }
				set { _flags[RecursionDesiredSection] = value ? 1 : 0; }
			}

			internal DnsMessageType MessageType
			{
				get { return (DnsMessageType)_flags[MessageTypeSection]; }
				set { _flags[MessageTypeSection] = (int)value; }
			}

			internal DnsResponseCode ResponseCode
			{
				get { return (DnsResponseCode)_flags[ResponseCodeSection]; }
			}

			internal int Reserved
			{
				get { return _flags[ReservedSection]; }
				set { _flags[ReservedSection] = value; }
			}

			internal bool IsAuthoritativeAnswer
			{
				get { return _flags[AuthoritativeAnswerSection] == 1; }
			}

			internal ushort AnswerRecordCount
			{
				get { return _counts[3]; }
				set { _counts[3] = value; }
			}

			internal ushort QuestionCount
			{
				get { return _counts[2]; }
				set { _counts[2] = value; }
			}

			internal bool IsTruncated
			{
				get { return _flags[TruncatedSection] == 1; }
				set { _flags[TruncatedSection] = value ? 1 : 0; }
			}

			internal ushort AuthorityRecordCount
			{
				get { return _counts[4]; }
				set { _counts[4] = value; }
			}

			internal bool RecursionAvailable
			{
				get { return _flags[RecursionAvailableSection] == 1; }
				set { _flags[RecursionAvailableSection] = value ? 1 : 0; }
			}

			internal ushort AdditionalRecordCount
			{
				get { return _counts[5]; }
				set { _counts[5] = value; }
			}

			/// <summary>
			/// Index 0 holds the id and indexes 2 to 5 hold the four section counts; the properties
			/// above map to these slots.
			/// </summary>
			private readonly ushort[] _counts = new ushort[6];

			/// <summary>
			/// Each section takes just enough bits for its maximum and follows the previous one
			/// upward from the lowest bit. This gives the DNS flag layout: response code in bits
			/// 0–3, reserved in 4–6, RA in 7, RD in 8, TC in 9, AA in 10, opcode in 11–14 and the
			/// query/response bit in 15. Setting only RecursionDesired makes Data equal 0x0100.
			/// </summary>
			private static readonly BitVector32.Section ResponseCodeSection = BitVector32.CreateSection(15);
			private static readonly BitVector32.Section ReservedSection = BitVector32.CreateSection(7, ResponseCodeSection);
			private static readonly BitVector32.Section RecursionAvailableSection = BitVector32.CreateSection(1, ReservedSection);
			private static readonly BitVector32.Section RecursionDesiredSection = BitVector32.CreateSection(1, RecursionAvailableSection);
			private static readonly BitVector32.Section TruncatedSection = BitVector32.CreateSection(1, RecursionDesiredSection);
			private static readonly BitVector32.Section AuthoritativeAnswerSection = BitVector32.CreateSection(1, TruncatedSection);
			private static readonly BitVector32.Section OpCodeSection = BitVector32.CreateSection(15, AuthoritativeAnswerSection);
			private static readonly BitVector32.Section MessageTypeSection = BitVector32.CreateSection(1, OpCodeSection);
		}
	}
}
