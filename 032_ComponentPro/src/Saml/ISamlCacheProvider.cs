using System;
using System.Collections.Generic;

using ComponentPro.Saml.Caching;

namespace ComponentPro.Saml
{
    /// <summary>
    /// Represents SAML cache provider.
    /// </summary>
    public interface ISamlCacheProvider
    {
        /// <summary>
        /// Gets the number of items stored in the cache.
        /// </summary>
        int Count
        {
            // Implementations stand behind the SAML cache. Count reports the items currently held.
            // The Add and Insert overloads mirror a web cache API: absolute and sliding
            // expiration, dependencies, priority, and a removal callback, which Add allows to be
            // null. Get, the indexer and Remove take a string key; what they return for an absent
            // key is left to the implementation, and Remove's result may be null. GetEnumerator
            // yields key and value pairs, so callers must not assume any order.
            get;
        }

        /// <summary>
        /// Finds the specified element using an index.
        /// </summary>
        object this[string key] { get; set; }

        /// <summary>
        /// Adds the specified item to the SAML cache.
        /// </summary>
        /// <param name="key">The cache key that is used to reference a cached item.</param>
        /// <param name="value">The item to be cached.</param>
        /// <param name="dependencies">The file or cache key dependencies for this cache item.</param>
        /// <param name="absoluteExpiration">Specifies a time when to expire the cached item. See also Cache.NoAbsoluteExpiration.</param>
        /// <param name="slidingExpiration">A value specifying the sliding expiration of the Cache item. See also Cache.NoSlidingExpiration.</param>
        /// <param name="priority">A CacheItemPriority value that represents the relative cost of the object, as represented by the enumeration.</param>
        /// <param name="onRemoveCallback">A CacheItemRemovedCallback delegate that will be called when the item is deleted from the cache. This parameter can be null.</param>
        /// <returns>A System.Object value that represents the item removed from the cache pipeline that you can use to clean up the removed cache object.</returns>
        object Add(string key, object value, CacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallback);

        /// <summary>
        /// Gets the specified item from the cache.
        /// </summary>
        /// <param name="key">System.String that acts as an identifier key for a value in the SAML cache.</param>
        /// <returns>A System.Object that represents the item in the SAML cache.</returns>
        object Get(string key);

        /// <summary>
        /// Returns an enumerator that iterates through the Cache object.
        /// </summary>
        /// <returns>An enumerator of key/value pairs that iterates through the Cache.</returns>
        IEnumerator<KeyValuePair<string, object>> GetEnumerator();

        /// <summary>
        /// Removes the specified cached item from the SAML cache.
        /// </summary>
        /// <param name="key">The unique identifier for the cached item to remove.</param>
        /// <returns>An object that Cache.Remove is returning, which can be null.</returns>
        object Remove(string key);

        /// <summary>
        /// Inserts an item into the SAML cache specifying the items SlidingExpiration, and setting the value of the key reference and the priority to their default values.
        /// </summary>
        /// <param name="key">A string value that is used to identify the cached object stored on the SAML cache for lookup.</param>
        /// <param name="value">An object that specifies a new cached item to be inserted in the SAML cache.</param>
        void Insert(string key, object value);

        /// <summary>
        /// Inserts an item into the SAML cache specifying the items CacheDependencies, and setting the value of the key reference and the priority to their default values.
        /// </summary>
        /// <param name="key">A string value that is used to identify the cached object stored on the SAML cache for lookup.</param>
        /// <param name="value">Insert an object that specifies a new cached item to be inserted in the SAML cache.</param>
        /// <param name="dependencies"></param>
        void Insert(string key, object value, CacheDependency dependencies);

        /// <summary>
        /// Inserts an item into the SAML cache specifying the items CacheDependencies, SlidingExpiration, and setting the value of the key reference and the priority to their default values.
        /// </summary>
        /// <param name="key">A string value that is used to identify the cached object stored on the SAML cache for lookup.</param>
        /// <param name="value">An object that specifies a new cached item to be inserted in the SAML cache.</param>
        /// <param name="dependencies">A file/key CacheDependency.</param>
        /// <param name="absoluteExpiration">Specifies a time when to expire the cached item. See also Cache.NoAbsoluteExpiration.</param>
        /// <param name="slidingExpiration">A value specifying the sliding expiration of the Cache item. See also Cache.NoSlidingExpiration.</param>
        void Insert(string key, object value, CacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration);

        /// <summary>
        /// Inserts an item into the SAML cache. This overloaded method specifies only the SlidingExpiration item.
        /// </summary>
        /// <param name="key">A string value that is used to identify the cached object stored on the SAML cache for lookup.</param>
        /// <param name="value">An object that specifies a new cached item to be inserted in the SAML cache.</param>
        /// <param name="slidingExpiration">A value specifying the sliding expiration of the Cache item. See also Cache.NoSlidingExpiration.</param>
        void Insert(string key, object value, TimeSpan slidingExpiration);

        /// <summary>
        /// Inserts an item into the SAML cache specifying the item's CacheDependency, SlidingExpiration, onRemoveCallback, and setting the value of the key reference and the priority to their default values.
        /// </summary>
        /// <param name="key">A string value that is used to identify the cached object stored on the SAML cache for lookup.</param>
        /// <param name="value">An object that specifies a new cached item to be inserted in the SAML cache.</param>
        /// <param name="dependencies">A file/key CacheDependency.</param>
        /// <param name="absoluteExpiration">A System.DateTime object where time is the absolute expiration for cached item being added. See also Cache.NoAbsoluteExpiration.</param>
        /// <param name="slidingExpiration">A System.TimeSpan value specifying the sliding expiration of the Cache item. See also Cache.NoSlidingExpiration.</param>
        /// <param name="priority">A CacheItemPriority value that represents the relative cost of the object, as represented by the enumeration.</param>
        /// <param name="onRemoveCallback">A CacheItemRemovedCallback delegate that will be called when the item is deleted from the cache.</param>
        void Insert(string key, object value, CacheDependency dependencies, DateTime absoluteExpiration, TimeSpan slidingExpiration, CacheItemPriority priority, CacheItemRemovedCallback onRemoveCallback);
    }
}
