/*
 * Enumerates profile types with contiguous values 0 to 12; Unspecified is 0, so it is the default
 * value.
 */
namespace ComponentPro.Saml2
{
	public enum SamlProfileType
	{
		Unspecified = 0,
		SsoBrowser = 1,
		SsoEcp = 2,
		SsoLogout = 3,
		NameIdManagement = 4,
		Artifact = 5,
		Query = 6,
		NameIdMapping = 7,
		BasicAttribute = 8,
		X500 = 9,
		Uuid = 10,
		Dce = 11,
		Xacml = 12
	}
}
