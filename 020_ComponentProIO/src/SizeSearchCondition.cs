using System;
using System.IO;

namespace ComponentPro.IO
{
	/// <summary>
	/// Represents a size search condition for filtering files.
	/// </summary>
	/// <example>
	/// This example includes all files with sizes between 1 K and 10 K and modified within the last two days.
	/// <code>
	/// searchCondition = new SizeSearchCondition(1024, 1024 * 10) &amp;&amp; new TimeSearchCondition(DateTime.Now.AddDays(-2), DateTime.MaxValue); 
	/// </code>
	/// </example> 
	public class SizeSearchCondition : SearchCondition
	{
		#region Internal variables
		private readonly long m_MaxSize;
		private readonly long m_MinSize;
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <c>SizeSearchCondition</c> class with the specified minimum and maximum sizes.
		/// </summary>
		/// <param name="minSize">Minimum size of the file in bytes.</param>
		/// <param name="maxSize">Maximum size of the file in bytes.</param>
		public SizeSearchCondition(long minSize, long maxSize)
			: base(SearchConditionFileTypes.File)
		{
			m_MinSize = minSize;
			m_MaxSize = maxSize;
		}

		#endregion

		/// <summary>
		/// Determines if a file or directory matches the search conditions. When the <paramref name="options"/> parameter is 0 this method checks the complete search conditions for a match. Passing other values to <paramref name="options"/> will exclude certain checks.
		/// </summary>
		/// <param name="file">The file or directory to evaluate against the search conditions.</param>
		/// <param name="basePath">The base path.</param>
		/// <param name="options">A set of flags that exclude certain checks.</param>
		/// <returns>
		///   <c>true</c> if the file or directory matches to the search condition; and <c>false</c> if it doesn't.
		/// </returns>
		/// <example>
		/// This example checks if a file matches a search condition.
		/// <code>
		/// bool fileMatches = searchCondition.Matches(file);
		/// </code>
		/// </example>
		public override MatchResult Matches(FileInfoBase file, string basePath, MatchOptions options)
		{
			if (file == null)
				throw new ArgumentNullException("file");
			// When file-type checking is off, a folder is reported as irrelevant, so it neither
			// passes nor fails the size test.
			if (!MatchesFileType(file))
			{
				if ((options & MatchOptions.CheckFileType) == 0)
					return MatchResult.Irrelerant;

				return MatchResult.No;
			}

			// Both bounds are inclusive; with MinSize 1024 and MaxSize 10240, a 10240-byte file
			// matches and a 10241-byte file does not.
			return file.Length < MinSize || file.Length > MaxSize ? MatchResult.No : MatchResult.Yes;
		}


		/// <summary>
		/// Gets the maximum size in bytes.
		/// </summary>
		/// <value>The maximum size in bytes.</value>
		public long MaxSize
		{
			get { return m_MaxSize; }
		}

		/// <summary>
		/// Gets the minimum size in bytes.
		/// </summary>
		/// <value>The minimum size in bytes.</value>
		public long MinSize
		{
			get { return m_MinSize; }
		}
	}
}
