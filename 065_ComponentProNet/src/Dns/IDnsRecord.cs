/*
 * Read-only contract exposing a DNS record's raw bytes, name, TTL and text.
 */
using ComponentPro.Net.Dns;


namespace ComponentPro.Net.Dns
{
	// The IDnsRecord interface.

	internal interface IDnsRecord
	{

		byte[] RawData { get; }
		string Name { get; }
		int TTL { get; }
		string ToString();
	}
}
