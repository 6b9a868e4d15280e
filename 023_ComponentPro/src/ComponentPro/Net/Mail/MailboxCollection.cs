namespace ComponentPro.Net.Mail {
	using System;
	using System.Collections;
	using System.Globalization;
	using System.Runtime.Serialization;
	using System.Security;

	/// <summary>
	/// Represents a collection of mailboxes.
	/// </summary>
	[Serializable]
	public sealed class MailboxCollection: IEnumerable, ISerializable {
		private readonly Hashtable _byName;
		private readonly ArrayList _items;

		/// <summary>
		/// Initializes a new instance of the MailboxCollection class.
		/// </summary>
		public MailboxCollection()
			: this(new ArrayList(), new Hashtable()) {
		}

		private MailboxCollection(ArrayList items, Hashtable byName) {
			this._byName = byName;
			this._items = items;
		}

		/// <summary>
		/// Deserialization constructor that takes serialization information as a parameter.
		/// </summary>
		private MailboxCollection(SerializationInfo info, StreamingContext context) {
			// Only the list is serialized, and the name index is rebuilt from it; repeated names
			// keep the first entry, as AddIfMissing does.
			this._byName = new Hashtable();
			_items = (ArrayList) info.GetValue("folderList", typeof (ArrayList));
			for (int i = 0; i < _items.Count; i++) {
				Mailbox fld = (Mailbox) _items[i];
				if (! this._byName.Contains(fld.Name))
					this._byName.Add(fld.Name, fld);
			}
		}

		[SecurityCritical]
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
			info.AddValue("folderList", _items);
		}

		/// <summary>
		/// Creates a new MailboxCollection object that has been initialized with a specific collection.
		/// </summary>
		public MailboxCollection Clone() {
			// A shallow copy: the new collection gets its own list and index but shares the same
			// Mailbox objects.
			return new MailboxCollection((ArrayList) _items.Clone(), (Hashtable) _byName.Clone());
		}

		/// <summary>
		/// Returns the IEnumerator interface that provides support for enumeration through a collection.
		/// </summary>
		public IEnumerator GetEnumerator() {
			return _items.GetEnumerator();
		}

		/// <summary>
		/// Specifies the object to be used to synchronize access to a collection.
		/// </summary>
		public object SyncRoot {
			get { return _items; }
		}

		/// <summary>
		/// Adds the specified item to the end of a collection.
		/// </summary>
		/// <param name="item">
		/// The Mailbox item to add to a collection.
		/// </param>
		public void Add(Mailbox item) {
			lock (this._items) {
				if (item == null) {
					throw new ArgumentNullException("item");
				}
					
				// Mailboxes with a null name are added to the list but not to the name index, so
				// any number of them can be stored.
				if (item.Name != null) {
					if (this._byName.Contains(item.Name)) {
						throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "MailboxCollection already contains folder '{0}'.", item.Name), "item");
					}
					this._byName.Add(item.Name, item);
				}
				this._items.Add(item);
			}
		}

		/// <summary>
		/// Unlike Add, this takes no lock, does not check for null, and skips duplicates silently
		/// instead of throwing.
		/// </summary>
		internal void AddIfMissing(Mailbox mailbox) {
				
			if (mailbox.Name != null) {
				if (this._byName.Contains(mailbox.Name))
					return;
				this._byName.Add(mailbox.Name, mailbox);
			}
			this._items.Add(mailbox);
		}


		/// <summary>
		/// Deletes the item at a specified index from a collection.
		/// </summary>
		/// <param name="index">
		/// The zero-based index of the item to be removed.
		/// </param>
		public void RemoveAt(int index) {
			Mailbox fld;
			lock (this._items) {
				if (index < 0 || index >= this._items.Count) 
					throw new ArgumentOutOfRangeException("index", index, "Index is out of the bounds of an array.");
				fld = (Mailbox) this._items[index];
				this._items.RemoveAt(index);
				// Unnamed mailboxes have no entry in the name index, so only named ones are
				// removed from it.
				if (fld.Name != null)
					this._byName.Remove(fld.Name);
			}
		}
		/// <summary>
		/// Gets the number of items the collection contains.
		/// </summary>
		public int Count {
			get { return this._items.Count; }
		}

		/// <summary>
		/// Retrieves an item of a collection at the specified index.
		/// </summary>
		/// <param name="index">
		/// The zero-based index of the MailboxCollection item to be retrieved.
		/// </param>
		public Mailbox this[int index] {
			get { return (Mailbox) this._items[index]; }
		}
	}
}
