using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace ComponentPro.IO
{
	/// <summary>
	/// A list object that includes the search controls and returns the search result from the files.
	/// </summary>
	/// <example>
	/// This example searches a folder and includes all text files.
	/// <code>
	/// SearchFileList list = new SearchFileList("C:\\");
	/// list.Include("*.txt");
	/// FileInfoBase[] result = list.ToArray();
	/// </code>
	/// </example>
	public class SearchFileList : IList<FileInfoBase>
	{
		/// <summary>
		/// The list needs both FileSystem and BasePath set before the first read, or InnerList
		/// throws.
		/// </summary>
		private FileSystem m_FileSystem;
		private string m_BasePath;
		private FileInfoCollection m_listCache;
		/// <summary>
		/// Starts true so the first read runs the search; each setter and rule change sets it
		/// again, and the next read runs the search anew.
		/// </summary>
		private bool m_NeedsRefresh = true;
		private bool m_CaseSensitive;
		private readonly List<FileMaskItem> m_Masks = new List<FileMaskItem>();
		private enum FileMaskType
		{
			/// <summary>
			/// The numbers are only tags for entries; no code shown depends on their order.
			/// </summary>
			FileMasks = 1, SearchConditions = 3, FileInfoBase = 0, FileRegex = 2
		}

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="SearchFileList"/>.
		/// </summary>
		public SearchFileList()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="SearchFileList"/> class with the specified base path.
		/// </summary>
		/// <param name="basePath">The base path.</param>
		public SearchFileList(string basePath)
		{
			m_BasePath = basePath;
		}

		/// <summary>
		/// Initializes a new instance of the <c>SearchFileList</c> class with the base path of the first list in <paramref name="list"/>.
		/// </summary>
		/// <param name="list">A list of <c>SearchFileList</c> instances. </param>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="list" /> is <c>null</c>.</exception>
		/// <exception cref="ArgumentException">Thrown when <paramref name="list" /> is an empty array.</exception>
		public SearchFileList(params SearchFileList[] list)
		{
			if (list == null)
				throw new ArgumentNullException("list");

			if (list.Length == 0)
				throw new ArgumentException("The list is empty", "list");

			// Only the first list's base path is taken; the masks of the given lists are not
			// copied.
			m_BasePath = list[0].BasePath;
		}
		#endregion

		#region prpperties

		/// <summary>
		/// Gets or sets the base path.
		/// </summary>
		/// <value>The base path.</value>
		public string BasePath
		{
			get { return m_BasePath; }
			set
			{
				m_NeedsRefresh = true;
				m_BasePath = value;
			}
		}

		/// <summary>
		/// Gets or sets the case-sensitive property.
		/// <para>The default value is false, it allows case-insensitive searches.</para>
		/// </summary>
		/// <value>The case-sensitive property.</value>
		public bool CaseSensitive
		{
			get { return m_CaseSensitive; }
			set
			{
				m_NeedsRefresh = true;
				m_CaseSensitive = value;
			}
		}

		/// <summary>
		/// Gets or sets the file system of the list.
		/// </summary>
		/// <value>The file system of the list.</value>
		public FileSystem FileSystem
		{
			get { return m_FileSystem; }
			set
			{
				m_NeedsRefresh = true;
				m_FileSystem = value;
			}
		}
		#endregion
		/// <summary>
		/// Creates a new list with the base path of the first search list option.
		/// </summary>
		/// <param name="a">A search list option.</param>
		/// <param name="b">A search list option.</param>
		/// <returns></returns>
		public static SearchFileList operator +(SearchFileList a, SearchFileList b)
		{
			return new SearchFileList(a, b);
		}

		/// <summary>
		/// Converts the list to a <see cref="FileInfoCollection"/> holding the search result.
		/// </summary>
		/// <param name="list">The list to convert.</param>
		/// <returns></returns>
		public static explicit operator FileInfoCollection(SearchFileList list)
		{
			return list.InnerList;
		}

		/// <summary>
		/// Includes the specified file or directory.
		/// </summary>
		/// <param name="item">The file or directory to include.</param>
		public virtual void Include(FileInfoBase item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			// The item is turned into a path pattern, so any item whose name matches that pattern
			// is included, not just this instance.
			Include(item.FullName);
		}

		/// <summary>
		/// Excludes the specified file or directory.
		/// </summary>
		/// <param name="item">The file or directory to exclude.</param>
		public virtual void Exclude(FileInfoBase item)
		{
			if (item == null)
				throw new ArgumentNullException("item");

			Exclude(item.FullName);
		}

		/// <summary>
		/// Resets the cache.
		/// </summary>
		/// <returns></returns>
		public virtual SearchFileList Reset()
		{
			if (m_listCache != null)
				m_listCache.Clear();
			// Clears every include and exclude rule as well as the cached results.
			m_Masks.Clear();
			m_NeedsRefresh = true;

			return this;
		}

		/// <summary>
		/// Sets the base path.
		/// </summary>
		/// <param name="basePath">The base path.</param>
		public virtual SearchFileList SetBasePath(string basePath)
		{
			m_NeedsRefresh = true;
			m_BasePath = basePath;

			return this;
		}

		/// <summary>
		/// Includes the file or subdirectory that matches the search condition.
		/// </summary>
		/// <param name="searchCondition">Search condition to include.</param>
		/// <example>
		/// <code> 
		/// SearchFileList list = new SearchFileList("C:\\").Include(new NameSearchCondition("??????.?", SearchConditionFileTypes.File) 
		///                    & new TimeSearchCondition(DateTime.Now.AddYears(-1 * 9), DateTime.MaxValue)); 
		/// //printing the count of items in the list: 
		/// Console.WriteLine("{0} items found", list.Count); 
		/// </code> 
		/// </example>
		public virtual SearchFileList Include(SearchCondition searchCondition)
		{
			if (searchCondition == null)
				throw new ArgumentNullException("searchCondition");

			m_NeedsRefresh = true;
			m_Masks.Add(new FileMaskItem(searchCondition, FileMaskType.SearchConditions, false));

			return this;
		}

		/// <summary>
		/// Excludes the file or subdirectory which matches the search condition.
		/// </summary>
		/// <param name="searchCondition">Search condition to exclude.</param>
		/// <example>
		/// <code> 
		/// SearchFileList list = new SearchFileList("C:\\Windows");
		/// list.Exclude(new TimeSearchCondition(DateTime.Now.AddSeconds(-1), DateTime.MaxValue));
		/// </code> 
		/// </example>
		public virtual SearchFileList Exclude(SearchCondition searchCondition)
		{
			if (searchCondition == null)
				throw new ArgumentNullException("searchCondition");

			m_NeedsRefresh = true;
			m_Masks.Add(new FileMaskItem(searchCondition, FileMaskType.SearchConditions, true));

			return this;
		}

		/// <summary>
		/// Includes the file or directory that matches the pattern.
		/// <para>Pattern is relative to <see cref="BasePath" />, if it is not fully qualified.</para>
		/// </summary>
		/// <param name="patternOrPath">File or directory name pattern, or a valid path composed of directory names and/or a file name pattern separated with directory separators between path segments.</param>
		/// <example>
		/// This example includes all files with ".txt" and ".log" extensions.
		/// <code>
		/// SearchFileList list = new SearchFileList("C:\\");
		/// list.Include("*.txt");
		/// list.Include("*.log");
		/// </code>
		/// </example>
		/// <example>
		/// This example includes <c>c:\directory\subdirectory\file.txt</c> with the following <paramref name="patternOrPath"/> values:
		/// <code>
		/// "directory/subdirectory/*.txt"
		/// </code>
		/// </example>
		public virtual SearchFileList Include(string patternOrPath)
		{
			if (patternOrPath == null)
				throw new ArgumentNullException("patternOrPath");

			m_NeedsRefresh = true;
			m_Masks.Add(new FileMaskItem(patternOrPath, FileMaskType.FileMasks, false));

			return this;
		}

		/// <summary>
		/// Excludes the file or directory that matches the pattern.
		/// <para>Pattern is relative to <see cref="BasePath" />, if it is not fully qualified.</para>
		/// </summary>
		/// <param name="patternOrPath">File or directory name pattern, or a valid path composed of directory names and/or a file name pattern separated with directory separators between path segments.</param>
		/// <example>
		/// This example excludes all text files.
		/// <code>
		/// SearchFileList list = new SearchFileList("C:\\");
		/// list.Exclude("*.txt");
		/// </code>
		/// </example>
		/// <example>
		/// This example excludes <c>c:\directory\subdirectory\file.txt</c> with the following <paramref name="patternOrPath"/> values:
		/// <code>
		/// "directory/subdirectory/*.txt"
		/// </code>
		/// </example> 
		public virtual SearchFileList Exclude(string patternOrPath)
		{
			if (patternOrPath == null)
				throw new ArgumentNullException("pattern");

			m_NeedsRefresh = true;
			m_Masks.Add(new FileMaskItem(patternOrPath, FileMaskType.FileMasks, true));

			return this;
		}

		/// <summary>
		/// Includes the file name matching the pattern.
		/// <para>Pattern is relative to <see cref="BasePath" />, if it is not fully qualified.</para>
		/// </summary>
		/// <param name="pathMask">A file name pattern, or a valid path composed of directory names and/or a file name pattern separated with directory separators between path segments.</param>
		/// <param name="pattern">The regular expression that file names are matched against.</param>
		/// <returns></returns>
		/// <example>
		/// This example includes <c>c:\directory\subdirectory\file.txt</c> with the following <paramref name="pathMask"/> values:
		/// <code>
		/// "directory/subdirectory/*.txt"
		/// "**/subdirectory/*.txt"
		/// </code>
		/// </example>
		public virtual SearchFileList Include(String pathMask, Regex pattern)
		{
			if (pattern == null)
				throw new ArgumentNullException("pattern");

			m_NeedsRefresh = true;
			FileMaskItem mask = new FileMaskItem(pattern, FileMaskType.FileRegex, false);
			mask.m_SearchPath = pathMask;
			m_Masks.Add(mask);

			return this;
		}

		/// <summary>
		/// Excludes the file name matching the pattern.
		/// </summary>
		/// <param name="pattern">The regular expression that file names are matched against.</param>
		/// <returns></returns>
		/// <example>
		/// This example includes all text files and excludes log files ending with "user.log".
		/// <code> 
		/// SearchFileList list = new SearchFileList("C:\\"); 
		/// list.Include("*.txt"); 
		/// list.Exclude(new Regex(@"\w+user.log$")); 
		/// </code>
		/// </example>
		public virtual SearchFileList Exclude(Regex pattern)
		{
			// With a null path mask, the regex exclusion adds no directory to search.
			return Exclude((string) null, pattern);
		}

		/// <summary>
		/// Excludes the file name matching the pattern.
		/// </summary>
		/// <param name="pathMask">A file name pattern, or a valid path composed of directory names and/or a file name pattern separated with directory separators between path segments.</param>
		/// <param name="pattern">The regular expression that file names are matched against.</param>
		/// <returns></returns>
		/// <example>
		/// This example excludes <c>c:\directory\subdirectory\file.txt</c> with the following <paramref name="pathMask"/> values:
		/// <code>
		/// "directory/subdirectory/*.txt"
		/// "**/subdirectory/*.txt"
		/// </code>
		/// </example> 
		public virtual SearchFileList Exclude(String pathMask, Regex pattern)
		{
			if (pattern == null)
				throw new ArgumentNullException("pattern");

			m_NeedsRefresh = true;
			FileMaskItem mask = new FileMaskItem(pattern, FileMaskType.FileRegex, true);
			mask.m_SearchPath = pathMask;
			m_Masks.Add(mask);

			return this;
		}

		/// <summary>
		/// Returns the names of the items as an array.
		/// </summary>
		/// <param name="includeDirectoryPath"><c>true</c> returns the full name. Otherwise, the name of the file or subdirectory returns.</param>
		/// <returns></returns>  
		public virtual String[] ToNameList(bool includeDirectoryPath)
		{
			// Each read of Count and of the indexer goes through InnerList, which may run the
			// search again if something changed.
			String[] result = new String[Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = includeDirectoryPath ? this[i].FullName : this[i].Name; 
			}
			return result;
		}

		/// <summary>
		/// Returns items as an array.
		/// </summary>
		/// <returns></returns>
		/// <example>
		/// This example converts the items in the list to an array.
		/// <code>
		/// SearchFileList list = new SearchFileList("C:\\").Include("*.txt"); 
		/// FileInfoBase[] fileList = list.ToArray(); 
		/// </code>
		/// </example>    
		public virtual FileInfoBase[] ToArray()
		{
			return InnerList.ToArray();
		}

		/// <summary>
		/// Determines whether an object is in the list.
		/// </summary>
		/// <param name="item">The object to locate in the list.</param>
		/// <returns>
		///   <c>true</c> if the the object is found in the list, otherwise <c>false</c>.
		/// </returns>
		public virtual bool Contains(FileInfoBase item)
		{
			return InnerList.Contains(item);
		}

		/// <summary>
		/// Check an item whether the item exists in the collection and returns a value indicating the result of control.
		/// </summary>
		/// <param name="itemName">Search items in a collection using the item's existing name</param>
		/// <returns>An item in the list that is compatible with the parameter value returns true. Otherwhise false.</returns>
		public virtual bool Contains(String itemName)
		{
			return InnerList.Contains(itemName);
		}

		/// <summary>
		/// Copies the collection of items in the list to a compatible one-dimensional array.
		/// </summary>
		/// <param name="array">A one-dimensional <see cref="Array"/> serve as the destination of the items copied from collection. The <see cref="Array"/> must have zero-based indexing.</param>
		/// <param name="arrayIndex">The zero-based index in the destination array at which copying begins.</param>
		/// <example>This example reads items in a list to an array.
		/// <code>
		///       SearchFileList list = new SearchFileList("C:\\");
		///       list.Include("*.log");
		///       list.Exclude(new TimeSearchCondition(DateTime.Now.AddDays(-7), DateTime.MaxValue));
		/// 
		///       FileInfoBase[] fileList = new FileInfoBase[list.Count];
		///       list.CopyTo(fileList, 0);
		/// </code>
		/// </example>
		public virtual void CopyTo(FileInfoBase[] array, int arrayIndex)
		{
			InnerList.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Gets the number of items contained in the list.
		/// </summary>
		/// <value>The number of items contained in the list.</value>
		/// <example>The example that reads count of items in a list.
		/// <code>
		///       SearchFileList list = new SearchFileList("C:\\");
		///       list.Include("*.pdb");
		///       list.Exclude(new TimeSearchCondition(DateTime.Now.AddDays(-7), DateTime.MaxValue));
		///       
		///       int listCount = list.Count;
		/// </code>
		/// </example>
		public virtual int Count
		{
			get { return InnerList.Count; }
		}

		/// <summary>
		/// Determines the index of a specific item in the list.
		/// </summary>
		/// <param name="item">The object to locate in the list.</param>
		/// <returns>The index of <paramref name="item"/> if found in the list; otherwise, -1.</returns>
		public virtual int IndexOf(FileInfoBase item)
		{
			return InnerList.IndexOf(item);
		}

		/// <summary>
		/// Gets the element at the specified index. Setting an element is not supported.
		/// </summary>
		/// <value></value>
		public virtual FileInfoBase this[int index]
		{
			get { return InnerList[index]; }
			// The list is read only; its contents come only from the search.
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Returns an enumerator for the list.
		/// </summary>
		/// <returns>Returns an enumerator for the list.</returns>
		public virtual IEnumerator<FileInfoBase> GetEnumerator()
		{
			return ((IEnumerable<FileInfoBase>)InnerList).GetEnumerator();
		}

		#region Implementation of ICollection & IList

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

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
		bool ICollection<FileInfoBase>.IsReadOnly
		{
			get
			{
				return true;
			}
		}

		void IList<FileInfoBase>.Insert(int index, FileInfoBase item)
		{
			throw new NotSupportedException();
		}
		void IList<FileInfoBase>.RemoveAt(int index)
		{
			throw new NotSupportedException();
		}
		#endregion
		#region Private methods
		DirectoryItem FindItemByName(List<DirectoryItem> directories, String name)
		{
			foreach (DirectoryItem item in directories)
			{
				// The same case rule as the search is used, so duplicate directories are merged
				// case-insensitively by default.
				if (String.Equals(item.m_Path, name, m_CaseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
					return item;
			}
			return null;
		}

		List<FileMask> GetFileMasks(String basePath, out List<DirectoryItem> directories, out bool hasExclude)
		{
			List<FileMask> masks = new List<FileMask>(m_Masks.Count);
			directories = new List<DirectoryItem>();
			char[] separatorCharacters = m_FileSystem.DirectorySeparators;
			hasExclude = false;
			for (int i = 0; i < m_Masks.Count; i++)
			{
				FileMaskItem fileMask = m_Masks[i];
				switch (fileMask.m_Type)
				{
					case FileMaskType.FileMasks:
						String path = FileSystemPath.NormalizePath((String) fileMask.m_Mask, separatorCharacters);
						// Only include patterns add directories to search; exclude patterns just
						// filter what the included directories yield.
						if (!fileMask.m_Exclude)
							AddDirectory(basePath, directories, ref path);
						// Name matching is case-insensitive unless CaseSensitive is set, because
						// the flag passed is !m_CaseSensitive.
						masks.Add(new FileMask(new NameSearchCondition(path, !m_CaseSensitive), fileMask.m_Exclude));
						break;
					case FileMaskType.SearchConditions:
						masks.Add(new FileMask((SearchCondition) fileMask.m_Mask, fileMask.m_Exclude));
						break;
					case FileMaskType.FileInfoBase:
						masks.Add(new FileMask(new NameSearchCondition((fileMask.m_Mask as FileInfoBase).FullName, !m_CaseSensitive, SearchConditionFileTypes.File), fileMask.m_Exclude));
						break;
					case FileMaskType.FileRegex:
						path = fileMask.m_SearchPath;
						if (!fileMask.m_Exclude && path != null)
						{
							path = FileSystemPath.NormalizePath(path, separatorCharacters);
							AddDirectory(basePath, directories, ref path);
						}
						masks.Add(new FileMask(new NameRegexSearchCondition(path, (Regex) fileMask.m_Mask, SearchConditionFileTypes.File), fileMask.m_Exclude));
						break;
				}
				if (fileMask.m_Exclude)
					hasExclude = true;
			}
			// When no rule gives a directory to start from, the base path is searched
			// recursively.
			if (directories.Count == 0)
				directories.Add(new DirectoryItem(m_BasePath, true));
			return masks;
		}

		private void AddDirectory(String basePath, List<DirectoryItem> directories, ref String fileMask)
		{
			DirectoryItem childDirectory;
			//find a common parent for the search condition with given base path

			int index = fileMask.IndexOfAny(FileSystemPath.InvalidPathChars);

			// Wildcard characters are in the invalid-path-character set, so a pattern without them
			// is taken as a plain directory to search.
			if (index != -1)
			{
				char[] separatorCharacters = m_FileSystem != null ? m_FileSystem.DirectorySeparators : FileSystemPath.DefaultDirectorySeparators;
				StringComparison comparisonType = m_CaseSensitive
											? StringComparison.Ordinal
											: StringComparison.OrdinalIgnoreCase;

				// Scans back from the first wildcard to the separator before it; the text before
				// that separator is the fixed directory prefix.
				for (; index >= 0 && !FileSystemPath.IsSeparator(fileMask[index], separatorCharacters); index--);

				String directory;
				if (index >= 0)
				{
					// A separator at index 0 keeps the root "/" as the directory instead of an
					// empty string.
					directory = fileMask.Substring(0, index == 0 ? 1 : index);

					if (m_FileSystem.IsPathRooted(fileMask))
					{
						//trim fileMask relative path because it is handled by basePath
						if (fileMask.Length == basePath.Length &&
						    String.Compare(fileMask, basePath, comparisonType) == 0)
						{
							fileMask = "";
						}
						else if (fileMask.StartsWith(basePath, comparisonType))
						{
							// Drops the base path and the separator that follows it, unless the
							// base is a one-character root.
							fileMask = fileMask.Substring(basePath.Length + (basePath.Length > 1 ? 1 : 0));
						}
						else
						{
							throw new FileSystemNotSupportedException(String.Format("Directory '{0}' must be inside the BasePath '{1}'. Check your BasePath property and the parameters passed to the Include method.", fileMask, basePath));
						}
					}
				}
				else
					directory = "";

				childDirectory = FindItemByName(directories, directory);
				// A "**" anywhere in the pattern makes that directory's search recursive.
				bool recursive = !(fileMask.IndexOf("**", StringComparison.Ordinal) == -1);

				if (childDirectory == null)
					directories.Add(new DirectoryItem(directory, recursive));
				else if (!childDirectory.m_Recursive && recursive)
					childDirectory.m_Recursive = true;

			}
			else //directory search
			{
				directories.Add(new DirectoryItem(fileMask, false));
			}
		}

		#endregion
		#region Inner list
		FileInfoCollection InnerList
		{
			get
			{
				if (m_NeedsRefresh)
				{
					if (m_FileSystem == null)
						throw new ArgumentNullException("FileSystem", "FileSystem property must be set.");
					if (string.IsNullOrEmpty(m_BasePath))
						throw new ArgumentNullException("BasePath", "BasePath property must be set.");

					lock (m_Masks)
					{
						// Cleared before the search, so a search that throws is not retried on the
						// next read; the old cache is left or stays null.
						m_NeedsRefresh = false;
						char[] separatorCharacters = m_FileSystem.DirectorySeparators;
						string fullBasePath = FileSystemPath.NormalizePath(m_BasePath, separatorCharacters);

						List<DirectoryItem> directories;
						bool hasExclude;
						List<FileMask> fileMasks = GetFileMasks(fullBasePath, out directories, out hasExclude);

						// With no rules the result is an empty list.
						m_listCache = m_FileSystem.CreateItemCollection();
						if (fileMasks.Count > 0)
						{
							StringComparison comparisonType = m_CaseSensitive
													? StringComparison.Ordinal
													: StringComparison.OrdinalIgnoreCase;
							foreach (DirectoryItem item in directories)
							{
								//normalize search condition path to produce valid paths
								String path = FileSystemPath.NormalizePath(item.m_Path, separatorCharacters);

								bool isRooted = m_FileSystem.IsPathRooted(path);

								String bPath;
								if (isRooted)
								{
									if (path.Length == fullBasePath.Length &&
										String.Compare(path, fullBasePath, comparisonType) == 0)
									{
										bPath = "";
									}
									else if (path.StartsWith(fullBasePath.Length > 1 ? fullBasePath + separatorCharacters[0] : fullBasePath, comparisonType))
									{
										//trim fileMask relative path because it is handled by basePath
										bPath = path.Substring(fullBasePath.Length > 1 ? fullBasePath.Length + 1 : 1);
									}
									else
									{
										throw new FileSystemNotSupportedException(String.Format("Directory '{0}' must be inside the BasePath '{1}'. Check your BasePath property and the parameters passed to the Include method.", path, fullBasePath));
									}
								}
								else
								{
									bPath = path;
								}

								m_listCache.AddRange(m_FileSystem.GetItemsInternal(bPath, fullBasePath,
																		item.m_Recursive, SearchConditionFileTypes.Any,
																		null,
																		delegate(FileInfoBase file) { return FileHandler(fileMasks, hasExclude, fullBasePath, file); },
																		null));
							}
						}
					}
				}
				return m_listCache;
			}
		}

		static bool MatchesFileMask(String basePath, FileMask mask, FileInfoBase file)
		{
			MatchResult test = mask.m_Condition.Matches(file, basePath, MatchOptions.MatchBasePath | MatchOptions.CheckFileType);
			// For an exclude mask, "true" means the item survives; only an exact Yes from the
			// condition counts as excluded.
			return mask.m_Exclude ? (test != MatchResult.Yes) //match with the exclude condition, which means not a match
								: test == MatchResult.Yes;
		}

		SearchAction FileHandler(List<FileMask> fileMasks, bool hasExclude, string basePath, FileInfoBase directory)
		{
			bool foundMatching = false;
			bool onlyNameSearch = true;

			for (int i = 0; i < fileMasks.Count; i++)
			{
				FileMask mask = fileMasks[i];
				bool isMatching = MatchesFileMask(basePath, mask, directory);

				// With no exclude rules, the first matching include is enough.
				if (!hasExclude)
				{
					//exit this maks loop if match is found
					if (isMatching)
						return SearchAction.Add;
				}
				else if (mask.m_Exclude)
				{
					//do not include items that match the exclude condition, even if include
					//condition is matching 
					if (!isMatching)
						return SearchAction.None;
				}
				else if (isMatching)
				{
					foundMatching = true;
				}

				if (!mask.m_Exclude)
					onlyNameSearch = false;
			}

			//if there were only exclude masks, files that passed them are considered matching,
			//otherwise check foundMatching
			if (onlyNameSearch)
				foundMatching = directory.IsFile;

			return foundMatching ? SearchAction.Add : SearchAction.None;
		}


		#endregion

		/// <summary>
		/// An include or exclude entry added to the list.
		/// </summary>
		sealed class FileMaskItem
		{
			internal Object m_Mask;
			internal SearchFileList.FileMaskType m_Type;
			internal bool m_Exclude;
			internal string m_SearchPath;

			internal FileMaskItem(object maskCondition, SearchFileList.FileMaskType type, bool exclude)
			{
				m_Mask = maskCondition;
				m_Type = type;
				m_Exclude = exclude;
			}
		}

		/// <summary>
		/// A directory to search.
		/// </summary>
		sealed class DirectoryItem
		{
			internal string m_Path;
			internal bool m_Recursive;

			internal DirectoryItem(String path, bool recursive)
			{
				m_Path = path;
				m_Recursive = recursive;
			}
		}

		/// <summary>
		/// A search condition with its exclude flag.
		/// </summary>
		sealed class FileMask
		{
			internal SearchCondition m_Condition;
			internal bool m_Exclude;

			internal FileMask(SearchCondition condition, bool exclude)
			{
				m_Condition = condition;
				m_Exclude = exclude;
			}
		}
	}
}
