namespace ComponentPro.IO
{
	/// <summary>
	/// Possible states of the <see cref="FileListItemInfo"/> objects.
	/// </summary>
	public enum FileListItemState
	{
		/// <summary>
		/// Not completed or skipped.
		/// </summary>
		None,

		/// <summary>
		/// Successfully transferred.
		/// </summary>
		Completed,

		/// <summary>
		/// Skipped.
		/// </summary>
		Skipped,
	}
}
