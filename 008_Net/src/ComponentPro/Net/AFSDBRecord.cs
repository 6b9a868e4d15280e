/*
 * Decodes an AFSDB record's RDATA into a numeric subtype and a host name. After
 * DnsRecord.ReadRecordBase has filled the common fields, the constructor rewinds to the RDATA and
 * reads the 16-bit subtype through a BinaryReader. It then reads the host name directly from the
 * message buffer with DnsName.ReadDomainName. Finally it restores the cursors saved after
 * ReadRecordBase.
 */
using System;
using System.Globalization;
using System.IO;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents DNS AFSDB record. 
    /// The description for AFSDB record specified in RFC 1183
    /// http://www.faqs.org/rfcs/rfc1183.html
    /// </summary>
    public class AFSDBRecord : IDnsResourceRecord
    {
    	#region Contructors

		internal	AFSDBRecord(byte[] buff, ref int readIndex, ref	int	remaining)
		{
			DnsRecord.ReadRecordBase(buff, ref readIndex, ref remaining,
			                         ref m_Name, ref m_Type, ref m_Class, ref m_TTL, ref m_rawData);

			// We need to remain the current values, after reading record base from byte buffer,
			// because of the possible to following values.

			int nextIdx = readIndex;
			int nextRemaining = remaining;
            // Rewinding both cursors by the RDATA length exposes the record data to the reader
            // again.
            readIndex = readIndex - m_rawData.Length;
            remaining = remaining + m_rawData.Length;

			using (BinaryReader reader = new BinaryReader(new MemoryStream(buff, readIndex, remaining)))
			{
                m_Subtype = ByteOrderConstants.UnsignedShortToHostOrder(reader);
                // The BinaryReader keeps its own stream position, so readIndex and remaining are
                // advanced by hand; this makes the host name read start right after the 2-byte
                // subtype.
                readIndex = readIndex + 2;
                remaining = remaining - 2;
                // Reads from the whole message buffer at readIndex rather than from m_rawData; the
                // cursor movement here is discarded by the restore that follows.
                m_HostName = DnsName.ReadDomainName(buff, ref readIndex, ref remaining);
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
			get
			{
				return m_rawData;
			}
		}
		/// <summary>
		/// Gets domain name .
		/// </summary>
		public string Name
		{
			get { return m_Name;}
		}
		/// <summary>
        /// Gets  the time interval, in seconds, that the resource record may be cached before it should be discarded.
		/// </summary>
		public int TTL
		{
			get { return m_TTL;}
		}

		public DnsRecordType Type
		{
			get { return m_Type;}
		}
        
        /// <summary>
        /// Gets name host for this AFSDB record.
        /// </summary>
        public string HostName
        {
            get { return m_HostName; }
        }

        /// <summary>
        /// Gets a flag indicating AFS cell database server/DCE namespace of this record.
        /// </summary>
        public int Subtype
        {
            get
            {
                return m_Subtype;
            }
        }
        #endregion

		#region Override Methods

        /// <summary>
        /// Returns string representation of the AFSDB record.
        /// </summary>
        /// <returns></returns>
		public override string ToString()
		{
			// Formats the common fields, the host name and the numeric subtype in the current
			// culture.
			return string.Format(CultureInfo.CurrentCulture, 
                                     "AFDSB record: {0}, Hostname: {1}, Subtype: {2}",
			                         DnsRecord.ToUniversalString(this), m_HostName, m_Subtype);
		}

		#endregion

        #region Fields
        private readonly int	            m_Subtype;
        private readonly string	            m_HostName;

		private readonly DnsQueryClass		m_Class;
		private readonly byte[]		        m_rawData;
		private readonly string				m_Name;
		private readonly int				m_TTL;
		private readonly DnsRecordType      m_Type;
		#endregion
	}
}
