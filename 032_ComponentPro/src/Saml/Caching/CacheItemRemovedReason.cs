/*
 * Lists why a cache item was removed; codes start at 1, so default(CacheItemRemovedReason), which
 * is 0, matches no named member.
 */
namespace ComponentPro.Saml.Caching
{
	public enum CacheItemRemovedReason
	{
		Removed = 1,
		Expired = 2,
		Underused = 3,
		DependencyChanged = 4
	}
}
