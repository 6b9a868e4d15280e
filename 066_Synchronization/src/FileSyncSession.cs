/*
 * Per-run synchronization state for a Synchronizer and its event handlers. The constructor builds
 * one instance of each event-args class over this session and reuses it for every raise, so a
 * value a handler stores stays in the session until a later Set call replaces it. The Set methods
 * fill the fields those args expose, and the On methods raise the owner's events with them. Most
 * On methods first check the owner's matching Wants flag and skip the call when it is false.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Xml;
using ComponentPro.IO;
using ComponentPro.IO.Synchronization;
using ComponentPro;

internal class FileSyncSession
{
	/// <summary>
	/// Passed into every progress event args built by OnProgress.
	/// </summary>
	public AsyncOperation AsyncOperation;
	public FileSystemTransferStatistics Statistics;
	public SyncAction[] Actions;
	public SyncAnalysisEventArgs AnalysisEventArgs;
	public bool Cancel;
	public SyncCompareFileDataEventArgs CompareEventArgs;
	public bool AllowMetaDataFileDataAccess;
	public SyncConflictEventArgs ConflictEventArgs;
	public SyncConflictReason[] ConflictReasons;
	public bool m_ConflictResolved;
	/// <summary>
	/// Readonly, so the session stays tied to one Synchronizer for its lifetime.
	/// </summary>
	public readonly Synchronizer Owner;
	public FileInfoBase CurrentFile;
	public FileInfoBase[] Files;
	public FileComparisonResult[] ComparisonResults;
	public FileInfoBase[] FilesToCompare;
	public FileInfoBase Folder;
	public SyncFolderAnalysisEventArgs FolderSynchronizationAnalysisEventArgs;
	public FileInfoBase[] Folders;
	public FolderSyncProgressionEventArgs FolderSynchronizerEventArgs;
	public GetSyncFileFromFolderEventArgs GetSyncFileFromFolderEventArgs;
	public bool HasLastSynchronizationDate;
	public bool IsPartOfAFolderSynchronization;
	public FileInfoBase[] Items;
	public object LastSynchronizationChecksums;
	public DateTime LastSynchronizationDate;
	/// <summary>
	/// -1 means no master; the event args turn any negative index into null.
	/// </summary>
	public int MasterFileIndex;
	public FileInfoBase MetaDataFile;
	public FileInfoBase MetaDataItem;
	public LoadingSyncMetaDataEventArgs MetaDataLoadingArgs;
	public XmlReader MetaDataReader;
	public SyncMetaDataEventArgs MetaDataSavingArgs;
	public XmlWriter MetaDataWriter;
	public string SynchronizationSessionName;
	public SyncOptions SyncOptions;
	/// <summary>
	/// Set alongside MasterFileIndex by SetConflictData.
	/// </summary>
	public int MasterFileIndexOld;
	public Hashtable[] SynthesizedChecksumIndexes;
	/// <summary>
	/// Sender handed to the owner's events; OnProgress passes the session itself instead.
	/// </summary>
	protected object m_Sender;
	public SyncResult SyncResult;
	public object UserData;

	public FileSyncSession (
		Synchronizer synchronizer,
		object userData,
		object sender,
		AsyncOperation asyncOperation) {
		m_Sender = sender;
		Owner = synchronizer;
		UserData = userData;
		AsyncOperation = asyncOperation;
		// Both master indexes start at -1, so the args report no master until a Set call supplies
		// one.
		MasterFileIndexOld = -1;
		MasterFileIndex = -1;
		SynchronizationSessionName = string.Empty;
		// Starts at DateTime.MaxValue, and metadata access starts allowed.
		LastSynchronizationDate = DateTime.MaxValue;
		AllowMetaDataFileDataAccess = true;
		SyncResult = SyncResult.None;
		// One args object per event kind, all wrapping this session. They are reused rather than
		// rebuilt, so locally held fields such as the folder-progress Abort flag carry over
		// between raises.
		MetaDataLoadingArgs = new LoadingSyncMetaDataEventArgs (this);
		MetaDataSavingArgs = new SyncMetaDataEventArgs (this);
		CompareEventArgs = new SyncCompareFileDataEventArgs (this);
		ConflictEventArgs = new SyncConflictEventArgs (this);
		GetSyncFileFromFolderEventArgs = new GetSyncFileFromFolderEventArgs (this);
		AnalysisEventArgs = new SyncAnalysisEventArgs (this);
		FolderSynchronizerEventArgs = new FolderSyncProgressionEventArgs (this);
		FolderSynchronizationAnalysisEventArgs = new SyncFolderAnalysisEventArgs (this);
		// Feeds the OnProgress overload that takes only a state.
		Statistics = new FileSystemTransferStatistics ();
	}


	/// <summary>
	/// The returned Cancel is backed by the session, so with no listener it is whatever was last
	/// stored, for example the preserveActions value from SetAnalysisData.
	/// </summary>
	public bool OnAnalysis ()
	{
		if (Owner.WantsAnalysis)
			Owner.OnAnalysis (m_Sender, AnalysisEventArgs);
		return AnalysisEventArgs.Cancel;
	}

	public void OnCompareFileData ()
	{
		if (Owner.WantsCompareFileData)
			Owner.OnCompareFileData (m_Sender, CompareEventArgs);
	}

	/// <summary>
	/// Without a listener, the index stored earlier by SetConflictData is returned unchanged.
	/// </summary>
	public int OnConflict ()
	{
		if (Owner.WantsConflict)
			Owner.OnConflict (m_Sender, ConflictEventArgs);
		// Only the upper bound is checked: with three files, 5 becomes -1 but -2 is returned as
		// given. Files must be non-null here.
		if (ConflictEventArgs.ChosenMasterFileIndex >= Files.Length) ConflictEventArgs.ChosenMasterFileIndex = -1;
		return ConflictEventArgs.ChosenMasterFileIndex;
	}

	/// <summary>
	/// Returns false for every exception without inspecting it.
	/// </summary>
	public bool OnError (Exception ex)
	{
		return false;
	}

	public void OnFolderOperationAnalysis ()
	{
		if (Owner.WantsFolderOperationAnalysis)
			Owner.OnFolderOperationAnalysis (m_Sender, FolderSynchronizationAnalysisEventArgs);
	}

	public void OnFolderSynchronizationProgression ()
	{
		if (Owner.WantsFolderSynchronizationProgression)
			Owner.OnFolderSynchronizationProgression (m_Sender, FolderSynchronizerEventArgs);
	}

	public void OnGetSynchronizationFileFromFolder ()
	{
		if (Owner.WantsGetSynchronizationFileFromFolder)
			Owner.OnGettingSynchronizationFileFromFolder (m_Sender, GetSyncFileFromFolderEventArgs);
	}

	public void OnLoadingMetaData ()
	{
		if (Owner.WantsLoadingMetaData)
			Owner.OnLoadingMetaData (m_Sender, MetaDataLoadingArgs);
	}

	/// <summary>
	/// Reuses the loading args, so values set by a loading handler are still present for the loaded
	/// event.
	/// </summary>
	public void OnMetaDataLoaded ()
	{
		if (Owner.WantsMetaDataLoaded)
			Owner.OnMetaDataLoaded (m_Sender, MetaDataLoadingArgs);
	}

	public void OnMetaDataSaved ()
	{
		if (Owner.WantsMetaDataSaved)
			Owner.OnMetaDataSaved (m_Sender, MetaDataSavingArgs);
	}
	
	/// <summary>
	/// Builds fresh args on each call, raises without a Wants check, and passes this session as
	/// sender rather than m_Sender.
	/// </summary>
	public void OnProgress (TransferState state, long bytesProcessed, long totalBytes, ProgressFileItem progressFileItem)
	{
		var eventArgs = new FileSystemProgressEventArgs (AsyncOperation, state, 
		                                                 bytesProcessed, totalBytes, progressFileItem);
		Owner.OnProgress(this, eventArgs);
	}

	/// <summary>
	/// Same as above, but reports the accumulated Statistics instead of explicit byte counts.
	/// </summary>
	public void OnProgress (TransferState state)
	{
		var eventArgs = new FileSystemProgressEventArgs (AsyncOperation, state, 
		                                                 Statistics);
		Owner.OnProgress(this, eventArgs);
	}

	/// <summary>
	/// The saving and saved events share MetaDataSavingArgs.
	/// </summary>
	public void OnSavingMetaData ()
	{
		if (Owner.WantsSavingMetaData)
			Owner.OnSavingMetaData (m_Sender, MetaDataSavingArgs);
	}



	/// <summary>
	/// Short form: asks for no array copies.
	/// </summary>
	public void SetAnalysisData (
		FileInfoBase[] files,
		int masterFileIndex,
		SyncAction[] newActions,
		SyncConflictReason[] newConflictReasons,
		bool preserveActions)
	{
		SetAnalysisData (files, false, masterFileIndex, newActions, false, newConflictReasons, false, preserveActions);
	}
	
	public void SetAnalysisData (
		FileInfoBase[] files,
		bool copyFiles,
		int masterFileIndex,
		SyncAction[] newActions,
		bool copyActions,
		SyncConflictReason[] newConflictReasons,
		bool copyConflictReasons,
		bool preserveActions)
	{
		// Each array passes through Synchronizer.CombineArrays with the current field value and
		// its copy flag.
		Files = (FileInfoBase[]) Synchronizer.CombineArrays(Files, files, copyFiles);
		MasterFileIndex = masterFileIndex;
		Actions = (SyncAction[]) Synchronizer.CombineArrays(Actions, newActions, copyActions);
		ConflictReasons = (SyncConflictReason[]) Synchronizer.CombineArrays(ConflictReasons, newConflictReasons, copyConflictReasons);
		// preserveActions is kept in Cancel, the flag OnAnalysis returns.
		Cancel = preserveActions;
	}

	/// <summary>
	/// Short form: always requests a copy of filesToCompare, so it never reaches the exception
	/// below.
	/// </summary>
	public void SetFilesToCompare (
		bool allowComparison,
		FileComparisonResult[] comparisonResults,
		FileInfoBase[] files,
		FileInfoBase[] filesToCompare,
		int masterFileIndex)
	{
		SetFilesToCompare (allowComparison, comparisonResults, false, files, false, filesToCompare, true, masterFileIndex);
	}
	
	public void SetFilesToCompare (
		bool allowComparison,
		FileComparisonResult[] comparisonResults,
		bool copyComparisonResults,
		FileInfoBase[] files,
		bool copyFiles,
		FileInfoBase[] filesToCompare,
		bool copyFilesToCompare,
		int masterFileIndex)
	{
		// Only copying is supported: false throws ArgumentException before any field changes.
		if (!copyFilesToCompare)
			throw new ArgumentException("copyFilesToCompare at false is not supported yet.", "copyFilesToCompare");

		CompareEventArgs.AllowComparison = allowComparison;
		ComparisonResults = (FileComparisonResult[])Synchronizer.CombineArrays(ComparisonResults, comparisonResults, copyComparisonResults);
		Files = (FileInfoBase[]) Synchronizer.CombineArrays(Files, files, copyFiles);
		// Uses the CombineArrays form that takes an element type instead of a copy flag.
		FilesToCompare = (FileInfoBase[]) Synchronizer.CombineArrays(FilesToCompare, filesToCompare, typeof(FileInfoBase));
		MasterFileIndex = masterFileIndex;
	}

	/// <summary>
	/// Short form: asks for no array copies.
	/// </summary>
	public void SetConflictData (
		FileInfoBase[] files,
		SyncConflictReason[] newConflictReasons,
		SyncAction[] newActions, 
		int masterFileIndexOld,
		int masterFileIndex,
		bool preserveActions)
	{
		SetConflictData (files, false, newConflictReasons, false, newActions, false, masterFileIndexOld, masterFileIndex, preserveActions);
	}


	public void SetConflictData (
		FileInfoBase[] files,
		bool copyFiles,
		SyncConflictReason[] newConflictReasons,
		bool copyConflictReasons, 
		SyncAction[] newActions, 
		bool copyActions, 
		int masterFileIndexOld,
		int masterFileIndex,
		bool preserveActions)
	{
		Files = (FileInfoBase[]) Synchronizer.CombineArrays(Files, files, copyFiles);
		ConflictReasons = (SyncConflictReason[])Synchronizer.CombineArrays(ConflictReasons, newConflictReasons, copyConflictReasons);
		Actions = (SyncAction[]) Synchronizer.CombineArrays(Actions, newActions, copyActions);
		// Keeps the previous master index beside the new one, and, as in SetAnalysisData,
		// preserveActions goes into Cancel.
		MasterFileIndexOld = masterFileIndexOld;
		MasterFileIndex = masterFileIndex;
		Cancel = preserveActions;
	}

	/// <summary>
	/// Short form: no copies. Unlike SetAnalysisData, it leaves Cancel untouched.
	/// </summary>
	public void SetFoldersToAnalyze (
		FileInfoBase[] files, 
		int masterFileIndex,
		SyncAction[] newActions)
	{
		Folders = (FileInfoBase[]) Synchronizer.CombineArrays(Folders, files, false);
		MasterFileIndex = masterFileIndex;
		Actions = (SyncAction[]) Synchronizer.CombineArrays(Actions, newActions, false);
	}

	public void SetFoldersToAnalyze (
		FileInfoBase[] files,
		bool copyFiles,
		int masterFileIndex,
		SyncAction[] newActions,
		bool copyActions)
	{
		Folders = (FileInfoBase[]) Synchronizer.CombineArrays(Folders, files, copyFiles);
		MasterFileIndex = masterFileIndex;
		Actions = (SyncAction[]) Synchronizer.CombineArrays(Actions, newActions, copyActions);
	}


	/// <summary>
	/// Loads the folder-progress state. Items and irrelevant indexes go through the element-type
	/// form of CombineArrays, and Abort and SearchCondition are written to the args' own fields
	/// rather than the session.
	/// </summary>
	public void SetItemsToBeFiltered (
		FileInfoBase folder,
		ArrayList items,
		SyncOptions syncOptions,
		bool copySyncOptions,
		int masterItemIndex,
		FileInfoBase metaDataItem,
		ArrayList irrelevantItemIndexes,
		SearchCondition searchCondition,
		bool copyOldRelevantFileStates,
		bool copyIrrelevantItems,
		bool abort)
	{
		FolderSyncProgressionEventArgs eventArgs = FolderSynchronizerEventArgs;
		this.CurrentFile = folder;
		Items = (FileInfoBase[]) Synchronizer.CombineArrays(Items, items, typeof(FileInfoBase));
		// When copySyncOptions is true the options are cloned, so later edits to the caller's
		// object don't reach the session; a null syncOptions then throws.
		SyncOptions = copySyncOptions ? (SyncOptions)syncOptions.Clone() : syncOptions;
		MasterFileIndex = masterItemIndex;
		MetaDataItem = metaDataItem;
		eventArgs.IrrelevantItemIndexes = (int[])Synchronizer.CombineArrays(eventArgs.IrrelevantItemIndexes, irrelevantItemIndexes, typeof(int));
		eventArgs.SearchCondition = searchCondition;
		Cancel = copyIrrelevantItems;
		eventArgs.Abort = abort;
	}

	/// <summary>
	/// Sets only Folder and CurrentFile, leaving Items and MasterFileIndex as they were.
	/// </summary>
	public void SetFolderItems (
		FileInfoBase folder, 
		FileInfoBase metaDataItem)
	{
		Folder = folder;
		CurrentFile = metaDataItem;
	}

	public void SetFolderItems (
		FileInfoBase[] items,
		int masterItemIndex,
		FileInfoBase folder,
		FileInfoBase metaDataItem)
	{
		SetFolderItems(items, false, masterItemIndex, folder, metaDataItem);
	}
		

	public void SetFolderItems (
		FileInfoBase[] items,
		bool copyItems,
		int masterItemIndex,
		FileInfoBase folder,
		FileInfoBase metaDataItem)
	{
		Items = (FileInfoBase[]) Synchronizer.CombineArrays(Items, items, copyItems);
		MasterFileIndex = masterItemIndex;
		Folder = folder;
		CurrentFile = metaDataItem;
	}

	/// <summary>
	/// Stores all the metadata inputs in one call.
	/// </summary>
	public void SetLastSynchronizationDate (
		FileInfoBase metaDataFile, 
		FileInfoBase metaDataItem,
		XmlReader metaDataReader, 
		XmlWriter metaDataWriter,
		string synchronizationSessionName,
		DateTime lastSynchronizationDate,
		bool allowMetaDataFileDataAccess)
	{
		MetaDataItem = metaDataFile;
		MetaDataFile = metaDataItem;
		MetaDataReader = metaDataReader;
		MetaDataWriter = metaDataWriter;
		SynchronizationSessionName = synchronizationSessionName;
		LastSynchronizationDate = lastSynchronizationDate;
		AllowMetaDataFileDataAccess = allowMetaDataFileDataAccess;
	}

	/// <summary>
	/// Performs the same assignments as SetLastSynchronizationDate.
	/// </summary>
	public void SetLastSynchronizationChecksums (
		FileInfoBase metaDataFile, FileInfoBase metaDataItem,
		XmlReader metaDataReader, XmlWriter metaDataWriter,
		string synchronizationSessionName, DateTime lastSynchronizationDate,
		bool allowMetaDataFileDataAccess)
	{
		MetaDataItem = metaDataFile;
		MetaDataFile = metaDataItem;
		MetaDataReader = metaDataReader;
		MetaDataWriter = metaDataWriter;
		SynchronizationSessionName = synchronizationSessionName;
		LastSynchronizationDate = lastSynchronizationDate;
		AllowMetaDataFileDataAccess = allowMetaDataFileDataAccess;
	}
}
