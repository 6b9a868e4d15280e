/*
 * Enumerates message bindings; Unspecified is 0, so it is the default value.
 */
namespace ComponentPro.Saml2
{
	public enum SamlBinding
	{
		Unspecified = 0,
		Soap = 1,
		Paos = 2,
		HttpRedirect = 3,
		HttpPost = 4,
		HttpArtifact = 5,
		Uri = 6
	}
}
