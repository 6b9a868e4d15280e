using System;

namespace ComponentPro.IO.Synchronization
{
	/// <summary>
	/// Outcome flags are combined with |; for example, ItemsSynchronized | SomeItemsDeleted = 0x21.
	/// None is 0, so test a flag with (result &amp; flag) != 0.
	/// </summary>
	[Flags]
	public enum SyncResult
	{
		AllFilesEqual = 0x40,
		Canceled = 0x2,
		ConflictsDetected = 0x8,
		FileSynchronization = 0x1000,
		FolderSynchronization = 0x2000,
		IrrelevantItemNotFound = 0x800,
		ItemsSynchronized = 0x1,
		MasterItemNotFound = 0x400,
		MetadataLoaded = 0x80,
		NoActionTaken = 0x4,
		NoMasterItemChosen = 0x200,
		None = 0x0,
		Preview = 0x4000,
		SomeActionsSuspended = 0x10,
		SomeItemsDeleted = 0x20,
		SomeItemsFiltered = 0x100,
		NoFileSynchronizationRequested = 0x8000
	}
} 
