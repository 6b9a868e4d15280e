using System;

namespace ComponentPro.IO {
	/// <summary>
	///Represents a search condition for include files that match a <see cref="DateTime"/> range or exclude files that do not match the range.
	/// </summary>
	public class TimeSearchCondition : SearchCondition
	{
		/// <summary>
		/// Bit flags: the file must fall in range for every selected time kind.
		/// </summary>
		private readonly SearchConditionFileTimeTypes applicableDateTimes;
		private readonly DateTime from;
		private readonly DateTime to;
		private TimeResolution timeResolution;

        /// <summary>
		/// Initializes a new instance of the <see cref="TimeSearchCondition"/> class that searches all files modified in the specified date and time range.
		/// </summary>
		/// <param name="from">The lower bound of the <see cref="DateTime"/> range to search.</param>
		/// <param name="to">The upper bound of the <see cref="DateTime"/> range to search.</param>
		public TimeSearchCondition(DateTime from, DateTime to)
			: this(from, to, SearchConditionFileTimeTypes.LastWrite, SearchConditionFileTypes.Any)
		{
		}

        /// <summary>
		/// Initializes a new instance of the <see cref="TimeSearchCondition"/> class that
		/// searches files that match the specified time information.
		/// </summary>
		/// <param name="from">The lower bound of the <see cref="DateTime"/> range to search.</param>
		/// <param name="to">The upper bound of the <see cref="DateTime"/> range to search.</param>
		/// <param name="applicableDateTimes">The time <see cref="SearchConditionFileTimeTypes"/> to search for when the condition is evaluated against the file.</param>
		public TimeSearchCondition(DateTime from, DateTime to, SearchConditionFileTimeTypes applicableDateTimes)
			: this(from, to, applicableDateTimes, SearchConditionFileTypes.Any)
		{
		}

        /// <summary>
		/// Initializes a new instance of the <see cref="TimeSearchCondition" /> class that
		/// searches all files of the specified <see cref="fileTypes">file type</see> modified in the specified date and time range.
		/// </summary>
		/// <param name="from">The lower bound of the <see cref="DateTime"/> range to search.</param>
		/// <param name="to">The upper bound of the <see cref="DateTime"/> range to search.</param>
		/// <param name="fileTypes">A bitwise combination of the <see cref="SearchConditionFileTypes" /> values specifying
		/// the types of files to examine.</param>
		public TimeSearchCondition(DateTime from, DateTime to, SearchConditionFileTypes fileTypes)
			: this(from, to, SearchConditionFileTimeTypes.LastWrite, fileTypes)
		{
		}

        /// <summary>
		/// Initializes a new instance of the <see cref="TimeSearchCondition"/> class that
		/// searches files that match the specified <see cref="DateTime"/> information and <see cref="fileTypes">file type</see>.
		/// </summary>
		/// <param name="from">The lower bound of the <see cref="DateTime"/> range to search.</param>
		/// <param name="to">The upper bound of the <see cref="DateTime"/> range to search.</param>
		/// <param name="applicableDateTimes">The time <see cref="SearchConditionFileTimeTypes"/> to search for when the condition is evaluated against the file.</param>
		/// <param name="fileTypes">A bitwise combination of the <see cref="SearchConditionFileTypes" /> values specifying
		/// the types of files to examine.</param>
		public TimeSearchCondition(DateTime from, DateTime to, SearchConditionFileTimeTypes applicableDateTimes, SearchConditionFileTypes fileTypes)
			: this(from, to, applicableDateTimes, fileTypes, TimeResolution.None)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TimeSearchCondition"/> class that
		/// searches files that match the specified <see cref="DateTime"/> information, file type and time resolution.
		/// </summary>
		/// <param name="from">The lower bound of the <see cref="DateTime"/> range to search.</param>
		/// <param name="to">The upper bound of the <see cref="DateTime"/> range to search.</param>
		/// <param name="applicableDateTimes">The time <see cref="SearchConditionFileTimeTypes"/> to search for when the condition is evaluated against the file.</param>
		/// <param name="fileTypes">A bitwise combination of the <see cref="SearchConditionFileTypes" /> values specifying
		/// the types of files to examine.</param>
		/// <param name="timeResolution">The <see cref="TimeResolution"/> used when comparing times.</param>
		public TimeSearchCondition(DateTime from, DateTime to, SearchConditionFileTimeTypes applicableDateTimes, SearchConditionFileTypes fileTypes, TimeResolution timeResolution)
			: base(fileTypes)
		{
			// from and to are not checked against each other; with from later than to, no file
			// matches.
			this.from = from;
			this.to = to;
			this.applicableDateTimes = applicableDateTimes;
			this.timeResolution = timeResolution;
		}

