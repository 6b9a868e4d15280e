/*
 * Holds POP3 messages in insertion order in an ArrayList, with two Hashtable indexes beside it:
 * one keyed by unique ID and one by inbox sequence number. These let lookups and duplicate checks
 * avoid scanning the list. Each mutating member updates the list and both tables together while
 * holding the lock on the list, which SyncRoot also exposes. A null unique ID or a sequence number
 * of 0 means that key is not indexed. Sorting reorders only the list, because the tables map keys
 * to messages, not to positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace ComponentPro.Net.Mail {
	public sealed class Pop3MessageCollection : IList<Pop3Message> {
		[NonSerialized]
		private Hashtable uniqueIdTable;
		[NonSerialized]
		private Hashtable sequenceNumberTable;
		[NonSerialized]
		private Pop3MessageComparer comparer;
		private readonly ArrayList list;
		public Pop3MessageCollection() : this(new ArrayList(), new Hashtable(), new Hashtable()) { }
		private Pop3MessageCollection(ArrayList list, Hashtable uniqueIdTable, Hashtable serNumTable) {
			this.uniqueIdTable = uniqueIdTable;
			sequenceNumberTable = serNumTable;
			this.list = list;
		}
		/// <summary>
		/// Copies the list and tables into new containers. The messages themselves are shared
		/// between the original and the clone, because ArrayList and Hashtable clones are shallow.
		/// </summary>
		public Pop3MessageCollection Clone() {
			return new Pop3MessageCollection((ArrayList)list.Clone(), (Hashtable)uniqueIdTable.Clone(), (Hashtable)sequenceNumberTable.Clone());
		}
		IEnumerator IEnumerable.GetEnumerator() {
			return list.GetEnumerator();
		}
		public IEnumerator<Pop3Message> GetEnumerator() {
			return EnumeratorHelper.Cast<Pop3Message>(((IEnumerable)this).GetEnumerator());
		}
		public object SyncRoot {
			get {
				return list;
			}
		}
		/// <summary>
		/// Adds a message received from the server. With allowDuplicateUniqueIds set, a repeated ID
		/// still goes into the list, but the table keeps pointing to the first message with that
		/// ID. Otherwise an InvalidResponse exception is thrown, carrying the ID and sequence
		/// number in Data. A repeated sequence number always throws.
		/// </summary>
		internal void InternalAdd(Pop3Message message, bool allowDuplicateUniqueIds) {
			lock (list) {
				if (message.UniqueId != null) {
					if (uniqueIdTable.Contains(message.UniqueId)) {
						if (!allowDuplicateUniqueIds) {
							Pop3Exception pe = new Pop3Exception(string.Format(CultureInfo.InvariantCulture, "POP3 message list contains more than one message with an identical unique ID '{0}'.", message.UniqueId), MailClientExceptionStatus.InvalidResponse);
							pe.Data.Add("errorCode", 30011);
							pe.Data.Add("uniqueId", message.UniqueId);
							pe.Data.Add("sequenceNumber", message.MessageInboxIndex);
							throw pe;
						}
					} else {
						uniqueIdTable.Add(message.UniqueId, message);
					}
				}
				if (message.MessageInboxIndex != 0) {
					if (sequenceNumberTable.Contains(message.MessageInboxIndex)) {
						Pop3Exception pe = new Pop3Exception(string.Format(CultureInfo.InvariantCulture, "POP3 message list contains more than one message with an identical sequence number '{0}'.", message.MessageInboxIndex), MailClientExceptionStatus.InvalidResponse);
						pe.Data.Add("errorCode", 30010);
						pe.Data.Add("uniqueId", message.UniqueId);
						pe.Data.Add("sequenceNumber", message.MessageInboxIndex);
						throw pe;
					} else {
						sequenceNumberTable.Add(message.MessageInboxIndex, message);
					}
				}
				list.Add(message);
			}
		}
		/// <summary>
		/// A negative index appends. Both identifiers are checked before anything is changed, and
		/// the tables are updated only after the message is in the list.
		/// </summary>
		private void InternalInsert(int index, Pop3Message item) {
			// Unlike InternalAdd, a duplicate key here is treated as a caller error and raises
			// ArgumentException rather than Pop3Exception.
			lock (list) {
				if (item == null) {
					throw new ArgumentNullException(nameof(item));
				}
				if (item.UniqueId != null) {
					if (uniqueIdTable.Contains(item.UniqueId)) {
						throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Message collection already contains message with unique ID '{0}'.", item.UniqueId), nameof(item));
					}
				}
				if (item.MessageInboxIndex != 0) {
					if (sequenceNumberTable.Contains(item.MessageInboxIndex)) {
						throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Message collection already contains message with sequence number '{0}'.", item.MessageInboxIndex), nameof(item));
					}
				}
				if (index >= 0) {
					list.Insert(index, item);
				} else {
					list.Add(item);
				}
				if (item.UniqueId != null) {
					uniqueIdTable.Add(item.UniqueId, item);
				}
				if (item.MessageInboxIndex != 0) {
					sequenceNumberTable.Add(item.MessageInboxIndex, item);
				}
			}
		}
		public void Insert(int index, Pop3Message item) {
			InternalInsert(index, item);
		}
		public void Add(Pop3Message item) {
			InternalInsert(-1, item);
		}
		/// <summary>
		/// Returns false rather than throwing when the item is absent. Membership is tested by
		/// reference, because Pop3Message does not override Equals. The item's keys are then
		/// dropped from both tables.
		/// </summary>
		bool ICollection<Pop3Message>.Remove(Pop3Message item) {
			lock (list) {
				if (item == null) {
					throw new ArgumentNullException(nameof(item));
				}
				if (!list.Contains(item)) {
					return false;
				}
				list.Remove(item);
				if (item.UniqueId != null) {
					uniqueIdTable.Remove(item.UniqueId);
				}
				if (item.MessageInboxIndex != 0) {
					sequenceNumberTable.Remove(item.MessageInboxIndex);
				}
				return true;
			}
		}
		/// <summary>
		/// Public form that turns a false result into an ArgumentException.
		/// </summary>
		public void Remove(Pop3Message item) {
			if (!((ICollection<Pop3Message>)this).Remove(item)) {
				throw new ArgumentException("Message collection does not contain the message.", nameof(item));
			}
		}
		/// <summary>
		/// Looks the message up in the ID table, then removes it through Remove(Pop3Message).
		/// Re-entering the lock on the list is allowed because Monitor locks are reentrant.
		/// </summary>
		public void Remove(string uniqueId) {
			lock (list) {
				Pop3Message item = (Pop3Message)uniqueIdTable[uniqueId];
				if (item == null) {
					throw new ArgumentException("Message collection does not contain the message.", nameof(uniqueId));
				}
				Remove(item);
			}
		}
		public void Remove(int messageInboxIndex) {
			lock (list) {
				Pop3Message item = (Pop3Message)sequenceNumberTable[messageInboxIndex];
				if (item == null) {
					throw new ArgumentException("Message collection does not contain the message.", nameof(messageInboxIndex));
				}
				Remove(item);
			}
		}
		/// <summary>
		/// Removes by list position after a bounds check, then clears the removed message's keys
		/// from both tables.
		/// </summary>
		public void RemoveAt(int index) {
			lock (list) {
				if (index < 0 || index >= list.Count) {
					throw new ArgumentOutOfRangeException(nameof(index), index, "Index is out of the bounds of an array.");
				}
				Pop3Message message = (Pop3Message)list[index];
				list.RemoveAt(index);
				if (message.UniqueId != null) {
					uniqueIdTable.Remove(message.UniqueId);
				}
				if (message.MessageInboxIndex != 0) {
					sequenceNumberTable.Remove(message.MessageInboxIndex);
				}
			}
		}
		public int Count => list.Count;
		public Pop3Message this[int index] {
			get {
				return (Pop3Message)list[index];
			}
			// A key already held by a different message is rejected, but a key held by the message
			// being replaced is allowed. So putting a message back over itself, or over one with
			// the same ID, works. The old keys are removed before the new ones are added so that
			// this case does not hit Hashtable.Add's duplicate-key error.
			set {
				lock (list) {
					Pop3Message current = (Pop3Message)list[index];
					if (value.UniqueId != null) {
						Pop3Message fpi = (Pop3Message)uniqueIdTable[value.UniqueId];
						if (fpi != null && fpi != current) {
							throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Message collection already contains message with unique ID '{0}'.", value.UniqueId), "item");
						}
					}
					if (value.MessageInboxIndex != 0) {
						Pop3Message fpi = (Pop3Message)sequenceNumberTable[value.MessageInboxIndex];
						if (fpi != null && fpi != current) {
							throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Message collection already contains message with sequence number '{0}'.", value.MessageInboxIndex), "item");
						}
					}
					if (current.UniqueId != null) {
						uniqueIdTable.Remove(current.UniqueId);
					}
					if (current.MessageInboxIndex != 0) {
						sequenceNumberTable.Remove(current.MessageInboxIndex);
					}
					list[index] = value;
					if (value.UniqueId != null) {
						uniqueIdTable.Add(value.UniqueId, value);
					}
					if (value.MessageInboxIndex != 0) {
						sequenceNumberTable.Add(value.MessageInboxIndex, value);
					}
				}
			}
		}
		/// <summary>
		/// Returns null when no message has that ID.
		/// </summary>
		public Pop3Message Find(string uniqueId) {
			return (Pop3Message)uniqueIdTable[uniqueId];
		}
		public Pop3Message Find(int messageInboxIndex) {
			return (Pop3Message)sequenceNumberTable[messageInboxIndex];
		}
		/// <summary>
		/// The default comparer is created once and reused; it orders by inbox index ascending.
		/// </summary>
		public void Sort() {
			lock (list) {
				if (comparer == null) {
					comparer = new Pop3MessageComparer();
				}
				list.Sort(comparer);
			}
		}
		/// <summary>
		/// A null comparer falls back to the same default inbox-index ordering.
		/// </summary>
		public void Sort(IComparer comparer) {
			if (comparer == null) {
				if (this.comparer == null) {
					this.comparer = new Pop3MessageComparer();
				}
				comparer = this.comparer;
			}
			lock (list) {
				list.Sort(comparer);
			}
		}
		public void Sort(int index, int count, IComparer comparer) {
			if (comparer == null) {
				if (this.comparer == null) {
					this.comparer = new Pop3MessageComparer();
				}
				comparer = this.comparer;
			}
			lock (list) {
				list.Sort(index, count, comparer);
			}
		}
		bool ICollection<Pop3Message>.IsReadOnly => false;
		public void Clear() {
			lock (list) {
				list.Clear();
				uniqueIdTable.Clear();
				sequenceNumberTable.Clear();
			}
		}
		public void CopyTo(Pop3Message[] array, int arrayIndex) {
			lock (list) {
				list.CopyTo(array, arrayIndex);
			}
		}
		public int IndexOf(Pop3Message item) {
			lock (list) {
				return list.IndexOf(item);
			}
		}
		public bool Contains(Pop3Message item) {
			lock (list) {
				return list.Contains(item);
			}
		}
	}
}
