/*
 * Builds one MX record from a byte buffer. A first call fills the name, type, class, TTL and raw
 * data through out parameters. The constructor then reads the preference and the exchange name
 * from the same buffer and exposes all of them read-only.
 */
using ComponentPro.Net.Dns;
using System.IO;

namespace ComponentPro.Net;

public class MailExchangeRecord : c_c
{
	// Fields
	private readonly string exchangeName;

	private readonly int preference;

	private readonly global::c_t recordClass;

	private readonly byte[] rawData;

	private readonly string name;

	private readonly int ttl;

	private readonly DnsRecordType recordType;

	// Properties
	public byte[] RawData => rawData;

	public string Name => name;

	public int TTL => ttl;

	public string ExchangeName => exchangeName;

	public int Preference => preference;

	// Methods
	internal MailExchangeRecord(byte[] data, ref int offset, ref int length)
	{
		global::c_y.c_22587054(data, ref offset, ref length, out name, out recordType, out recordClass, out ttl, out rawData);
		// These are the offset and length as the first call left them. Restoring them at the end
		// hands the caller that position, however many bytes the preference and name reads use.
		int savedOffset = offset;
		int savedLength = length;
		// Steps back by rawData.Length so reading starts that many bytes before the saved offset.
		// The preference takes 2 bytes, so offset and length shift by 2 before the name is read.
		offset -= rawData.Length;
		length += rawData.Length;
		using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(data, offset, length)))
		{
			preference = global::c_k.c_41265abd(binaryReader);
			offset += 2;
			length -= 2;
			exchangeName = global::c_l.c_18883f95(data, ref offset, ref length);
		}

		length = savedLength;
		offset = savedOffset;
	}

	public override string ToString()
	{
		return string.Format(null, "MX record: {0}, ExchangeName: {1}, Preference: {2}", global::c_y.c_b40365cf(this), exchangeName, preference);
	}
}
