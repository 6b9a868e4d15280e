using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Net.Mail
{
    /// <summary>Represents a collection of IMAP messages.</summary>
    public sealed class ImapMessageCollection : IList<ImapMessage>
    {
        /// <summary>
        /// Private high bits carried in the parts value to mark peek and append fetches;
        /// EnvelopePartsMask removes them before they reach ImapMessage.
        /// </summary>
        private const ImapEnvelopeParts PeekBodyPart = (ImapEnvelopeParts)0x10000000;
        private const ImapEnvelopeParts AppendBodyPart = (ImapEnvelopeParts)0x20000000;
        private const ImapEnvelopeParts EnvelopePartsMask = (ImapEnvelopeParts)0x0FFFFFFF;

        [NonSerialized]
        private ImapMessageComparer comparer;

        /// <summary>
        /// The list holds order and is the lock object; uidMessages and indexMessages index the
        /// same messages by unique ID and by sequence number.
        /// </summary>
        private readonly ArrayList list;

        [NonSerialized]
        private Hashtable uidMessages;

        [NonSerialized]
        private Hashtable indexMessages;

        /// <summary>Initializes an instance of the ImapMessageCollection class.</summary>
        public ImapMessageCollection()
            : this(new ArrayList(), new Hashtable(), new Hashtable())
        {
        }

        private ImapMessageCollection(ArrayList list, Hashtable uidMessages, Hashtable indexMessages)
        {
            this.uidMessages = uidMessages;
            this.indexMessages = indexMessages;
            this.list = list;
        }

        /// <summary>Adds a message to end of a collection.</summary>
        /// <param name="item">A message to be added to  a collection.</param>
        /// <exception cref="ArgumentNullException"><i>item</i> is a null reference.</exception>
        /// <exception cref="ArgumentException"><i>item</i> refers to a message with same unique ID already in a collection.
        /// <p>-or-</p>
        /// <p><i>item</i> refers to a message with same sequence number already in a collection.</p>
        /// </exception>
        public void Add(ImapMessage item)
        {
            InsertOrAdd(-1, item);
        }

        /// <summary>
        /// Indexes for parts that were not fetched are cleared so lookups by those keys return
        /// nothing.
        /// </summary>
        internal void SupportedFields(ImapEnvelopeParts value)
        {
            foreach (ImapMessage m in list)
            {
                m.ResetUnrequestedFields(value);
            }
            if ((value & ImapEnvelopeParts.UniqueId) != ImapEnvelopeParts.UniqueId)
            {
                uidMessages.Clear();
            }
            if ((value & ImapEnvelopeParts.MessageInboxIndex) != ImapEnvelopeParts.MessageInboxIndex)
            {
                indexMessages.Clear();
            }
        }

        /// <summary>Removes all messages from a collection.</summary>
        public void Clear()
        {
            lock (list)
            {
                list.Clear();
                uidMessages.Clear();
                indexMessages.Clear();
            }
        }

        /// <summary>Makes a copy of a message collection.</summary>
        /// <returns>A copy of a message collection.</returns>
        public ImapMessageCollection Clone()
        {
            return new ImapMessageCollection((ArrayList)list.Clone(), (Hashtable)uidMessages.Clone(), (Hashtable)indexMessages.Clone());
        }


        /// <summary>Returns an enumerator that iterates a message collection.</summary>
        /// <remarks>
        /// <p>Reset method is disabled for IEnumerator object.</p>
        /// </remarks>
        public IEnumerator<ImapMessage> GetEnumerator()
        {
            return EnumeratorHelper.Cast<ImapMessage>(((IEnumerable)this).GetEnumerator());
        }

        /// <summary>Determines whether a collection of messages contains specified message.</summary>
        /// <param name="item">A message to determine whether a collection contains.</param>
        /// <returns>true if a collection of messages contains specified message; otherwise, false.</returns>
        public bool Contains(ImapMessage item)
        {
            bool result;
            lock (list)
            {
                result = list.Contains(item);
            }
            return result;
        }

        /// <summary>Copies entire collection of messages to a one-dimensional compatible Array, starting at specified index of
        /// the target array.</summary>
        /// <param name="array">A compatible one-dimensional Array to receive the copied messages.</param>
        /// <param name="arrayIndex">A zero-based index in array at which copying begins.</param>
        public void CopyTo(ImapMessage[] array, int arrayIndex)
        {
            lock (list)
            {
                list.CopyTo(array, arrayIndex);
            }
        }

        /// <summary>Finds a message with specified unique ID.</summary>
        /// <param name="uniqueId">An IMAP unique ID or a POP3 UIDL of an e-mail message to find.</param>
        /// <returns>A message with specified unique ID If found; otherwise, null.</returns>
        /// <exception cref="ArgumentNullException"><i>uniqueId</i> is a null reference.</exception>
        public ImapMessage Find(string uniqueId)
        {
            // Returns null when nothing matches.
            return (ImapMessage)uidMessages[uniqueId];
        }

        /// <summary>Finds a message with specified sequence number or zero for a POP3 protocol.</summary>
        /// <param name="sequenceNumber">A IMAP sequence number or zero for a POP3 protocol.</param>
        /// <returns>A message with specified sequence number If found; otherwise, null.</returns>
        public ImapMessage Find(int sequenceNumber)
        {
            return (ImapMessage)indexMessages[sequenceNumber];
        }

        /// <summary>Returns an enumerator for the entire collection.</summary>
        /// <param name="index">The zero-based index in the collection at which the range starts.</param>
        /// <param name="count">The number of elements in the collection to include in the range.</param>
        /// <returns>An enumerator for the entire collection.</returns>
        ///<exception cref="ArgumentOutOfRangeException">
        ///	<para><paramref name="index"/> is less than 0.</para>
        ///	<para>-or-</para>
        ///	<para><paramref name="count"/> is less than 0.</para>
        ///</exception>
        ///<exception cref="ArgumentException">
        ///	<para><paramref name="index"/> and <paramref name="count"/> do not denote 
        ///	a valid range of elements in the <see cref="ImapMessageCollection"/>.</para>
        /// </exception>
        public IEnumerator GetEnumerator(int index, int count)
        {
            return list.GetEnumerator(index, count);
        }

        /// <summary>Searches for the specified message and returns its index.</summary>
        /// <param name="item">The message to locate. The value can be a null reference.</param>
        /// <returns>An index of the message in the ImapMessageCollection if found in the collection; otherwise, -1.</returns>
        public int IndexOf(ImapMessage item)
        {
            int result;
            lock (list)
            {
                result = list.IndexOf(item);
            }
            return result;
        }

        /// <summary>Inserts a message into a collection at specified index.</summary>
        /// <param name="index">The zero-based index at which messages should be inserted.</param>
        /// <param name="item">A message to insert.</param>
        /// <remarks>
        /// <p>If <i>index</i> equals the number of items in a collection, a message is added to the end of a collection.</p>
        /// </remarks>
        public void Insert(int index, ImapMessage item)
        {
            InsertOrAdd(index, item);
        }

        private void InsertOrAdd(int index, ImapMessage item)
        {
            lock (list)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                // Both duplicate checks happen before anything is changed, and the indexes are
                // updated only after the message is in the list.
                if (item.UniqueId != null)
                {
                    if (uidMessages.ContainsKey(item.UniqueId))
                    {
                        throw new ArgumentException(string.Format("ImapMessageCollection already contains message with unique ID '{0}'.", item.UniqueId), "item");
                    }
                }
                // Sequence number 0 means none and is never indexed.
                if (item.MessageInboxIndex != 0)
                {
                    if (indexMessages.ContainsKey(item.MessageInboxIndex))
                    {
                        throw new ArgumentException(string.Format("ImapMessageCollection already contains message with sequence number '{0}'.", item.MessageInboxIndex), "item");
                    }
                }

                if (index >= 0)
                    list.Insert(index, item);
                else
                    list.Add(item);
                if (item.UniqueId != null)
                    uidMessages.Add(item.UniqueId, item);
                if (item.MessageInboxIndex != 0)
                    indexMessages.Add(item.MessageInboxIndex, item);
            }
        }

        bool ICollection<ImapMessage>.Remove(ImapMessage item)
        {
            lock (list)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }

                if (!list.Contains(item))
                    return false;

                list.Remove(item);
                if (item.UniqueId != null)
                {
                    uidMessages.Remove(item.UniqueId);
                }

                if (item.MessageInboxIndex != 0)
                {
                    indexMessages.Remove(item.MessageInboxIndex);
                }

                return true;
            }
        }

        /// <summary>Removes a message from a collection.</summary>
        /// <param name="item">A message to remove from a collection.</param>
        public void Remove(ImapMessage item)
        {
            if (!((ICollection<ImapMessage>)this).Remove(item))
            {
                throw new ArgumentException("FolderCollection does not contain the message.", "item");
            }
        }

        /// <summary>Removes a message with specified unique ID from a message collection.</summary>
        /// <param name="uniqueId">A unique ID of an e-mail message to remove.</param>
        public void Remove(string uniqueId)
        {
            lock (list)
            {
                var item = (ImapMessage)uidMessages[uniqueId];
                if (item == null)
                {
                    throw new ArgumentException("FolderCollection does not contain the message.", "item");
                }
                // The lock is reentrant, so calling Remove while holding it is allowed.
                Remove(item);
            }
        }

        /// <summary>Removes a message with specified sequence number from a message collection.</summary>
        /// <param name="sequenceNumber">A sequence number of an e-mail message to remove.</param>
        public void Remove(int sequenceNumber)
        {
            lock (list)
            {
                var item = (ImapMessage)indexMessages[sequenceNumber];
                if (item == null)
                {
                    throw new ArgumentException("FolderCollection does not contain the message.", "item");
                }
                Remove(item);
            }
        }

        /// <summary>Removes a message at a specified index in a message collection.</summary>
        /// <param name="index">An index of a message to remove.</param>
        public void RemoveAt(int index)
        {
            lock (list)
            {
                if (index < 0 || index >= list.Count)
                {
                    throw new ArgumentOutOfRangeException("index", (object)index, "Index is out of the bounds of an array.");
                }
                var item = (ImapMessage)list[index];
                list.RemoveAt(index);
                if (item.UniqueId != null)
                {
                    uidMessages.Remove(item.UniqueId);
                }
                if (item.MessageInboxIndex != 0)
                {
                    indexMessages.Remove(item.MessageInboxIndex);
                }
            }
        }



        internal ImapMessageSet GetMissingIndexes(ImapEnvelopeParts value)
        {
            // Only applies when UIDs were requested and the fetch was not a peek.
            if ((value & ImapEnvelopeParts.UniqueId) != ImapEnvelopeParts.UniqueId)
            {
                return null;
            }
            if ((value & PeekBodyPart) == PeekBodyPart)
            {
                return null;
            }
            var missingIndexes = new ImapMessageSet();
            for (int i = 0; i < list.Count; i++)
            {
                var message = (ImapMessage)list[i];
                // Messages that came back without a UID are dropped and their sequence numbers are
                // returned, presumably so they can be fetched again; i is stepped back to keep the
                // position.
                if (message.UniqueId == null)
                {
                    // remove messages with no unique IDs
                    list.RemoveAt(i);

                    indexMessages.Remove(message.MessageInboxIndex);
                    i--;
                    missingIndexes.Add(message.MessageInboxIndex);
                }
            }
            if (missingIndexes.Count > 0)
            {
                return missingIndexes;
            }
            return null;
        }

        internal void SetValue(int sequenceNumber, string propertyName, object propertyValue, ImapEnvelopeParts flags)
        {
            // Creates a message the first time a sequence number appears in fetch data, so fetch
            // lines can be applied in any order.
            ImapMessage message = Find(sequenceNumber);
            if (message == null)
            {
                message = new ImapMessage(sequenceNumber, (flags & EnvelopePartsMask));
                list.Add(message);
                indexMessages.Add(sequenceNumber, message);
            }


            if (propertyName == null)
            {
                // the message stays in the list without further data
                return;
            }

            if (propertyName == "UID")
            {
                var uid = (string)propertyValue;
                // Only the first message seen with a given UID is indexed.
                if (!uidMessages.ContainsKey(uid))
                {
                    uidMessages.Add(uid, message);
                }
            }

            var isPeek = ((flags & PeekBodyPart) == PeekBodyPart);
            var isAppending = ((flags & AppendBodyPart) == AppendBodyPart);

            // Append flag inverted: appended data is passed as false to the last argument.
            message.SetField(propertyName, propertyValue, !isAppending);
        }

        /// <summary>Sorts the elements in a message collection by CompareTo method.</summary>
        public void Sort()
        {
            lock (list)
            {
                if (comparer == null)
                {
                    comparer = new ImapMessageComparer();
                }
                list.Sort(comparer);
            }
        }

        /// <summary>Sorts the elements in a message collection by using the specified comparer.</summary>
        public void Sort(IComparer comparer)
        {
            // A null comparer falls back to the default one, which is cached.
            if (comparer == null)
            {
                if (this.comparer == null)
                {
                    this.comparer = new ImapMessageComparer();
                }
                comparer = this.comparer;
            }
            lock (list)
            {
                list.Sort(comparer);
            }
        }

        /// <summary>
        /// Sorts the elements in a range of elements in a message collection by using the specified comparer.
        /// </summary>
        public void Sort(int index, int count, IComparer comparer)
        {
            if (comparer == null)
            {
                if (this.comparer == null)
                {
                    this.comparer = new ImapMessageComparer();
                }
                comparer = this.comparer;
            }
            lock (list)
            {
                list.Sort(index, count, comparer);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }


        /// <summary>
        /// Messages without the requested kind of ID are skipped; an empty collection gives an
        /// empty set, but a non-empty collection with no usable IDs throws.
        /// </summary>
        private ImapMessageSet GetMessageIds(bool sequenceNumbers)
        {
            if (list.Count == 0)
            {
                return new ImapMessageSet();
            }
            var ids = new ArrayList();
            foreach (ImapMessage message in list)
            {
                if (sequenceNumbers)
                {
                    if (message.MessageInboxIndex != 0)
                    {
                        ids.Add(message.MessageInboxIndex);
                    }
                }
                else
                {
                    if (message.UniqueId != null)
                    {
                        ids.Add(message.UniqueId);
                    }
                }
            }
            ImapMessageSet result;
            if (sequenceNumbers)
            {
                result = new ImapMessageSet((int[])ids.ToArray(typeof(int)));
            }
            else
            {
                result = new ImapMessageSet((string[])ids.ToArray(typeof(string)));
            }
            if (result.Count != 0)
            {
                return result;
            }
            if (sequenceNumbers)
            {
                throw new InvalidOperationException("No message info with sequence number found in the collection.");
            }
            throw new InvalidOperationException("No message info with unique IDs found in the collection.");
        }

        /// <summary>Makes a message ID collection with sequence numbers of all messages in a message collection.</summary>
        /// <returns>An ImapMessageSet that includes sequence numbers of all messages in a message collection.</returns>
        public ImapMessageSet ToSequenceNumberMessageSet()
        {
            return GetMessageIds(true);
        }

        /// <summary>Makes a message ID collection with unique IDs of all messages in a message collection.</summary>
        /// <returns>An ImapMessageSet that includes unique IDs of all messages in a message collection.</returns>
        public ImapMessageSet ToUniqueIdMessageSet()
        {
            return GetMessageIds(false);
        }

        /// <summary>Gets the number of messages.</summary>
        /// <returns>A number of messages in a collection.</returns>
        public int Count
        {
            get { return list.Count; }
        }

        /// <summary>Gets or sets a message at specified index in a collection.</summary>
        /// <param name="index">An index of a message (zero based). Is less than 0 or equal to or greater than getter Count property.</param>
        /// <returns>A message at specified index.</returns>
        public ImapMessage this[int index]
        {
            get
            {
                return (ImapMessage)list[index];
            }
            set
            {
                lock (list)
                {
                    // Duplicates are checked against every other message first, so a failed set
                    // leaves both indexes and the list unchanged.
                    var oldValue = (ImapMessage)list[index];
                    if (value.UniqueId != null)
                    {
                        var found = (ImapMessage)uidMessages[value.UniqueId];
                        if (found != null && found != oldValue)
                        {
                            throw new ArgumentException(string.Format("ImapMessageCollection already contains message with unique ID '{0}'.", oldValue.UniqueId), "item");
                        }
                    }
                    if (value.MessageInboxIndex != 0)
                    {
                        var found = (ImapMessage)indexMessages[value.MessageInboxIndex];
                        if (found != null && found != oldValue)
                        {
                            throw new ArgumentException(string.Format("ImapMessageCollection already contains message with sequence number '{0}'.", oldValue.MessageInboxIndex), "item");
                        }
                    }


                    // The old entries are removed before the new ones are added, so replacing a
                    // message with one that has the same ID still works.
                    if (oldValue.UniqueId != null)
                    {
                        uidMessages.Remove(oldValue.UniqueId);
                    }
                    if (oldValue.MessageInboxIndex != 0)
                    {
                        indexMessages.Remove(oldValue.MessageInboxIndex);
                    }


                    list[index] = value;

                    if (value.UniqueId != null)
                    {
                        uidMessages.Add(value.UniqueId, value);
                    }
                    if (value.MessageInboxIndex != 0)
                    {
                        indexMessages.Add(value.MessageInboxIndex, value);
                    }
                }
            }
        }

        /// <summary>Gets an object that can be used to synchronize access to a collection.</summary>
        /// <returns>An object that can be used to synchronize access to a collection.</returns>
        public object SyncRoot
        {
            get { return list; }
        }

        bool ICollection<ImapMessage>.IsReadOnly
        {
            get { return false; }
        }
    }
}
