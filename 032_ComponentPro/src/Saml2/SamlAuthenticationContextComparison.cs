/*
 * Gives the four lowercase comparison words, from exact to better, as const strings.
 */
namespace ComponentPro.Saml2
{
	public static class SamlAuthenticationContextComparison
	{
		public const string Better = "better";
		public const string Exact = "exact";
		public const string Maximum = "maximum";
		public const string Minimum = "minimum";
	}
}
