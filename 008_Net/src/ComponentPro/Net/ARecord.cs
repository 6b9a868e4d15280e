/*
 * Turns the 4-byte RDATA of an A record into an IPv4 address. DnsRecord.ReadRecordBase reads the
 * common fields and the raw data, and the cursors are rewound to decode the RDATA. The values
 * saved after ReadRecordBase are then restored, so parsing continues at the next record.
 */
using System;
using System.Net;
using System.IO;
using System.Globalization;

namespace ComponentPro.Net
{
    /// <summary>
    /// Implements DNS A record. 
    /// The description for the A record can be found in RFC (Requests for Comments) no. 
    /// RFC1035 at
    /// http://www.ims.uni-stuttgart.de/rfc/rfc1035bytes
    /// </summary>
    public class ARecord : IDnsResourceRecord
    {
        #region Contructors

        internal ARecord(byte[] buff, ref int readIndex, ref int remaining)
		{
			DnsRecord.ReadRecordBase(buff, ref readIndex, ref remaining, 
				ref m_Name, ref m_Type, ref m_Class, ref m_TTL, ref m_rawData);

            // We need to remain the current values, after reading record base from byte buffer,
            // because of the possible to following values.

			int nextIdx = readIndex;
			int nextRemaining = remaining;
            readIndex = readIndex - m_rawData.Length;
            remaining = remaining + m_rawData.Length;

            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(buff, readIndex, remaining)))
            {
            	// RDATA of any length other than 4 throws a DnsException with MsgBufferError
            	// before anything is read.
            	if (m_rawData.Length < 4 || m_rawData.Length > 4) 
            		throw new DnsException(DnsExceptionStatus.MsgBufferError);
                // ReadUInt32 reads little-endian, and IPAddress(long) takes the lowest byte as the
                // first octet, so the wire bytes keep their order: 192, 0, 2, 1 become 0x010200C0,
                // which prints as 192.0.2.1.
                m_IPAddress = new IPAddress(binaryReader.ReadUInt32());
            }

            // Restore current reading position.
            readIndex = nextIdx;
            remaining = nextRemaining;
        }
        #endregion
        
        #region Properties

		public DnsQueryClass Class
		{
			get { return m_Class;}
		}

		/// <summary>
		/// Gets the record data (RDATA) in bytes.
		/// </summary>
		public byte[] RawData
		{
			get { return m_rawData;}
		}

		public string Name
		{
			get { return m_Name;}
		}

		public int TTL
		{
			get { return m_TTL; }
		}

		public DnsRecordType Type
		{
			get { return m_Type; }
		}

        /// <summary>
        /// Gets a the IPAddress of this A record.
        /// </summary>
        public IPAddress Address
        {
            get
            {
                return m_IPAddress;
            }
        }

        #endregion

		#region Override Methods

        /// <summary>
        /// Returns string representation of the A record.
        /// </summary>
        /// <returns></returns>
		public override string ToString()
		{
			// The address is printed in dotted form after the common fields.
			return string.Format(CultureInfo.CurrentCulture, "A record: {0}, Address: {1}",
			                     DnsRecord.ToUniversalString(this), m_IPAddress.ToString());
		}

		#endregion

        #region Fields

		private readonly IPAddress m_IPAddress;
		private readonly DnsQueryClass m_Class;
		private readonly byte[] m_rawData;
		private readonly string m_Name;
		private readonly int m_TTL;
		private readonly DnsRecordType m_Type;

		#endregion
	}
}
