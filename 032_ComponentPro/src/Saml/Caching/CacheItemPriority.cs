namespace ComponentPro.Saml.Caching
{
	/// <summary>
	/// How readily a cache may drop an entry.
	/// </summary>
	public enum CacheItemPriority
	{
		Low = 1,
		BelowNormal = 2,
		Normal = 3,
		AboveNormal = 4,
		High = 5,
		NotRemovable = 6,
		Default = Normal
	}
}
