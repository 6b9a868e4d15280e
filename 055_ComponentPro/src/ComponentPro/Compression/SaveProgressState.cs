namespace ComponentPro.Compression
{
	/// <summary>
	/// Specifies progress state of "save" or "createSeparateArchivers" operation. This enumerator
	/// is used together with <see cref="ArchiveOperationStatistics.ProgressPercentage" />
	/// and <see cref="ArchiveOperationStatistics.ArchiveMarker" />(ArchiveMarker)
	/// members to determine modes of operation, progress indication and current
	/// position.
	/// </summary>
	public enum SaveProgressState
	{
		/// <summary>
		/// Informs for the main save stage. First number returned by
		/// <see cref="ArchiveOperationStatistics.ProgressPercentage" />
		/// property shows how much percentage of archive saving has completed;
		/// if 34 (30%), first 34 percent of archive have been saved. If
		/// <see cref="ArchiveOperationStatistics.ArchiveMarker" /> is 2,
		/// 30 percent of the second volume have been saved.
		/// </summary>
		SaveArchive = 0,

		/// <summary>
		/// Informs for the backup stage. First number returned by
		/// <see cref="ArchiveOperationStatistics.ProgressPercentage" />
		/// property shows how much percentage of archive have been saved to the
		/// temporary files to prepare for rollback. Temporary files are removed
		/// after operation has completed.
		/// </summary>
		BackupArchive = 1,

		/// <summary>
		/// Informs for the file preservation stage that occurs after each file
		/// has been saved to the temporary location. First number returned by
		/// <see cref="ArchiveOperationStatistics.ProgressPercentage" />
		/// property shows how much of the file (currently processed -
		/// <see cref="ArchiveOperationStatistics.CurrentFileName" />) have been
		/// saved.
		/// </summary>
		PreserveFile = 2,

		/// <summary>
		/// Informs for the rollback stage. First number returned by
		/// <see cref="ArchiveOperationStatistics.ProgressPercentage" />
		/// property shows how much percentage
		/// of temporary file have restored to their original location. This
		/// happens in case of error or user cancellation.
		/// </summary>
		Rollback = 3,
	}
}
