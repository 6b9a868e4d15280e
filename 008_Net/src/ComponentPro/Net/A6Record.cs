/*
 * Decodes the RDATA of an A6 record from a DNS message buffer into a prefix length, an address
 * suffix string and a prefix name. The constructor first lets DnsRecord.ReadRecordBase fill the
 * common fields and the raw data. It then rewinds readIndex to the start of that data and parses
 * it field by field. Finally it restores both cursors, so the caller continues at the next record.
 * The decoded values are exposed only through read-only properties and ToString.
 */
using System;
using System.Globalization;

namespace ComponentPro.Net
{
    /// <summary>
    /// Implements A6 DNS record. 
    /// The description for the A6 record can be found in RFC (Requests for Comments) queued for publication. 
    /// The specification is available at
    /// http://www.ietf.org/rfc/rfc2582.txt
    /// http://www.ietf.org/rfc/rfc3363.txt
    /// </summary>
    public class A6Record : IDnsResourceRecord
    {
    	#region Contructors

        internal A6Record(byte[] buff, ref int readIndex, ref int remaining)
		{
			DnsRecord.ReadRecordBase(buff, ref readIndex, ref remaining,
			                         ref m_Name, ref m_Type, ref m_Class, ref m_TTL, ref m_rawData);
            // ReadRecordBase leaves readIndex after the RDATA; these copies let the constructor
            // hand back exactly that position, however much the inner parsing consumes.
            int nextIdx = readIndex;
            int nextRemaining = remaining;
            // Steps back by the RDATA length so that the first byte read is the prefix length.
            readIndex = readIndex - m_rawData.Length;

			
			// read prefix length				
			m_PrefixLength = buff[readIndex++];
			// read suffix
			int suffixLength = Convert.ToInt32(Math.Ceiling((128 - m_PrefixLength) / 8d));
			// The suffix takes ceil((128 - prefix length) / 8) bytes: a prefix length of 64 gives
			// 8 bytes, 0 gives the full 16, and 128 gives none.
			byte[] prefixBuffer = new byte[suffixLength];
			Buffer.BlockCopy(buff, readIndex, prefixBuffer, 0, suffixLength);
			readIndex = readIndex + suffixLength;
			remaining = remaining - suffixLength;
			// ByteOrderConstants.ToIPv6AddressString turns the suffix bytes into the address text.
			// The prefix name that follows is read only when the prefix length is nonzero;
			// otherwise Prefix is the empty string.
			m_Suffix = ByteOrderConstants.ToIPv6AddressString(prefixBuffer);

			// read prefix name
			m_Prefix = m_PrefixLength > 0 ? ByteOrderConstants.ReadName(buff, ref readIndex, ref remaining) : String.Empty;
			
			// restore to the next field.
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
			get	{ return m_rawData;}
		}

		public string Name
		{
			get { return m_Name;}
		}

		public int TTL
		{
			get { return m_TTL;}
		}

		public DnsRecordType Type
		{
			get { return m_Type;}
		}
        
        /// <summary>
        /// Gets the address suffix of the ipv6 address.
        /// </summary>
        public string Address
        {
            get
            {
                return m_Suffix;
            }
        }

        /// <summary>
        /// Gets  the Prefix of the address.
        /// </summary>
        public string Prefix
        {
            get
            {
                return m_Prefix;
            }
        }

        /// <summary>
        /// Gets the prefix length of the address.
        /// </summary>
        public int PrefixLength
        {
            get
            {
                return m_PrefixLength;
            }
        }
        #endregion

		#region Override Methods

        /// <summary>
        /// Returns string representation of the A6 record.
        /// </summary>
        /// <returns></returns>
		public override string ToString()
		{
			// Joins the common fields formatted by DnsRecord.ToUniversalString with the suffix and
			// the prefix name, using the current culture.
			return string.Format(CultureInfo.CurrentCulture, "A6 record: {0}, Address: {1}, Prefix: {2}",
			                     DnsRecord.ToUniversalString(this), m_Suffix, m_Prefix);
		}

		#endregion

        #region Fields

		private readonly string m_Suffix;
		private readonly string m_Prefix;
		private readonly	int						m_PrefixLength;
		private readonly	DnsQueryClass		m_Class;
		private readonly	byte[]					m_rawData;
		private readonly	string					m_Name;
		private readonly	int						m_TTL;
		private readonly	DnsRecordType		m_Type;
		#endregion
	}
}
