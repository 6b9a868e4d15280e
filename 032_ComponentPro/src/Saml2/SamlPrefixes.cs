/*
 * Gives the short XML namespace prefixes md, saml and samlp as const strings.
 */
namespace ComponentPro.Saml2
{
	public static class SamlPrefixes
	{
		public const string MD = "md";
		public const string SAML = "saml";
		public const string SAMLP = "samlp";
	}
}
