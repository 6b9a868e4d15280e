/*
 * Lists authentication method identifiers as const strings. Some are OASIS URNs under
 * urn:oasis:names:tc:SAML:1.0:am:, while others are urn:ietf:rfc: URNs. Callers copy const values
 * when they compile, so changing one needs those callers rebuilt.
 */
namespace ComponentPro.Saml1
{
	public static class AuthenticationMethodIdenfifiers
	{
		public const string HardwareToken = "urn:oasis:names:tc:SAML:1.0:am:HardwareToken";
		/// <summary>
		/// Kerberos, SecureRemotePassword, SslTls and XmlDigitalSignature all use this
		/// urn:ietf:rfc: form.
		/// </summary>
		public const string Kerberos = "urn:ietf:rfc:1510";
		public const string Password = "urn:oasis:names:tc:SAML:1.0:am:password";
		public const string PgpPublicKey = "urn:oasis:names:tc:SAML:1.0:am:PGP";
		public const string SecureRemotePassword = "urn:ietf:rfc:2945";
		public const string SpkiPublicKey = "urn:oasis:names:tc:SAML:1.0:am:SPKI";
		public const string SslTls = "urn:ietf:rfc:2246";
		public const string Unspecified = "urn:oasis:names:tc:SAML:1.0:am:unspecified";
		public const string X509PublicKey = "urn:oasis:names:tc:SAML:1.0:am:X509-PKI";
		public const string XkmsPublicKey = "urn:oasis:names:tc:SAML:1.0:am:XKMS";
		public const string XmlDigitalSignature = "urn:ietf:rfc:3075";
	}
}
