/*
 * Keeps provider configurations in a dictionary keyed by provider name, with a helper that picks
 * one entry when any will do.
 */
namespace ComponentPro.Saml2.EasySaml.Configuration
{
    using System.Collections.Generic;
    using ComponentPro.Saml2;

    /// <summary>
    /// Represents a collection of provider configurations.
    /// </summary>
    public class ProviderConfigCollection<T> : Dictionary<string, T>, IProviderConfigCollection<T>
        where T : ProviderConfig
    {
        /// <summary>
        /// Returns the first element in the collection.
        /// </summary>
        /// <returns>The first element in the collection. If there are no elements in the collection then it returns the default value of type T.</returns>
        public T First()
        {
            // Returns whichever value the dictionary enumerates first, or null for an empty
            // collection, because T is always a ProviderConfig reference type.
            foreach (T config in this.Values)
            {
                return config;
            }
            return default(T);
        }

        /// <summary>
        /// Adds a ProviderConfig object to the collection.
        /// </summary>
        /// <param name="item">The ProviderConfig object to add to the collection.</param>
        public void Add(T item)
        {
            // Uses the indexer rather than Dictionary.Add, so adding a config whose Name is
            // already present replaces the earlier entry instead of throwing. A null Name still
            // throws from the dictionary.
            this[item.Name] = item;
        }
    }
}
