/*
 * Credential direction, numbered from one, so the default zero matches no member.
 */
namespace ComponentPro.Net
{
	internal enum CredentialUse
	{
		Inbound = 1,
		Outbound = 2,
	}
}
