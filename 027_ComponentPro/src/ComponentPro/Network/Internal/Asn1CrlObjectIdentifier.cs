namespace ComponentPro.Network.Internal
{
	// Encapsulates extended key usage OIDs.

	internal sealed class Asn1CrlObjectIdentifier
	{
		// Any extended key usage

		public const string AnyExtendedKeyUsage = "2.5.29.37.0";

		// Enhanced key usage

		public const string ServerAuthentication = "1.3.6.1.5.5.7.3.1";
		/// <summary>
		/// These are the PKIX key-purpose identifiers under 1.3.6.1.5.5.7.3. The numbering skips 5
		/// to 7.
		/// </summary>
		public const string ClientAuthentication = "1.3.6.1.5.5.7.3.2";
		public const string CodeSigning = "1.3.6.1.5.5.7.3.3";
		public const string EmailProtection = "1.3.6.1.5.5.7.3.4";
		public const string TimeStamping = "1.3.6.1.5.5.7.3.8";
		public const string OcspSigning = "1.3.6.1.5.5.7.3.9";

		// Constructors.

		private Asn1CrlObjectIdentifier()
		{
		}
	}
}
