using System;

using System.Text.RegularExpressions;
using System.Security;
using System.Runtime.Serialization;

using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.IO
{
	/// <summary>
	/// A typed list of file objects (<see cref="FileInfoBase"/>).
	/// </summary>
	[Serializable()]
	public class FileInfoCollection<TFileInfo> : FileInfoCollection, IList<TFileInfo>, ISerializable where TFileInfo : FileInfoBase
	{

		/// <summary>
		/// The name index keeps only the first item of each name, while the list may hold several
		/// items with the same name.
		/// </summary>
		private readonly Hashtable itemHashtable;
		private readonly ArrayList itemList;

		/// <summary>
		/// Unfiltered count.
		/// </summary>
		private int unfilteredCount;


		/// <summary>
		/// Shared by all instances and created lazily without a lock, so concurrent first use may
		/// build it more than once; the extra instances are harmless.
		/// </summary>
		private static FileInfoComparer filenameComparer;


		/// <summary>
		/// Creates a <see cref="FileInfoCollection{TFileInfo}"/> instance.
		/// </summary>
		public FileInfoCollection()
		{
			this.itemHashtable = new Hashtable();
			this.itemList = new ArrayList();
		}

		/// <summary>
		/// Creates a <see cref="FileInfoCollection{TFileInfo}"/> instance from the specified array and hashtable of entries.
		/// </summary>
		private FileInfoCollection(ArrayList list, Hashtable map)
		{
			this.itemHashtable = new Hashtable();
			this.itemList = new ArrayList();

			// These replace the empty instances created just above, so the clone uses the passed
			// copies directly.
			this.itemHashtable = map;
			this.itemList = list;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FileInfoCollection{TFileInfo}"/> class with serialized data.
		/// </summary>
		/// <param name="info">The object that holds the serialized object data.</param>
		/// <param name="context">The contextual information about the source or destination.</param>
		public FileInfoCollection(SerializationInfo info, StreamingContext context)
		{
			this.itemHashtable = new Hashtable();
			this.itemList = new ArrayList();


			this.itemHashtable = new Hashtable();
			// Only the list is serialized; the name index is rebuilt below, keeping the first item
			// found for each duplicated name.
			this.itemList = (ArrayList)info.GetValue("itemList", typeof(ArrayList));

			for (int i = 0; i < this.itemList.Count; i++)
			{
				TFileInfo item = (TFileInfo)this.itemList[i];
				
				string name = item.Name;

				if (!this.itemHashtable.Contains(name))
					this.itemHashtable.Add(name, item);
			}
		}


		#region ISerializable Members

		/// <summary>
		/// See <see cref="ISerializable.GetObjectData"/>.
		/// </summary>
		[SecurityCritical]
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("itemList", this.itemList);
		}

		#endregion


		/// <summary>
		/// Returns a copy of the current instance.
		/// </summary>
		public FileInfoCollection<TFileInfo> Clone()
		{
			// Shallow copy: both collections are new, but the file objects are shared with this
			// instance.
			return new FileInfoCollection<TFileInfo>(
				(ArrayList)this.itemList.Clone(),
				(Hashtable)this.itemHashtable.Clone()
			);
		}


		#region Typed overloads

		internal override IEnumerator GetEnumeratorInternal()
		{
			return this.itemList.GetEnumerator();
		}

		/// <summary>
		/// Returns a strongly typed enumerator of the collection.
		/// </summary>
		public new IEnumerator<TFileInfo> GetEnumerator()
		{
			// Typed view over the same list; changing the collection while enumerating invalidates
			// it as ArrayList does.
			return EnumeratorHelper.Cast<TFileInfo>(this.itemList.GetEnumerator());
		}

		/// <summary>
		/// See <see cref="FileInfoCollection.GetEnumerator(int,int)"/>.
		/// </summary>
		public new IEnumerator GetEnumerator(int index, int count)
		{
			return this.itemList.GetEnumerator(index, count);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the collection.
		/// </summary>
		public new virtual object SyncRoot
		{
			get
			{
				return this.itemList;
			}
		}

		/// <summary>
		/// Inserts a file item to the existing list.
		/// </summary>
		/// <param name="item">The item to add.</param>
		/// <exception cref="ArgumentNullException">item</exception>
		public override void Add(FileInfoBase item)
		{
			lock (this.itemList)
			{
				if (item == null)
					throw new ArgumentNullException("item");

				// Duplicate names are allowed in the list; a later duplicate is reached only by
				// index, and lookup by name returns the first one.
				this.itemList.Add(item);

				string name = item.Name;

				if (!this.itemHashtable.Contains(name))
					this.itemHashtable.Add(name, item);
			}
		}

		/// <summary>
		/// Inserts a file item to the existing list.
		/// </summary>
		/// <param name="item">The item to add.</param>
		/// <exception cref="ArgumentNullException">item</exception>
		public void Add(TFileInfo item)
		{
			lock (this.itemList)
			{
				if (item == null)
					throw new ArgumentNullException("item");

				this.itemList.Add(item);

				string name = item.Name;

				if (!this.itemHashtable.Contains(name))
					this.itemHashtable.Add(name, item);
			}
		}

		/// <summary>
		/// See <see cref="FileInfoCollection.AddRange(FileInfoCollection)"/>.
		/// </summary>
		/// <param name="c">The file info collection to append to the end of the current list.</param>
		/// <exception cref="ArgumentNullException">item</exception>
		public override void AddRange(FileInfoCollection c)
		{
			lock (this.itemList)
			{
				if (c == null)
					throw new ArgumentNullException("c");

				// Each item is indexed by name the same way Add does.
				for (int i = 0; i < c.Count; i++)
				{
					FileInfoBase fi = c.GetInternal(i);
					this.itemList.Add(fi);
					AddToIndex(fi);
				}
			}
		}

		/// <summary>
		/// See <see cref="FileInfoCollection.AddRange(IEnumerable{FileInfoBase})"/>.
		/// </summary>
		/// <param name="c">The file info collection to append to the end of the current list.</param>
		/// <exception cref="ArgumentNullException">item</exception>
		public override void AddRange(IEnumerable<FileInfoBase> c)
		{
			lock (this.itemList)
			{
				if (c == null)
					throw new ArgumentNullException("c");

				foreach (FileInfoBase fi in c)
				{
					this.itemList.Add(fi);
					AddToIndex(fi);
				}
			}
		}

		/// <summary>
		/// See <see cref="FileInfoCollection.AddRange(IEnumerable{FileInfoBase})"/>.
		/// </summary>
		/// <param name="c">The file info collection to append to the end of the current list.</param>
		/// <exception cref="ArgumentNullException">item</exception>
		public void AddRange(IEnumerable<TFileInfo> c)
		{
			lock (this.itemList)
			{
				if (c == null)
					throw new ArgumentNullException("c");

				foreach (TFileInfo fi in c)
				{
					this.itemList.Add(fi);
					AddToIndex(fi);
				}
			}
		}

		private void AddToIndex(FileInfoBase item)
		{
			if (item != null && !this.itemHashtable.Contains(item.Name))
				this.itemHashtable.Add(item.Name, item);
		}

		/// <summary>
		/// Removes the specified item from the list.
		/// </summary>
		internal override bool RemoveInternal(FileInfoBase item)
		{
			lock (this.itemList)
			{
				if (item == null)
					throw new ArgumentNullException("item");

				// Removing by object drops the name key even if the index points to a different
				// item of the same name.
				if (!this.itemList.Contains(item))
					return false;

				this.itemHashtable.Remove(item.Name);
				this.itemList.Remove(item);

				return true;
			}
		}


		/// <summary>
		/// Removes the specified file item from the list.
		/// </summary>
		public bool Remove(TFileInfo item)
		{
			return RemoveInternal(item);
		}

		/// <summary>
		/// Removes the specified file from the list.
		/// </summary>
		/// <param name="name">The name of the file to remove.</param>
		/// <returns>True if the entry has been found and removed.</returns>
		public bool Remove(string name)
		{
			lock (this.itemList)
			{
				if (name == null)
					throw new ArgumentNullException("name");

				TFileInfo item = (TFileInfo)this.itemHashtable[name];
				if (item == null)
					return false;

				// ArrayList.Remove removes the first equal item only; other items with this name
				// stay in the list.
				this.itemList.Remove(item);
				this.itemHashtable.Remove(name);

				return true;
			}
		}

		/// <summary>
		/// Removes the file at the specified index.
		/// </summary>
		public override void RemoveAt(int index)
		{
			lock (this.itemList)
			{
				if (index < 0 || index >= Count)
					throw new ArgumentOutOfRangeException("index", index, "Argument is out of range of valid values.");

				// Removes by value, so if the same object occurs earlier in the list, that earlier
				// occurrence is removed rather than the one at this index.
				Remove((TFileInfo)this.itemList[index]);
			}
		}

		/// <summary>
		/// Gets the number of file entries contained in the <see cref="FileInfoCollection{TFileInfo}"/>.
		/// </summary>
		public override int Count
		{
			get { return this.itemList.Count; }
		}

		/// <summary>
		/// Sets the entry at the specified index.
		/// 0-based.
		/// </summary>
		internal override void SetInternal(int index, FileInfoBase value)
		{
			// Setting by index has no lock, unlike Add and Remove.
			if (value == null)
				throw new ArgumentNullException("value");

			string name = value.Name;

			// Rejects any name already indexed, including the name of the item being replaced; the
			// old item's name key is dropped when it points to the old item.
			if (this.itemHashtable.ContainsKey(name))
				throw new ArgumentException(string.Format("FileInfoCollection already contains file '{0}'.", name));

			FileInfoBase old = (FileInfoBase)this.itemList[index];
			if (old != null && this.itemHashtable[old.Name] == old)
				this.itemHashtable.Remove(old.Name);
			this.itemList[index] = value;
			this.itemHashtable[name] = value;
		}

		/// <summary>
		/// Gets an entry at the specified index.
		/// 0-based.
		/// </summary>
		internal override FileInfoBase GetInternal(int index)
		{
			return (FileInfoBase)this.itemList[index];
		}

		/// <summary>
		/// Gets a file item with the specified name.
		/// </summary>
		internal override FileInfoBase GetInternal(string name)
		{
			// Returns null when the name is unknown; Hashtable keys compare names with exact,
			// case-sensitive ordinal comparison.
			return (FileInfoBase)this.itemHashtable[name];
		}

		/// <summary>
		/// Gets or sets the file item at the specified index.
		/// 0-based.
		/// </summary>
		public new TFileInfo this[int index]
		{
			get
			{
				return (TFileInfo)(this.itemList[index]);
			}
			set
			{
				this.SetInternal(index, value);
			}
		}

		/// <summary>
		/// Gets the file item with the specified name.
		/// </summary>
		public new TFileInfo this[string name]
		{
			get
			{
				return (TFileInfo)(this.itemHashtable[name]);
			}
		}

		#endregion


		/// <summary>
		/// Sums the lengths of all files in this set.
		/// </summary>
		public long GetTotalSize()
		{
			lock (this.itemList)
			{
				long totalSize = 0;

				for (int i = 0; i < this.itemList.Count; i++)
				{
					TFileInfo item = (TFileInfo)this.itemList[i];

					// Only entries that are files count, so folder lengths never add to the total;
					// an empty collection gives 0.
					if (item.IsFile)
						totalSize += item.Length;
				}

				return totalSize;
			}
		}

		/// <summary>
		/// See <see cref="IFileInfoCollection.Filter(Regex)"/>.
		/// </summary>
		/// <param name="regExp">Regular expression.</param>
		/// <returns>Array of maching files.</returns>
		public override string[] Filter(Regex regExp)
		{
			if (regExp == null)
				throw new ArgumentNullException("regExp"); 

			ArrayList matchingNames = new ArrayList();

			lock (this.itemList)
			{
				for (int i = 0; i < this.itemList.Count; i++)
				{
					TFileInfo item = (TFileInfo)this.itemList[i];
					string name = item.Name;

					// The regex is matched against the whole name; a partial match counts unless
					// the pattern is anchored.
					if (regExp.Match(name).Success)
						matchingNames.Add(name);
				}
			}
			// Duplicate names appear once per item holding them, in list order.
			return (string[])matchingNames.ToArray(typeof(string));
		}

		/// <summary>
		/// See <see cref="IFileInfoCollection.Filter(string,bool)"/>.
		/// </summary>
		/// <param name="searchPattern">Mask.</param>
		/// <param name="caseSensitive">Tells whether mask is case sensitive.</param>
		/// <returns>Array of maching files.</returns>
		public override string[] Filter(string searchPattern, bool caseSensitive)
		{
			if (searchPattern == null)
				throw new ArgumentNullException("searchPattern");

			if (searchPattern.Length == 0)
				throw new ArgumentException(
					string.Format("Argument cannot be empty."),
					"searchPattern");

			// Rejects characters the path helper treats as invalid before building the mask regex.
			if (searchPattern.IndexOfAny(FileSystemPath.invalidPathChars) >= 0)
				throw new ArgumentException("Illegal characters in mask.", "searchPattern");

			Regex regExp = FileSystemPath.MaskToRegex(searchPattern, caseSensitive);
			return this.Filter(regExp);

		}

		/// <summary>
		/// Filters the set.
		/// </summary>
		/// <param name="searchPattern">Patterns is in the form of a wild card file notation.</param>
		/// <returns>Array of matching files.</returns>
		public override string[] Filter(string searchPattern)
		{
			// Defaults to case-insensitive matching.
			return Filter(searchPattern, false);
		}



		/// <summary>
		/// Filters the set.
		/// </summary>
		/// <returns>Array of matching items.</returns>
		public TFileInfo[] Filter(SearchCondition searchConditions)
		{
			List<TFileInfo> result = new List<TFileInfo>();

			for (int i = 0; i < this.itemList.Count; i++)
			{
				TFileInfo file = (TFileInfo)this.itemList[i];

				// A null condition matches every item, returning a full copy in list order.
				if (searchConditions == null || searchConditions.Matches(file))
					result.Add(file);
			}

			return result.ToArray();
		}


		#region Implementation of the IList interface.

		/// <summary>
		/// Copies the collection items to the specified array, starting at the specified index.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			this.itemList.CopyTo(array, index);
		}



		/// <summary>
		/// Copies the collection items to the specified array, starting at the specified index.
		/// </summary>
		public void CopyTo(TFileInfo[] array, int index)
		{
			this.itemList.CopyTo(array, index);
		}

		/// <summary>
		/// Copies a range of elements from the collection to a compatible one-dimensional array.
		/// </summary>
		/// <param name="array">The one-dimensional System.Array that is the destination of the elements copied
		/// from the current System.Collections.ArrayList.  The array must have zero-based indexing.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public override void CopyTo(FileInfoBase[] array, int index)
		{
			this.itemList.CopyTo(array, index);
		}

		/// <summary>
		/// Gets the index of the specified item in the collection.
		/// </summary>
		public override int IndexOf(FileInfoBase item)
		{
			return this.itemList.IndexOf(item);
		}

		/// <summary>
		/// Gets the index of the specified item in the collection.
		/// </summary>
		public int IndexOf(TFileInfo item)
		{
			return this.itemList.IndexOf(item);
		}



		/// <summary>
		/// Inserts an item to the collection at the specified index.
		/// </summary>
		public override void Insert(int index, FileInfoBase item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			string filename = item.Name;
			// Insert refuses duplicate names, unlike Add; because of this check, the ContainsKey
			// test below always passes.
			if (this.itemHashtable.Contains(filename))
				throw new ArgumentException(string.Format("FileInfoCollection already contains file '{0}'.", filename));

			this.itemList.Insert(index, item);
			if (!this.itemHashtable.ContainsKey(filename))
				this.itemHashtable.Add(filename, item);
		}

		/// <summary>
		/// Inserts an item to the collection at the specified index.
		/// </summary>
		public void Insert(int index, TFileInfo item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			string filename = item.Name;
			if (this.itemHashtable.Contains(filename))
				throw new ArgumentException(string.Format("FileInfoCollection already contains file '{0}'.", filename));


			this.itemList.Insert(index, item);
			if (!this.itemHashtable.ContainsKey(filename))
				this.itemHashtable.Add(filename, item);
		}

		/// <summary>
		/// Removes all entries from the collection.
		/// </summary>
		public override void Clear()
		{
			// Clearing has no lock and leaves UnfilteredCount unchanged.
			this.itemList.Clear();
			this.itemHashtable.Clear();
		}

		/// <summary>
		/// Tells whether the collection contains an item.
		/// </summary>
		public bool Contains(TFileInfo item)
		{
			return this.itemList.Contains(item);
		}

		/// <summary>
		/// Tells whether the collection contains an item.
		/// </summary>
		/// <param name="name">Name of the file.</param>
		/// <returns>True if an item with the specified file name has been found.</returns>
		public override bool Contains(string name)
		{
			return this.itemHashtable.ContainsKey(name);
		}

		/// <summary>
		/// Tells whether the collection contains an item.
		/// </summary>
		/// <param name="item">The item to look up in the collection.</param>
		/// <returns>True if the specified item has been found.</returns>
		public override bool Contains(FileInfoBase item)
		{
			return this.itemList.Contains(item);
		}

		/// <summary>
		/// See <see cref="FileInfoCollection.UnfilteredCount"/>.
		/// </summary>
		public override int UnfilteredCount
		{
			// Stored value only; nothing in this class updates it when items are added or removed.
			set { this.unfilteredCount = value; }
			get { return this.unfilteredCount; }
		}

		#endregion


		#region Ranges

		/// <summary>Converts the set to an array.</summary>
		/// <returns>Returns a strongly typed array of the file collection.</returns>
		public override FileInfoBase[] ToArray()
		{
			// The array's element type is TFileInfo, so storing a different FileInfoBase subtype
			// through the returned array fails at run time.
			TFileInfo[] items = new TFileInfo[this.itemList.Count];

			for(int i = 0; i < this.itemList.Count; i++)
				items[i] = (TFileInfo)this.itemList[i];

			return items;
		}

		#endregion



		#region Sorting

		/// <summary>
		/// Sorting reorders the list only; name lookups are unaffected because the index is keyed
		/// by name.
		/// </summary>
		public override void Sort()
		{
			lock (this.itemList)
			{
				if (filenameComparer == null)
					filenameComparer = new FileInfoComparer(FileInfoComparisonMethod.Name);

				this.itemList.Sort(filenameComparer);
			}
		}

		public override void Sort(IComparer comparer)
		{
			// A null comparer falls back to the shared by-name comparer.
			if (comparer == null)
			{
				if (filenameComparer == null)
					filenameComparer = new FileInfoComparer(FileInfoComparisonMethod.Name);

				comparer = filenameComparer;
			}

			lock (this.itemList)
			{
				this.itemList.Sort(comparer);
			}
		}

		public override void Sort(int index, int count, IComparer comparer)
		{
			if (comparer == null)
			{
				if (filenameComparer == null)
					filenameComparer = new FileInfoComparer(FileInfoComparisonMethod.Name);

				comparer = filenameComparer;
			}

			lock (this.itemList)
			{
				// Index and count must lie within the list, as ArrayList.Sort requires.
				this.itemList.Sort(index, count, comparer);
			}
		}


		#endregion
	}

}
