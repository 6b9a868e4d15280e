using System;

namespace ComponentPro.IO
{
	/// <summary>
	/// Event handler type for the <see cref="FileSystem.SyncAppliedChange"/> event.
	/// </summary>
	public delegate void SyncAppliedChangeEventHandler(object sender, SyncAppliedChangeEventArgs e);

	/// <summary>
	/// Event handler type for the <see cref="FileSystem.SyncApplyingChange"/> event.
	/// </summary>
	public delegate void SyncApplyingChangeEventHandler(object sender, SyncApplyingChangeEventArgs e);

	/// <summary>
	/// Type of change used by events of <see cref="FileSystem"/> class.
	/// </summary>
	public enum SyncChangeType
	{
		/// <summary>
		/// The file or directory is newly created.
		/// </summary>
		Create,

		/// <summary>
		/// The file or directory is updated.
		/// </summary>
		Update,

		/// <summary>
		/// The file or directory is deleted.
		/// </summary>
		Delete,

		/// <summary>
		/// The file or directory is renamed.
		/// </summary>
		Rename,
	}

	/// <summary>
	/// Event handler type for <see cref="FileSystem.SyncSkippedChange"/> event.
	/// </summary>
	public delegate void SyncSkippedChangeEventHandler(object sender, SyncSkippedChangeEventArgs e);

	/// <summary>
	/// Internal and carries no explicit values. The members take 0 through 5 in declared order, so
	/// any reordering changes the stored numbers.
	/// </summary>
	internal enum FileFilterType
	{
		ResourcesFolder,
		ArchiveFoldersFilter,
		HiddenFilter,
		SystemFilter,
		ReadOnlyFilter,
		SymlinkFilter,
	}
}
