/*
 * Holds four action namespace URNs. They are identical strings to the constants in
 * ActionNamespaces, so ordinal comparisons between the two classes match.
 */
namespace ComponentPro.Saml2
{
	public static class SamlActionNamespace
	{
		public const string Ghpp = "urn:oasis:names:tc:SAML:1.0:action:ghpp";
		public const string Rwedc = "urn:oasis:names:tc:SAML:1.0:action:rwedc";
		public const string RwedcWithNegation = "urn:oasis:names:tc:SAML:1.0:action:rwedc-negation";
		public const string Unix = "urn:oasis:names:tc:SAML:1.0:action:unix";
	}
}
