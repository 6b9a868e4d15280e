/*
 * Reads the canonical name carried by a CNAME record. DnsRecord.ReadRecordBase first fills the
 * common fields and the raw data. The constructor then rewinds to the RDATA and decodes the name
 * from the full message buffer with DnsName.ReadDomainName. Finally it restores readIndex and
 * remaining to the position after the RDATA.
 */
using System;
using System.Globalization;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents DNS CNAME record. 
    /// The description for the CNAME record can be found in RFC (Requests for Comments) no. 
    /// 1035 at
    /// http://www.faqs.org/rfcs/rfc1035.html
    /// </summary>
    public class CNAMERecord : IDnsResourceRecord
    {
        #region Contructors

        internal CNAMERecord(byte[] buff, ref int readIndex, ref int remaining)
        {
            DnsRecord.ReadRecordBase(buff, ref readIndex, ref remaining,
                ref m_Name, ref m_Type, ref m_Class, ref m_TTL,
                ref m_rawData);

            // We need to remain the current values, after reading record base from byte buffer,
            // because of the possible to following values.

            int nextIdx = readIndex;
			int nextRemaining = remaining;
            readIndex = readIndex - m_rawData.Length;
            // Grows remaining by the RDATA length as readIndex moves back, keeping the pair
            // consistent for ReadDomainName.
            remaining = remaining + m_rawData.Length;
            
            // The whole message buffer is passed, not m_rawData, so the name is decoded at its
            // position in the message. How far ReadDomainName moves the cursors does not matter,
            // because they are restored below.
            m_CanonicalName = DnsName.ReadDomainName(buff, ref readIndex, ref remaining);

            // Restore current reading position.
			readIndex = nextIdx;
			remaining = nextRemaining;
        }
        #endregion
        
        #region Properties

        public DnsQueryClass Class
        {
            get { return m_Class; }
        }

        /// <summary>
        /// Gets the record data (RDATA)
        /// </summary>
        /// <returns>The record data.</returns>
        public byte[] RawData
        {
            get
            {
                return m_rawData;
            }
        }

        public string Name
        {
            get { return m_Name; }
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
        /// Gets the name of this CNAME record.
        /// </summary>
        public string CanonicalName
        {
            get
            {
                return m_CanonicalName;
            }
        }
        #endregion

        #region Override Methods

        /// <summary>
        /// Returns string representation of the CNAME record.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Formats the common fields followed by the canonical name, using the current culture.
            return string.Format(CultureInfo.CurrentCulture, "CNAME record: {0}, CanonicalName: {1}",
                                 DnsRecord.ToUniversalString(this), m_CanonicalName);
        }

        #endregion

        #region Fields

        private readonly string m_CanonicalName;
        private readonly DnsQueryClass m_Class;
        private readonly byte[] m_rawData;
        private readonly string m_Name;
		private readonly int m_TTL;
		private readonly DnsRecordType m_Type;
		#endregion
	}
}
