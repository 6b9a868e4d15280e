/*
 * Parses DNS resource records from a message buffer. An index and count cursor is passed by
 * reference and advanced by each read. ReadRecord consumes one record's fixed fields and copies
 * its rdata out. CreateRecord peeks at the type and builds a MailExchangeRecord for MX. For any
 * other type it calls ReadRecord only to skip the record. Either way the caller's cursor ends just
 * past the record.
 */
using System;
using System.IO;
using ComponentPro.Net.Dns;

namespace ComponentPro.Net {
	class DnsRecordHelper {
		public static void ReadRecord (byte[] buffer, ref int index, ref int count, ref string name, ref DnsRecordType type, ref DnsClass recordClass, ref int ttl, ref byte[] rawData)
		{
			// Rejects an empty buffer, negative cursor values, or a window running past the buffer
			// end.
			if (buffer == null || buffer.Length <= 0) {
				throw new ArgumentNullException ("buffer");
			} else if (index < 0) {
				throw new ArgumentOutOfRangeException ("index");
			} else if (count < 0) {
				throw new ArgumentOutOfRangeException ("count");
			} else if (index + count > buffer.Length) {
				throw new ArgumentException ("IndexOutOfRange");
			}

			name = DomainNameParser.ReadName (buffer, ref index, ref count);

			type = (DnsRecordType)WireFormat.ReadUInt16 (buffer, ref index, ref count);
			recordClass = (DnsClass)WireFormat.ReadUInt16 (buffer, ref index, ref count);

			ttl = (int)WireFormat.ReadUInt32 (buffer, ref index, ref count);

			// The length comes from a 16-bit field, so it cannot be negative. It must fit in both
			// count and the buffer, e.g. count 10 with length 12 throws.
			int length = WireFormat.ReadUInt16 (buffer, ref index, ref count);
			if (length < 0 || length > count || index + length > buffer.Length) {
				throw new ArgumentException ("IndexOutOfRange");
			}
			rawData = new byte[length];
			Buffer.BlockCopy (buffer, index, rawData, 0, length);

			// Moves the cursor past the rdata, so the next record starts here.
			index = index + length;
			count = count - length;
		}

		public static string FormatRecord (c_DF record)
		{
			// Supplies the shared name and TTL text used in ToString.
			return string.Format (null, "Name={0}, TTL={1}", new object[]{ record.Name, record.TTL });
		}

		/// <summary>
		/// Peeks at the type with a scratch cursor so the record's constructor starts again at the
		/// name. Types other than MX are read past and return null.
		/// </summary>
		internal static c_DF CreateRecord (byte[] buffer, ref int index, ref int count)
		{
			int position = index;
			int remaining = count;
			DomainNameParser.ReadName (buffer, ref position, ref remaining);

			DnsRecordType type;
			// The type sits right after the name, read here without moving the real cursor.
			using (BinaryReader reader = new BinaryReader (new MemoryStream (buffer, position, remaining))) {
				type = (DnsRecordType)WireFormat.ReadUInt16 (reader);
			}

			switch (type) {
			case DnsRecordType.MX:
				return new MailExchangeRecord (buffer, ref index, ref count);

			default:
				// These locals only receive values that are then discarded.
				string name = null;
				DnsClass recordClass = DnsClass.Internet;
				int ttl = 0;
				byte[] rawData = null;
				ReadRecord (buffer, ref index, ref count, ref name, ref type, ref recordClass, ref ttl, ref rawData);
				return null;
			}
		}
	}
}
