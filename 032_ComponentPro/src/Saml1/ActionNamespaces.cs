/*
 * Holds the four SAML 1.0 action namespace URNs as const strings, which get copied into callers
 * when they compile.
 */
namespace ComponentPro.Saml1
{
	public static class ActionNamespaces
	{
		public const string GetHeadPutPost = "urn:oasis:names:tc:SAML:1.0:action:ghpp";
		public const string ReadWriteEditDeleteControl = "urn:oasis:names:tc:SAML:1.0:action:rwedc";
		public const string ReadWriteEditDeleteControlwithNegation = "urn:oasis:names:tc:SAML:1.0:action:rwedc-negation";
		public const string UnixFilePermissions = "urn:oasis:names:tc:SAML:1.0:action:unix";
	}
}
