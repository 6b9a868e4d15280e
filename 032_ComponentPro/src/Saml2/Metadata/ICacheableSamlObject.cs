/*
 * Exposes one Duration, CacheDuration, for objects that carry a cache lifetime.
 */
namespace ComponentPro.Saml2.Metadata
{
	public interface ICacheableSamlObject
	{
		Duration CacheDuration { get; set; }
	}
}
