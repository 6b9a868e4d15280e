namespace ComponentPro
{
    #region References

    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;

    #endregion

    // ReSharper disable once UnusedMember.Global
    internal class CachedFileSystem : IEnumerable, ICachedFileSystem
    {
        #region Fields

        public const string AttributesKey = "___ComponentPro.Vfs_Attributes___";
        public const string DateTimeInfoKey = "___ComponentPro.Vfs____DateTimeInfo";
        public const string IsRootDirectoryKey = "___ComponentPro.Vfs___IsRootDirectory";
        public const string MountContextKey = "___ComponentPro.MountContext";

        #endregion

        private readonly ConcurrentDictionary<string, object> entries;

        /// <summary>
        ///     Initializes a new instance of the <see cref="CachedFileSystem" /> class.
        /// </summary>
        public CachedFileSystem()
        {
            entries = new ConcurrentDictionary<string, object>();
        }

        #region Public Members

        /// <summary>
        ///     Determines whether the specified <paramref name="key" /> exists in the current container.
        /// </summary>
        /// <param name="key">The key to check whether it exists.</param>
        /// <returns>
        ///     <c>True</c> if the specified <paramref name="key" /> exists; Otherwise <c>False</c>.
        /// </returns>
        public bool ContainsKey(string key)
        {
            return entries.ContainsKey(key);
        }

        /// <summary>
        ///     Removes the specified <paramref name="key" /> from dictionary.
        /// </summary>
        /// <param name="key">The key to be removed.</param>
        /// <returns>
        ///     <c>True</c> if the <paramref name="key" /> is able to remove from the container; otherwise <c>False</c>.
        /// </returns>
        public bool Remove(string key)
        {
            return entries.TryRemove(key, out _);
        }

        #region Implementation of ICachedFileSystem

        /// <inheritdoc />
        public void Set(string key, object value)
        {
            // Last write wins; the update delegate ignores the existing value.
            entries.AddOrUpdate(key, value, (existingKey, existingValue) => value);
        }

        /// <inheritdoc />
        public Tuple<bool, object> TryGet(string key)
        {
            object obj;
            // The flag and the value are read in one call, so the result is consistent even if
            // another thread changes the entry at the same time.
            return new Tuple<bool, object>(entries.TryGetValue(key, out obj), obj);
        }

        /// <inheritdoc />
        public IEnumerator<KeyValuePair<string, object>> GetEntries()
        {
            // The concurrent enumerator does not take a snapshot and does not throw if entries
            // change during iteration.
            return entries.GetEnumerator();
        }

        #endregion

        #region Implementation of IEnumerable

        /// <summary>Returns an enumerator that iterates through a collection.</summary>
        /// <returns>An <see cref="IEnumerator"/> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable) entries).GetEnumerator();
        }

        #endregion

        #endregion

        #region Properties

        /// <summary>
        ///     Returns the number of elements contained in this instance collection.
        /// </summary>
        public int Count => entries.Count;

        /// <summary>
        ///     Gets the element contained by key <param name="item" />.
        /// </summary>
        /// <param name="item">The key which represents the element to be retrieved.</param>
        /// <returns>The object contained by key.</returns>
        public object this[string item]
        {
            // The getter throws KeyNotFoundException for a missing key, and the setter adds or
            // replaces.
            get => entries[item];
            set => entries[item] = value;
        }

        /// <summary>
        ///     Gets the key list contained in this instance collection.
        /// </summary>
        public ICollection<string> Keys => entries.Keys;

        /// <summary>
        ///     Gets the value list contained in this instance collection.
        /// </summary>
        public ICollection<object> Values => entries.Values;

        #endregion
    }
}
