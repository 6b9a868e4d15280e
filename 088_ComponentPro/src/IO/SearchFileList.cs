using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;
using System.IO;

namespace ComponentPro.IO
{
    /// <summary>
    /// Defines file lists containing the information about files and directories that
    /// match a user-specified condition.
    /// </summary>
    public partial class SearchFileList : System.Collections.Generic.IList<FileInfoBase>
    {
        /// <summary>
        /// The found items are cached in innerList and rebuilt on next access whenever resetList is
        /// true.
        /// </summary>
        FileSystem _fileSys;
        string _basePath;
        FileInfoCollection innerList;
        /// <summary>
        /// Starts true so the first read of InnerList runs the search.
        /// </summary>
        bool resetList = true;
        bool caseSensitive = false;

        readonly List<SearchConditionItem> _conditions = new List<SearchConditionItem>();

        /// <summary>
        /// Gets or sets the base path being searched.
        /// </summary>
        public string BasePath
        {
            get { return _basePath; }
            set 
            {
                // Changing the base path invalidates the cached result.
                resetList = true;
                _basePath = value; 
            }
        }

        /// <summary>
        /// Gets or sets whether the search is case sensitive.
        /// </summary>
        /// <value>The default is <c>false</c>.</value>
        public bool CaseSensitive
        {
            get
            {
                return caseSensitive;
            }
            set
            {
                resetList = true;
                caseSensitive = value;
            }
        }

