using ComponentPro.Net.Dns;
using System.IO;

namespace ComponentPro.Net {
	/// <summary>
	/// Represents a Mail Exchange (MX) resource record.
	/// </summary>
	public class MailExchangeRecord : c_DF {
		/// <summary>
		/// Reads the common record fields, then steps back to the start of the data to decode
		/// preference and exchange name. The cursor is stepped back because the exchange name may
		/// point to earlier bytes in the buffer.
		/// </summary>
		internal MailExchangeRecord (byte[] buffer, ref int index, ref int count)
		{
			DnsRecordHelper.ReadRecord (buffer, ref index, ref count, ref name, ref recordType, ref recordClass, ref ttl, ref rawData);

			int savedIndex = index;
			int savedCount = count;

			// ReadRecord left the cursor just past the data, so subtracting its length returns to
			// where it starts.
			index -= rawData.Length;
			count += rawData.Length;

			using (BinaryReader reader = new BinaryReader (new MemoryStream (buffer, index, count))) {
				preference = WireFormat.ReadUInt16 (reader);
				// The reader does not move the shared cursor, so the two-byte preference is
				// skipped by hand before the name is read.
				index += sizeof ( ushort );
				count -= sizeof ( ushort );

				exchangeName = DomainNameParser.ReadName (buffer, ref index, ref count);
			}

			// Restores the position after the whole record, whatever the name decoding consumed.
			count = savedCount;
			index = savedIndex;
		}

		private readonly DnsClass recordClass;
		private readonly DnsRecordType recordType;

		/// <summary>
		/// Gets the binary rdata of this resource record.
		/// </summary>
		/// <value>The binary rdata of this resource record.</value>
		public byte[] RawData {
			get {
				return rawData;
			}
		}
		private readonly byte[] rawData;

		/// <summary>
		/// Gets the owner name of this resource record.
		/// </summary>
		/// <value>The owner name of this resource record.</value>
		public override string Name {
			get {
				return name;
			}
		}
		private readonly string name;
		/// <summary>
		/// Gets the time to live (in seconds) of this resource record.
		/// </summary>
		/// <value>The time to live (in seconds) of this resource record.</value>
		public override int TTL {
			get {
				return ttl;
			}
		}
		private readonly int ttl;

		/// <summary>
		/// Gets the name of the mail exchange server that receives mail for the domain specified in the <see cref="Name"/> property.
		/// </summary>
		/// <value>The name of the mail exchange server that receives mail for the domain specified in the <see cref="Name"/> property.</value>
		public string ExchangeName {
			get {
				return exchangeName;
			}
		}
		private readonly string exchangeName;
		/// <summary>
		/// Gets the preference. If the DNS server returns multiple MX resource records for a given domain, you should try sending your message to the mail exchange server specified by the <see cref="MailExchangeRecord"/> that has the lowest value for the <see cref="Preference"/>.
		/// </summary>
		/// <value>The preference.</value>
		public int Preference {
			get {
				return preference;
			}
		}
		private readonly int preference;

		public override string ToString ()
		{
			return string.Format (null, "MX record: {0}, ExchangeName: {1}, Preference: {2}", new object[]{ DnsRecordHelper.FormatRecord (this ), exchangeName, preference });
		}
	}
}
