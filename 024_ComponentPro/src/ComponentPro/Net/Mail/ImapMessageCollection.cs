namespace ComponentPro.Net.Mail
{
    using System;
    using System.Security;
    using System.Security.Permissions;
    using System.Globalization;
    using System.Threading;
    using System.Collections;
    using System.Collections.Generic;


    /// <summary>
    /// A strongly typed collection implementing <see cref="IList{ImapMessage}"/>
    /// interface. The collection contains <see cref="ImapMessage"/> objects representing
    /// messages. Once a message is added to the collection it cannot be addded again,
    /// any attempt to add a copy of the same message to the collection will fail with
    /// an <see cref="ArgumentException"/>.
    /// </summary>
    public sealed class ImapMessageCollection : IList<ImapMessage>
    {
        /// <summary>
        /// Finds a message by its unique identifier.
        /// </summary>
        /// <param name="uniqueId">Identifier of ImapMessage to return.</param> 
        /// <returns>The ImapMessage with the specified unique identifier, or null if not found.</returns>
        public ImapMessage Find(string uniqueId)
        {
            // Hashtable indexing returns null for a missing key instead of throwing, so an unknown
            // unique ID yields null; a null uniqueId makes the Hashtable throw.
            return (ImapMessage)m_uidToMessageHash[uniqueId];
        }

        /// <summary>
        /// Finds a message by its message inbox index.
        /// </summary>
        /// <param name="messageInboxIndex">Identifier of ImapMessage to return.</param>
        /// <returns>The ImapMessage with the specified message inbox index, or null if not found.</returns>
        public ImapMessage Find(int messageInboxIndex)
        {
            // The key is boxed as an int, so only messages added with a nonzero MessageInboxIndex
            // can be found here; index 0 is never stored in this table.
            return (ImapMessage)m_seqNumToMessageHash[messageInboxIndex];
        }

        /// <summary>
        /// Returns an <see cref="ImapMessageSet"/> instance that represents identifier(s)
        /// of the message(s) by UID. Count of messages whose <see cref="ImapMessage.UniqueId"/> 
        /// is not null must be 1 or more.
        /// </summary>
        public ImapMessageSet ToUniqueIdMessageSet()
        {
            return ToMessageSet(false);
        }

        /// <summary>
        /// Returns an <see cref="ImapMessageSet"/> instance that represents identifier(s)
        /// of the particular message(s) by message sequence number. Count of messages whose
        /// <see cref="ImapMessage.MessageInboxIndex"/> is not zero must be 1 or more.
        /// </summary>
        public ImapMessageSet ToSequenceNumberMessageSet()
        {
            return ToMessageSet(true);
        }

        /// <summary>
        /// Messages without the requested identifier are skipped rather than rejected, so the set
        /// can hold fewer entries than the collection has messages.
        /// </summary>
        private ImapMessageSet ToMessageSet(bool sequenceNumberSet)
        {
            // An empty collection returns an untyped empty set instead of throwing, unlike a
            // non-empty collection in which no message has the requested identifier.
            if (m_list.Count == 0)
                return new ImapMessageSet();
            ArrayList arr = new ArrayList();
            foreach (ImapMessage mi in m_list)
            {
                if (sequenceNumberSet)
                {
                    if (mi.MessageInboxIndex != 0)
                        arr.Add(mi.MessageInboxIndex);
                }
                else
                {
                    if(mi.UniqueId!=null)
                        arr.Add(mi.UniqueId);
                }
            }

            // ArrayList.ToArray with an element type gives a typed array, which picks the int[] or
            // string[] constructor overload and with it the set type.
            ImapMessageSet set;
            if (sequenceNumberSet)
                set = new ImapMessageSet((int[])arr.ToArray(typeof(int)));
            else
                set = new ImapMessageSet((string[])arr.ToArray(typeof(string)));
            // Count here is the number of merged ranges, not messages, but it is zero only when no
            // identifier was collected.
            if (set.Count == 0)
            {
                if (sequenceNumberSet)
                    throw new InvalidOperationException("No message info with message inbox index found in the collection.");
                else
                    throw new InvalidOperationException("No message info with unique IDs found in the collection.");
            }
            return set;
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        public object SyncRoot
        {
            // The same list is used as the lock target by every mutating method below, so a caller
            // that locks SyncRoot excludes them all.
            get { return m_list; }
        }

        #region IList<ImapMessageInfo> Members

        /// <summary>
        /// An index of -1 means append, which Add relies on; any other negative index also appends
        /// rather than throwing.
        /// </summary>
        private void LowLevelInsertMsg(int index, ImapMessage item)
        {
            bool lockTaken = false;
            try
            {
                // The lock is taken before the null check so the finally block always sees a
                // consistent lockTaken flag.
                Monitor.Enter(m_list, ref lockTaken);

                if (item == null)
                    throw new ArgumentNullException("item");

                // Both identifiers are checked before anything is changed, and the lookup tables
                // are updated only after the message is in the list.
                if (item.UniqueId != null)
                {
                    if (m_uidToMessageHash.Contains(item.UniqueId))
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Message collection already contains message with unique ID '{0}'.", item.UniqueId), "item");
                }
                if (item.MessageInboxIndex != 0)
                {
                    if (m_seqNumToMessageHash.Contains(item.MessageInboxIndex))
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Message collection already contains message with sequence number '{0}'.", item.MessageInboxIndex), "item");
                }
                // If Insert throws for an index past the end, no table entry has been added yet.
                if (index >= 0)
                    m_list.Insert(index, item);
                else
                    m_list.Add(item);
                if (item.UniqueId != null)
                    m_uidToMessageHash.Add(item.UniqueId, item);
                if (item.MessageInboxIndex != 0)
                    m_seqNumToMessageHash.Add(item.MessageInboxIndex, item);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }

        /// <summary>
        /// Inserts an <see cref="ImapMessage"/> message object at the specified position
        /// in the collection.
        /// Adding same message to the same collection is not allowed
        /// and causes <see cref="ArgumentException" /> exception to be thrown.
        /// </summary>
        /// <param name="index">The zero-based <paramref name="index"/> at which item should be inserted.</param>
        /// <param name="item">The <see cref="ImapMessage"/> to insert.</param>
        public void Insert(int index, ImapMessage item)
        {
            LowLevelInsertMsg(index, item);
        }

        /// <summary>
        /// Adds an <see cref="ImapMessage"/> message object to the collection.
        /// Adding same message to the same collection is not allowed
        /// and causes <see cref="ArgumentException" /> exception to be thrown.
        /// </summary>
        /// <param name="item">The message to add to the collection.</param>
        public void Add(ImapMessage item)
        {
            LowLevelInsertMsg(-1, item);
        }

        /// <summary>
        /// Bit 2 of parts decides whether orphans are collected at all; without it the method
        /// returns null and leaves the list untouched.
        /// </summary>
        internal ImapMessageSet LowLevelGetOrphaned(int parts)
        {
            if ((parts & 2) != 2)
                return null;
            ImapMessageSet orphaned = new ImapMessageSet();
            // Runs without taking the list lock.
            for (int i = 0; i < m_list.Count; i++)
            {
                ImapMessage info = (ImapMessage)m_list[i];
                if (info.UniqueId == null)
                {
                    // Only the sequence-number table is cleaned, because a message without a
                    // UniqueId was never entered in the UID table.
                    m_list.RemoveAt(i);
                    m_seqNumToMessageHash.Remove(info.MessageInboxIndex);
                    // Stepping back keeps the loop on the element that slid into the removed slot,
                    // so adjacent orphans are not skipped.
                    --i;
                    // ImapMessageSet.Add throws for an index of 0 or Int32.MaxValue, so every
                    // orphan must have a positive sequence number.
                    orphaned.Add(info.MessageInboxIndex);
                }
            }
            if (orphaned.Count > 0)
                return orphaned;
            // Returns null rather than an empty set when no message lacked a UniqueId.
            return null;
        }

        /// <summary>
        /// Values of parts from 0x10000000 up are not treated as envelope parts; the new message is
        /// then created with default parts and the data is passed on as non-basic.
        /// </summary>
        internal void LowLevelAddData(int msgInboxIndex, string itemName, object value, int parts)
        {
            bool basic = parts < 0x10000000;
            // Responses for the same sequence number accumulate on one message; a message is
            // created only the first time its number appears.
            ImapMessage item = Find(msgInboxIndex);
            if (item == null)
            {
                if (basic)
                    item = new ImapMessage(msgInboxIndex, (ImapEnvelopeParts)parts);
                else
                    item = new ImapMessage(msgInboxIndex, default(ImapEnvelopeParts));
                // Appended without the lock and without the duplicate checks of LowLevelInsertMsg;
                // Find returning null guarantees the number is not in the table yet.
                m_list.Add(item);
                m_seqNumToMessageHash.Add(msgInboxIndex, item);
            }
            if (itemName == null)
                return;
            if (itemName == "UID")
            {
                string uid = (string)value;
                // The first message to report a given UID keeps the table entry; a later message
                // with the same UID is not indexed by it.
                if (!m_uidToMessageHash.Contains(uid))
                    m_uidToMessageHash.Add(uid, item);
            }
            item.LowLevelAddData(itemName, value, basic);
        }

        /// <summary>
        /// The tables are cleared rather than rebuilt, so after a reset without UniqueId or
        /// MessageInboxIndex the corresponding Find and Remove overloads no longer locate any
        /// message.
        /// </summary>
        internal void LowLevelResetParts(ImapEnvelopeParts parts)
        {
            foreach (ImapMessage info in m_list)
                info.LowLevelResetParts(parts);
            if ((parts & ImapEnvelopeParts.UniqueId) != ImapEnvelopeParts.UniqueId)
                m_uidToMessageHash.Clear();
            if ((parts & ImapEnvelopeParts.MessageInboxIndex) != ImapEnvelopeParts.MessageInboxIndex)
                m_seqNumToMessageHash.Clear();
        }

        /// <summary>
        /// Membership is checked in the list by Equals, and the tables are then cleaned by the
        /// message's own identifiers.
        /// </summary>
        bool ICollection<ImapMessage>.Remove(ImapMessage item)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                if (item == null)
                    throw new ArgumentNullException("item");

                if (!m_list.Contains(item))
                    return false;
                m_list.Remove(item);
                if (item.UniqueId != null)
                    m_uidToMessageHash.Remove(item.UniqueId);
                if (item.MessageInboxIndex != 0)
                    m_seqNumToMessageHash.Remove(item.MessageInboxIndex);
                return true;
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }

        /// <summary>
        /// Removes message from the collection, if the collection contains it.
        /// If collection does not contain specified message <see cref="ArgumentException"/> is thrown.
        /// </summary>
        /// <param name="item">The message to remove from the collection.</param>
        public void Remove(ImapMessage item)
        {
            // The public overload turns the false result of the interface method into an
            // ArgumentException.
            if (!((ICollection<ImapMessage>)this).Remove(item))
                throw new ArgumentException("Message collection does not contain the message.", "item");
        }

        /// <summary>
        /// Removes a message with specified message identifier (<see cref="ImapMessage.UniqueId"/>) from the collection.
        /// </summary>
        /// <param name="uniqueId">The message identifier to remove.</param>
        public void Remove(string uniqueId)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                // Monitor locks are re-entrant, so calling Remove while holding the lock re-enters
                // it on the same thread without deadlock.
                ImapMessage mi = (ImapMessage)m_uidToMessageHash[uniqueId];
                if (mi == null)
                    throw new ArgumentException("Message collection does not contain the message.", "item");
                Remove(mi);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }

        /// <summary>
        /// Removes a message with specified message identifier (<see cref="ImapMessage.MessageInboxIndex"/>) from the collection.
        /// </summary>
        /// <param name="messageInboxIndex">The message identifier to remove.</param>
        public void Remove(int messageInboxIndex)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                // A missing or zero index gives null from the Hashtable and is reported as an
                // ArgumentException.
                ImapMessage mi = (ImapMessage)m_seqNumToMessageHash[messageInboxIndex];
                if (mi == null)
                    throw new ArgumentException("Message collection does not contain the message.", "item");
                Remove(mi);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }

        /// <summary>
        /// Removes the message at the specified index.
        /// If index is out of range the <see cref="ArgumentOutOfRangeException"/> exception is thrown.
        /// </summary>
        /// <param name="index">The zero-based index of the message object to remove.</param>
        public void RemoveAt(int index)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                // Checked before the lookup so the exception carries the offending index.
                if (index < 0 || index >= m_list.Count)
                    throw new ArgumentOutOfRangeException("index", index, "Index is out of the bounds of an array.");
                ImapMessage item = (ImapMessage)m_list[index];
                m_list.RemoveAt(index);
                if (item.UniqueId != null)
                    m_uidToMessageHash.Remove(item.UniqueId);
                if (item.MessageInboxIndex != 0)
                    m_seqNumToMessageHash.Remove(item.MessageInboxIndex);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }

        /// <summary>
        /// Gets a number of messages in the collection .
        /// </summary>
        public int Count
        {
            get { return m_list.Count; }
        }

        /// <summary>
        /// Gets or sets the message stored in this collection at the specified index 
        /// In C# the property can be accessed by using standard array indexing syntax.
        /// </summary>
        /// <param name="index">Index of the message in the collection.</param>
        /// <returns>The message at specified location.</returns>
        public ImapMessage this[int index]
        {
            // Reads without taking the lock; an index out of range throws from the ArrayList.
            get
            {
                return (ImapMessage)m_list[index];
            }
            set
            {
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(m_list, ref lockTaken);
                    // Duplicates are checked against the replaced message so that setting a
                    // message with its own identifiers back at its slot is allowed.
                    ImapMessage oldItem = (ImapMessage)m_list[index];
                    if (value.UniqueId != null)
                    {
                        ImapMessage item = (ImapMessage)m_uidToMessageHash[value.UniqueId];
                        if (item != null && !ReferenceEquals(item, oldItem))
                            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Message collection already contains message with unique ID '{0}'.", value.UniqueId), "item");
                    }
                    if (value.MessageInboxIndex != 0)
                    {
                        ImapMessage item = (ImapMessage)m_seqNumToMessageHash[value.MessageInboxIndex];
                        if (item != null && !ReferenceEquals(item, oldItem))
                            throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Message collection already contains message with sequence number '{0}'.", value.MessageInboxIndex), "item");
                    }
                    // The old entries are removed before the new ones are added, so a value
                    // sharing an identifier with oldItem does not collide in Hashtable.Add.
                    if (oldItem.UniqueId != null)
                        m_uidToMessageHash.Remove(oldItem.UniqueId);
                    if (oldItem.MessageInboxIndex != 0)
                        m_seqNumToMessageHash.Remove(oldItem.MessageInboxIndex);
                    m_list[index] = value;
                    if (value.UniqueId != null)
                        m_uidToMessageHash.Add(value.UniqueId, value);
                    if (value.MessageInboxIndex != 0)
                        m_seqNumToMessageHash.Add(value.MessageInboxIndex, value);
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(m_list);
                }
            }
        }

        /// <summary>
        /// Shared by the public constructor and Clone so the list and both tables are always given
        /// together.
        /// </summary>
        private ImapMessageCollection(ArrayList list, Hashtable uidToMessageHash, Hashtable seqNumToMessageHash)
        {
            m_uidToMessageHash = uidToMessageHash;
            m_seqNumToMessageHash = seqNumToMessageHash;
            m_list = list;
        }

        /// <summary>
        /// Creates an instance of empty collection.
        /// </summary>
        public ImapMessageCollection() : this(new ArrayList(), new Hashtable(), new Hashtable())
        { }

        /// <summary>
        /// Creates a copy of the collection. The messages themselves are shared
        /// between the collection and its copy.
        /// </summary>
        /// <returns>A copy of the collection.</returns>
        public ImapMessageCollection Clone()
        {
            // These are shallow copies: the copy has its own list and tables, but both refer to
            // the same message objects.
            return new ImapMessageCollection((ArrayList)m_list.Clone(), (Hashtable)m_uidToMessageHash.Clone(), (Hashtable)m_seqNumToMessageHash.Clone());
        }

        /// <summary>
        /// Returns an IEnumerator that can be used to iterate through the collection.
        /// </summary>
        /// <returns>An IEnumerator that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_list.GetEnumerator();
        }

        /// <summary>
        /// Returns an IEnumerator that can be used to iterate through the collection.
        /// </summary>
        /// <returns>An IEnumerator that can be used to iterate through the collection.</returns>
        public IEnumerator<ImapMessage> GetEnumerator()
        {
            // Wraps the non-generic list enumerator; enumeration does not lock, and ArrayList
            // enumerators throw if the list changes during iteration.
            return global::c_VU.c_RBA<ImapMessage>(((System.Collections.IEnumerable)this).GetEnumerator());
        }

        /// <summary>
        /// Sorts the elements in the entire collection using ImapMessageComparer.
        /// </summary>
        public void Sort()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                // The default comparer is created lazily and kept for later sorts; it orders by
                // MessageInboxIndex ascending.
                if (m_comparer == null)
                    m_comparer = new ImapMessageComparer();
                m_list.Sort(m_comparer);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }

        /// <summary>
        /// Sorts the elements in the entire collection using the specified comparer.
        /// </summary>
        /// <param name="comparer">The comparer to use when comparing messages, or a null reference (Nothing in Visual Basic) to use the comparer.</param>
        public void Sort(IComparer comparer)
        {
            // The default is resolved outside the lock, so two threads may each create a comparer;
            // both are equivalent.
            if (comparer == null)
            {
                if (m_comparer == null)
                    m_comparer = new ImapMessageComparer();
                comparer = m_comparer;
            }
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                m_list.Sort(comparer);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }

        /// <summary>
        /// Sorts the elements in a range of elements in the collection using the specified comparer.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range to sort.</param>
        /// <param name="count">The length of the range to sort.</param>
        /// <param name="comparer">The comparer to use when comparing messages, or a null reference (Nothing in Visual Basic) to use the comparer.</param>
        public void Sort(Int32 index, Int32 count, IComparer comparer)
        {
            if (comparer == null)
            {
                if (m_comparer == null)
                    m_comparer = new ImapMessageComparer();
                comparer = m_comparer;
            }
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                // ArrayList.Sort throws if index and count do not describe a range inside the
                // list.
                m_list.Sort(index, count, comparer);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }
        #endregion

        #region ICollection<ImapMessageInfo> Members


        bool ICollection<ImapMessage>.IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Clears the collection.
        /// </summary>
        public void Clear()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                m_list.Clear();
                m_uidToMessageHash.Clear();
                m_seqNumToMessageHash.Clear();
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }

        /// <summary>
        /// Copies the collection items to an array.
        /// </summary>
        /// <param name="array">Destination array.</param>
        /// <param name="arrayIndex">Starting index in the array.</param>
        public void CopyTo(ImapMessage[] array, int arrayIndex)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                m_list.CopyTo(array, arrayIndex);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }

        /// <summary>
        /// Finds message index in the collection.
        /// </summary>
        /// <param name="item">An object to search for.</param>
        /// <returns>The index at which item was found.</returns>
        public int IndexOf(ImapMessage item)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                return m_list.IndexOf(item);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }

        /// <summary>
        /// Returns true if collection contains item.
        /// </summary>
        /// <param name="item">An message object to search for in the collection.</param>
        /// <returns>True if collection contains specified message, False otherwise.</returns>
        public bool Contains(ImapMessage item)
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(m_list, ref lockTaken);
                return m_list.Contains(item);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(m_list);
            }
        }
        #endregion

        private readonly ArrayList m_list;

        /// <summary>
        /// NonSerialized has effect only on fields of a serializable type; the tables would be
        /// missing after any such round trip.
        /// </summary>
        [NonSerialized]
        private Hashtable m_uidToMessageHash;

        [NonSerialized]
        private Hashtable m_seqNumToMessageHash;

        [NonSerialized]
        private ImapMessageComparer m_comparer;
    }
}
