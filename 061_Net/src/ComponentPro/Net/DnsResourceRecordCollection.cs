/*
 * A list of parsed resource records that is read-only from outside the assembly, backed by an
 * untyped ArrayList. Only code inside the assembly can add items, through AddRecord. The
 * ICollection<T> Add and Remove are explicit and throw NotSupportedException, and IsReadOnly
 * reports true, though the public Clear still empties the list. Items keep the order in which the
 * message parser added them, and the indexer and copy methods hand them back as
 * IDnsResourceRecord.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Net
{
    /// <summary>
    /// A collection of <see cref="IDnsResourceRecord"/>.
    /// </summary>
    public partial class DnsResourceRecordCollection : ICollection, ICollection<IDnsResourceRecord>, IEnumerable<IDnsResourceRecord>
    {
        /// <summary>
        /// Every addition comes through AddRecord, which takes only IDnsResourceRecord values, so
        /// the indexer's cast holds for every entry.
        /// </summary>
        private readonly ArrayList items = new ArrayList();

        /// <summary>
        /// Appends in call order with no null or duplicate check, so Parse keeps the record order
        /// of the message.
        /// </summary>
        internal void AddRecord(IDnsResourceRecord resourceRecord)
        {
            items.Add(resourceRecord);
        }

        /// <summary>
        /// Reachable only through an ICollection&lt;IDnsResourceRecord&gt; reference, and it always
        /// throws there.
        /// </summary>
        void ICollection<IDnsResourceRecord>.Add(IDnsResourceRecord item)
        {
            throw new NotSupportedException("ReadonlyCollection does not support this method.");
        }

        #region ICollection<IDnsResourceRecord> Members

        /// <summary>
        /// Copies the collection of the DNS resource records to an array.
        /// </summary>
        /// <param name="array">The array to copy to.</param>
        /// <param name="index">The zero-based relative index in the array at which copy is to begin.</param>
        public void CopyTo(IDnsResourceRecord[] array, int index)
        {
            // Delegates to ArrayList.CopyTo, which throws if array is null, if index is negative,
            // or if the items do not fit after index.
            this.items.CopyTo(array, index);
        }

        #endregion ICollection<IDnsResourceRecord> Members

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator for the collection.</returns>
        public IEnumerator GetEnumerator()
        {
            // foreach binds to this public method, so items come back as object unless the loop
            // declares a type, in which case each item is cast to it.
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        #endregion IEnumerable Members

        /// <summary>
        /// Gets the zero-based index of the item.
        /// </summary>
        /// <param name="value">The value of the item</param>
        /// <returns>The zero-based relative index in the array at which to get.</returns>
        public int IndexOf(IDnsResourceRecord value)
        {
            // Uses ArrayList.IndexOf, which compares with Equals and returns -1 when the record is
            // absent.
            return items.IndexOf(value);
        }

        #region ICollection Members

        void ICollection.CopyTo(Array array, int index)
        {
            items.CopyTo(array, index);
        }

        /// <summary>
        /// Clears the inner collection.
        /// </summary>
        public void Clear()
        {
            // Clear is public and empties the list even though IsReadOnly reports true.
            items.Clear();
        }

        bool ICollection<IDnsResourceRecord>.Remove(IDnsResourceRecord item)
        {
            throw new NotSupportedException("ReadonlyCollection does not support this method.");
        }

        /// <summary>
        /// Determine whether contains the specified value.
        /// </summary>
        /// <param name="item">Value of the data.</param>
        /// <returns>True or False</returns>
        public bool Contains(IDnsResourceRecord item)
        {
            return items.Contains(item);
        }

        #endregion ICollection Members

        /// <summary>
        /// Gets the count of the DNS resource record.
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Gets the flag that indicates whether the collection is ReadOnly.
        /// </summary>
        public bool IsReadOnly
        {
            // This is a constant that does not change when AddRecord or Clear alter the contents.
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether the collection is synchronized.
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the <see cref="IDnsResourceRecord"/> at the specified index position.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns><see cref="IDnsResourceRecord"/></returns>
        public IDnsResourceRecord this[int index]
        {
            get
            {
                // An index outside 0 to Count-1 throws ArgumentOutOfRangeException from the
                // ArrayList.
                return (IDnsResourceRecord)items[index];
            }
        }

        /// <summary>
        /// Gets the inner object.
        /// </summary>
        public object SyncRoot
        {
            get
            {
                // Returns the ArrayList's own lock object; since IsSynchronized is false, callers
                // that share the collection across threads lock on it themselves.
                return items.SyncRoot;
            }
        }

        /// <summary>
        /// Gets the flag that indicates whether the collection is Fixed Size.
        /// </summary>
        public bool IsFixedSize
        {
            get
            {
                return false;
            }
        }
    }
}
