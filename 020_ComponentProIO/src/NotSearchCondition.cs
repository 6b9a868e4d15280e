namespace ComponentPro.IO {
	/// <summary>
	/// Negates search condition.
	/// </summary>
	public class NotSearchCondition : SearchCondition {
		private readonly SearchCondition condition;


		/// <summary>
		/// Initializes a new instance of the <see cref="NotSearchCondition"/> class.
		/// </summary>
		/// <param name="condition">The search condition to negate.</param>
		public NotSearchCondition(SearchCondition condition) : base(condition.FileTypes) {
			this.condition = condition;
			if ((this.condition.FileTypes & SearchConditionFileTypes.File) != 0) {
				_flags |= SearchConditionFlags.File;
			}
			if (this.condition.FileTypes == SearchConditionFileTypes.Directory) {
				_flags |= SearchConditionFlags.DirectoryTraversalIsMustForMatch;
			}
			if ((this.condition._flags & SearchConditionFlags.Directory) != 0) {
				_flags |= SearchConditionFlags.Directory;
			}
		}

		/// <summary>
		/// Determines whether the specified item matches this condition.
		/// </summary>
		/// <param name="file">The file system item.</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="options">The options used for matching.</param>
		/// <returns>Result of match.</returns>
		public override MatchResult Matches(FileInfoBase file, string basePath, MatchOptions options) {
			// Yes and No swap, and so do the two base-path results. Irrelerant passes through
			// unchanged. Any other combination, such as Irrelerant combined with Yes, becomes No.
			switch (condition.Matches(file, basePath, options)) {
				case MatchResult.BasePathMatch: return MatchResult.NotBasePathMatch;
				case MatchResult.NotBasePathMatch: return MatchResult.BasePathMatch;
				case MatchResult.No: return MatchResult.Yes;
				case MatchResult.Yes: return MatchResult.No;
				case MatchResult.Irrelerant: return MatchResult.Irrelerant;
			}
			return MatchResult.No;
		}

		/// <summary>
		/// Gets the condition.
		/// </summary>
		public SearchCondition Condition { get { return condition; } }

		/// <summary>
		/// Gets the types of file system items matched by this search condition.
		/// </summary>
		public override SearchConditionFileTypes FileTypes { get { return condition.FileTypes; } set { condition.FileTypes = value; } }
	}
}