		/// <summary>
		/// Determines whether a file has a date and time in the <see cref="From" /> - <see cref="To" /> range or not.
		/// </summary>
		/// <param name="file">A <see cref="FileInfoBase" /> object to evaluate.</param>
		/// <param name="basePath">The base path.</param>
		/// <param name="options">The options.</param>
		/// <returns>
		/// <b>true</b> if the file is found in the specified time range; otherwise <b>false</b>.
		/// </returns>
		public override MatchResult Matches(FileInfoBase file, string basePath, MatchOptions options) {
			// A null file is rejected up front.
			if (file == null) {
				throw new ArgumentNullException("file");
			}
			if (!MatchesFileType(file)) {
				// A file of the wrong type is reported as irrelevant unless the caller asks for
				// type checking, in which case it is a non-match.
				if ((options & MatchOptions.CheckFileType) == 0) {
					return MatchResult.Irrelerant;
				}
				return MatchResult.No;
			}

			if ((SearchConditionFileTimeTypes & SearchConditionFileTimeTypes.Creation) != 0) {
				// Bounds are inclusive and compared at timeResolution, so e.g. with 2 s resolution
				// a file 1 s before From still matches.
				if (FileInfoComparer.CompareTime(file.CreationTime, this.from, timeResolution) < 0 ||
				    FileInfoComparer.CompareTime(file.CreationTime, this.to, timeResolution) > 0) {
					return MatchResult.No;
				}
			}
			if ((SearchConditionFileTimeTypes & SearchConditionFileTimeTypes.LastAccess) != 0) {
				if ( FileInfoComparer.CompareTime(file.LastAccessTime, this.from, timeResolution)<0 ||
				     FileInfoComparer.CompareTime(file.LastAccessTime, this.to, timeResolution)>0) {
					return MatchResult.No;
				}
			}
			if ((SearchConditionFileTimeTypes & SearchConditionFileTimeTypes.LastWrite) != 0) {
				if (FileInfoComparer.CompareTime(file.LastWriteTime, this.from, timeResolution)<0 ||
				    FileInfoComparer.CompareTime(file.LastWriteTime, this.to, timeResolution)>0) {
					return MatchResult.No;
				}
			}
			// With no time flags set, any file of the right type matches.
			return MatchResult.Yes;
		}

		/// <summary>
		/// Gets the time <see cref="SearchConditionFileTimeTypes" /> to search for when the condition is evaluated against the file.
		/// </summary>
		public SearchConditionFileTimeTypes SearchConditionFileTimeTypes {
			get { return applicableDateTimes; }
		}

		/// <summary>
		/// Gets the upper bound of the <see cref="DateTime"/> range to search.
		/// </summary>
		public DateTime To {
			get { return to; }
		}

		/// <summary>
		/// Gets or sets the <see cref="TimeResolution"/> value. Files with a difference smaller than or equal to
		/// this value are considered identical by all the comparing members.
		/// </summary>
		public TimeResolution TimeResolution {
			get { return timeResolution; }
			// The only mutable part of this condition; the range and flags are fixed at
			// construction.
			set { timeResolution = value; }
		}

		/// <summary>
		/// Gets the lower bound of the <see cref="DateTime"/> range to search.
		/// </summary>
		public DateTime From {
			get { return from; }
		}
	}
}
