/*
 * Gives the three authorization decision words as strings, spelled like the DecisionType members.
 */
namespace ComponentPro.Saml2
{
	public static class SamlAuthorizationDecision
	{
		public const string Deny = "Deny";
		public const string Indeterminate = "Indeterminate";
		public const string Permit = "Permit";
	}
}
