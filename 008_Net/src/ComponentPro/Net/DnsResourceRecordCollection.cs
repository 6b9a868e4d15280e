/*
 * Read-only view of resource records held in an ArrayList, filled by DnsQueryMessage.Parse through
 * the internal Add. Public callers can enumerate, index, search and copy the records. The
 * ICollection<T> Add and Remove members throw NotSupportedException, and IsReadOnly reports true.
 * Generic enumeration wraps the non-generic ArrayList enumerator through EnumeratorHelper.Create.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents a collection of <see cref="IDnsResourceRecord"/>.
    /// </summary>
    [Serializable]
    public class DnsResourceRecordCollection : ICollection, ICollection<IDnsResourceRecord>
    {
        /// <summary>
        /// Stores the records as object, so the indexer and the typed enumeration cast them back to
        /// IDnsResourceRecord.
        /// </summary>
        private readonly ArrayList	m_records = new ArrayList();
        
        /// <summary>
        /// The only member that adds records; because it is internal, code outside the assembly
        /// cannot add to the collection.
        /// </summary>
        internal void Add(IDnsResourceRecord record)
        {
            m_records.Add(record);
        }

        /// <summary>
        /// Reached only through an ICollection&lt;IDnsResourceRecord&gt; reference, and it always
        /// throws, in line with IsReadOnly.
        /// </summary>
        void ICollection<IDnsResourceRecord>.Add(IDnsResourceRecord value)
        {
            throw new NotSupportedException("ReadonlyCollection does not support this method.");
        }

        /// <summary>
        /// Copies the elements of the collection to an <see cref="Array"/>, starting at a particular <see cref="Array"/> index.
        /// </summary>
        /// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the elements copied from the collection. The Array must have zero-based indexing.</param>
        /// <param name="index">The zero-based index in array at which copying begins. </param>
        public void CopyTo(IDnsResourceRecord[] array, int index)
        {
            // Delegates to ArrayList.CopyTo, which throws if the array has too little room from
            // index onwards.
            m_records.CopyTo(array, index);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>A <see cref="IEnumerator"/> for the <see cref="DnsResourceRecordCollection"/>.</returns>
        public IEnumerator GetEnumerator()
        {
            return m_records.GetEnumerator();
        }

        IEnumerator<IDnsResourceRecord> IEnumerable<IDnsResourceRecord>.GetEnumerator()
        {
            // Adapts the untyped enumerator, so foreach over the generic interface yields
            // IDnsResourceRecord items.
            return EnumeratorHelper.Create<IDnsResourceRecord>(GetEnumerator());
        }

        /// <summary>
        /// Returns the index of a particular <see cref="IDnsResourceRecord"/> in the collection.
        /// </summary>
        /// <param name="value">A <see cref="IDnsResourceRecord"/>.</param>
        /// <returns>
        /// The index of value if found in the list; otherwise, -1.
        /// </returns>
        public int IndexOf(IDnsResourceRecord value)
        {
            // Uses ArrayList.IndexOf, which compares with Equals; for record classes that do not
            // override Equals, only the same instance matches.
            return m_records.IndexOf(value);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            m_records.CopyTo(array, index);
        }

        /// <summary>
        /// Removes all items from the collection.
        /// </summary>
        public void Clear()
        {
            m_records.Clear();
        }

        /// <summary>
        /// Always throws, like the generic Add.
        /// </summary>
        bool ICollection<IDnsResourceRecord>.Remove(IDnsResourceRecord item)
        {
            throw new NotSupportedException("ReadonlyCollection does not support this method.");
        }

        /// <summary>
        /// Determines whether the collection contains a specific record.
        /// </summary>
        /// <param name="item">A <see cref="IDnsResourceRecord"/>.</param>
        /// <returns><b>true</b> if the <see cref="DnsResourceRecordCollection"/> contains the specified record; otherwise, <b>false</b>.</returns>
        public bool Contains(IDnsResourceRecord item)
        {
            return m_records.Contains(item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_records.GetEnumerator();
        }

        /// <summary>
        /// Gets the count of records in the collection.
        /// </summary>
        /// <value>The number of records in the collection. </value>
        public int Count
        {
            get
            {
                return m_records.Count;
            }
        }

        /// <summary>
        /// Gets tthe flag indicating whether the collection is read-only.
        /// </summary>
        /// <value>Always true. DnsResourceRecordCollection is a built-in read-only collection.</value>
        public bool IsReadOnly
        {
            get
            {
                // Reported as true for every instance; records are added only through the internal
                // Add.
                return true;
            }
        }

        /// <summary>
        /// Indexes into the collection for a particular <see cref="IDnsResourceRecord"/>.
        /// </summary>
        /// <value>The <see cref="IDnsResourceRecord"/> at the specified index.</value>
        public IDnsResourceRecord this[int index]
        {
            get
            {
                // Casts the stored object; an index outside 0 to Count - 1 throws
                // ArgumentOutOfRangeException from ArrayList.
                return (IDnsResourceRecord)m_records[index];
            }
        }

        /// <summary>
        /// Gets a flag indicating whether the collection is synchronized (always false).
        /// </summary>
        /// <value>Always <b>false</b>. <see cref="DnsResourceRecordCollection"/> is not synchronized.</value>
        public bool IsSynchronized
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets an object suitable for synchronized access to the collection.
        /// </summary>
        /// <value>The current instance of <see cref="DnsResourceRecordCollection"/>.</value>
        public object SyncRoot
        {
            get
            {
                // Returns the ArrayList's sync object, so locking on it guards the same list that
                // Add and Clear change.
                return m_records.SyncRoot;
            }
        }

        /// <summary>
        /// Gets a flag indicating whether the collection has a fixed size.
        /// </summary>
        /// <value>Always <b>false</b>.</value>
        public bool IsFixedSize
        {
            get
            {
                // False because the list can still grow through the internal Add.
                return false;
            }
        }
    }
}
