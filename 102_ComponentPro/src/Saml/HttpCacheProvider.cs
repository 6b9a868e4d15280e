/*
 * Implements ISamlCacheProvider by forwarding every call to the ASP.NET cache of the current
 * HttpContext, so entries are shared by the whole application and not held in this object. Each
 * member reads HttpContext.Current anew, so it only works where a current HTTP context exists.
 * Elsewhere that property is null and the calls throw.
 */
using System.Collections;
using System.Web.Caching;
using System.Web;

namespace ComponentPro.Saml
{
	/// <summary>
    /// An ISamlCacheProvider implementation backed by the in-memory ASP.NET cache.
    /// </summary>
	/// <seealso cref="ISamlCacheProvider"/>
	public class HttpCacheProvider : ISamlCacheProvider
	{
		public int Count
		{
			get
			{
				return HttpContext.Current.Cache.Count;
			}
		}

		public object this[string key]
		{
			get
			{
				// Returns null when the key is absent or the item has expired.
				return HttpContext.Current.Cache[key];
			}
			set
			{
				HttpContext.Current.Cache[key] = value;
			}
		}

		public object Add(string key, object value, CacheDependency dependencies,
            System.DateTime absoluteExpiration, System.TimeSpan slidingExpiration,
            CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallback)
		{
			// Cache.Add leaves an existing item under the same key in place and returns it, while
			// the Insert overloads below replace it.
			return HttpContext.Current.Cache.Add(key, value, dependencies, absoluteExpiration,
				slidingExpiration, priority, onRemoveCallback);
		}

		public object Get(string key)
		{
			return HttpContext.Current.Cache.Get(key);
		}

		public IDictionaryEnumerator GetEnumerator()
		{
			return HttpContext.Current.Cache.GetEnumerator();
		}

		public object Remove(string key)
		{
			return HttpContext.Current.Cache.Remove(key);
		}

        public void Insert(string key, object value)
        {
            HttpContext.Current.Cache.Insert(key, value);
        }

        public void Insert(string key, object value, CacheDependency dependencies)
        {
            HttpContext.Current.Cache.Insert(key, value, dependencies);
        }

        public void Insert(string key, object value, CacheDependency dependencies, System.DateTime absoluteExpiration, System.TimeSpan slidingExpiration)
        {
            HttpContext.Current.Cache.Insert(key, value, dependencies, absoluteExpiration, slidingExpiration);
        }

        public void Insert(string key, object value, System.TimeSpan slidingExpiration)
        {
            // This is a sliding-only entry with no absolute expiry, normal priority and no removal
            // callback, so the item lives until it goes unused for slidingExpiration or is
            // evicted.
            HttpContext.Current.Cache.Insert(key, value, null, System.Web.Caching.Cache.NoAbsoluteExpiration, slidingExpiration, CacheItemPriority.Normal, null);
        }

        public void Insert(string key, object value, CacheDependency dependencies, System.DateTime absoluteExpiration, System.TimeSpan slidingExpiration, CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallback)
        {
            HttpContext.Current.Cache.Insert(key, value, dependencies, absoluteExpiration, slidingExpiration, priority, onRemoveCallback);
        }

	}
}