        /// <summary>
        /// Gets or sets the file system object that is searched.
        /// </summary>
        public FileSystem FileSystem
        {
            get { return _fileSys; }
            set 
            {
                resetList = true;
                _fileSys = value; 
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentPro.IO.SearchFileList" /> class.
        /// </summary>
        public SearchFileList()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentPro.IO.SearchFileList" /> class.
        /// </summary>
        /// <param name="basePath">The base path being searched.</param>
        public SearchFileList(string basePath)
        {
            _basePath = basePath;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentPro.IO.SearchFileList" /> class.
        /// </summary>
        /// <param name="list">An instances of <see cref="ComponentPro.IO.SearchFileList" /> list.</param>
        /// <remarks>The base path of the first list is used for the new instance. The created
        /// instance is empty.
        /// </remarks>
        public SearchFileList(params SearchFileList[] list)
        {
            // Only the base path of the first list is copied; conditions and found items of all
            // lists are dropped.
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            if (list.Length == 0)
            {
                throw new ArgumentException("The list is empty", "list");
            }

            _basePath = list[0].BasePath;
        }

        /// <summary>
        /// Concats one  <see cref="ComponentPro.IO.SearchFileList" /> object to another.
        /// The result takes the base path of the first list and holds no search conditions.
        /// </summary>
        /// <param name="a">The first list.</param>
        /// <param name="b">The second list.</param>
        /// <returns>A concated, empty instance of <see cref="ComponentPro.IO.SearchFileList" />.</returns>
        public static SearchFileList operator +(SearchFileList a, SearchFileList b)
        {
            // Neither operand is searched; the result keeps the base path of a and no conditions,
            // and a null a makes the constructor throw on list[0].
            SearchFileList[] list = new SearchFileList[] { a, b };
            return new SearchFileList(list);
        }

        public static explicit operator FileInfoCollection(SearchFileList list)
        {
            // Reading InnerList may run the whole search.
            return list.InnerList;
        }

        /// <summary>
        /// Includes a file or directory.
        /// </summary>
        /// <param name="item">The item to include.</param>
        public virtual void Include(FileInfoBase item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Included by full name as a path mask, so the name goes through the same wildcard and
            // base path handling as Include(string).
            Include(item.FullName);
        }


        /// <summary>
        /// Exclude a file or directory.
        /// </summary>
        /// <param name="item">The item to exclude.</param>
        public virtual void Exclude(FileInfoBase item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            Exclude(item.FullName);
        }

        /// <summary>
        /// Cleas the searched item and search conditions.
        /// </summary>
        /// <returns>Return the reference to the current object.</returns>
        public virtual SearchFileList Reset()
        {
            // Clears both results and conditions, and forces a rebuild so the next read searches
            // again.
            if (innerList != null)
                innerList.Clear();
            _conditions.Clear();
            resetList = true;
            return this;
        }

        /// <summary>
        /// Sets the base path of this <see cref="ComponentPro.IO.SearchFileList" />.
        /// </summary>
        /// <param name="basePath">The basePath path to be set.</param>
        /// <returns>Returns the reference to the current object.</returns>
        public virtual SearchFileList SetBasePath(string basePath)
        {
            // Unlike the BasePath setter this does not set resetList, so an already built result
            // is kept until something else invalidates it.
            _basePath = basePath;
            return this;
        }

        /// <summary>
        /// Includes a specific search condition for searching.
        /// </summary>
        /// <param name="searchCondition">The search condition in consideration.</param>
        /// <returns>Returns the reference to the current object.</returns>
        /// <seealso cref="SearchOptions.SearchCondition" />
        public virtual SearchFileList Include(SearchCondition searchCondition)
        {
            if (searchCondition == null)
            {
                throw new ArgumentNullException("searchCondition");
            }

            resetList = true;
            _conditions.Add(new SearchConditionItem(searchCondition, SearchConditionItem.SearchConditionItemType.SearchCondition, false));
            return this;
        }

        /// <summary>
        /// Excludes a specific search condition for searching.
        /// </summary>
        /// <param name="searchCondition">The search condition in consideration.</param>
        /// <returns>Returns the reference to the current object.</returns>
        /// <seealso cref="SearchOptions.SearchCondition" />

        public virtual SearchFileList Exclude(SearchCondition searchCondition)
        {
            if (searchCondition == null)
            {
                throw new ArgumentNullException("searchCondition");
            }
            resetList = true;
            _conditions.Add(new SearchConditionItem(searchCondition, SearchConditionItem.SearchConditionItemType.SearchCondition, true));

            return this;
        }

        /// <summary>
        /// Includes a specific path mask or path for searching.
        /// </summary>
        /// <param name="patternOrPath">The path mask or directory path in consideration.</param>
        /// <returns>Returns the reference to the current object.</returns>
        /// <remarks>
        ///<para>A rooted <paramref name="patternOrPath" /> must lie inside <see cref="BasePath" />,
        ///otherwise <see cref="ComponentPro.IO.FileSystemNotSupportedException" /> is thrown when the list is built.</para>
        ///<para>"**" in <paramref name="patternOrPath" /> makes the search of its directory recursive.</para>
        ///</remarks>

        public virtual SearchFileList Include(string patternOrPath)
        {
            if (patternOrPath == null)
            {
                throw new ArgumentNullException("patternOrPath");
            }
            resetList = true;
            _conditions.Add(new SearchConditionItem(patternOrPath, SearchConditionItem.SearchConditionItemType.PathMask, false));
            return this;
        }



        /// <summary>
        /// Excludes a specific path mask or path from searching.
        /// </summary>
        /// <param name="patternOrPath">The path mask or path in consideration.</param>
        /// <returns>Returns the reference to the current object.</returns>
        public virtual SearchFileList Exclude(string patternOrPath)
        {
            if (patternOrPath == null)
            {
                throw new ArgumentNullException("pattern");
            }
            resetList = true;
            _conditions.Add(new SearchConditionItem(patternOrPath, SearchConditionItem.SearchConditionItemType.PathMask, true));
            return this;
        }


        /// <summary>
        /// Includes items matching a regular expression, optionally restricted by a path mask.
        /// </summary>
        /// <param name="pathMask">The mask string for matching.</param>
        /// <param name="pattern">A regular expression to match the file name.</param>
        /// <returns>Returns the reference to the current object.</returns>

        public virtual SearchFileList Include(string pathMask, Regex pattern)
        {
            if (pattern == null)
            {
                throw new ArgumentNullException("pattern");
            }
            resetList = true;
            SearchConditionItem item = new SearchConditionItem(pattern, SearchConditionItem.SearchConditionItemType.Regex, false);
            // A null mask is allowed; then the regex adds no directory to search.
            item.PathMask = pathMask;
            _conditions.Add(item);

            return this;

        }



		/// <summary>
		/// Excludes items whose name matches a specific <paramref name="pattern" /> from searching.
		/// </summary>
		/// <param name="pattern">A regular expression to match the file name.</param>
		/// <returns>Returns the reference to the current object.</returns>
		/// <seealso cref="Include(string)" />

		public virtual SearchFileList Exclude(Regex pattern)
		{
			// A null path mask means the regex applies everywhere.
			return Exclude(null, pattern);
		}

		/// <summary>
		/// Excludes items matching a regular expression, optionally restricted by a path mask.
		/// </summary>
		/// <param name="pathMask">The mask string for matching.</param>
		/// <param name="pattern">A regular expression to match the file name.</param>
		/// <returns>Returns the reference to the current object.</returns>
		/// <seealso cref="Include(string)"/>
		public virtual SearchFileList Exclude(string pathMask, Regex pattern)
		{
			if (pattern == null)
			{
				throw new ArgumentNullException("pattern");
			}
			resetList = true;
			SearchConditionItem item = new SearchConditionItem(pattern, SearchConditionItem.SearchConditionItemType.Regex, true);
			item.PathMask = pathMask;
			_conditions.Add(item);
			return this;
		}


        /// <summary>
        /// Converts all the file names in the list to a string array.
        /// </summary>
        /// <param name="includeDirectoryPath">
        /// Specifies whether the full path name (<code>true</code>) or just the file name (<code>false</code>) is requested.</param>
        /// <value>An array of type String</value>
        public virtual string[] ToNameList(bool includeDirectoryPath)
        {
            // Count triggers the search if needed; indexing in the loop then reads the cached
            // list.
            string[] list = new string[Count];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = includeDirectoryPath ? this[i].FullName : this[i].Name;
            }
            return list;
        }

        /// <summary>
        /// Converts all the <see cref="FileInfoBase" /> in the list to an array.
        /// </summary>
        /// <value>An array of type FileInfobase</value>
        public virtual FileInfoBase[] ToArray()
        {
            return InnerList.ToArray();
        }

        /// <summary>
        /// See <see cref="ComponentPro.IO.FileInfoCollection.Contains(FileInfoBase)" />.
        /// </summary>
        public virtual bool Contains(FileInfoBase item)
        {
            return InnerList.Contains(item);
        }

        /// <summary>
        /// See <see cref="ComponentPro.IO.FileInfoCollection.Contains(String)" />.
        /// </summary>
        public virtual bool Contains(string itemName)
        {
            return InnerList.Contains(itemName);
        }


        /// <summary>
        /// See <see cref="ComponentPro.IO.FileInfoCollection.CopyTo(FileInfoBase[],int)" />.
        /// </summary>
        public virtual void CopyTo(FileInfoBase[] array, int arrayIndex)
        {
            InnerList.CopyTo(array, arrayIndex);
        }

        #region ICollection<FileInfoBase> Members

        /// <summary>
        /// See <see cref="ComponentPro.IO.FileInfoCollection.Count" />.
        /// </summary>
        public virtual int Count
        {
            get { return InnerList.Count; }
        }

        /// <summary>
        /// See <see cref="ComponentPro.IO.FileInfoCollection.IndexOf(FileInfoBase)" />.
        /// </summary>
        public virtual int IndexOf(FileInfoBase item)
        {
            return InnerList.IndexOf(item);
        }

        /// <summary>
        ///<para>See <see cref="ComponentPro.IO.FileInfoCollection" />.
        ///</para>
        /// </summary>
        public virtual FileInfoBase this[int index]
        {
            get { return InnerList[index]; }
            // The list is filled only by the search, so writes through the indexer are rejected.
            set { throw new NotSupportedException(); }
        }

        #endregion

        #region IList<FileInfoBase> Members

        void IList<FileInfoBase>.Insert(int index, FileInfoBase item)
        {
            throw new NotSupportedException();
        }

        void IList<FileInfoBase>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        #region ICollection<FileInfoBase> Members
        void ICollection<FileInfoBase>.Add(FileInfoBase item)
        {
            throw new NotSupportedException();
        }

        void ICollection<FileInfoBase>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<FileInfoBase>.Remove(FileInfoBase item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reports read-only since Add, Clear, Remove, Insert and RemoveAt all throw.
        /// </summary>
        bool ICollection<FileInfoBase>.IsReadOnly
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// Finds a pending search directory by exact path, with case rules from CaseSensitive;
        /// returns null when none matches.
        /// </summary>
        private SearchItemBase FindItem(List<SearchItemBase> searchItems, string name)
        {
            foreach (SearchItemBase item in searchItems)
            {
                if (string.Compare(item.Path, name, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Records which directory an include mask must search and, for a rooted mask, rewrites it
        /// relative to the base path.
        /// </summary>
        private void EditPathMask(string path, List<SearchItemBase> searchItems, ref string patternOrPath)
        {
            int i = patternOrPath.IndexOfAny(WildcardMatcher.Wildcards);
            if (i != -1)
            {
                // Falls back to default separators when no file system is set; rooted masks below
                // still use _fileSys.
                char[] seps = _fileSys != null ? _fileSys.DirectorySeparators : FileSystemPath.DefaultDirectorySeparators;
                string dir;
                StringComparison sc = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

                for (; i >= 0 && !FileSystemPath.IsDirectorySeparator(patternOrPath[i], seps); i--)
                {
                }

                if (i >= 0)
                {
                    // A separator at index 0 keeps the root itself, so "/x*" gives directory "/".
                    dir = patternOrPath.Substring(0, i == 0 ? 1 : i);
                    if (_fileSys.IsPathRooted(patternOrPath))
                    {
                        if (patternOrPath.Length == path.Length && string.Compare(patternOrPath, path, sc) == 0)
                        {
                            // A mask equal to the base path becomes empty, meaning the base
                            // directory itself.
                            patternOrPath = "";
                        }
                        else if (patternOrPath.StartsWith(path, sc))
                        {
                            // Strips the base path and its separator; a base path of length 1 is a
                            // root that already ends in a separator, so nothing more is skipped.
                            patternOrPath = patternOrPath.Substring(path.Length + (path.Length > 1 ? 1 : 0));
                        }
                        else
                        {
                            throw new FileSystemNotSupportedException(
                                string.Format("Directory '{0}' must be inside the BasePath '{1}'. Check your BasePath property and the parameters passed to the Include method.", patternOrPath, path));
                        }
                    }
                }
                else
                {
                    dir = "";
                }

                SearchItemBase item = FindItem(searchItems, dir);
                // Any "**" in the mask makes its directory search recursive.
                bool recursive = patternOrPath.IndexOf("**", StringComparison.Ordinal) != -1;
                if (item == null)
                {
                    searchItems.Add(new SearchItemBase(dir, recursive));
                }
                else
                {
                    // A repeated directory is searched once; it becomes recursive if any of its
                    // masks asks for it.
                    if (!item.Recursive && recursive)
                    {
                        item.Recursive = true;
                    }
                    return;
                }
            }
            else
            {
                // A mask without wildcards is stored as a whole path to search, not recursive.
                searchItems.Add(new SearchItemBase(patternOrPath, false));
            }
        }

        FileInfoCollection InnerList
        {
            get
            {
                if (resetList)
                {
                    if (_fileSys == null)
                        throw new ArgumentNullException("FileSystem", "FileSystem property must be set.");
                    if (String.IsNullOrEmpty(_basePath))
                        throw new ArgumentNullException("BasePath", "BasePath property must be set.");

                    // The lock guards the condition list while it is turned into search items.
                    lock (_conditions)
                    {
                        FileFoundDelegate findDel = null;

                        // Cleared before the search so a later condition change during it marks
                        // the result stale again.
                        resetList = false;
                        char[] seps = _fileSys.DirectorySeparators;
                        string basePath = FileSystemPath.NormalizePathImpl(_basePath, seps, false, OptionValue.No, OptionValue.Yes);

                        List<SearchCustomCondition> customConditions = new List<SearchCustomCondition>(_conditions.Count);
                        List<SearchItemBase> pathMasks = new List<SearchItemBase>();
                        bool excludeExists = false;
                        for (int i = 0; i < _conditions.Count; i++)
                        {
                            SearchConditionItem sci = _conditions[i];
                            switch (sci.ItemType)
                            {
                                case SearchConditionItem.SearchConditionItemType.PathMask:
                                    string path = FileSystemPath.NormalizePath((string)sci.Object, seps, false, OptionValue.No, OptionValue.Yes);
                                    // Only include masks add directories to search; exclude masks
                                    // only filter results.
                                    if (!sci.Exclude)
                                        EditPathMask(basePath, pathMasks, ref path);
                                    // The name condition uses the path after EditPathMask, so
                                    // rooted include masks match relative to the base path.
                                    customConditions.Add(new SearchCustomCondition(new NameSearchCondition(path, !caseSensitive), sci.Exclude));
                                    break;

                                case SearchConditionItem.SearchConditionItemType.SearchCondition:
                                    customConditions.Add(new SearchCustomCondition((SearchCondition)sci.Object, sci.Exclude));
                                    break;

                                case SearchConditionItem.SearchConditionItemType.FileInfo:
                                    customConditions.Add(new SearchCustomCondition(new NameSearchCondition(((FileInfoBase)sci.Object).FullName, !caseSensitive, SearchConditionFileTypes.File), sci.Exclude));
                                    break;

                                case SearchConditionItem.SearchConditionItemType.Regex:
                                    path = (string)sci.PathMask;
                                    if (!sci.Exclude && path != null)
                                    {
                                        path = FileSystemPath.NormalizePath(path, seps, false, OptionValue.No, OptionValue.Yes);
                                        EditPathMask(basePath, pathMasks, ref path);
                                    }
                                    // A regex condition matches files only.
                                    customConditions.Add(new SearchCustomCondition(new NameRegexSearchCondition(path, (Regex)sci.Object, SearchConditionFileTypes.File), sci.Exclude));
                                    break;
                            }
                            if (sci.Exclude)
                                excludeExists = true;
                        }
                        // When no condition gives a directory to search, the whole base path is
                        // searched recursively.
                        if (pathMasks.Count == 0)
                        {
                            pathMasks.Add(new SearchItemBase(_basePath, true));
                        }

                        // With no conditions the search does not run and the list is empty.
                        innerList = _fileSys.CreateItemCollection();
                        if (customConditions.Count > 0)
                        {
                            StringComparison sc = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                            foreach (SearchItemBase item in pathMasks)
                            {
                                string dir = FileSystemPath.NormalizePathImpl((string)item.Path, seps, false, OptionValue.No, OptionValue.Yes);
                                bool isRooted = _fileSys.IsPathRooted(dir);

                                string clippedPath;
                                if (isRooted)
                                {
                                    // Each search directory must equal the base path or lie below
                                    // it; otherwise the build throws.
                                    if (dir.Length == basePath.Length && string.Compare(dir, basePath, sc) == 0)
                                    {
                                        clippedPath = "";
                                    }
                                    else if (dir.StartsWith(basePath.Length > 1 ? basePath + seps[0] : basePath, sc))
                                    {
                                        // For a root base path of length 1, only its single
                                        // character is skipped, e.g. "/" and "/a" give "a".
                                        clippedPath = dir.Substring(basePath.Length > 1 ? basePath.Length + 1 : 1);
                                    }
                                    else
                                    {
                                        throw new FileSystemNotSupportedException(
                                            string.Format("Directory '{0}' must be inside the BasePath '{1}'. Check your BasePath property and the parameters passed to the Include method.", dir, basePath));
                                    }
                                }
                                else
                                {
                                    clippedPath = dir;
                                }
                                innerList.AddRange(_fileSys.SearchImpl(clippedPath, basePath, item.Recursive, 
                                    SearchConditionFileTypes.Any, null, findDel ?? (findDel = delegate(FileInfoBase info)
                                    {
                                        return MatchCustomConditions(
                                            customConditions, excludeExists, basePath, info);
                                    }), null));
                            }
                        }
                    }
                }
                return innerList;
            }
        }

        /// <summary>
        /// Without exclusions an item is added when any condition matches. With exclusions, a
        /// matching exclude rejects it, and it needs at least one matching include; if all
        /// conditions are excludes, only files are added.
        /// </summary>
        private SearchAction MatchCustomConditions(List<SearchCustomCondition> items, bool excludeExists, string path, FileInfoBase info)
        {
            bool isFile = false;
            bool isAllConditionsOptional = true; 
            for (int i = 0; i < items.Count; i++)
            {
                SearchCustomCondition item = items[i];
                bool b = MatchCustomCondition(path, item, info);

                if (!excludeExists)
                {
                    if (b)
                        return SearchAction.Add;
                }
                else
                {
                    if (item.Exclude)
                    {
                        if (!b)
                            return SearchAction.DontAdd;
                    }
                    else 
                    {
                        if (b)
                        {
                            isFile = true;
                        }
                    }
                }

                if (!item.Exclude)
                {
                    isAllConditionsOptional = false;
                }
            }
            if (isAllConditionsOptional)
            {
                isFile = info.IsFile;
            }
            if (!isFile)
            {
                return SearchAction.DontAdd;
            }
            return SearchAction.Add;
        }

        private static bool MatchCustomCondition(string path, SearchCustomCondition c, FileInfoBase info)
        {
            MatchResult result = c.Condition.Matches(info, path, MatchOptions.MatchBasePath|MatchOptions.CheckFileType);
            if (c.Exclude)
            {
				// For an exclude, true means the item passed, so anything other than Yes counts as
				// not excluded.
				return result != MatchResult.Yes;
            }
            else
            {
				return result == MatchResult.Yes;
            }
        }

        /// <summary>
        /// One user rule in the order added: its kind, its object (mask, regex, condition or file
        /// info), and whether it excludes.
        /// </summary>
        private sealed class SearchConditionItem
        {
            public enum SearchConditionItemType
            {
                FileInfo,
                PathMask,
                Regex,
                SearchCondition
            }

            public SearchConditionItemType ItemType;
            public object Object;
            public bool Exclude;
            public string PathMask;

            public SearchConditionItem(object item, SearchConditionItemType itemType, bool exclude)
            {
                Object = item;
                ItemType = itemType;
                Exclude = exclude;
            }
        }
        /// <summary>
        /// A directory to search, relative to or under the base path, and whether to descend into
        /// it.
        /// </summary>
        private sealed class SearchItemBase
        {
            public string Path;
            public bool Recursive;
            public SearchItemBase(string path, bool recursive)
            {
                this.Path = path;
                this.Recursive = recursive;
            }
        }
        private sealed class SearchCustomCondition
        {
            public SearchCondition Condition;
            public bool Exclude;
            public SearchCustomCondition(SearchCondition condition, bool exclude)
            {
                Condition = condition;
                Exclude = exclude;
            }
        }
    }
}
