namespace ComponentPro.IO.Synchronization
{
	/// <summary>
	/// Positive values are performed actions and negative values are suspended or pending ones, and
	/// SyncAnalysisEventArgs tells them apart with action &gt; None.
	/// </summary>
	public enum SyncAction
	{
		CreateOrOverwriteWithMaster = 2,
		Resume = 4,
		Delete = 3,
		None = 0,
		OverwriteAttributesOnly = 1,
		Process = -10,
		SuspendedCreateOrOverwrite = -2,
		SuspendedDelete = -3,
		SuspendedResume = -4
	}
}
