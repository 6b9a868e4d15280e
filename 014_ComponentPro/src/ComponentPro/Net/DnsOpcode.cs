/*
 * Opcode values for DNS messages; three has no member, so the numbering skips it.
 */
namespace ComponentPro.Net
{
	internal enum DnsOpcode
	{
		Query = 0x00,
		InverseQuery = 0x01,
		Status = 0x02,
        Notify = 0x04,
        Update = 0x05,
	}
}
