/*
 * Lists seven consent URNs as const strings. All share the prefix
 * urn:oasis:names:tc:SAML:2.0:consent: and differ only in the last segment, so matching must
 * compare the whole string.
 */
namespace ComponentPro.Saml2
{
	public static class SamlConsentIdentifier
	{
		public const string Explicit = "urn:oasis:names:tc:SAML:2.0:consent:current-explicit";
		public const string Implicit = "urn:oasis:names:tc:SAML:2.0:consent:current-implicit";
		public const string Inapplicable = "urn:oasis:names:tc:SAML:2.0:consent:inapplicable";
		public const string Obtained = "urn:oasis:names:tc:SAML:2.0:consent:obtained";
		public const string Prior = "urn:oasis:names:tc:SAML:2.0:consent:prior";
		public const string Unavailable = "urn:oasis:names:tc:SAML:2.0:consent:unavailable";
		public const string Unspecified = "urn:oasis:names:tc:SAML:2.0:consent:unspecified";
	}
}
