/*
 * Gives the two lowercase key-use strings, "encryption" and "signing".
 */
namespace ComponentPro.Saml2.Metadata
{
	public static class KeyTypes
	{
		public const string Encryption = "encryption";
		public const string Signing = "signing";
	}
}
