namespace ComponentPro.Saml.Caching
{
	/// <summary>
	/// A dependency that an entry of the SAML cache may name; the memory cache keeps none.
	/// </summary>
	public class CacheDependency
	{
	}
}
