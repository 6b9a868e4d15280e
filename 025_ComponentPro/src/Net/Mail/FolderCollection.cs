using System;
using System.Collections;
using System.Collections.Generic;
using ComponentPro;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Represents a collection of <see cref="Folder"/> objects. This class cannot be inherited.
	/// </summary>
	public sealed class FolderCollection : IEnumerable<Folder>
	{
		private readonly ArrayList _list;
		/// <summary>
		/// Maps each non-null Name to its folder so names stay unique. Folders with a null Name are
		/// not tracked and may repeat.
		/// </summary>
		private readonly Hashtable _nameTable;
#pragma warning disable 1591

		public FolderCollection() : this(new ArrayList(), new Hashtable())
		{
		}

		private FolderCollection(ArrayList folderList, Hashtable nameTable)
		{
			this._nameTable = nameTable;
			this._list = folderList;
		}
#pragma warning restore 1591

		/// <overloads>
		/// <summary>
		/// Adds an instance of <see cref="Folder"/> to the end of the <see cref="FolderCollection"/>.
		/// </summary>
		/// </overloads>
		/// <param name="item">The <see cref="Folder"/> to be added to the end of the <see cref="FolderCollection"/></param>
		public void Add(Folder item)
		{
			// Locks the same object that SyncRoot exposes, so callers locking SyncRoot are
			// serialized with Add and RemoveAt.
			lock (_list)
			{
				if (item == null)
					throw new ArgumentNullException("item");
				if (item.Name != null)
				{
					if (_nameTable.ContainsKey(item.Name))
					{
						throw new ArgumentException(string.Format("FolderCollection already contains folder '{0}'.", item.Name), "item");
					}
					// The name is registered before the list add. The list add only runs after the
					// duplicate check has passed.
					_nameTable.Add(item.Name, item);
				}
				_list.Add(item);
			}
		}

		/// <summary>
		/// Takes no lock and does not check for null. A duplicate name is skipped silently instead
		/// of throwing.
		/// </summary>
		internal void AddInternal(Folder item)
		{
			if (item.Name != null)
			{
				if (_nameTable.ContainsKey(item.Name))
					return;
				_nameTable.Add(item.Name, item);
			}
			_list.Add(item);
		}

		/// <summary>
		/// Creates a shallow copy of this <see cref="FolderCollection"/>.
		/// </summary>
		/// <returns>The copy.</returns>
		public FolderCollection Clone()
		{
			// The clone gets its own list and table, and so its own SyncRoot, but holds the same
			// Folder instances.
			return new FolderCollection((ArrayList)_list.Clone(), (Hashtable)_nameTable.Clone());
		}

		/// <summary>
		/// Removes the <see cref="Folder"/> at the specified index from the <see cref="FolderCollection"/>. 
		/// </summary>
		/// <param name="index">The index of the <see cref="Folder"/> to remove.</param>
		public void RemoveAt(int index)
		{
			lock (_list)
			{
				if (index < 0 || index >= _list.Count)
					throw new ArgumentOutOfRangeException("index", "Index is out of the bounds of an array.");
				Folder folder = (Folder)_list[index];
				_list.RemoveAt(index);
				// Keeps the name table in step so the removed name can be added again.
				if (folder.Name != null)
					_nameTable.Remove(folder.Name);
			}
		}

#region NETCF
#region IEnumerable Members

		/// <summary>
		/// Returns an enumerator that iterates through the <see cref="FolderCollection"/>.
		/// </summary>
		/// <returns>An enumerator for the <see cref="FolderCollection"/>.</returns>
		public IEnumerator<Folder> GetEnumerator()
		{
			return EnumeratorHelper.ToEnumerator<Folder>(((System.Collections.IEnumerable)this).GetEnumerator());

		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			// Enumeration and the indexer take no lock. Callers that mutate concurrently must lock
			// SyncRoot.
			return _list.GetEnumerator();
		}
#endregion

		/// <summary>
		/// Gets the number of <see cref="Folder"/> in the <see cref="FolderCollection"/>.
		/// </summary>
		/// <value>The number of <see cref="Folder"/> in the <see cref="FolderCollection"/>.</value>
		public int Count
		{
			get { return _list.Count; }
		}

		/// <summary>
		/// Gets the <see cref="Folder"/> at the specified index.
		/// </summary>
		/// <value>The <see cref="Folder"/> at the specified index.</value>
		public Folder this[int index]
		{
			get { return (Folder)_list[index]; }
		}
#endregion

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="FolderCollection"/>.
		/// </summary>
		/// <value>An object that can be used to synchronize access to the <see cref="FolderCollection"/></value>
		public object SyncRoot
		{
			get { return _list; }
		}
	}
}
