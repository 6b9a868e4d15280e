using System.Collections.Generic;

namespace ComponentPro.Mail
{
    /// <summary>
    /// A generic collection of mail entities.
    /// </summary>
    internal class MailEntityCollection<T>: IEnumerable<T>
    {
        private readonly c_CP _owner = null;
        private readonly List<T> _items;

        /// <summary>
        /// Gets the mail that owns this collection.
        /// </summary>
        internal protected c_CP Owner
        {
            get { return this._owner; }
        }

        /// <summary>
        /// Gets the list containing this collecition's data.
        /// </summary>
        protected List<T> Items
        {
            get { return this._items; }
        }

        /// <summary>
        /// Constructor. 
        /// </summary>
        /// <param name="owner">The mail that owns this collection.</param>
        internal protected MailEntityCollection(c_CP owner)
        {
            this._owner = owner;
            this._items = new List<T>();
        }

        /// <summary>
        /// Returns null for a null or empty collection instead of throwing, so callers can pass a
        /// header list that may not exist.
        /// </summary>
        internal static c_HP GetFirst(MailEntityCollection<c_HP> collection)
        {
            if (collection == null || collection.Count == 0) {
                return null;
            }

            return collection[0];
        }

        /// <summary>
        /// Yields null when there is no first item or when its c_I1C value is not a string.
        /// </summary>
        internal static string GetFirstValue(MailEntityCollection<c_HP> collection)
        {
            c_HP first = GetFirst(collection);
            return first == null ? null : first.c_I1C as string;
        }

        /// <summary>
        /// Returns the same item so a caller can add it and keep using it in one expression. No
        /// duplicate check is made, and items keep insertion order.
        /// </summary>
        internal virtual T Add(T item)
        {
            this.Items.Add(item);
            return item;
        }

        /// <summary>
        /// Gets the number of elements in this collection.
        /// </summary>
        public int Count
        {
            get { return this.Items.Count; }
        }

        /// <summary>
        /// Gets an element in this collecion with the specified index.
        /// </summary>
        /// <param name="index">The index of the element.</param>
        /// <returns>The element at the specfied index.</returns>
        public T this[int index]
        {
            // An index outside 0 to Count - 1 throws ArgumentOutOfRangeException, as List does.
            get { return Items[index]; }
        }

        #region IEnumerable<T> Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.</returns>
        public IEnumerator<T> GetEnumerator()
        {
            // This is the list's own enumerator, so adding items while enumerating throws
            // InvalidOperationException.
            return this.Items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.</returns>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.Items.GetEnumerator();
        }

        #endregion
    }
}
