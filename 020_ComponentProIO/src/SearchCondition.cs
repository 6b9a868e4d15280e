using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace ComponentPro.IO
{
	/// <summary>
	/// Represents a base class for filtering files based on a search condition, 
	/// and determines whether files and directories match the search condition(s).  
	/// <para><see cref="SearchCondition"/> has a set of predefined search conditions such as 
	/// <see cref="NameSearchCondition"/>, <see cref="SizeSearchCondition"/>, <see cref="TimeSearchCondition"/>, ect. Additionally, any search expression can be implemented by extending this class.
	/// Search conditions can be used in <see cref="FileSystem.SearchInDirectory(string, SearchCondition, bool)"/>, <see cref="FileSystem.SearchInDirectory(string, SearchCondition, bool)"/> and other methods where supported.</para>
	/// </summary>
	/// <example>
	/// This example includes all text files and excludes all directories.
	/// <code>
	/// SearchCondition searchCondition;
	/// searchCondition = new NameSearchCondition("*.txt");
	/// </code>
	/// <list type="text">
	/// <para>You can also use an existing search condition as a base for a new one.</para>
	/// </list>
	/// <code>
	/// SearchCondition searchCondition;
	/// searchCondition = new NameSearchCondition("*.txt");
	/// // This line build a new search condition that is equal with the above search condition, plus a time search condition that looks for modified times between 9:00am and 5:00pm.
	/// searchCondition = searchCondition.And(new TimeSearchCondition(DateTime.Today.AddHours(9), DateTime.Today.AddHours(17));
	/// </code>
	/// <list type="text">
	/// <para>This line build the same search condition as the above using the "and" operator.</para>
	/// </list>
	/// <code>
	/// searchCondition = searchCondition + (new TimeSearchCondition(DateTime.Today.AddHours(9), DateTime.Today.AddHours(17));
	/// </code>
	/// <list type="text">
	/// <para>This line includes all files with sizes between 1 K and 10 K and modified within the last two days.</para>
	/// </list>
	/// <code>
	/// searchCondition = new SizeSearchCondition(1024, 1024 * 10) && new TimeSearchCondition(DateTime.Now.AddDays(-2), DateTime.MaxValue); 
	/// </code>
	/// <para>Condition for a more complicated search expression like (("Find me" || size=10KB) && modified = today) :</para>
	/// <code>
	/// searchCondition = (new NameSearchCondition("Find me") || new SizeSearchCondition(1024 * 10)) && new TimeSearchCondition(DateTime.Today, DateTime.Today.AddDays(1));
	/// </code>
	/// </example>
	public abstract partial class SearchCondition
	{
		#region Internal variables
		/// <summary>
		/// Bit flags naming which item kinds this condition evaluates; the constructor sets it
		/// directly so no parent is notified at construction time.
		/// </summary>
		internal SearchConditionFileTypes m_FileTypes;
		/// <summary>
		/// Name condition that IncludeMasks extends in place; set by Create and by IncludeMasks
		/// when they build a new name condition, and copied onto each condition IncludeMasks or
		/// ExcludeMasks returns.
		/// </summary>
		NameSearchCondition m_FileMasksSearchCondition;
		/// <summary>
		/// Name condition that ExcludeMasks extends in place; when set through Create(true, ...) it
		/// is the operand wrapped by the returned negation, so adding masks to it widens what is
		/// excluded.
		/// </summary>
		NameSearchCondition m_ExcludingFileMasksSearchCondition;
		/// <summary>
		/// Set by composite conditions that contain this one, so a change to FileTypes can ask the
		/// container to recompute its own file types.
		/// </summary>
		SearchCondition m_Parent;
		#endregion
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="SearchCondition"/> class with specified file types to be evaluated.
		/// </summary>
		/// <param name="fileTypes">File types to be evaluated by the condition.</param>
		protected SearchCondition(SearchConditionFileTypes fileTypes)
		{
			m_FileTypes = fileTypes;
		}

		#endregion
		#region Methods

		/// <summary>
		/// Returns a <see cref="System.String"/> that represents this instance.
		/// </summary>
		/// <returns>
		/// A <see cref="System.String"/> that represents this instance.
		/// </returns>
		public override string ToString()
		{
			return "SearchCondition, FileType: " + FileTypes;
		}

		/// <summary>
		/// Occurs when <see cref="FileTypes"/> property value changes.
		/// </summary>
		protected virtual void OnFileTypesUpdateRequired()
		{
		}

		/// <summary>
		/// Gets or sets the parent search condition that this condition is attached to. Parent search condition is set when a search condition is included in another search condition - such as passing this condition to <see cref="And"/> extension method that joins search conditions.
		/// <seealso cref="FileTypes"/>
		/// </summary>
		/// <value>The parent search condition that this condition is attached to.</value>
		protected internal SearchCondition Parent
		{
			get { return m_Parent; }
			set { m_Parent = value; }
		}

		/// <summary>
		/// Gets or sets a value that determines what file types will be evaluated against this condition.
		/// <seealso cref="Parent"/>
		/// </summary>
		/// <value>A <see cref="SearchConditionFileTypes"/> enumeration value that determines what file types will be evaluated against this condition.</value>
		public virtual SearchConditionFileTypes FileTypes
		{
			get { return m_FileTypes; }
			set
			{
				m_FileTypes = value;

				// Only a condition that has been placed inside another one has a parent; a
				// standalone condition changes its own value and notifies no one.
				if (m_Parent != null)
					m_Parent.OnFileTypesUpdateRequired();
			}
		}

		/// <summary>
		/// Creates an array of search conditions based on the parameter array.
		/// <seealso cref="MatchesAllConditions"/>
		/// <seealso cref="MatchesOneCondition"/>
		/// </summary>
		/// <param name="conditions">A list of conditions.</param>
		/// <returns>The array of the search condition.</returns>
		/// <exception cref="System.ArgumentException">Thrown when an unknown type is included in the parameter array.</exception>
		internal static SearchCondition[] ResolveConditions(params object[] conditions)
		{
			// Null and empty input both give an empty array rather than null, so callers can
			// iterate the result without a check.
			if (conditions == null || conditions.Length == 0)
			{
				return new SearchCondition[0];
			}

			// An exact SearchCondition[] is returned as is, not copied, so later changes to the
			// caller's array show through in the result.
			if (conditions.GetType() == typeof (SearchCondition[]))
			{
				return (SearchCondition[]) conditions;
			}

			List<SearchCondition> conditionList = new List<SearchCondition>();
			for (int i = 0; i < conditions.Length; i++)
			{
				object condition = conditions[i];

				// Nested arrays are flattened recursively, so an object[] holding strings,
				// attributes and conditions resolves to one flat list.
				Array array = condition as Array;
				if (array != null)
				{
					SearchCondition[] arrayCondition = array as SearchCondition[];
					if (arrayCondition != null)
						conditionList.AddRange(arrayCondition);
					else
						for (int j = 0; j < array.Length; j++)
						{
							// Non-generic IList indexing lets arrays of any element type be
							// resolved element by element.
							conditionList.AddRange(ResolveConditions(((IList) array)[j]));
						}
					continue;
				}

				string conditionString = condition as string;
				if (conditionString != null)
				{
					// Only trailing whitespace is trimmed; an all-blank string adds no condition
					// instead of a name condition with an empty pattern.
					string pattern = conditionString.TrimEnd();
					if (pattern.Length != 0)
						conditionList.Add(new NameSearchCondition(pattern));
					continue;
				}

				// A boxed FileAttributes value becomes an attribute condition; other enums fall
				// through to the type check below and throw.
				if (condition is FileAttributes)
				{
					conditionList.Add(new AttributeSearchCondition((FileAttributes) condition));
					continue;
				}

				IEnumerable<SearchCondition> enumerable = condition as IEnumerable<SearchCondition>;
				if (enumerable != null)
				{
					conditionList.AddRange(enumerable);
					continue;
				}

				// Null elements also reach this throw, because `is` is false for null.
				if (!(condition is SearchCondition))
					throw new ArgumentException("Unrecognized search condition type in the conditions parameter array.",
					                            "conditions");

				conditionList.Add((SearchCondition) condition);
			}

			return conditionList.ToArray();
		}

		/// <summary>
		/// Determines if a file or directory matches the search conditions.
		/// <para>This method overload calls <see cref="Matches(FileInfoBase,string,MatchOptions)"/> with the maximum <paramref name="options"/> set.</para>
		/// </summary>
		/// <param name="file">The file or directory to evaluate against the search conditions.</param>
		/// <returns><c>true</c> if the file or directory matches the search conditions; and <c>false</c> if it doesn't.</returns>
		public virtual bool Matches(FileInfoBase file)
		{
			// Any result other than Yes, including Irrelerant, counts as no match here.
			return Matches(file, null, MatchOptions.CheckFileType) == MatchResult.Yes;
		}

		/// <summary>
		/// Determines if a file or directory matches the search conditions. Unlike <see cref="Matches(FileInfoBase)"/> this method ignores <see cref="FileTypes"/>.
		/// </summary>
		/// <param name="file">The file or directory to evaluate against the search conditions.</param>
		/// <param name="fileTypes">File types allowed.</param>
		/// <returns>
		///   <c>true</c> if the file or directory matches the search conditions; and <c>false</c> if it doesn't. 
		///   If the item is excluded by settings, <see cref="SearchConditionResult.OutOfScope"/> is returned.
		/// </returns>
		public virtual SearchConditionResult Matches(FileInfoBase file, SearchConditionFileTypes fileTypes)
		{
			// When the requested kinds and the condition's kinds share no flag, the item is
			// reported as out of scope rather than as a failed match.
			if ((FileTypes & fileTypes) == 0)
				return SearchConditionResult.OutOfScope;

			if (!Matches(file))
				return SearchConditionResult.No;

			return SearchConditionResult.Yes;
		}

		/// <summary>
		/// When overridden in the derived class, determines if a file or directory matches the search conditions. When the <paramref name="options"/> parameter is 0 this method checks the complete search conditions for a match. Passing other values to <paramref name="options"/> will exclude certain checks.
		/// </summary>
		/// <param name="file">The file or directory to evaluate against the search conditions.</param>
		/// <param name="basePath">The base path.</param>
		/// <param name="options">A set of flags that exclude certain checks.</param>
		/// <returns>
		///   <c>true</c> if the file or directory matches to the search condition; and <c>false</c> if it doesn't.
		/// </returns>
		public abstract MatchResult Matches(FileInfoBase file, string basePath, MatchOptions options);

		/// <summary>
		/// Determines whether file type matches this condition. Returns <c>true</c> when the <paramref name="file"/> is match type. 
		/// <para>If <see cref="FileTypes"/> includes <see cref="SearchConditionFileTypes.Any"/>, this member returns <c>true</c>. Otherwise, this member evaluates <paramref name="file"/> against <see cref="FileTypes"/> property and determines if it matches.</para>
		/// </summary>
		/// <param name="file">The file or directory to evaluate against the search condition.</param>
		/// <returns></returns>
		protected virtual bool MatchesFileType(FileInfoBase file)
		{
			if (file == null)
				throw new ArgumentNullException("file");

			// Equality is checked, not a flag test, so only the exact Any value short-circuits
			// here.
			if (FileTypes == SearchConditionFileTypes.Any)
				return true;

			// An item is tested as file first, then directory, then symlink; an item that is none
			// of these never matches.
			return file.IsFile
					   ? (FileTypes & SearchConditionFileTypes.File) == SearchConditionFileTypes.File
					   : (file.IsDirectory
							  ? (FileTypes & SearchConditionFileTypes.Directory) == SearchConditionFileTypes.Directory
							  : file.IsSymlink && (FileTypes & SearchConditionFileTypes.Symlink) == SearchConditionFileTypes.Symlink);
		}

		/// <summary>
		/// Determines whether a specified file system item matches all the given <paramref name="conditions"/>.
		/// <seealso cref="MatchesOneCondition"/>
		/// </summary>
		/// <param name="file">The file to check against the parameter search conditions.</param>
		/// <param name="conditions">A list of search conditions.</param>
		/// <returns>True if the file matches all parameter search conditions.</returns>
		/// <remarks>
		/// Returns false if no conditions are included or all conditions are out of scope.
		/// </remarks>
		public static bool MatchesAllConditions(FileInfoBase file, SearchCondition[] conditions)
		{
			if (file == null)
				throw new ArgumentNullException("file");
			if (conditions == null)
				throw new ArgumentNullException("conditions");

			bool conditionFound = false;
			int i = 0;
			int cond = conditions.Length;
			while (i < cond)
			{
				SearchCondition condition = conditions[i];
				// Conditions that do not apply to this item's kind are skipped, not counted as
				// failures.
				if (condition.MatchesFileType(file))
				{
					// One failing applicable condition ends the scan with false, while a pass is
					// only recorded and scanning goes on.
					if (condition.Matches(file)) 
						conditionFound = true;
					else
						return false;
				}

				i++;
			}
			// False when no condition applied to the item, so an empty array never matches.
			return conditionFound;
		}

		/// <summary>
		/// Determines whether a specified file or directory matches the given <paramref name="conditions"/>.
		/// </summary>
		/// <param name="file">The file to check against the parameter search conditions.</param>
		/// <param name="conditions">A list of search conditions.</param>
		/// <param name="fileTypes">File types that are included in the search. Conditions that do not match the file types are ignored and not evaluated.</param>
		/// <returns>
		/// <see cref="SearchConditionResult.Yes"/> if the file matches all parameter search conditions or <see cref="SearchConditionResult.No"/>.
		/// 	
		/// </returns>
		/// <remarks>
		///   <para><see cref="SearchConditionResult.OutOfScope"/> is returned if the file does not match at least to one condition, the conditions cannot evaluate the file type.</para>
		///   <para><see cref="SearchConditionResult.OutOfScope"/> is also returned if none of the conditions matching the file result in a match. This can happen if there are no conditions or some of the conditions evaluate the file type.</para>
		/// </remarks>
		public static SearchConditionResult MatchesAllConditions(FileInfoBase file, SearchCondition[] conditions, SearchConditionFileTypes fileTypes)
		{
			if (file == null)
				throw new ArgumentNullException("file");

			if (conditions == null)
				throw new ArgumentNullException("conditions");

			// Starts out of scope; it becomes Yes only when some condition says Yes and none says
			// No.
			SearchConditionResult result = SearchConditionResult.OutOfScope;
			for (int i = 0; i < conditions.Length; i++)
			{
				SearchCondition condition = conditions[i];
				// The first No returns at once; OutOfScope results leave the running result as it
				// is.
				SearchConditionResult temp = condition.Matches(file, fileTypes);
				if (temp == SearchConditionResult.Yes)
					result = SearchConditionResult.Yes;
				else if (temp == SearchConditionResult.No)
					return SearchConditionResult.No;
			}

			return result;
		}
		
		/// <summary>
		/// Determines whether a specified file or directory matches at least one of the given <paramref name="conditions"/>. 
		/// </summary>
		/// <param name="file">The file to check against the parameter search conditions.</param>
		/// <param name="conditions">A list of search conditions.</param>
		/// <returns>
		///   <see cref="SearchConditionResult.Yes"/> if the file matches at least one of the parameter search conditions or <see cref="SearchConditionResult.No"/>. Returns <c>true</c> if the file does not match any conditions.
		/// </returns>
		public static bool MatchesOneCondition(FileInfoBase file, SearchCondition[] conditions)
		{
			if (file == null)
				throw new ArgumentNullException("file");
			// Unlike the other overloads, a null array returns false here instead of throwing.
			if (conditions == null)
				return false;

			bool fileTypeChecked = false;
			int i = 0;
			int cond = conditions.Length;
			while (i < cond)
			{
				SearchCondition condition = conditions[i];
				if (condition.MatchesFileType(file))
				{
					// Records that some condition applied to this item's kind, even if that
					// condition then fails.
					fileTypeChecked = true;
					if (condition.Matches(file))
						return true;
				}

				i++;
			}

			// If no condition is defined for this file type, return true.
			return !fileTypeChecked;
		}

		/// <summary>
		/// Determines whether a specified file or directory matches at least one of the given <paramref name="conditions"/>.
		/// </summary>
		/// <param name="file">The file to check against the parameter search conditions.</param>
		/// <param name="conditions">A list of search conditions.</param>
		/// <param name="fileTypes">File types that are included in the search. Conditions that do not match the file types are ignored and not evaluated.</param>
		/// <returns></returns>
		public static SearchConditionResult MatchesOneCondition(FileInfoBase file, SearchCondition[] conditions, SearchConditionFileTypes fileTypes)
		{
			if (file == null)
				throw new ArgumentNullException("file");

			if (conditions == null)
				throw new ArgumentNullException("conditions");

			// Starts out of scope; No is kept only until some later condition says Yes.
			SearchConditionResult result = SearchConditionResult.OutOfScope;
			for (int i = 0; i < conditions.Length; i++)
			{
				SearchCondition condition = conditions[i];
				SearchConditionResult temp = condition.Matches(file, fileTypes);
				// The first Yes returns at once, whatever earlier conditions returned.
				if (temp == SearchConditionResult.Yes)
					return SearchConditionResult.Yes;
				if (temp == SearchConditionResult.No)
					result = SearchConditionResult.No;
			}

			return result;
		}
		/// <summary>
		/// Determines whether two instances of <see cref="SearchCondition"/> indicate that both of the instances match the file. If <paramref name="a"/>(or <paramref name="b"/>)  or both do not support specified item types, this method ignores instance values, and acts on the other parameter value;
		/// <para>It creates an <see cref="AndSearchCondition"/> instance that includes inputs.</para>
		/// </summary>
		/// <param name="a">The first <see cref="SearchCondition"/> option.</param>
		/// <param name="b">The second <see cref="SearchCondition"/> option.</param>
		/// <returns></returns>
		/// <seealso cref="And"/>
		/// <seealso cref="ResolveConditions"/>
		/// <seealso cref="MatchesAllConditions"/>
		/// <seealso cref="AndSearchCondition"/> 
		public static SearchCondition operator +(SearchCondition a, SearchCondition b)
		{
			// Same result as the & operator; + is an alias for "and".
			return new AndSearchCondition(a, b);
		}


		/// <summary>
		/// Determines whether two instances of <see cref="SearchCondition"/> indicate that both instance matches the file. If <paramref name="a"/>(or <paramref name="b"/>) or both do not support specified item types, this method ignores instance values, and acts on the other parameter value;
		/// <para>It creates an <see cref="AndSearchCondition"/> instance that includes inputs.</para>
		/// <seealso cref="And"/>
		/// <seealso cref="ResolveConditions"/>
		/// <seealso cref="MatchesAllConditions"/>
		/// <seealso cref="AndSearchCondition"/> 
		/// </summary>
		/// <param name="a">The first <see cref="SearchCondition"/> option.</param>
		/// <param name="b">The second <see cref="SearchCondition"/> option.</param>
		/// <returns></returns>
		public static SearchCondition operator &(SearchCondition a, SearchCondition b)
		{
			return new AndSearchCondition(a, b);
		}

		/// <summary>
		/// Determines whether either of the <see cref="SearchCondition"/> instances indicate the file matches. If one of inputs do not support specified item types return <paramref name="a"/>(or <paramref name="b"/>) to the call. Otherwise, this method ignores inputs, and acts on the other parameter.
		/// <para>It creates a <see cref="OrSearchCondition"/> instance that includes inputs.</para>
		/// </summary>
		/// <param name="a">The first <see cref="SearchCondition"/> option.</param>
		/// <param name="b">The second <see cref="SearchCondition"/> option.</param>
		/// <returns></returns>
		/// <seealso cref="Or"/>
		/// <seealso cref="ResolveConditions"/>
		/// <seealso cref="MatchesAllConditions"/>
		/// <seealso cref="OrSearchCondition"/> 
		/// <seealso cref="Matches"/>
		public static SearchCondition operator |(SearchCondition a, SearchCondition b)
		{
			return new OrSearchCondition(a, b);
		}

		/// <summary>
		/// Determines whether first <see cref="SearchCondition"/> argument <paramref name="a" /> indicate the file matches, but second <see cref="SearchCondition"/> argument <paramref name="b" /> indicate the file does not match. 
		/// <para>It creates an <see cref="AndSearchCondition"/> instance that includes inputs.</para>
		/// </summary>
		/// <param name="a">The first <see cref="SearchCondition"/> option.</param>
		/// <param name="b">The condition to Not search.</param>
		/// <returns></returns>
		/// <seealso cref="Or"/>
		/// <seealso cref="ResolveConditions"/>
		/// <seealso cref="MatchesAllConditions"/>
		/// <seealso cref="NotSearchCondition"/>
		/// <seealso cref="AndNot"/>
		public static SearchCondition operator -(SearchCondition a, SearchCondition b)
		{
			// a - b reads as "a and not b", so it builds a negation of b inside an "and".
			return new AndSearchCondition(a, new NotSearchCondition(b));
		}

		/// <summary>
		/// Determines whether the <see cref="SearchCondition"/> argument does not indicate that the file matches. If the input does not support specified item types, it does nothing.
		/// <para>It creates an <see cref="NotSearchCondition"/>  instance that includes the input.</para>
		/// </summary>
		/// <param name="a">A <see cref="SearchCondition"/> options.</param>
		/// <returns></returns>
		/// <seealso cref="ResolveConditions"/>
		/// <seealso cref="MatchesAllConditions"/>
		/// <seealso cref="NotSearchCondition"/>
		/// <seealso cref="AndNot"/>
		public static SearchCondition operator !(SearchCondition a)
		{
			return new NotSearchCondition(a);
		}

		/// <summary>
		/// Returns a new file name search condition with specified string conversion system as <paramref name="searchPattern"/>.
		/// </summary>
		/// <param name="searchPattern">Search pattern to convert.</param>
		/// <returns></returns>
		/// <seealso cref="NameSearchCondition"/> 
		public static implicit operator SearchCondition(String searchPattern)
		{
			// Lets a plain string pattern be used wherever a condition is expected, for example
			// "*.txt" | "*.log".
			return new NameSearchCondition(searchPattern);
		}

		/// <summary>
		/// &quot;And&quot; the <paramref name="searchConditions"/>. Search condition list in the parameter is converted to an <see cref="AndSearchCondition"/> object.
		/// <seealso cref="AndSearchCondition"/> 
		/// <seealso cref="SearchCondition.Create(string[])"/>
		/// <seealso cref="NameSearchCondition(string)"/>
		/// </summary>
		/// <param name="searchConditions">Search conditions to &quot;and&quot; with boolean logic.</param>
		/// <returns>Returns the resolved search condition.</returns>
		public static SearchCondition Create(params SearchCondition[] searchConditions)
		{
			return new AndSearchCondition(searchConditions);
		}

		/// <summary>
		/// Includes or excludes files and directories matching <paramref name="masks"/>.
		/// <para>It creates a <see cref="NameSearchCondition"/> instance with parameters.</para>
		/// </summary>
		/// <returns></returns>
		/// <param name="masks">Search masks. If you pass more than one value, they will be joined with a semicolon.</param>
		/// <seealso cref="SearchCondition.Create(string[])"/>
		/// <seealso cref="NameSearchCondition(string)"/> 
		public static SearchCondition Create(params string[] masks)
		{
			return Create(false, masks);
		}

		/// <summary>
		/// Includes or excludes files and directories matching <paramref name="masks"/> based on the <paramref name="exclude"/> parameter value.
		/// <para>It creates a <see cref="NameSearchCondition"/> instance with parameters.</para>
		/// </summary>
		/// <param name="exclude">Exclude items that does not match the code.</param>
		/// <param name="masks">Search masks. If you pass more than one value, they will be joined with a semicolon.</param>
		/// <returns></returns>
		/// <seealso cref="NameSearchCondition(string, bool)"/> 
		/// <seealso cref="NameSearchCondition(string, bool, SearchConditionFileTypes)"/> 
		/// <seealso cref="NameSearchCondition(string, SearchConditionFileTypes)"/>
		/// <seealso cref="SearchCondition.Create(bool, string[])"/> 
		public static SearchCondition Create(bool exclude, params string[] masks)
		{
			// A null mask array gives a condition that matches every name instead of throwing.
			if (masks == null)
				return new NameSearchCondition("*");

			// Several masks become one semicolon-separated pattern, for example {"*.txt", "*.log"}
			// becomes "*.txt;*.log".
			NameSearchCondition ourSearchCondition = new NameSearchCondition(string.Join(";", masks));

			if (exclude)
			{
				// The name condition is kept as the exclusion source so ExcludeMasks can later add
				// masks to it in place.
				SearchCondition reverseCondition = !ourSearchCondition;
				reverseCondition.m_ExcludingFileMasksSearchCondition = ourSearchCondition;
				return reverseCondition;
			}
			// Points at itself so later IncludeMasks calls append to this same condition instead
			// of wrapping it.
			ourSearchCondition.m_FileMasksSearchCondition = ourSearchCondition;
			return ourSearchCondition;
		}

		/// <summary>
		/// Includes files and directories that match the time range between <paramref name="from"/> and <paramref name="to" />.
		/// <para>It creates a <see cref="TimeSearchCondition"/> instance with parameters.</para>
		/// </summary>
		/// <param name="from">The start date and time to include all files and directories that are modified between <paramref name="from"/> and <paramref name="to" />.</param>
		/// <param name="to">The end date and time to include all files and directories that are modified between <paramref name="from"/> and <paramref name="to" />.</param>
		/// <returns></returns>
		/// <seealso cref="TimeSearchCondition" /> 
		/// <seealso cref="Create(bool, DateTime, DateTime)" /> 
		/// <seealso cref="ModifiedBetween" />
		public static SearchCondition Create(DateTime from, DateTime to)
		{
			return Create(false, from, to);
		}

		/// <summary>
		/// Includes or excludes files and directories that match the time range between <paramref name="from"/> and <paramref name="to" />.
		/// <para>It creates a <see cref="TimeSearchCondition"/> instance with parameters.</para>
		/// </summary>
		/// <param name="exclude">Exclude items that does not match the code.</param>
		/// <param name="from">The start date and time to include all the files and directories that are modified between <paramref name="from"/> and <paramref name="to" />.</param>
		/// <param name="to">The end date and time to include all the files and directories that are modified between <paramref name="from"/> and <paramref name="to" />.</param>
		/// <returns></returns>
		/// <seealso cref="TimeSearchCondition" /> 
		/// <seealso cref="Create(DateTime, DateTime)" /> 
		/// <seealso cref="ModifiedBetween" />
		public static SearchCondition Create(bool exclude, DateTime from, DateTime to)
		{
			SearchCondition c = new TimeSearchCondition(from, to);
			return exclude ? !c : c;
		}

		/// <summary>
		/// Includes files and directories with sizes between <paramref name="from" /> (bytes, inclusive) and <paramref name="to" /> (bytes, inclusive).
		/// <para>It creates a <see cref="SizeSearchCondition"/> instance with parameters.</para>
		/// <seealso cref="SizeSearchCondition" /> 
		/// <seealso cref="Create(bool, long, long)" /> 
		/// <seealso cref="SizeInRange" />
		/// </summary>
		/// <param name="from">The lower limit (bytes) to include all the files and directories with sizes between <paramref name="from"/> and <paramref name="to" />.</param>
		/// <param name="to">The upper limit (bytes) to include all the files and directories with sizes between <paramref name="from"/> and <paramref name="to" />.</param>
		/// <returns></returns>
		public static SearchCondition Create(long from, long to)
		{
			return Create(false, from, to);
		}

		/// <summary>
		/// Includes or excludes files and directories with sizes between <paramref name="from" /> (bytes, inclusive) and <paramref name="to" /> (bytes, inclusive) based on the <paramref name="exclude"/> parameter value.
		/// <para>It creates a <see cref="SizeSearchCondition"/> instance with parameters.</para>
		/// <seealso cref="SizeSearchCondition" /> 
		/// <seealso cref="Create(long, long)" /> 
		/// <seealso cref="SizeInRange" />
		/// </summary>
		/// <param name="exclude">Exclude items that does not match the code.</param>
		/// <param name="from">The lower limit (bytes) to include all the files and directories with sizes between <paramref name="from" /> and <paramref name="to" />.</param>
		/// <param name="to">The upper limit (bytes) to include all the files and directories with sizes between <paramref name="from" /> and <paramref name="to" />.</param>
		/// <returns></returns>
		public static SearchCondition Create(bool exclude, long from, long to)
		{
			SearchCondition c = new SizeSearchCondition(from, to);
			return exclude ? !c : c;
		}

		/// <summary>
		/// Includes files and directories modified <paramref name="before" /> the specified time.
		/// <para>This method is equal to <c>ModifiedBetween(DateTime.MinValue, before.AddMilliseconds(-1.0))</c></para>
		/// <para>It creates a <see cref="TimeSearchCondition"/> instance with parameters.</para>
		/// <seealso cref="TimeSearchCondition" /> 
		/// <seealso cref="ModifiedAfter"/> 
		/// <seealso cref="ModifiedBetween"/>
		/// </summary>
		/// <param name="before">Control files and directories modified <paramref name="before" /> the specified time.</param>
		/// <returns></returns>
		public static SearchCondition ModifiedBefore(DateTime before)
		{
			// Subtracting one millisecond makes the inclusive upper bound stop just before
			// "before"; for 12:00:00.000 the last included time is 11:59:59.999.
			return new TimeSearchCondition(DateTime.MinValue, before.AddMilliseconds(-1.0));
		}

		/// <summary>
		/// Includes files and directories modified <paramref name="after" /> the specified time.
		/// <para>This method is equal to <c>ModifiedBetween(after.AddMilliseconds(1.0), DateTime.MaxValue)</c></para>
		/// <para>It creates a <see cref="TimeSearchCondition"/> instance with parameters.</para>
		/// <seealso cref="TimeSearchCondition" /> 
		/// <seealso cref="ModifiedBefore"/> 
		/// <seealso cref="ModifiedBetween"/>
		/// </summary>
		/// <param name="after">Control files and directories modified <paramref name="after" /> the specified time.</param>
		/// <returns></returns>
		public static SearchCondition ModifiedAfter(DateTime after)
		{
			// Adding one millisecond makes the inclusive lower bound start just after "after".
			return new TimeSearchCondition(after.AddMilliseconds(1.0), DateTime.MaxValue);
		}

		/// <summary>
		/// Includes files and directories modified between <paramref name="from" /> and <paramref name="to" />.
		/// <para>It creates a <see cref="TimeSearchCondition"/> instance with parameters.</para>
		/// </summary>
		/// <param name="from">The start date & time (inclusive) to include the files and directories modified between <paramref name="from" /> and <paramref name="to" />.</param>
		/// <param name="to">The end date & time (inclusive) to include the files and directories modified between <paramref name="from" /> and <paramref name="to" />.</param>
		/// <returns></returns>
		/// <seealso cref="ModifiedBefore"/> 
		/// <seealso cref="ModifiedAfter"/>
		/// <seealso cref="Create(DateTime, DateTime)"/> 
		/// <seealso cref="Create(bool, DateTime, DateTime)"/>
		public static SearchCondition ModifiedBetween(DateTime from, DateTime to)
		{
			return new TimeSearchCondition(from, to);
		}

		/// <summary>
		/// Includes file system items sizes equal to the specified value.
		/// <para>Equal to <c>SizeInRange(size, size)</c></para>
		/// <para>It creates a <see cref="SizeSearchCondition"/> instance with parameters.</para>
		/// </summary>
		/// <param name="size">Size to compare. The value is in bytes.</param>
		/// <returns></returns>
		/// <seealso cref="SizeGreaterThan"/> 
		/// <seealso cref="SizeLessThan"/> 
		/// <seealso cref="SizeInRange(long, long)"/> 
		public static SearchCondition SizeEqualTo(long size)
		{
			return new SizeSearchCondition(size, size);
		}

		/// <summary>
		/// Includes file system items with sizes that are greater than the specified value.
		/// <para>Equal to <c>SizeInRange(size+1, long.MaxValue)</c></para>
		/// <para>It creates a <see cref="SizeSearchCondition"/> instance with parameters.</para>
		/// </summary>
		/// <param name="size">Size to compare. The value is in bytes.</param>
		/// <returns></returns> 
		/// <seealso cref="SizeLessThan"/> 
		/// <seealso cref="SizeEqualTo"/> 
		/// <seealso cref="SizeInRange(long, long)"/> 
		public static SearchCondition SizeGreaterThan(long size)
		{
			// size + 1 overflows to long.MinValue when size is long.MaxValue, because this code is
			// not in a checked context.
			return new SizeSearchCondition(size + 1, long.MaxValue);
		}

		/// <summary>
		/// Includes file system items with sizes that are smaller than the specified value.
		/// <para>Equal to <c>SizeInRange(0, size-1)</c></para>
		/// <para>It creates a <see cref="SizeSearchCondition"/> instance with parameters.</para>
		/// </summary>
		/// <param name="size">Size to compare. The value is in bytes.</param>
		/// <returns></returns>
		public static SearchCondition SizeLessThan(long size)
		{
			// The lower bound is 0, so SizeLessThan(0) gives the range 0..-1, which no size falls
			// within.
			return new SizeSearchCondition(0, size - 1);
		}

		/// <summary>
		/// Includes files and directories with sizes between <paramref name="from"/> (bytes, inclusive) and <paramref name="to"/> (bytes, inclusive).
		/// <para>It creates a <see cref="SizeSearchCondition"/> instance with parameters.</para>
		/// </summary>
		/// <param name="from">The lower limit (bytes) to include all the files and directories with sizes between <paramref name="from"/> and <paramref name="to" />.</param>
		/// <param name="to">The upper limit (bytes) to include all the files and directories with sizes between <paramref name="from"/> and <paramref name="to" />.</param>
		/// <returns></returns>
		public static SearchCondition SizeInRange(long from, long to)
		{
			return new SizeSearchCondition(from, to);
		}

		/// <summary>
		/// &quot;And&quot; the <paramref name="searchConditions"/> with this search condition.
		/// </summary>
		/// <param name="searchConditions">Search conditions to &quot;and&quot; with this search condition.</param>
		/// <returns>Returns the resolved search condition.</returns>
		public SearchCondition And(params SearchCondition[] searchConditions)
		{
			// A null array throws NullReferenceException here, not an argument exception.
			if (searchConditions.Length == 0)
			{
				throw new ArgumentOutOfRangeException("searchConditions");
			}

			// This condition goes in slot 0, ahead of the arguments, so it is evaluated first in
			// the "and".
			object[] conditions = new object[searchConditions.Length + 1];
			Array.Copy(searchConditions, 0, conditions, 1, searchConditions.Length);
			conditions[0] = this;
			return new AndSearchCondition(conditions);
		}

		/// <summary>
		/// Adds search condition with Not to this search condition using And  logical operation.
		/// </summary>
		/// <param name="searchCondition">Search condition to combine with this search condition.</param>
		/// <returns>Returns the resolved search condition.</returns>
		public SearchCondition AndNot(SearchCondition searchCondition)
		{
			return new AndSearchCondition(this, !searchCondition);
		}

		/// <summary>
		/// &quot;Or&quot; the <paramref name="searchConditions"/> with this search condition.
		/// </summary>
		/// <param name="searchConditions">Search conditions to &quot;or&quot; with this search condition.</param>
		/// <returns>Returns the resolved search condition.</returns>
		public SearchCondition Or(params SearchCondition[] searchConditions)
		{
			if (searchConditions.Length == 0)
			{
				throw new ArgumentOutOfRangeException("searchConditions");
			}

			// This condition goes in slot 0, ahead of the arguments, so it is evaluated first in
			// the "or".
			object[] conditions = new object[searchConditions.Length + 1];
			Array.Copy(searchConditions, 0, conditions, 1, searchConditions.Length);
			conditions[0] = this;
			return new OrSearchCondition(conditions);
		}

		/// <summary>
		/// Reverses this condition - includes the items that match and excludes the items that do not match this condition.
		/// <para>It creates an <see cref="NotSearchCondition"/> instance with this condition.</para>
		/// </summary>
		/// <returns></returns>
		/// <seealso cref="ResolveConditions"/>
		/// <seealso cref="MatchesAllConditions"/>
		/// <seealso cref="NotSearchCondition"/>
		/// <seealso cref="AndNot"/>
		public SearchCondition Reverse()
		{
			return new NotSearchCondition(this);
		}

		/// <summary>
		/// Includes files and directories modified <paramref name="before" /> the specified time.
		/// <para>This method is equal to <c>AndModifiedBetween(DateTime.MinValue, before.AddMilliseconds(-1.0))</c></para>
		/// <seealso cref="TimeSearchCondition" />
		/// </summary>
		/// <param name="before">Control files and directories modified <paramref name="before" /> the specified time.</param>
		/// <returns></returns>
		public SearchCondition AndModifiedBefore(DateTime before)
		{
			return And(new TimeSearchCondition(DateTime.MinValue, before.AddMilliseconds(-1.0)));
		}

		/// <summary>
		/// Includes files and directories modified <paramref name="after" /> the specified time.
		/// <para>Equal to <c>AndModifiedBetween(after.AddMilliseconds(1.0), DateTime.MaxValue)</c></para>
		/// <seealso cref="TimeSearchCondition" />
		/// </summary>
		/// <param name="after">Control files and directories modified <paramref name="after" /> the specified time.</param>
		/// <returns></returns>
		public SearchCondition AndModifiedAfter(DateTime after)
		{
			return And(new TimeSearchCondition(after.AddMilliseconds(1.0), DateTime.MaxValue));
		}

		/// <summary>
		/// Includes files and directories modified between <paramref name="from" /> and <paramref name="to" />.
		/// </summary>
		/// <param name="from">The start date & time (inclusive) to include the files and directories modified between <paramref name="from" /> and <paramref name="to" />.</param>
		/// <param name="to">The end date & time (inclusive) to include the files and directories modified between <paramref name="from" /> and <paramref name="to" />.</param>
		/// <returns></returns>
		public SearchCondition AndModifiedBetween(DateTime from, DateTime to)
		{
			return And(new TimeSearchCondition(from, to));
		}

		/// <summary>
		/// Includes file system items sizes equal to the specified value.
		/// <para>Equal to <c>AndSizeInRange(size, size)</c></para>
		/// </summary>
		/// <param name="size">Size to compare. The value is in bytes.</param>
		/// <returns></returns>
		public SearchCondition AndSizeEqualTo(long size)
		{
			return And(new SizeSearchCondition(size, size));
		}

		/// <summary>
		/// Includes file system items with sizes that are greater than the specified value.
		/// <para>Equal to <c>AndSizeInRange(size+1, long.MaxValue)</c></para>
		/// </summary>
		/// <param name="size">Size to compare. The value is in bytes.</param>
		/// <returns></returns>
		/// <seealso cref="SizeSearchCondition" />
		public SearchCondition AndSizeGreaterThan(long size)
		{
			// Has the same overflow at long.MaxValue as SizeGreaterThan.
			return And(new SizeSearchCondition(size + 1, long.MaxValue));
		}

		/// <summary>
		/// Includes file system items with sizes that are smaller than the specified value.
		/// <para>Equal to <c>AndSizeInRange(0, size-1)</c></para>
		/// </summary>
		/// <param name="size">Size to compare. The value is in bytes.</param>
		/// <returns></returns>
		/// <seealso cref="SizeSearchCondition" />
		public SearchCondition AndSizeLessThan(long size)
		{
			return And(new SizeSearchCondition(0, size - 1));
		}

		/// <summary>
		/// Includes files and directories with sizes between <paramref name="from"/> (bytes, inclusive) and <paramref name="to"/> (bytes, inclusive).
		/// </summary>
		/// <param name="from">The lower limit (bytes) to include all the files and directories with sizes between <paramref name="from"/> and <paramref name="to" />.</param>
		/// <param name="to">The upper limit (bytes) to include all the files and directories with sizes between <paramref name="from"/> and <paramref name="to" />.</param>
		/// <returns></returns>
		public SearchCondition AndSizeInRange(long from, long to)
		{
			return And(new SizeSearchCondition(from, to));
		}

		/// <summary>
		/// Includes matching files.
		/// <para><b>Note:</b> This method compares file names with specified patterns.</para>
		/// </summary>
		/// <param name="pattern">A file name pattern. Multiple patterns can be separated with ; (semi-colon).</param>
		/// <returns></returns>
		/// <seealso cref="SearchCondition.Create(string[])"/>
		/// <seealso cref="NameSearchCondition(string)"/> 
		public SearchCondition IncludeMasks(string pattern)
		{
			// With no file types given, masks apply to files and symlinks only, not to
			// directories.
			return IncludeMasks(pattern, SearchConditionFileTypes.FileOrSymlink);
		}

		/// <summary>
		/// Includes matching files.
		/// </summary>
		/// <param name="pattern">A file name pattern. Multiple patterns can be separated with ; (semi-colon).</param>
		/// <param name="fileTypes">File types to include.</param>
		/// <returns></returns>
		/// <seealso cref="NameSearchCondition(string, SearchConditionFileTypes)"/>
		/// <seealso cref="NameSearchCondition(string, bool, SearchConditionFileTypes)"/>
		/// <seealso cref="SearchCondition.Create(bool, string[])"/> 
		public SearchCondition IncludeMasks(string pattern, SearchConditionFileTypes fileTypes)
		{
			if (string.IsNullOrEmpty(pattern))
				return this;

			SearchCondition searchCondition;

			NameSearchCondition nameOnlySearchCondition = this.m_FileMasksSearchCondition;
			// Directory separators are tested against the Windows set, so both slash and backslash
			// mark a directory-only pattern.
			bool directoryOnly = FileSystemPath.IsDirectorySeparator(pattern[pattern.Length - 1], FileSystemPath.WindowsDirectorySeparators);
			// A new name condition is needed when none exists yet or the existing one does not
			// cover every requested kind; otherwise masks are added to the existing one in place.
			if (nameOnlySearchCondition == null || (nameOnlySearchCondition.FileTypes & fileTypes) != fileTypes)
			{
				nameOnlySearchCondition = new NameSearchCondition(pattern, fileTypes);
				searchCondition = And(nameOnlySearchCondition);
				// The new "and" result must carry both mask references forward, or later
				// IncludeMasks and ExcludeMasks calls would stack new conditions instead of
				// extending these.
				searchCondition.m_ExcludingFileMasksSearchCondition = this.m_ExcludingFileMasksSearchCondition;
				searchCondition.m_FileMasksSearchCondition = nameOnlySearchCondition;
				return searchCondition;
			}

			// A pattern that ends with a directory separator is added to the directory path masks.
			if (directoryOnly)
			{
				if (nameOnlySearchCondition.DirectoryPathMasks == null)
					nameOnlySearchCondition.DirectoryPathMasks = new List<string>();
				// The trailing separator is removed before splitting, so "logs;tmp/" adds "logs"
				// and "tmp".
				nameOnlySearchCondition.DirectoryPathMasks.AddRange(NameSearchCondition.SplitPatternsAndTrim(pattern.Substring(0, pattern.Length - 1)));
			}
			else
			{
				string directory;
				string file;
				FileSystemPath.SplitPath(pattern, FileSystemPath.WindowsDirectorySeparators, out directory, out file);
				if (file != null)
				{
					if (nameOnlySearchCondition.FileMasks == null)
						nameOnlySearchCondition.FileMasks = new List<string>();
					nameOnlySearchCondition.FileMasks.AddRange(NameSearchCondition.SplitPatternsAndTrim(file));
				}
				if (!string.IsNullOrEmpty(directory))
				{
					if (nameOnlySearchCondition.DirectoryPathMasks == null)
						nameOnlySearchCondition.DirectoryPathMasks = new List<string>();
					nameOnlySearchCondition.DirectoryPathMasks.AddRange(NameSearchCondition.SplitPatternsAndTrim(directory));
				}
			}
			// In-place changes return this, so callers should always use the returned condition,
			// which may be a new "and" wrapper.
			return this;
		}

		/// <summary>
		/// Includes matching paths. 
		/// <para>Equivalent to <c>IncludeMasks(pattern + "/")</c>.</para>
		/// <para><b>Note:</b> This method compares directory names with specified patterns.</para>
		/// </summary>
		/// <param name="pattern">A directory path pattern.</param>
		/// <returns></returns>
		public SearchCondition IncludePathMasks(string pattern)
		{
			// Appending "/" sends the pattern down the directory-only branch of IncludeMasks.
			return IncludeMasks(pattern + "/");
		}

		/// <summary>
		/// Excludes matching files and directories.
		/// </summary>
		/// <param name="pattern">Files and directory name pattern. Multiple patterns can be separated with ; (semi-colon).</param>
		/// <returns></returns>
		/// <seealso cref="SearchCondition.Create(string[])"/>
		/// <seealso cref="NameSearchCondition(string)"/> 
		public SearchCondition ExcludeMasks(string pattern)
		{
			return ExcludeMasks(pattern, SearchConditionFileTypes.FileOrSymlink);
		}

		/// <summary>
		/// Excludes matching files and directories.
		/// </summary>
		/// <param name="pattern">Files and directory name pattern. Multiple patterns can be separated with ; (semi-colon).</param>
		/// <param name="fileTypes">File types to exclude.</param>
		/// <returns></returns>
		/// <seealso cref="NameSearchCondition(string, SearchConditionFileTypes)"/>
		/// <seealso cref="NameSearchCondition(string, bool, SearchConditionFileTypes)"/>
		/// <seealso cref="SearchCondition.Create(bool, string[])"/> 
		public SearchCondition ExcludeMasks(string pattern, SearchConditionFileTypes fileTypes)
		{
			if (string.IsNullOrEmpty(pattern))
				return this;

			SearchCondition searchCondition;
			NameSearchCondition excludeSearchCondition = this.m_ExcludingFileMasksSearchCondition;
			// A trailing separator always forces a new excluding condition, unlike IncludeMasks,
			// which adds directory patterns to the existing one.
			if (excludeSearchCondition == null || (excludeSearchCondition.FileTypes & fileTypes) != fileTypes ||
				FileSystemPath.IsDirectorySeparator(pattern[pattern.Length - 1], FileSystemPath.WindowsDirectorySeparators))
			{
				excludeSearchCondition = new NameSearchCondition(pattern, fileTypes);
				// The new exclusion is joined as "this and not excluded".
				searchCondition = AndNot(excludeSearchCondition);
				searchCondition.m_FileMasksSearchCondition = this.m_FileMasksSearchCondition;
				searchCondition.m_ExcludingFileMasksSearchCondition = excludeSearchCondition;
				return searchCondition;
			}

			string directory;
			string file;
			FileSystemPath.SplitPath(pattern, FileSystemPath.WindowsDirectorySeparators, out directory, out file);
			if (file != null)
			{
				if (excludeSearchCondition.FileMasks == null)
					excludeSearchCondition.FileMasks = new List<string>();
				excludeSearchCondition.FileMasks.AddRange(NameSearchCondition.SplitPatternsAndTrim(file));
			}
			if (!string.IsNullOrEmpty(directory))
			{
				if (excludeSearchCondition.DirectoryPathMasks == null)
					excludeSearchCondition.DirectoryPathMasks = new List<string>();
				excludeSearchCondition.DirectoryPathMasks.AddRange(NameSearchCondition.SplitPatternsAndTrim(directory));
			}
			return this;
		}

		/// <summary>
		/// Excludes matching paths.
		/// <para>Equivalent to <c>ExcludeMasks(pattern + "/")</c>.</para>
		/// </summary>
		/// <param name="pattern">Path pattern.</param>
		/// <returns></returns>
		public SearchCondition ExcludePathMasks(string pattern)
		{
			return ExcludeMasks(pattern + "/");
		}
		#endregion
	}
}
