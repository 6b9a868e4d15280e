using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ComponentPro.IO
{
	/// <summary>
	/// Defines a search condition about the filename. The search
    /// condition can contain a Regular Expression. Condition type is set after the 
    /// construction of the object.
	/// </summary>
	/// <seealso cref="SearchCondition"/> 
	/// <seealso cref="DateSearchCondition"/>
	/// <seealso cref="SizeSearchCondition"/>
	/// <seealso cref="AttributesSearchCondition"/>
	/// <seealso cref="SearchConditionFileTypes"/>
	/// <seealso cref="ContainsPatternSearchCondition"/> 
	public class NameRegexSearchCondition : SearchCondition
	{
		/// <summary>
		/// When regex is null, every name matches.
		/// </summary>
		private Regex regex;

		/// <summary>
		/// When this is null, only the name is checked. When it is set, the item's directory must
		/// also match the mask.
		/// </summary>
		private string directoryPathMask;

		/// <summary>
		/// Constructs a new NameRegexSearchCondition. 
		/// </summary>
		/// <param name="pattern">The pattern to match such as *.exe, c:\windows\*.txt, regex:^.*\.txt$, etc.
		/// </param>
		/// <param name="directoryPathMask">Force a directory match based on the specified directory mask. </param>
		public NameRegexSearchCondition(string directoryPathMask, string pattern) : this(directoryPathMask, pattern == null ? null : CreateRegex(pattern), SearchConditionFileTypes.FileOrSymlink)
        {
        }

        /// <summary>
        /// Constructs a new NameRegexSearchCondition using a regular expression object. 
        /// </summary>
        /// <param name="regex">The pattern to match such as *.exe, c:\windows\*.txt, ^.*\.txt$, etc.
        /// </param>
        /// <param name="directoryPathMask">Force a directory match based on the specified directory mask. </param>
        public NameRegexSearchCondition(string directoryPathMask, Regex regex, SearchConditionFileTypes fileTypes) : base(fileTypes)
		{
			this.regex = regex;
			this.directoryPathMask = directoryPathMask;
		}

		/// <summary>
		/// Constructs a new NameRegexSearchCondition. 
		/// </summary>
		/// <param name="pattern">The pattern to match such as *.exe, c:\windows\*.txt, regex:^.*\.txt$, etc.
		/// </param>
		public NameRegexSearchCondition(string pattern) : this(pattern == null ? null : CreateRegex(pattern), SearchConditionFileTypes.FileOrSymlink)
        {
        }

        /// <summary>
        /// Builds a regular expression from a wildcard mask or a "regex:" prefixed pattern.
        /// </summary>
        private static Regex CreateRegex(string pattern)
        {
            if (pattern.StartsWith("regex:", StringComparison.Ordinal))
                return new Regex(pattern.Substring(6));
            return new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$");
        }

        /// <summary>
        /// Constructs a new NameRegexSearchCondition using a regular expression object. 
        /// </summary>
        /// <param name="regex">The pattern to match such as *.exe, c:\windows\*.txt, ^.*\.txt$, etc.
        /// </param>
        public NameRegexSearchCondition(Regex regex, SearchConditionFileTypes fileTypes) : base(fileTypes)
        {
            this.regex = regex;
        }

        /// <summary>
		/// Provides a string representation of this object. 
		/// </summary>
		/// <returns>The regex condition in a string form. </returns>
		public override string ToString()
		{
			return string.Format(CultureInfo.CurrentCulture, "Regex: {0}, FileType: {1}", this.regex, this.FileTypes);
		}

        /// <summary>
        /// Checks to see whether a file matches the search condition. Note that the file
        /// type filtering (<see cref="SearchCondition.FileTypes"/> property) 
        /// is a separate property matched independently by the <see cref="SearchCondition.Matches"/> 
        /// method. 
        /// </summary>
        /// <param name="fileName">The item's name, not path.</param>
        /// <returns>Returns true if the filename fits the search condition, false otherwise.</returns>
        public bool Matches(string fileName)
        {
            // Null is rejected even when no regex is set. An empty name is tested against the
            // regex normally.
            if (fileName == null)
                throw new ArgumentNullException(nameof(fileName));
            if (regex == null)
                return true;
            return regex.Match(fileName).Success;
        }

        /// <summary>
		/// Determines whether the specified file info matches with this search condition. Use this 
		/// method to fully test an item to find out if it matches this search condition. 
		/// </summary>
		/// <param name="file">A <see cref="FileInfoBase"/> file info object to match with the search condition. </param>
		/// <param name="basePath">When matching directory mask, use this parameter (if not null and not empty) to
		/// split the directory into leading match (basepath) and the match pattern and use the basepath
		/// to make the applied directory matches more generic.</param>
		/// <param name="options">Options that can modify the behavior of the Matches() method. </param>
		/// <returns> <see cref="MatchResult"/> values of Yes, No, or Irrelevant reflecting the result of the match operation.</returns>
		/// <exception cref="ArgumentNullException">file is null. </exception>
		public override MatchResult Matches(FileInfoBase file, string basePath, MatchOptions options)
        {
            if (file == null)
                throw new ArgumentNullException(nameof(file));
            // When the type does not match, the result depends on the options: without
            // CheckFileType it reports Irrelevant so that other conditions decide; with it, the
            // answer is No.
            if (MatchesFileType(file) == false)
            {
                if ((options & MatchOptions.CheckFileType) == 0)
                    return MatchResult.Irrelerant;
                return MatchResult.No;
            }
            if (regex == null)
                return MatchResult.Yes;

            // Files and directories are checked again against the File and Directory flags. A file
            // passes only when File is set, and a directory only when Directory is set.
            if (this.FileTypes != SearchConditionFileTypes.Any)
            {
                if ((this.FileTypes & SearchConditionFileTypes.File) == 0 && file.IsFile)
                    return MatchResult.No;
                if ((this.FileTypes & SearchConditionFileTypes.Directory) == 0 && file.IsDirectory)
                    return MatchResult.No;
            }

            if (this.directoryPathMask == null)
            {
                if (regex.Match(file.Name).Success == false)
                    return MatchResult.No;
                return MatchResult.Yes;
            }

            // The directory comes from OriginalPath, not FullName. Both the directory mask and the
            // regex must match; basePath is not used.
            char[] sepChars = file.FileSystem.DirectorySeparators;
            FileSystemPath.SplitPath(file.OriginalPath, file.FileSystem.DirectorySeparators,
                out string path, out string dummy);
            if (!WildcardMatcher.IsPathMatch(this.directoryPathMask, path, sepChars, true) ||
                regex.Match(file.Name).Success == false)
                return MatchResult.No;
            return MatchResult.Yes;
        }
    }
}
