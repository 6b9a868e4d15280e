/*
 * Keeps cached values in a plain in-process dictionary for the life of the provider. Every Add and
 * Insert overload comes down to one overwrite of the key, so each key holds only its latest value.
 * Dependencies, expiry times, priority and removal callbacks are accepted to match the provider
 * interface but are never stored, so an entry stays until Remove is called.
 */
using System.Collections;
using System.Collections.Generic;
using ComponentPro.Saml.Caching;


namespace ComponentPro.Saml
{
    public class MemoryCacheProvider : ISamlCacheProvider
    {
        IDictionary<string, object> cache = new Dictionary<string, object>();

        #region ISamlCacheProvider Members

        public object this[string key]
        {
            // A missing key reads as null instead of throwing, so a stored null and an absent key
            // look the same.
            get
            {
                object value;
                if (cache.TryGetValue(key, out value)) return value;
                else return null;
            }
            set
            {
                cache[key] = value;
            }
        }

        public int Count
        {
            get { return cache.Count; }
        }

        /// <summary>
        /// Overwrites an existing entry instead of failing on a duplicate key, and always returns
        /// null.
        /// </summary>
        public object Add(string key, object value, CacheDependency dependencies, System.DateTime absoluteExpiration, System.TimeSpan slidingExpiration, CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallback)
        {
            cache[key] = value;
            return null;
        }

        public object Get(string key)
        {
            return this[key];
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return cache.GetEnumerator();
        }

        public void Insert(string key, object value)
        {
            cache[key] = value;
        }

        public void Insert(string key, object value, CacheDependency dependencies)
        {
            cache[key] = value;
        }

        public void Insert(string key, object value, CacheDependency dependencies, System.DateTime absoluteExpiration, System.TimeSpan slidingExpiration)
        {
            cache[key] = value;
        }

        public void Insert(string key, object value, System.TimeSpan slidingExpiration)
        {
            cache[key] = value;
        }

        public void Insert(string key, object value, CacheDependency dependencies, System.DateTime absoluteExpiration, System.TimeSpan slidingExpiration, CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallback)
        {
            cache[key] = value;
        }

        /// <summary>
        /// Returns the removed value, or null when the key was absent.
        /// </summary>
        public object Remove(string key)
        {            
            object old;
            if (cache.TryGetValue(key, out old)) cache.Remove(key);
            return old;
        }

        #endregion
    }
}
