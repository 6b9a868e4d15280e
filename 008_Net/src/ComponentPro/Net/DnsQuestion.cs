/*
 * Holds one DNS question, a name with a record type and class, and converts it to and from wire
 * format. ReadStruct decodes a question from a message buffer during DnsQueryMessage.Parse.
 * ToBytes appends a question to the stream built by DnsQueryMessage.ToBytes.
 */
using System;
using System.IO;

namespace ComponentPro.Net
{
	/// <summary>
	/// Question section of a DNS request.
	/// </summary>
	internal sealed class DnsQuestion
	{
		#region Constructors

		/// <summary>
		/// The constructors default the type to A and the class to Internet when these are not
		/// given.
		/// </summary>
		public DnsQuestion()
		{
			m_qName = String.Empty;
			m_qType = DnsRecordType.A;
			m_qClass = DnsQueryClass.Internet;
		}

		public DnsQuestion(string qName)
		{
			m_qName = qName;
			m_qType = DnsRecordType.A;
			m_qClass = DnsQueryClass.Internet;
		}

		public DnsQuestion(string qName, DnsRecordType qType)
		{
			m_qName = qName;
			m_qType = qType;
			m_qClass = DnsQueryClass.Internet;
		}

		public DnsQuestion(string qName, DnsRecordType qType, DnsQueryClass qClass)
		{
			m_qName = qName;
			m_qType = qType;
			m_qClass = qClass;
		}

		#endregion

        #region De/Serialization Methods

        internal static DnsQuestion ReadStruct(byte[] buff, ref int readIndex, ref int remaining)
		{
			DnsQuestion dnsQuery = new DnsQuestion();
			// The name reader advances readIndex and remaining past the name, so the reader opened
			// next starts at the type field.
			dnsQuery.m_qName = ByteOrderConstants.ReadDomainName(buff, ref readIndex, ref remaining);
			using
				(BinaryReader	reader	=	new	BinaryReader(	new	MemoryStream(buff, readIndex,	remaining))
				 )
			{
				dnsQuery.m_qType = (DnsRecordType) ByteOrderConstants.UnsignedShortToHostOrder(reader);
				dnsQuery.m_qClass = (DnsQueryClass) ByteOrderConstants.UnsignedShortToHostOrder(reader);
				// The type and class take 2 bytes each, hence the advance by 4.
				readIndex = readIndex + 4;
				remaining = remaining - 4;
			}
			return dnsQuery;
		}

        internal void ToBytes(MemoryStream stream)
		{
			// A null or empty name writes nothing at all, not even the type and class.
			if (!String.IsNullOrEmpty(m_qName))
			{
				BinaryWriter writer = new BinaryWriter(stream);
				foreach (string label in m_qName.Split('.'))
					writer.Write(ByteOrderConstants.StringToIntPrefixedByteBuffer(label));
				writer.Write((byte) 0);
                ByteOrderConstants.UnsignedShortToNetOrder(writer, (ushort)m_qType);
                ByteOrderConstants.UnsignedShortToNetOrder(writer, (ushort)m_qClass);
				writer.Flush();
			}
		}

		#endregion

		#region Fields

		private string m_qName;
		private DnsQueryClass m_qClass;
		private DnsRecordType m_qType;

		#endregion
	}
}
