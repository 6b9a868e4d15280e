using System;

namespace ComponentPro.IO {
	/// <summary>
	/// Provides options for the quick sync file system operation.
	/// </summary>
	public sealed class QuickSyncOptions : ICloneable {
		/// <summary>
		/// The defaults are name comparison, deletion and creation allowed, recursion on, and no
		/// resuming.
		/// </summary>
		private FileComparer comparer = FileComparers.FileNameComparer;
		private bool allowDeletion = true;
		private bool allowCreation = true;
		private bool allowResuming = false;
		private bool recursive = true;
		/// <summary>
		/// Null means every file is processed.
		/// </summary>
		internal SearchCondition searchCondition;


        /// <summary>
        /// Gets or sets the file comparer used to compare source and destination files.
        /// </summary>
        public FileComparer Comparer {
			get { return comparer; }
			set {
				if (value == null) {
					throw new ArgumentNullException("value");
				}
				comparer = value;
			}
		}

		/// <summary>
		/// Determines whether existing files might be deleted during the operation.
		/// </summary>
		public bool AllowDeletion {
			get { return allowDeletion; }
			set { allowDeletion = value; }
		}

		/// <summary>
		/// Determines whether new files might be created during the operation.
		/// </summary>
		public bool AllowCreation {
			get { return allowCreation; }
			set { allowCreation = value; }
		}

		/// <summary>
		/// Determines whether the downloading of an incomplete file should be resumed.
		/// </summary>
		public bool AllowResuming {
			get { return allowResuming; }
			set { allowResuming = value; }
		}

		/// <summary>
		/// Determines whether the directories should be searched recursively.
		/// </summary>
		public bool Recursive {
			get { return recursive; }
			set { recursive = value; }
		}

		/// <summary>
		/// Gets or sets the search condition used to select the files to process. Set null to process all the files.
		/// </summary>
		public SearchCondition SearchCondition {
			get { return searchCondition; }
			set { searchCondition = value; }
		}

		#region ICloneable Members

		object ICloneable.Clone() {
			return Clone();
		}

		/// <summary>
		/// Creates a copy of this instance.
		/// </summary>
		public QuickSyncOptions Clone() {
			// A shallow copy: the comparer and search condition instances are shared with the
			// original.
			return (QuickSyncOptions)MemberwiseClone();
		}

		#endregion
	}
}
