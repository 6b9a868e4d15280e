/*
 * Keeps POP3 messages in list order and also indexes them by unique ID and by inbox sequence
 * number for direct lookup. Every change goes through the list, locked on the list itself, and
 * updates all three structures together. Messages with a null ID or a zero sequence number are
 * kept in the list but are not indexed. The indexes are excluded from serialization and are
 * rebuilt from the list after deserialization. Find, Count, the indexer getter and the enumerators
 * read without taking the lock.
 */
namespace ComponentPro.Net.Mail
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.Threading;
	
	
	[Serializable()]
	public sealed partial class Pop3MessageCollection : IList<Pop3Message>, IDeserializationCallback
	{
		/// <summary>
		/// Default comparer, created lazily the first time a sort runs without an explicit
		/// comparer.
		/// </summary>
		[NonSerialized()]
		private Pop3MessageComparer m_comparer;
		/// <summary>
		/// The only serialized store; it is also the lock object and the SyncRoot.
		/// </summary>
		private readonly ArrayList m_list;
		[NonSerialized()]
		private Hashtable m_indexedByUid;
		[NonSerialized()]
		private Hashtable m_indexedBySeqNo;
		public Pop3MessageCollection() : 
				this(new ArrayList(), new Hashtable(), new Hashtable())
		{
		}
		
		/// <summary>
		/// Takes the three structures as given, so Clone can pass in copies without re-adding every
		/// message.
		/// </summary>
		private Pop3MessageCollection(ArrayList list, Hashtable uidTable, Hashtable seqNoTable)
		{
			this.m_indexedByUid = uidTable;
			this.m_indexedBySeqNo = seqNoTable;
			this.m_list = list;
		}
		
		public void Add(Pop3Message item)
		{
            // Index -1 tells InternalAdd to append rather than insert.
            this.InternalAdd(-1, item);
		}
		
		/// <summary>
		/// Used when loading server listings. Unlike the public path, a repeated unique ID is
		/// tolerated when undupe is true. The message still enters the list, but the ID index keeps
		/// pointing at the earlier message, so two listed messages sharing ID "A" both appear in
		/// the list while Find("A") returns the first one.
		/// </summary>
		internal void InternalAdd(Pop3Message item, bool undupe)
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                if (item.UniqueId != null)
                {
                    // When undupe is false, a repeated ID is treated as an invalid server response
                    // rather than a caller error.
                    if (this.m_indexedByUid.ContainsKey(item.UniqueId))
                    {
                        if (!undupe)
                        {
                            Pop3Exception exception = new Pop3Exception(string.Format("POP3 message list contains more than one message with an identical sequence number '{0}'.", item.MessageInboxIndex), MailClientExceptionStatus.InvalidResponse);
                            // The Data entries give callers the error code, the unique ID and the
                            // sequence number without parsing the message text.
                            IDictionary data = exception.Data;
                            data["errorCode"] = 30010;
                            data["uniqueId"] = item.UniqueId;
                            data["sequenceNumber"] = item.MessageInboxIndex;
                            throw exception;
                        }
                    }
                    else
                    {
                        this.m_indexedByUid.Add(item.UniqueId, item);
                    }
                }
                // Sequence numbers are checked in every case, so a repeated non-zero number always
                // throws, even when undupe is true.
                if (item.MessageInboxIndex != 0)
                {
                    if (this.m_indexedBySeqNo.ContainsKey(item.MessageInboxIndex))
                    {
                        Pop3Exception exception2 = new Pop3Exception(string.Format("POP3 message list contains more than one message with an identical sequence number '{0}'.", item.MessageInboxIndex), MailClientExceptionStatus.InvalidResponse);
                        IDictionary dictionary2 = exception2.Data;
                        dictionary2["errorCode"] = 30010;
                        dictionary2["uniqueId"] = item.UniqueId;
                        dictionary2["sequenceNumber"] = item.MessageInboxIndex;
                        throw exception2;
                    }
                    this.m_indexedBySeqNo.Add(item.MessageInboxIndex, item);
                }
                this.m_list.Add(item);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
		}
		
		public void Clear()
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            try
            {
                // All three structures are emptied under one lock, so no reader that takes the
                // lock sees the list and the indexes out of step.
                Monitor.Enter(lockTarget, ref flag);
                this.m_list.Clear();
                this.m_indexedByUid.Clear();
                this.m_indexedBySeqNo.Clear();
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
		}
		
		public Pop3MessageCollection Clone()
		{
			// ArrayList and Hashtable clones are shallow: the new collection can be changed on its
			// own, but it shares the same Pop3Message instances.
			return new Pop3MessageCollection(((ArrayList) (this.m_list.Clone())), ((Hashtable) (this.m_indexedByUid.Clone())), ((Hashtable) (this.m_indexedBySeqNo.Clone())));
		}
		
		public bool Contains(Pop3Message item)
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            bool flag2 = default(bool);
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                flag2 = this.m_list.Contains(item);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
            return flag2;
		}
		
		public void CopyTo(Pop3Message[] array, int arrayIndex)
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                this.m_list.CopyTo(array, arrayIndex);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
		}
		
		public Pop3Message Find(string uniqueId)
		{
			// Returns null for an unknown ID, because the Hashtable indexer yields null for a
			// missing key. A null ID throws ArgumentNullException from the Hashtable.
			return ((Pop3Message) (this.m_indexedByUid[uniqueId]));
		}
		
		public Pop3Message Find(int sequenceNumber)
		{
			// The int is boxed to match the boxed keys stored by the add paths. Returns null when
			// absent, which also covers 0.
			return ((Pop3Message) (this.m_indexedBySeqNo[sequenceNumber]));
		}
		
		public IEnumerator GetEnumerator(int index, int count)
		{
			// Enumerates only count items starting at index, straight from the list and without
			// locking.
			return this.m_list.GetEnumerator(index, count);
		}
		
		public int IndexOf(Pop3Message item)
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            int num = default(int);
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                num = this.m_list.IndexOf(item);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
            return num;
		}
		
		public void Insert(int index, Pop3Message item)
		{
            // A negative index reaches InternalAdd's append branch, so Insert(-1, m) appends
            // instead of throwing.
            this.InternalAdd(index, item);
		}
		
		/// <summary>
		/// Validates both keys before touching anything, so a rejected item leaves the list and
		/// both indexes unchanged.
		/// </summary>
		private void InternalAdd(int index, Pop3Message item)
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                if (item.UniqueId != null)
                {
                    if (this.m_indexedByUid.ContainsKey(item.UniqueId))
                    {
                        string message = "Pop3MessageCollection already contains message with unique ID '{0}'.";
                        object[] args = new object[] { 
                            item.UniqueId
                         };
                        throw new ArgumentException(string.Format(message, args), "item");
                    }
                }
                if (item.MessageInboxIndex != 0)
                {
                    if (this.m_indexedBySeqNo.ContainsKey(item.MessageInboxIndex))
                    {
                        string text2 = "Pop3MessageCollection already contains message with sequence number '{0}'.";
                        object[] objArray2 = new object[] { 
                            item.MessageInboxIndex
                         };
                        throw new ArgumentException(string.Format(text2, objArray2), "item");
                    }
                }
                // Inserting before indexing means an out-of-range index makes ArrayList.Insert
                // throw while no index entry has yet been added.
                if (index >= 0)
                {
                    this.m_list.Insert(index, item);
                }
                else
                {
                    this.m_list.Add(item);
                }
                // Keys are indexed only after both checks pass and the list has accepted the item.
                if (item.UniqueId != null)
                {
                    this.m_indexedByUid.Add(item.UniqueId, item);
                }
                if (item.MessageInboxIndex != 0)
                {
                    this.m_indexedBySeqNo.Add(item.MessageInboxIndex, item);
                }
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
		}
		
		public void Remove(Pop3Message item)
		{
			// Turns the interface method's false result into an exception for callers who expect
			// the message to be present.
			if (!((ICollection<Pop3Message>)this).Remove(item))
			{
				throw new ArgumentException("Pop3MessageCollection does not contain the message.", "item");
			}
		}
		
		public void Remove(string uniqueId)
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                // Looks up the message under the lock. The nested Remove takes the same lock
                // again, which Monitor allows on the owning thread.
                Pop3Message item = (Pop3Message) this.m_indexedByUid[uniqueId];
                if (item == null)
                {
                    throw new ArgumentException("Pop3MessageCollection does not contain the message.", "item");
                }
                this.Remove(item);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
		}
		
		public void Remove(int sequenceNumber)
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                // The int is boxed to match the stored keys, and 0 is never found.
                Pop3Message item = (Pop3Message) this.m_indexedBySeqNo[sequenceNumber];
                if (item == null)
                {
                    throw new ArgumentException("Pop3MessageCollection does not contain the message.", "item");
                }
                this.Remove(item);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
		}
		
		public void RemoveAt(int index)
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                // An explicit bounds check gives a clear message before the list is touched.
                if ((index < 0) || (index >= this.m_list.Count))
                {
                    throw new ArgumentOutOfRangeException("index", index, "Index is out of the bounds of an array.");
                }
                Pop3Message message = (Pop3Message) this.m_list[index];
                this.m_list.RemoveAt(index);
                // The index entries are removed by the removed message's own keys, mirroring what
                // the add paths inserted.
                if (message.UniqueId != null)
                {
                    this.m_indexedByUid.Remove(message.UniqueId);
                }
                if (message.MessageInboxIndex != 0)
                {
                    this.m_indexedBySeqNo.Remove(message.MessageInboxIndex);
                }
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
		}
		
		public void Sort()
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                // The default orders by inbox index, ascending.
                if (this.m_comparer == null)
                {
                    this.m_comparer = new Pop3MessageComparer();
                }
                // Sorting reorders only the list. The indexes map keys to messages, not to
                // positions, so they stay valid.
                this.m_list.Sort(this.m_comparer);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
		}
		
		public void Sort(IComparer comparer)
		{
			// A null comparer falls back to the shared default instead of reaching ArrayList.Sort.
			if (comparer == null)
			{
				if (this.m_comparer == null)
				{
					this.m_comparer = new Pop3MessageComparer();
				}
				comparer = this.m_comparer;
			}
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                this.m_list.Sort(comparer);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
		}
		
		public void Sort(int index, int count, IComparer comparer)
		{
			if (comparer == null)
			{
				if (this.m_comparer == null)
				{
					this.m_comparer = new Pop3MessageComparer();
				}
				comparer = this.m_comparer;
			}
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                // Only the range [index, index + count) is reordered. ArrayList validates the
                // range.
                this.m_list.Sort(index, count, comparer);
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
		}
		
		bool ICollection<Pop3Message>.Remove(Pop3Message item)
		{
            ArrayList lockTarget = this.m_list;
            bool flag = false;
            bool flag2 = default(bool);
            try
            {
                Monitor.Enter(lockTarget, ref flag);
                // Thrown inside the try, so the finally block still releases the lock.
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                // Pop3Message is sealed and defines no Equals, so membership and removal use
                // reference identity.
                if (!this.m_list.Contains(item))
                {
                    flag2 = false;
                }
                else
                {
                    this.m_list.Remove(item);
                    // The index entries are removed by key after the list has removed the item.
                    if (item.UniqueId != null)
                    {
                        this.m_indexedByUid.Remove(item.UniqueId);
                    }
                    if (item.MessageInboxIndex != 0)
                    {
                        this.m_indexedBySeqNo.Remove(item.MessageInboxIndex);
                    }
                    flag2 = true;
                }
            }
            finally
            {
                if (flag)
                {
                    Monitor.Exit(lockTarget);
                }
            }
            return flag2;
		}
		
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.m_list.GetEnumerator();
		}
		
		void IDeserializationCallback.OnDeserialization(object sender)
		{
			// The non-serialized tables are null after deserialization, so new ones must exist
			// before any lookup or add.
			this.m_indexedByUid = new Hashtable();
			this.m_indexedBySeqNo = new Hashtable();
			for (int i = 0; (i < this.m_list.Count); i = (i + 1))
			{
				Pop3Message item = ((Pop3Message) (this.m_list[i]));
				// Duplicates are skipped rather than rejected, so the first message in list order
				// keeps each key, and deserialization never throws here.
				if ((item.UniqueId != null) && !this.m_indexedByUid.ContainsKey(item.UniqueId))
				{
					this.m_indexedByUid.Add(item.UniqueId, item);
				}
				if ((item.MessageInboxIndex != 0) && !this.m_indexedBySeqNo.ContainsKey(item.MessageInboxIndex))
				{
					this.m_indexedBySeqNo.Add(item.MessageInboxIndex, item);
				}
			}
		}
		
		public int Count
		{
			get
			{
				return this.m_list.Count;
			}
		}
		
		/// <summary>
		/// Setting an item swaps the message at one position and moves its index entries to the new
		/// message.
		/// </summary>
		public Pop3Message this[int index]
		{
			get
			{
				return ((Pop3Message) (this.m_list[index]));
			}
			set
			{
                ArrayList lockTarget = this.m_list;
                bool flag = false;
                try
                {
                    Monitor.Enter(lockTarget, ref flag);
                    Pop3Message message = (Pop3Message) this.m_list[index];
                    if (value.UniqueId != null)
                    {
                        Pop3Message message2 = (Pop3Message) this.m_indexedByUid[value.UniqueId];
                        // A key held by the message being replaced is not a conflict, so replacing
                        // a message with another that has the same ID is allowed.
                        if ((message2 != null) && (message2 != message))
                        {
                            string text1 = "Pop3MessageCollection already contains message with unique ID '{0}'.";
                            object[] objArray1 = new object[] { value.UniqueId };
                            throw new ArgumentException(string.Format(text1, objArray1), "item");
                        }
                    }
                    if (value.MessageInboxIndex != 0)
                    {
                        Pop3Message message3 = (Pop3Message) this.m_indexedBySeqNo[value.MessageInboxIndex];
                        if ((message3 != null) && (message3 != message))
                        {
                            string message6 = "Pop3MessageCollection already contains message with sequence number '{0}'.";
                            object[] args = new object[] { 
                                value.MessageInboxIndex
                             };
                            throw new ArgumentException(string.Format(message6, args), "item");
                        }
                    }
                    // The old keys are removed before the new ones are added, so reusing the same
                    // keys does not make Hashtable.Add throw.
                    if (message.UniqueId != null)
                    {
                        this.m_indexedByUid.Remove(message.UniqueId);
                    }
                    if (message.MessageInboxIndex != 0)
                    {
                        this.m_indexedBySeqNo.Remove(message.MessageInboxIndex);
                    }
                    this.m_list[index] = value;
                    if (value.UniqueId != null)
                    {
                        this.m_indexedByUid.Add(value.UniqueId, value);
                    }
                    if (value.MessageInboxIndex != 0)
                    {
                        this.m_indexedBySeqNo.Add(value.MessageInboxIndex, value);
                    }
                }
                finally
                {
                    if (flag)
                    {
                        Monitor.Exit(lockTarget);
                    }
                }
			}
		}
		
		/// <summary>
		/// Returns the list that the collection locks on, so external code that locks SyncRoot
		/// excludes all of the collection's locking methods.
		/// </summary>
		public object SyncRoot
		{
			get
			{
				return this.m_list;
			}
		}
		
		bool ICollection<Pop3Message>.IsReadOnly
		{
			get
			{
				return false;
			}
		}
	}
}
