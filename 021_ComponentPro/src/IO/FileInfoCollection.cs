using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace ComponentPro.IO
{
    /// <summary>
    /// Represents a list of <see cref="FileInfoBase"/> objects.
    /// </summary>
    public class FileInfoCollection<TFileInfo> : FileInfoCollection, IList<TFileInfo> where TFileInfo : FileInfoBase
    {
        /// <summary>
        /// Name lookup index. Only the first item added under a name is indexed, so _fileList may
        /// hold duplicates the index does not.
        /// </summary>
        private readonly Hashtable _files;
        private readonly ArrayList _fileList;
        private int _unfilteredCount;
        private static FileInfoComparer _fileInfoComparer;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileInfoCollection"/> class.
        /// </summary>
        public FileInfoCollection()
        {
            _files = new Hashtable();
            _fileList = new ArrayList();
        }

        /// <summary>
        /// The fresh instances are replaced at once; the passed-in clones become the storage.
        /// </summary>
        private FileInfoCollection(ArrayList fileList, Hashtable files)
        {
            _files = new Hashtable();
            _fileList = new ArrayList();
            _files = files;
            _fileList = fileList;
        }

        /// <inheritdoc/>
        public FileInfoCollection<TFileInfo> Clone()
        {
            // Shallow clones: the new collection has its own list and index but shares the file
            // objects.
            return new FileInfoCollection<TFileInfo>((ArrayList)_fileList.Clone(), (Hashtable)_files.Clone());
        }

        internal override IEnumerator GetInternalEnumerator()
        {
            return _fileList.GetEnumerator();
        }

        /// <inheritdoc/>
        public new IEnumerator GetEnumerator(int index, int count)
        {
            return _fileList.GetEnumerator(index, count);
        }

        /// <inheritdoc/>
        public virtual object SyncRoot { get { return _fileList; } }

        /// <summary>
        /// Adds a file item to the collection.
        /// </summary>
        /// <param name="item">The item to be added.</param>
        public override void Add(FileInfoBase item)
        {
            lock (_fileList)
            {
                if (item == null)
                    throw new ArgumentNullException("item");

                _fileList.Add(item);
                var itemName = item.Name;
                // Duplicate names are still appended to the list but the lookup keeps pointing to
                // the first item.
                if (!_files.Contains(itemName))
                    _files.Add(itemName, item);
            }
        }

        /// <inheritdoc/>
        public void Add(TFileInfo item)
        {
            lock (_fileList)
            {
                if (item == null)
                    throw new ArgumentNullException("item");

                _fileList.Add(item);
                var itemName = item.Name;
                if (!_files.Contains(itemName))
                    _files.Add(itemName, item);
            }
        }

        /// <inheritdoc/>
        public override void AddRange(FileInfoCollection c)
        {
            // The AddRange overloads index each item by name the same way Add does.
            lock (_fileList)
            {
                if (c == null)
                    throw new ArgumentNullException("c");
                for (int i = 0; i < c.Count; i++)
                {
                    var item = c.InternalGetAt(i);
                    _fileList.Add(item);
                    IndexByName(item);
                }
            }
        }

        /// <inheritdoc/>
        public override void AddRange(IEnumerable<FileInfoBase> c)
        {
            lock (_fileList)
            {
                if (c == null)
                    throw new ArgumentNullException("c");
                foreach (FileInfoBase item in c)
                {
                    _fileList.Add(item);
                    IndexByName(item);
                }
            }
        }

        /// <inheritdoc/>
        public void AddRange(IEnumerable<TFileInfo> c)
        {
            lock (_fileList)
            {
                if (c == null)
                    throw new ArgumentNullException("c");
                foreach (TFileInfo item in c)
                {
                    _fileList.Add(item);
                    IndexByName(item);
                }
            }
        }

        private void IndexByName(FileInfoBase item)
        {
            if (item != null && !_files.Contains(item.Name))
                _files.Add(item.Name, item);
        }

        internal override bool InternalRemove(FileInfoBase item)
        {
            lock (_fileList)
            {
                if (item == null)
                    throw new ArgumentNullException("item");

                if (!_fileList.Contains(item))
                    return false;

                // Removes the name key even when it points to another item with the same name,
                // leaving that item unreachable by name.
                _files.Remove(item.Name);
                _fileList.Remove(item);
                return true;
            }
        }

        /// <inheritdoc/>
        public bool Remove(TFileInfo item)
        {
            return InternalRemove(item);
        }

        /// <inheritdoc/>
        public bool Remove(string name)
        {
            lock (_fileList)
            {
                if (name == null)
                    throw new ArgumentNullException("name");

                // Name lookup is case sensitive as Hashtable default key comparison; an unknown
                // name returns false.
                FileInfoBase item = (TFileInfo)_files[name];
                if (item == null)
                    return false;

                _fileList.Remove(item);
                _files.Remove(name);

                return true;
            }
        }

        /// <inheritdoc/>
        public override void RemoveAt(int index)
        {
            lock (_fileList)
            {
                if (index < 0 || index >= _fileList.Count)
                    throw new ArgumentOutOfRangeException("index", index, "Argument is out of range of valid values.");

                // Runs inside the same lock; Monitor is reentrant so the nested lock in
                // InternalRemove does not deadlock.
                Remove((TFileInfo)_fileList[index]);
            }
        }

        /// <summary>
        /// Gets the total number of entries in the <see cref="FileInfoCollection"/>.
        /// </summary>
        public override int Count { get { return _fileList.Count; } }

        /// <summary>
        /// Unlike Add, this throws on a duplicate name, so replacing an item with one of the same
        /// name fails. The old item's name key is removed when it points to the old item.
        /// </summary>
        internal override void InternalSet(int index, FileInfoBase value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            var name = value.Name;
            if (_files.ContainsKey(name))
                throw new ArgumentException(string.Format("{0} already contains file '{1}'.", typeof(FileInfoCollection).Name, name));
            var old = (FileInfoBase)_fileList[index];
            if (old != null && _files[old.Name] == old)
                _files.Remove(old.Name);
            _fileList[index] = value;
            _files[name] = value;
        }

        internal override FileInfoBase InternalGetAt(int index)
        {
            return (FileInfoBase)_fileList[index];
        }

        internal override FileInfoBase InternalGet(string name)
        {
            return (FileInfoBase)_files[name];
        }

        /// <summary>
        /// Gets the item at the given index. Applications must use this method
        /// to get the item in the file info collection. Using this method is better
        /// than using default index property in the C# programming language because
        /// in the C#, you must cast the result explicitly whereas, you don't
        /// need to cast the result in the Visual Basic .NET.
        /// </summary>
        /// <param name="index">The index of the item to be accepted.</param>
        /// <returns>The item at the specified location.</returns>
        public new TFileInfo this[int index]
        {
            get { return (TFileInfo)_fileList[index]; }
            set { InternalSet(index, value); }
        }

        /// <summary>
        /// Gets the item at the given name.
        /// </summary>
        /// <param name="name">Name of the file that is index of the item to be accepted.</param>
        /// <returns>The item at the specified name; null if a file with the given name is not exist.</returns>
        public new TFileInfo this[string name]
        {
            get { return (TFileInfo)_files[name]; }
        }

        /// <summary>
        /// Returns total size in bytes of files in the collection.
        /// </summary>
        /// <returns>The total size in bytes.</returns>
        public long GetTotalSize()
        {
            // Directories and other non-files count zero; an empty collection returns 0.
            lock (_fileList)
            {
                long totalSize = 0;
                for (int i = 0; i < _fileList.Count; i++)
                {
                    var file = ((TFileInfo)_fileList[i]);
                    if (file.IsFile)
                    {
                        totalSize += file.Length;
                    }
                }
                return totalSize;
            }
        }

        #region Filter
        /// <summary>
        /// Filters the file names in the collection by using specified regular expression.
        /// </summary>
        /// <param name="regExp">Regular expression to filter file names.</param>
        /// <returns>Array of file names that match the given pattern.</returns>
        public override string[] Filter(Regex regExp)
        {
            if (regExp == null)
                throw new ArgumentNullException("regExp");

            var list = new ArrayList();
            lock (_fileList)
            {
                for (int i = 0; i < _fileList.Count; i++)
                {
                    string f = ((TFileInfo)_fileList[i]).Name;
                    if (regExp.Match(f).Success)
                        list.Add(f);
                }
            }
            // The result may hold the same name more than once when the list holds duplicates.
            return (string[])list.ToArray(typeof(string));
        }

        /// <inheritdoc/>
        public override string[] Filter(string searchPattern, bool caseSensitive)
        {
            if (searchPattern == null)
                throw new ArgumentNullException("searchPattern");
            if (searchPattern.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "searchPattern");
            // Validation happens before the mask is turned into a regular expression, so bad masks
            // throw ArgumentException.
            if (searchPattern.IndexOfAny(FileSystemPath._invalidPatternChars) >= 0)
                throw new ArgumentException("Illegal characters in mask.", "searchPattern");

            var regExp = FileSystemPath.MaskToRegex(searchPattern, caseSensitive);
            return Filter(regExp);
        }

        /// <summary>
        /// Filters the file names in the collection by using specified search pattern.
        /// </summary>
        /// <param name="searchPattern">Search pattern to filter the file names.</param>
        /// <returns>Array of file names that match the given pattern.</returns>
        public override string[] Filter(string searchPattern)
        {
            // Shorthand for a case-insensitive match.
            return Filter(searchPattern, false);
        }

        /// <inheritdoc/>
        public TFileInfo[] Filter(SearchCondition searchConditions)
        {
            var list = new List<TFileInfo>();
            // Not locked, unlike the other Filter overloads. A null condition returns every item.
            for (int i = 0; i < _fileList.Count; i++)
            {
                TFileInfo f = (TFileInfo)_fileList[i];
                if (searchConditions == null || searchConditions.Matches(f))
                    list.Add(f);
            }
            return list.ToArray();
        }
        #endregion

        /// <inheritdoc/>
        public void CopyTo(Array array, int index)
        {
            _fileList.CopyTo(array, index);
        }

        /// <inheritdoc/>
        public void CopyTo(TFileInfo[] array, int index)
        {
            _fileList.CopyTo(array, index);
        }

        /// <inheritdoc/>
        public override void CopyTo(FileInfoBase[] array, int index)
        {
            _fileList.CopyTo(array, index);
        }

        /// <inheritdoc/>
        public override int IndexOf(FileInfoBase item)
        {
            return _fileList.IndexOf(item);
        }

        /// <inheritdoc/>
        public int IndexOf(TFileInfo item)
        {
            return _fileList.IndexOf(item);
        }

        /// <inheritdoc/>
        public override void Insert(int index, FileInfoBase item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            var name = item.Name;
            // Insert rejects duplicate names, so the later ContainsKey check always passes; Add
            // does not reject them.
            if (_files.Contains(name))
                throw new ArgumentException(string.Format("{0} already contains file '{1}'.", typeof(FileInfoCollection).Name, name));
            _fileList.Insert(index, item);
            if (!_files.ContainsKey(name))
                _files.Add(name, item);
        }

        /// <inheritdoc/>
        public void Insert(int index, TFileInfo item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            var name = item.Name;
            if (_files.Contains(name))
                throw new ArgumentException(string.Format("{0} already contains file '{1}'.", typeof(FileInfoCollection).Name, name));
            _fileList.Insert(index, item);
            if (!_files.ContainsKey(name))
                _files.Add(name, item);
        }

        /// <inheritdoc/>
        public override void Clear()
        {
            _fileList.Clear();
            _files.Clear();
        }

        /// <inheritdoc/>
        public bool Contains(TFileInfo item)
        {
            return _fileList.Contains(item);
        }

        /// <inheritdoc/>
        public override bool Contains(string name)
        {
            return _files.ContainsKey(name);
        }

        /// <inheritdoc/>
        public override bool Contains(FileInfoBase item)
        {
            return _fileList.Contains(item);
        }

        /// <inheritdoc/>
        public override int UnfilteredCount
        {
            // Only stored here; nothing in this class sets or reads it besides the accessors.
            get { return _unfilteredCount; }
            set { _unfilteredCount = value; }
        }

        /// <inheritdoc/>
        public override FileInfoBase[] ToArray()
        {
            var list = new TFileInfo[_fileList.Count];
            for (int i = 0; i < _fileList.Count; i++)
                list[i] = (TFileInfo)_fileList[i];
            return list;
        }

        /// <summary>
        /// Sorts the <see cref="FileInfoCollection"/>.
        /// </summary>
        public override void Sort()
        {
            lock (_fileList)
            {
                // One shared name comparer per closed generic type, created on first use.
                if (_fileInfoComparer == null)
                    _fileInfoComparer = new FileInfoComparer(FileInfoComparisonMethod.Name);
                _fileList.Sort(_fileInfoComparer);
            }
        }

        /// <summary>
        /// Sorts the elements in the whole <see cref="FileInfoCollection"/> using the specified comparer.
        /// </summary>
        /// <param name="comparer">The <see cref="IComparer"/> implementation to use when comparing elements, or a null reference (Nothing in Visual Basic) to use the default comparer.</param>
        public override void Sort(IComparer comparer)
        {
            // A null comparer falls back to sorting by name, as the parameterless Sort does.
            if (comparer == null)
            {
                if (_fileInfoComparer == null)
                    _fileInfoComparer = new FileInfoComparer(FileInfoComparisonMethod.Name);
                comparer = _fileInfoComparer;
            }
            lock (_fileList)
            {
                _fileList.Sort(comparer);
            }
        }

        /// <summary>
        /// Sorts the elements in a range of elements in the <see cref="FileInfoCollection"/> using the specified comparer.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range to sort.</param>
        /// <param name="count">The length of the range to sort.</param>
        /// <param name="comparer">The <see cref="IComparer"/> implementation to use when comparing elements, or a null reference (Nothing in Visual Basic) to use the default comparer.</param>
        public override void Sort(int index, int count, IComparer comparer)
        {
            if (comparer == null)
            {
                if (_fileInfoComparer == null)
                    _fileInfoComparer = new FileInfoComparer(FileInfoComparisonMethod.Name);
                comparer = _fileInfoComparer;
            }
            lock (_fileList)
            {
                _fileList.Sort(index, count, comparer);
            }
        }
    }
}
