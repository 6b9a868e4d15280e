using System;

namespace ComponentPro.IO {
	/// <summary>
	/// Matches one or more search conditions.
	/// </summary>
	public class OrSearchCondition : SearchCondition {
		private readonly SearchCondition[] conditions;


		/// <summary>
		/// Initializes a new instance of the <see cref="OrSearchCondition"/> class.
		/// <param name="conditions">The conditions.</param>
		/// </summary>
		public OrSearchCondition(params object[] conditions) : base(SearchConditionFileTypes.Any) {
			// At least two conditions are required, so single and empty lists throw.
			this.conditions = SearchCondition.ResolveConditions(conditions);
			if (this.conditions.Length < 2) {
				throw new ArgumentOutOfRangeException("conditions", this.conditions.Length, "An OrSearchCondition requires at least two conditions.");
			}
			m_FileTypes = GetCombinedFileTypes();
		}

		/// <summary>
		/// Determines whether the specified item matches this condition.
        /// </summary>
        /// <param name="file">The file system item.</param>
        /// <param name="basePath">The base path.</param>
        /// <param name="options">The options used for matching.</param>
        /// <returns>Result of match.</returns>
        public override MatchResult Matches(FileInfoBase file, string basePath, MatchOptions options) {
			// Any Yes wins at once. Otherwise BasePathMatch outranks NotBasePathMatch, which
			// outranks No. If every result is Irrelerant, the outcome is Irrelerant.
			MatchResult result = MatchResult.Irrelerant;
			bool hasTrueBasePath = false, hasNotTrueBasePath = false;

			for (int i = 0; i < conditions.Length; i++) {
				switch (conditions[i].Matches(file, basePath, options)) {
					case MatchResult.Irrelerant:
					case MatchResult.Irrelerant | MatchResult.Yes: continue;
					case MatchResult.BasePathMatch: hasTrueBasePath = true; continue;
					case MatchResult.NotBasePathMatch: hasNotTrueBasePath = true; continue;
					case MatchResult.Yes: return MatchResult.Yes;
					case MatchResult.No: result = MatchResult.No; break;
				}
			}
			if (hasTrueBasePath) {
				result = MatchResult.BasePathMatch;
			}
			else if (hasNotTrueBasePath) {
				result = MatchResult.NotBasePathMatch;
			}
			return result;
		}

		/// <summary>
		/// Gets the conditions.
		/// </summary>
		public SearchCondition[] Conditions { get { return conditions; } }

		private bool isFileTypesUpdated;

		/// <summary>
		/// Called when the file types property may need update.
		/// </summary>
		protected override void OnFileTypesUpdateRequired() {
			// Marks the combined file types as stale. They are recomputed lazily on the next get.
			isFileTypesUpdated = true;
		}

		/// <summary>
		/// Gets or sets the types of file system items matched by this search condition.
		/// </summary>
		public override SearchConditionFileTypes FileTypes {
			get {
				if (isFileTypesUpdated) {
					m_FileTypes = GetCombinedFileTypes();
					isFileTypesUpdated = false;
				}
				return m_FileTypes; 
			}
			set {
				for (int i = 0; i < conditions.Length; i++) {
					conditions[i].FileTypes = value;
				}
			}
		}


		private SearchConditionFileTypes GetCombinedFileTypes() {
			SearchConditionFileTypes fileTypeSum = SearchConditionFileTypes.None;
			// The profile is rebuilt from the children on every recompute, so stale flags are not
			// kept.
			_flags = 0;
			for (int i = 0; i < conditions.Length; i++) {
				SearchCondition sc = conditions[i];
				fileTypeSum |= sc.FileTypes;
				_flags |= sc._flags;
				if (sc.FileTypes == SearchConditionFileTypes.Directory) {
					// some search conditions may matches directory types dynamically (for example is a mask), so we must alse consider them
					_flags |= SearchConditionFlags.DirectoryTraversalIsMustForMatch;
				}
			}
			return fileTypeSum;
		}
	}
}
