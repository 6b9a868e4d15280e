using System;

namespace ComponentPro.Net
{
	/// <summary>
	/// Represents an RP record, which contains information about the OSI X. 400 mail domain.
	/// </summary>
	public class RPRecord : IDnsResourceRecord
	{
		private readonly DnsQueryClass rclass;
		private string responsiblePerson;
		private string text;
		private readonly byte[] rdata;
		private readonly string name;
		private readonly int ttl;
		private readonly DnsRecordType type;

		internal RPRecord( byte[] message, ref int index, ref int dataLength )
		{
			// The owner name, type, class, TTL and RDATA are read first. index then sits after the
			// RDATA and is rewound below to parse the two names.
			Record.ExplainResourceRecord( message, ref index, ref dataLength, out name, out type, out rclass, out ttl, out rdata );
			
			int localIndex = index;
			int localDataLength = dataLength;

			// Going back rdata.Length bytes lands on the start of RDATA. dataLength is raised by
			// the same amount to keep the pair consistent.
			index -= rdata.Length;
			dataLength += rdata.Length;
			// Both fields are read as domain names, so the mailbox comes back as a dotted name.
			// They are read in wire order, mailbox first and then the TXT pointer name.
			responsiblePerson = DnsNameHelper.ReadName( message, ref index, ref dataLength );
			text = DnsNameHelper.ReadName( message, ref index, ref dataLength );
		
			// index and dataLength are restored to the end of this record, whatever the name reads
			// consumed.
			index = localIndex;
			dataLength = localDataLength;
		}

		/// <summary>
		/// The DNS query class. This value is normally <see cref="DnsQueryClass"/>.Internet.
		/// </summary>
		public DnsQueryClass Class
		{
			get { return rclass; }
		}
		/// <summary>
		/// Raw data of this record's RDATA as passed in the server response.
		/// </summary>
		public byte[] RawData
		{
			get { return rdata; }
		}
		/// <summary>
		/// The domain name that owns this resource record.
		/// </summary>
		public string Name
		{
			get { return name; }
		}
		/// <summary>
		/// The time period (in seconds) to cache the record.
		/// </summary>
		public int TTL
		{
			get { return ttl; }
		}
		/// <summary>
		/// The resource record type of the RP record.
		/// </summary>
		public DnsRecordType Type
		{
			get { return type; }
		}


		/// <summary>
		/// Mail address for the responsible person, with @ replaced by .
		/// </summary>
		public string ResponsiblePerson
		{
			// The setters make ResponsiblePerson and Text the only mutable fields among these
			// record types. RawData is not updated when they change.
			get { return responsiblePerson; }
			set { responsiblePerson = value; }
		}
		/// <summary>
		/// A pointer to a TXT record corresponding to the owner of the RP record.
		/// </summary>
		public string Text
		{
			get { return text; }
			set { text = value; }
		}
		/// <summary>
		/// Returns a string that represents the current RP record.
		/// </summary>
		/// <returns>A string that represents the current RP record.</returns>
		public override string ToString()
		{
			return string.Format( "RP record: {0}, ResponsiblePerson: {1}, Text: {2}", Record.ToStringMsg(this), responsiblePerson, text );
		}
	}
}
