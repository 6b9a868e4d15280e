/*
 * Declares the callback signature for cache removals: it receives the removed key, its value and
 * the removal reason.
 */
namespace ComponentPro.Saml.Caching
{
	public delegate void CacheItemRemovedCallback(string key, object value, CacheItemRemovedReason reason);
}
