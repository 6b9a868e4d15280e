using System;

namespace ComponentPro.IO.Synchronization
{
	
	/// <summary>
	/// Reasons combine bitwise. For example, 0x1 | 0x2 = 3 marks a file changed since the last sync
	/// and newer than the master, while NoConflict (0) means no flag is set.
	/// </summary>
	[Flags]
	public enum SyncConflictReason
	{
		ModifiedAfterLastSynchronization = 0x1,
		MoreRecentThanMaster = 0x2,
		NoConflict = 0x0,
		SameDateAsMasterDifferentData = 0x4,
		Resumable = 0x8
	}
}
