/*
 * A mutable set of synchronization switches with value copying. The copy constructor, Clone and
 * Reset all go through CopyTo, which copies every field one by one. Default is one shared instance
 * built by the parameterless constructor, and Reset copies from it.
 */
using System;

namespace ComponentPro.IO.Synchronization
{
	public class SyncOptions : ICloneable
	{
		public bool AllowCreations;
		public bool AllowResuming;
		public bool AllowDeletions;
		public bool AutoConflictResolution;
		public bool BuildDirectoryTree;
		public FileComparer Comparer;
		public bool PerformRefresh;
		public bool PreviewOnly;
		public bool PerformSecondSyncOnUnnecessaryFolders;
		public bool Recursive;
		public bool UseMetaData;
		public TimeResolution TimeResolution;

		#region [Constructors/Destructors]

		/// <summary>
		/// AllowResuming and TimeResolution are not set here, so they keep their type defaults
		/// (false and the enum's zero value).
		/// </summary>
		public SyncOptions()
		{
			PreviewOnly = false;
			PerformRefresh = true;
			AllowDeletions = false;
			AllowCreations = true;
			AutoConflictResolution = false;
			BuildDirectoryTree = true;
			Comparer = FileComparers.FileContentComparer;
			Recursive = true;
			PerformSecondSyncOnUnnecessaryFolders = true;
			UseMetaData = true;
		}
		#endregion

		/// <summary>
		/// Copies every field from options into this; a null options throws NullReferenceException
		/// at the CopyTo call.
		/// </summary>
		public SyncOptions (SyncOptions options)
		{
			options.CopyTo(this);
		}

		#region [Public/static members]

		public object Clone() {
			return new SyncOptions(this);
		}

		#endregion

		/// <summary>
		/// TimeResolution is copied along with the other options.
		/// </summary>
		public void CopyTo(SyncOptions options) {
			// A field added to the class must also be copied here, or Clone, the copy constructor
			// and Reset will leave it at its default.
			options.PreviewOnly = PreviewOnly;
			options.PerformRefresh = PerformRefresh;
			options.AllowDeletions = AllowDeletions;
			options.AllowCreations = AllowCreations;
			options.AllowResuming = AllowResuming;
			options.AutoConflictResolution = AutoConflictResolution;
			options.BuildDirectoryTree = BuildDirectoryTree;
			options.Comparer = Comparer;
			options.Recursive = Recursive;
			options.PerformSecondSyncOnUnnecessaryFolders = PerformSecondSyncOnUnnecessaryFolders;
			options.UseMetaData = UseMetaData;
			options.TimeResolution = TimeResolution;
		}

		/// <summary>
		/// Default and its fields are public and mutable, so editing Default changes what every
		/// later Reset produces.
		/// </summary>
		public void Reset() {
			Default.CopyTo(this);
		}

		#region [Public static readonly members]

		/// <summary>
		/// Created once when the type is initialized and shared by all callers.
		/// </summary>
		public static readonly SyncOptions Default = new SyncOptions();
		#endregion

	}
}
