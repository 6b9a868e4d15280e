using System;
using System.Collections.Generic;

namespace ComponentPro.Saml2.EasySaml.Configuration
{
    /// <summary>
    /// Base for all identity provider and service provider config collections.
    /// </summary>
    /// <typeparam name="T">Type of config classes stored in this collection.</typeparam>
    public interface IProviderConfigCollection<T> : IDictionary<string, T> where T : ProviderConfig
    {
        /// <summary>
        /// Gets the first element of the collection.
        /// </summary>
        T First();

        /// <summary>
        /// Add an item in this config collection and direct it back to current config.
        /// </summary>
        void Add(T item);
    }
}
