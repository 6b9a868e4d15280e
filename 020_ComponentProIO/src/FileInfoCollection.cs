using System;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.IO
{
    /// <summary>
    /// Represents a collection of <see cref="FileInfoBase"/> objects that is containable by
    /// other objects. The collection allows access to the contained objects by 
    /// index or by casting the collection to an array. 
    /// </summary>
    /// <seealso cref="FileInfoBase"/>
    /// <seealso cref="FileSystem.GetChildrenSync(string, bool, SearchConditionFileTypes, SearchCondition, FileFoundDelegate, AsyncOperation)"/> 
    /// <seealso cref="FileSystem.GetChildrenSync(string, bool, SearchConditionFileTypes, SearchCondition[], FileFoundDelegate, AsyncOperation, bool)"/> 
    /// <seealso cref="FileSystem.GetChildrenSync(string[], bool, SearchConditionFileTypes, SearchCondition, FileFoundDelegate, AsyncOperation, bool)"/> 
    /// <seealso cref="FileSystem.StartGetChildren(string, bool, SearchConditionFileTypes, SearchCondition, FileFoundDelegate, AsyncCallback, bool)"/>
    /// <seealso cref="FileSystem.StartGetChildren(string, bool, SearchConditionFileTypes, SearchCondition[], FileFoundDelegate, AsyncCallback, bool)"/>
    /// <seealso cref="FileSystem.StartGetChildren(string[], bool, SearchConditionFileTypes, SearchCondition, FileFoundDelegate, AsyncCallback, bool)"/>
    /// <seealso cref="FileInfoCollection"/> 
    public abstract class FileInfoCollection : IList<FileInfoBase>
    {
        /// <summary>
		/// Gets or sets the unfiltered number of file or directories in the collection. 
		/// This property is used when iterating while the collection is being populated  
		/// and matches are found based on a filter. You can call this property 
		/// while collection is being populated or when the collection is being filtered.
		/// </summary>
		public abstract int UnfilteredCount { get; set; }

		/// <summary>
		/// Add a <see cref="FileSystemInfoBase"/> object to the collection. 
		/// </summary>
		/// <param name="item">The <see cref="FileInfoBase"/> to add. </param>
		public abstract void Add(FileInfoBase item);

        /// <summary>
		/// Clears all files in the collection. 
		/// </summary>
		public abstract void Clear();

		/// <summary>
        /// Indicates whether the <see cref="FileInfoCollection"/> contains a specific 
        /// value. We do strong checking (object by object), so if an identical object is 
        /// found but in a different collection, we return false. 
		/// </summary>
		/// <param name="item">The <see cref="FileInfoBase"/>  to locate in the <see cref="FileInfoCollection"/>. </param>
		/// <returns>True if the <see cref="FileInfoBase"/> is found in the <see cref="FileInfoCollection"/>, otherwise, false. </returns>
		/// <seealso cref="global::ComponentPro.IO.FileInfoCollection.Contains(String)"/>
		public abstract bool Contains(FileInfoBase item);

		/// <summary>
		/// Indicates whether the <see cref="FileInfoCollection"/> contains a <see cref="FileInfoBase"/>
        /// with the specified <see cref="FileInfoBase.Name"/>.
		/// If there exists one or more objects having the specified name, true is returned. 
		/// </summary>
		/// <param name="name">name of the file to locate. </param>
		/// <returns>True if there exists a <see cref="FileInfoBase"/> object having the specified name; 
		/// otherwise, false. </returns>
		/// <seealso cref="global::ComponentPro.IO.FileInfoCollection.Contains(FileInfoBase)"/>
		public abstract bool Contains(string name);

		/// <summary>
		/// Copies the entire collection to a one-dimensional <see cref="FileInfoBase"/> array, starting 
		/// at the specified array index.
		/// </summary>
		/// <param name="array">The one-dimensional <see cref="Array"/> that is the destination of the <see cref="FileInfoBase"/> objects copied from the collection.</param>
		/// <param name="index">The zero-based index in array at which copying begins.</param>
		public abstract void CopyTo(FileInfoBase[] array, int index);

		/// <summary>
		/// Gets the number of files in the collection. Note that you should call the 
		/// <b>UnfilteredCount</b> property if you are iterating through a collection
		/// that is being populated. 
		/// </summary>
		/// <seealso cref="global::ComponentPro.IO.FileInfoCollection.UnfilteredCount"/> 
		public abstract int Count { get; }

        /// <summary>
        /// Subclasses supply the storage. The public IList members below only forward to these
        /// internal hooks.
        /// </summary>
        internal abstract bool RemoveInternal(FileInfoBase item);

        internal abstract IEnumerator GetEnumeratorInternal();

        internal abstract void SetInternal(int index, FileInfoBase value);

        internal abstract FileInfoBase GetInternal(int index);

        internal abstract FileInfoBase GetInternal(string name);

        /// <summary>
        /// Searches for the specified <see cref="FileInfoBase"/> and returns the zero-based index 
        /// of the first occurrence within the entire <see cref="FileInfoBase"/>.
        /// </summary>
        /// <param name="item">The <see cref="FileInfoBase"/> object to locate in the <see cref="FileInfoCollection"/>. We do strong checking (object by object), so if an identical object is 
        /// found but in a different collection, the method returns -1.</param>
        /// <returns>The zero-based index of the first occurrence of value within the entire <see cref="FileInfoCollection"/>, if found; otherwise, –1.</returns>
        /// <seealso cref="IsSameAs(FileInfoBase)"/>
        public abstract int IndexOf(FileInfoBase item);

		/// <summary>
		/// Inserts a <see cref="FileSystemInfoBase"/> in the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted.</param>
		/// <param name="item">The <see cref="FileInfoBase"/> object to insert.</param>
		public abstract void Insert(int index, FileInfoBase item);

        /// <summary>
        /// Removes a <see cref="FileInfoBase"/> object at the specified index. If the index is 
        /// out of range, an exception is thrown, if the collection is read only, 
        /// an exception is thrown. The matched <see cref="FileInfoBase"/> at the specified
        /// index is removed (case sensitive, strong checking).
        /// </summary>
        /// <param name="index">An index to a <see cref="FileInfoBase"/> to remove from
        /// the collection. The index is zero based.</param>
        public abstract void RemoveAt(int index);

        /// <summary>
        /// Adds a collection of <see cref="FileInfoBase"/> objects to the current collection. 
        /// </summary>
        /// <param name="c">A collection of <see cref="FileInfoBase"/> objects. </param>
        public abstract void AddRange(FileInfoCollection c);

        /// <summary>
        /// Adds a collection of <see cref="FileInfoBase"/> objects to the current collection. 
        /// </summary>
        /// <param name="c">A collection of <see cref="FileInfoBase"/> objects. This parameter cannot be null.</param>
        /// <example>
        /// <para>
        /// The following example iterates through the current collection, adding every jpg file found 
        /// recursively within the current folder path.
        /// </para>
        /// <code>
        /// FileInfoCollection results = _currentFileSystem.GetChildrenSync(path, null);
        /// FileInfoCollection additionalResults = _currentFileSystem.GetChildrenSync(path, 
        /// true, SearchConditionFileTypes.FileOrSymlink, "*.jpg", null, null);
        /// results.AddRange(additionalResults);
        /// </code>
        /// </example>
        /// <seealso cref="AddRange(FileInfoCollection)"/>
        public abstract void AddRange(IEnumerable<FileInfoBase> c);

        /// <summary>
        /// Sorts the <see cref="FileInfoCollection"/>. The default implementation sorts the 
        /// collection by the path in ascending order. 
        /// </summary>
        public abstract void Sort();

        /// <summary>
        /// Sorts the elements in the <see cref="FileInfoCollection"/>  using the specified 
        /// <see cref="System.Collections.IComparer "/>. 
        /// </summary>
        /// <param name="comparer">The <see cref="System.Collections.IComparer "/> to use when comparing elements.-or- null to use the <see cref="System.IComparable.CompareTo"/>
        ///  implementation of each element.</param>
        /// <exception cref="System.InvalidOperationException "><see cref="System.IComparable.CompareTo"/> has no default implementation for comparing two <see cref="System.String"/> objects.</exception>
        public abstract void Sort(IComparer comparer);

        /// <summary>
        /// Sorts the elements in a range of elements in the <see cref="FileInfoCollection"/>  using 
        /// the specified comparer.
        /// </summary>
        /// <param name="index">The zero-based starting index of the range to sort.</param>
        /// <param name="count">The length of the range to sort.</param>
        /// <param name="comparer">The <see cref="System.Collections.IComparer "/> implementation to use when comparing elements,-or- null 
        /// to use the <see cref="System.IComparable.CompareTo"/>  implementation of each element.</param>
        /// <exception cref="System.ArgumentOutOfRangeException ">index is less than zero. -–or- count is less than zero.</exception>
        /// <exception cref="System.ArgumentException "> index and count do not denote a valid range of elements in the <see cref="FileInfoCollection"/>.</exception>
        /// <exception cref="System.InvalidOperationException "><see cref="comparer"/> is null, and the default comparer  <see cref="System.IComparable.CompareTo"/>
        ///  cannot find an implementation of the <see cref="System.IComparable"/>  generic interface or the <see cref="System.IComparable"/> interface
        ///  for type <see cref="System.String"/>.</exception>
        public abstract void Sort(int index, int count, IComparer comparer);

		/// <summary>
        /// Returns a new array object that contains all the file information objects 
        /// in this collection. This method creates a new array each time it is called.
        /// </summary>
        /// <returns>A FileInfoBase[] object containing all objects references
        /// in this collection.</returns>
        public abstract FileInfoBase[] ToArray();

		#region IList<FileInfoBase> implementation

        IEnumerator<FileInfoBase> IEnumerable<FileInfoBase>.GetEnumerator()
        {
            // The non-generic enumerator is adapted, so a subclass only needs to implement
            // GetEnumeratorInternal.
            return EnumeratorHelper.Cast<FileInfoBase>(GetEnumeratorInternal());
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumeratorInternal();
        }

        /// <summary>
        ///  Gets a boolean value indicating whether the <see cref="FileInfoCollection"/> is read-only.
        /// </summary>
        public virtual bool IsReadOnly
        {
            // Always false here; a read-only subclass must override this.
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the <see cref="FileInfoBase"/> object at the specified index. If an attempt is made to set the object at an index that is higher than the collection size, an exception is thrown. 
        /// </summary>
        public FileInfoBase this[int index]
        {
			get { return GetInternal(index); }
            set { SetInternal(index, value); }
        }

        /// <summary>
        /// Gets the <see cref="FileInfoBase"/> having the specified <see cref="FileInfoBase.Name"/> from this collection. 
        /// If there are multiple objects with the same name, only the first one is returned.
        /// </summary>
        public FileInfoBase this[string name]
        {
            // Lookup by Name. With duplicate names, only the first is returned.
            get { return GetInternal(name);  }
        }

        /// <summary>
        /// Removes the first occurrence of a specific <see cref="FileInfoBase"/> from the <see cref="FileInfoCollection"/>. Instance comparison is performed rather than <see cref="FileInfoBase.IsSameAs(FileInfoBase)"/>. If an identical
        /// <see cref="FileInfoBase"/> object is found (but not same instance), the method returns false. 
        /// </summary>
        /// <param name="item">The <see cref="FileInfoBase"/> item to remove. </param>
        /// <returns>True if the item is successfully removed, false otherwise. </returns>
		/// <exception cref="NotImplementedException">This exception is thrown by specialized collections where removal is not supported. </exception>
		/// <exception cref="NotSupportedException">This exception is thrown by read-only collections. </exception>
        public bool Remove(FileInfoBase item)
        {
            return RemoveInternal(item);
        }

        #endregion

        /// <summary>
        /// Gets the a list of relative or full names of each file represented
        /// in this collection. This method regenerates the list each time 
        /// it is called. 
        /// </summary>
        /// <param name="includeDirectoryPath">True to inlucde full path info for the
        /// files, false for names only.</param>
        /// <returns>A string array contaiing file or folder paths. </returns>
        public string[] ToNameList(bool includeDirectoryPath)
        {
            // The array is sized from Count, so items added while the loop runs are not included.
            string[] files = new string[this.Count];
            for (int i = 0; i < files.Length; i++)
                files[i] = includeDirectoryPath ? this[i].FullName : this[i].Name;

            return files;
        }

		/// <summary>
        /// Filters this FileInfoCollection and keeps data matching the specified regular expression. 
		/// </summary>
		/// <param name="regExp">The regular expression to match. </param>
		/// <returns>The paths of the files and directories returned after the match criteria is
		/// applied. </returns>
		/// <seealso cref="Filter(String)"/>
		/// <seealso cref="Filter(string, bool)"/>
		public abstract string[] Filter(Regex regExp);

		/// <summary>
        /// Collects the paths of the files with paths matching the specified search pattern and
        /// returns the paths as a string array. 
        /// The search pattern is case-sensitive and may contain wildcard 
        /// characters: * matches zero or more characters, + matches one
        /// or more characters, ? matches a single character. C# like regular expressions can
		/// also be used by prepending "regex:" to the string. This allows advanced search options
		/// not supported by partial wildcards, for example:
		/// [abc] - matches files with a,b or c in their names.
		/// http://www.codeproject.com/KB/string/regexpintro.aspx
		/// </summary>
		/// <param name="searchPattern">The pattern to match such as *.exe, c:\windows\*.txt, etc. </param>
		/// <param name="caseSensitive">Set this boolean value to false to search for files and
		/// directories related to the search pattern case-insensitively.</param>
		/// <returns>The paths of the files and directories returned after the match criteria is
		/// applied . </returns>
		/// <exception cref="ArgumentNullException">searchPattern is null. </exception>
		/// <seealso cref="Filter(String)"/>
		/// <seealso cref="Filter(Regex)"/>
		public abstract string[] Filter(string searchPattern, bool caseSensitive);

		/// <summary>
        /// Collects the paths of the files with paths matching the specified search pattern and
        /// returns the paths as a string array. 
        /// The search pattern is case-sensitive and may contain wildcard 
        /// characters: * matches zero or more characters, + matches one
        /// or more characters, ? matches a single character. C# like regular expressions can
		/// also be used by prepending "regex:" to the string. This allows advanced search options
		/// not supported by partial wildcards, for example:
		/// [abc] - matches files with a,b or c in their names.
		/// http://www.codeproject.com/KB/string/regexpintro.aspx
		/// </summary>
		/// <param name="searchPattern">The pattern to match such as *.exe, c:\windows\*.txt, etc. </param>
		/// <returns>The paths of the files and directories returned after the match criteria is
		/// applied . </returns>
		/// <exception cref="ArgumentNullException">searchPattern is null. </exception>
		/// <seealso cref="Filter(Regex)"/>
		/// <seealso cref="Filter(string, bool)"/>
		public abstract string[] Filter(string searchPattern);
	}
}
