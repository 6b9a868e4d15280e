using System;
using System.Collections;
using System.ComponentModel;
using System.Xml;
using ComponentPro;

namespace ComponentPro.IO.Synchronization
{
  /// <summary>
  /// Manages synchronization events sessions.
  /// An instance of this class represents a single file or folder synchronization.
  /// </summary>
  class SyncEventsSession
  {
    /// <summary>
    /// These fields form the mutable state that the event args objects built in the constructor
    /// expose to handlers. Each Set method overwrites only the fields it names, so values left over
    /// from earlier events stay visible.
    /// </summary>
    public SyncAction[] Actions;
    public AsyncOperation AsyncOp;
    public SyncAnalysisEventArgs AnalysisArgs;
    public bool Cancel;
    public SyncCompareFileDataEventArgs CompareFileDataArgs;
    public bool ComponentAccessesMetaDataFileData;
    public SyncConflictEventArgs ConflictArgs;
    public SyncConflictReason[] ConflictReasons;
    public bool EmptyFolder;
    public FileInfoBase File;
    public FileInfoBase[] Files;
    public FileComparisonResult[] FilesEqualToMaster;
    public FileInfoBase[] FilesToCompare;
    public FileInfoBase Folder;
    public SyncFolderAnalysisEventArgs FolderAnalysisEventArgs;
    public FileInfoBase[] Folders;
    public FolderSyncProgressionEventArgs FolderSynchronizationProgressionArgs;
    public GetSyncFileFromFolderEventArgs GetFileFromFolderArgs;
    public bool HasMetaData;
    public bool IsAFolderSynchronization;
    public FileInfoBase[] Items;
    public object LastSynchronizationChecksums;
    public DateTime LastSynchronizationDate;
    /// <summary>
    /// All Set methods share this one field, for files, folders and items alike. Its meaning
    /// depends on whichever Set method wrote it last.
    /// </summary>
    public int MasterIndex;
    public FileInfoBase MetaDataFile;
    public FileInfoBase MetaDataItem;

    public LoadingSyncMetaDataEventArgs MetaDataLoadArgs;
    public XmlReader MetaDataReader;
    public SyncMetaDataEventArgs MetaDataSaveArgs;
    public XmlWriter MetaDataWriter;

    public string Name;
    public SyncOptions Options;
    public int OriginalMasterIndex;
    public Hashtable[] ProcessedContent;
    /// <summary>
    /// Event handlers receive this sender, but OnProgress passes the session itself instead.
    /// </summary>
    protected object SenderInternal;
    public SyncResult SynchronizationResult;
    public readonly Synchronizer Sync;
    public FileSystemTransferStatistics TransferStatistics;
    public object UserData;

    /// <summary>
    /// Initializes a new instance of the 
    /// <see cref="SyncEventsSession"/> class.
    /// </summary>
    /// <param name="synchronizationEventsUserData">
    /// The <see cref="Object"/> that carries synchronization user data.
    /// </param>
    /// <param name="sender">
    /// The <see cref="Object"/> that represents the event's sender.
    /// </param>
    /// <param name="asyncOp">The <see cref="AsyncOperation"/> object that is responsible for plugging
    /// in to the asynchronous mechanism that is appropriate for the platform on which the application is running.
    /// </param>
    public SyncEventsSession(Synchronizer sync, object synchronizationEventsUserData, object sender, AsyncOperation asyncOp)
    {
      SenderInternal = sender;
      Sync = sync;
      UserData = synchronizationEventsUserData;
      AsyncOp = asyncOp;
      // A value of -1 means no master has been chosen yet.
      OriginalMasterIndex = -1;
      MasterIndex = -1;
      Name = string.Empty;
      // DateTime.MaxValue marks that no previous synchronization exists, matching the convention
      // documented on SetMetaDataLoadArgs.
      LastSynchronizationDate = DateTime.MaxValue;
      ComponentAccessesMetaDataFileData = true;
      SynchronizationResult = SyncResult.None;

      // Each args object is created once per session and holds this session. Every raise of the
      // same event therefore reuses the same instance, and its contents are whatever the most
      // recent Set call left.
      MetaDataLoadArgs = new LoadingSyncMetaDataEventArgs(this);
      MetaDataSaveArgs = new SyncMetaDataEventArgs(this);
      CompareFileDataArgs = new SyncCompareFileDataEventArgs(this);
      ConflictArgs = new SyncConflictEventArgs(this);
      GetFileFromFolderArgs = new GetSyncFileFromFolderEventArgs(this);
      AnalysisArgs = new SyncAnalysisEventArgs(this);
      FolderSynchronizationProgressionArgs = new FolderSyncProgressionEventArgs(this);
      FolderAnalysisEventArgs = new SyncFolderAnalysisEventArgs(this);
      TransferStatistics = new FileSystemTransferStatistics();
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.Analysis"/> event.
    /// </summary>
    /// <returns><c>true</c> if the progress of the synchronization needs to be canceled; otherwise, <c>false</c>.</returns>
    public bool OnAnalysis()
    {
      // The event is raised only when the synchronizer reports a subscriber. Without one, no
      // handler runs and the method returns whatever Cancel value the args already hold.
      if (Sync.WantsAnalysis)
      {
        Sync.OnAnalysis(SenderInternal, AnalysisArgs);
      }
      // The return value is read from the args after the handler runs, so a handler can set Cancel
      // to stop the synchronization.
      return AnalysisArgs.Cancel;
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.CompareFileData"/> event.
    /// </summary>
    public void OnCompareFileData()
    {
      if (Sync.WantsCompareFileData)
      {
        Sync.OnCompareFileData(SenderInternal, CompareFileDataArgs);
      }
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.Conflict"/> event.
    /// </summary>
    /// <returns>
    /// In a two-way synchronization session, returns the new master file index value after the event
    /// is handled by the delegate.
    /// In a one-way synchronization session no matter whether the event is raised or not, returns the master file index value.
    /// </returns>
    public int OnConflict()
    {
      // Files must already be set, through SetConflictArgs or another setter, before this call,
      // because its Length is read even when no handler is attached.
      if (Sync.WantsConflict)
      {
        Sync.OnConflict(SenderInternal, ConflictArgs);
      }
      // An index at or past the end of Files is reset to -1 so callers never get an out-of-range
      // master. Only the upper bound is checked: a negative value other than -1 is returned
      // unchanged.
      if (ConflictArgs.ChosenMasterFileIndex >= Files.Length)
      {
        ConflictArgs.ChosenMasterFileIndex = -1;
      }
      return ConflictArgs.ChosenMasterFileIndex;
    }

    /// <summary>
    /// Handles an exception that occurred during the synchronization process.
    /// </summary>
    /// <param name="except">The <see cref="Exception"/> that occurred during the synchronization process.</param>
    /// <returns>Always <c>false</c>; the <paramref name="except"/> is not handled.</returns>
    public bool OnException(Exception except)
    {
      // Returning false leaves the caller to handle or rethrow the exception.
      return false;
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.FolderOperationAnalysis"/> event.
    /// </summary>
    public void OnFolderOperationAnalysis()
    {
      if (Sync.WantsFolderOperationAnalysis)
      {
        Sync.OnFolderOperationAnalysis(SenderInternal, FolderAnalysisEventArgs);
      }
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.FolderSynchronizationProgression"/> event.
    /// </summary>
    public void OnFolderSynchronizationProgression()
    {
      if (Sync.WantsFolderSynchronizationProgression)
      {
        Sync.OnFolderSynchronizationProgression(SenderInternal, FolderSynchronizationProgressionArgs);
      }
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.GettingSynchronizationFileFromFolder"/> event.
    /// </summary>
    public void OnGettingSynchronizationFileFromFolder()
    {
      if (Sync.WantsGetSynchronizationFileFromFolder)
      {
        Sync.OnGettingSynchronizationFileFromFolder(SenderInternal, GetFileFromFolderArgs);
      }
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.LoadingMetaData"/> event.
    /// </summary>
    public void OnLoadingMetaData()
    {
      if (Sync.WantsLoadingMetaData)
      {
        Sync.OnLoadingMetaData(SenderInternal, MetaDataLoadArgs);
      }
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.MetaDataLoaded"/> event.
    /// </summary>
    public void OnMetaDataLoaded()
    {
      if (Sync.WantsMetaDataLoaded)
      {
        Sync.OnMetaDataLoaded(SenderInternal, MetaDataLoadArgs);
      }
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.MetaDataSaved"/> event.
    /// </summary>
    public void OnMetaDataSaved()
    {
      if (Sync.WantsMetaDataSaved)
      {
        Sync.OnMetaDataSaved(SenderInternal, MetaDataSaveArgs);
      }
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.Progress"/> event.
    /// </summary>
    /// <param name="state">
    /// A <see cref="TransferState"/> enumeration that indicates the current state of the transfer.
    /// </param>
    /// <param name="bytesTransferred">The number of bytes that have been transferred so far.</param>
    /// <param name="bytesSinceLastEvent">
    /// The number of bytes that have been transferred since the last time the 
    /// <see cref="Synchronizer.Progress"/> event was raised.
    /// </param>
    /// <param name="currentProgressFile">
    /// A <see cref="ProgressFileItem"/> object that represents the file that was just transferred, 
    /// copied, or moved whose bytes were counted in the <paramref name="bytesSinceLastEvent"/> argument.
    /// </param>
    public void OnProgress(TransferState state, long bytesTransferred, long bytesSinceLastEvent, ProgressFileItem currentProgressFile)
    {
      // Unlike the other raise methods, the progress event is forwarded on every call without a
      // Wants check. A new args object is allocated each time rather than reused.
      var e = new FileSystemProgressEventArgs(AsyncOp, state, bytesTransferred, bytesSinceLastEvent, currentProgressFile);
      Sync.OnProgress(this, e);
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.Progress"/> event.
    /// </summary>
    /// <param name="state">
    /// A <see cref="TransferState"/> enumeration that indicates the current state of the transfer.
    /// </param>
    public void OnProgress(TransferState state)
    {
      // This overload reports from the session's accumulated TransferStatistics instead of
      // explicit byte counts.
      var e = new FileSystemProgressEventArgs(AsyncOp, state, TransferStatistics);
      Sync.OnProgress(this, e);
    }

    /// <summary>
    /// Raises the <see cref="Synchronizer.SavingMetaData"/> event.
    /// </summary>
    public void OnSavingMetaData()
    {
      if (Sync.WantsSavingMetaData)
      {
        Sync.OnSavingMetaData(SenderInternal, MetaDataSaveArgs);
      }
    }

    /// <summary>
    /// Sets the values of the <see cref="SyncAnalysisEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="files">The current value of the <see cref="SyncAnalysisEventArgs.Files"/> property</param>
    /// <param name="masterFileIndex">The current value of the <see cref="SyncAnalysisEventArgs.MasterFileIndex"/> property.</param>
    /// <param name="actions">The current value of the <see cref="SyncAnalysisEventArgs.Actions"/> property.</param>
    /// <param name="reasons">The current value of the <see cref="SyncAnalysisEventArgs.ConflictReasons"/> property.</param>
    /// <param name="cancel">The current value of the <see cref="SyncAnalysisEventArgs.Cancel"/> property.</param>
    public void SetAnalysisArgs(FileInfoBase[] files, int masterFileIndex, SyncAction[] actions, SyncConflictReason[] reasons, bool cancel)
    {
      // The short overloads pass false for each copy flag, so the session shares the caller's
      // arrays. Later changes to those arrays show through to handlers.
      SetAnalysisArgs(files, false, masterFileIndex, actions, false, reasons, false, cancel);
    }

    /// <summary>
    /// Sets the values of the <see cref="SyncAnalysisEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="files">The current value of the <see cref="SyncAnalysisEventArgs.Files"/> property</param>
    /// <param name="copyFiles">
    /// <c>true</c> to copy the <paramref name="files"/> elements to the new value; <c>false</c> to assign a 
    /// reference of the <paramref name="files"/> parameter to the new value.
    /// </param>
    /// <param name="masterFileIndex">The current value of the <see cref="SyncAnalysisEventArgs.MasterFileIndex"/> property.</param>
    /// <param name="actions">The current value of the <see cref="SyncAnalysisEventArgs.Actions"/> property.</param>
    /// <param name="copyActions">
    /// <c>true</c> to copy the <paramref name="actions"/> elements to the new value; <c>false</c> to assign a 
    /// reference of the <paramref name="actions"/> parameter to the new value.
    /// </param>
    /// <param name="reasons">The current value of the <see cref="SyncAnalysisEventArgs.ConflictReasons"/> property.</param>
    /// <param name="copyReasons">
    /// <c>true</c> to copy the <paramref name="reasons"/> elements to the new value; <c>false</c> to assign 
    /// a reference of the <paramref name="reasons"/> parameter to the new value.</param>
    /// <param name="cancel">The current value of the <see cref="SyncAnalysisEventArgs.Cancel"/> property.</param>
    public void SetAnalysisArgs(FileInfoBase[] files, bool copyFiles, int masterFileIndex, SyncAction[] actions, bool copyActions, SyncConflictReason[] reasons, bool copyReasons, bool cancel)
    {
      // Synchronizer.CopyArray receives the current field value, then either copies into a new
      // array or assigns the reference, depending on the flag.
      Files = (FileInfoBase[])Synchronizer.CopyArray(Files, files, copyFiles);
      MasterIndex = masterFileIndex;
      Actions = (SyncAction[])Synchronizer.CopyArray(Actions, actions, copyActions);
      ConflictReasons = (SyncConflictReason[])Synchronizer.CopyArray(ConflictReasons, reasons, copyReasons);
      Cancel = cancel;
    }

    /// <summary>
    /// Sets the values of the <see cref="SyncCompareFileDataEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="componentComparesFiles">
    /// <c>true</c> if the calling component allows the comparison of files by checksum value byte-per-byte;
    /// <c>false</c> if the calling component does not allow comparison of files by checksum value byte-per-byte.
    /// </param>
    /// <param name="filesEqualToMaster">
    /// A <see cref="Synchronizer.FileComparisonResult"/> collection containing the file comparison results.
    /// Each value in the collection corresponds to the file that has the same position in the <paramref name="files"/> collection.
    /// </param>
    /// <param name="files">The array of <see cref="FileInfoBase"/> objects containing file data.</param>
    /// <param name="filesToCompare">The array of <see cref="FileInfoBase"/> objects each containing the file to compare.</param>
    /// <param name="masterFileIndex">
    /// The index of a <see cref="FileInfoBase"/> object representing a master file to be compared to the 
    /// file represented by the <paramref name="filesToCompare"/> parameter.
    /// </param>
    public void SetCompareFileDataArgs(bool componentComparesFiles, FileComparisonResult[] filesEqualToMaster,
      FileInfoBase[] files, FileInfoBase[] filesToCompare, int masterFileIndex)
    {
      // filesToCompare is always copied, because only true is accepted for it. The other arrays
      // are shared by reference.
      SetCompareFileDataArgs(componentComparesFiles, filesEqualToMaster, false, files, false, filesToCompare, true, masterFileIndex);
    }

    /// <summary>
    /// Sets the values of the <see cref="SyncCompareFileDataEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="componentComparesFiles">
    /// <c>true</c> if the calling component allows the comparison of files by checksum value byte-per-byte;
    /// <c>false</c> if the calling component does not allow comparison of files by checksum value byte-per-byte.
    /// </param>
    /// <param name="filesEqualToMaster">
    /// A <see cref="Synchronizer.FileComparisonResult"/> collection containing the file comparison results.
    /// Each value in the collection corresponds to the file that has the same position in the <paramref name="files"/> collection.
    /// </param>
    /// <param name="copyFilesEqualToMaster">
    /// <c>true</c> to copy the <paramref name="filesEqualToMaster"/> elements to the new value; <c>false</c> to assign a 
    /// reference of the <paramref name="filesEqualToMaster"/> parameter to the new value.
    /// </param>
    /// <param name="files">The array of <see cref="FileInfoBase"/> objects containing file data.</param>
    /// <param name="copyFiles">
    /// <c>true</c> to copy the <paramref name="files"/> elements to the new value; <c>false</c> to assign
    /// a reference of the <paramref name="files"/> parameter to the new value.
    /// </param>
    /// <param name="filesToCompare">The array of <see cref="FileInfoBase"/> objects each containing the file to compare.</param>
    /// <param name="copyFilesToCompare">
    /// Must be <c>true</c>; the <paramref name="filesToCompare"/> elements are always copied to the new value.
    /// </param>
    /// <param name="masterFileIndex">
    /// The index of a <see cref="FileInfoBase"/> object representing a master file to be compared to the 
    /// file represented by the <paramref name="filesToCompare"/> parameter.
    /// </param>
    public void SetCompareFileDataArgs(bool componentComparesFiles, FileComparisonResult[] filesEqualToMaster,
      bool copyFilesEqualToMaster, FileInfoBase[] files, bool copyFiles, FileInfoBase[] filesToCompare,
      bool copyFilesToCompare, int masterFileIndex)
    {
      // Only copying is implemented for filesToCompare, so false is rejected up front before any
      // field changes.
      if (!copyFilesToCompare)
      {
        throw new ArgumentException("copyFilesToCompare at false is not supported yet.", "copyFilesToCompare");
      }

      CompareFileDataArgs.AllowComparison = componentComparesFiles;
      FilesEqualToMaster = (FileComparisonResult[])Synchronizer.CopyArray(FilesEqualToMaster, filesEqualToMaster, copyFilesEqualToMaster);
      Files = (FileInfoBase[])Synchronizer.CopyArray(Files, files, copyFiles);
      // This overload of CopyArray takes an element type instead of a flag and always produces a
      // copy.
      FilesToCompare = (FileInfoBase[])Synchronizer.CopyArray(FilesToCompare, filesToCompare, typeof(FileInfoBase));
      MasterIndex = masterFileIndex;
    }

    /// <summary>
    /// Sets the values of the <see cref="SyncConflictEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="files">The <see cref="SyncConflictEventArgs.Files"/> property value to set.</param>
    /// <param name="conflictReasons">The <see cref="SyncConflictEventArgs.ConflictReasons"/> property value to set.</param>
    /// <param name="actions">The <see cref="SyncConflictEventArgs.Actions"/> property value to set.</param>
    /// <param name="originalMasterFileIndex">
    /// The value of the <see cref="SyncConflictEventArgs.OriginalChosenMasterFileIndex"/> property to set.
    /// </param>
    /// <param name="suggestedMasterFileIndex">The index of the master file determined by the synchronization algorithm.</param>
    /// <param name="cancel">
    /// <c>true</c> if the <see cref="SyncConflictEventArgs.Cancel"/> property value is true to cancel file synchronization process; 
    /// <c>false</c> if the component may proceed the file synchronization process.
    /// </param>
    public void SetConflictArgs(FileInfoBase[] files, SyncConflictReason[] conflictReasons,
      SyncAction[] actions, int originalMasterFileIndex, int suggestedMasterFileIndex, bool cancel)
    {
      // All three arrays are shared by reference with the caller.
      SetConflictArgs(files, false, conflictReasons, false, actions, false, originalMasterFileIndex, suggestedMasterFileIndex, cancel);
    }

    /// <summary>
    /// Sets the values of the <see cref="SyncConflictEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="files">The <see cref="SyncConflictEventArgs.Files"/> property value to set.</param>
    /// <param name="copyFiles">
    /// <c>true</c> to copy the <paramref name="files"/> elements to the new value; <c>false</c> to assign a 
    /// reference of the <paramref name="files"/> parameter to the new value.
    /// </param>
    /// <param name="conflictReasons">The <see cref="SyncConflictEventArgs.ConflictReasons"/> property value to set.</param>
    /// <param name="copyConflictReasons">
    /// <c>true</c> to copy the <paramref name="conflictReasons"/> elements to the new value; <c>false</c> to assign a 
    /// reference of the <paramref name="conflictReasons"/> parameter to the new value.
    /// </param>
    /// <param name="actions">The <see cref="SyncConflictEventArgs.Actions"/> property value to set.</param>
    /// <param name="copyActions">
    /// <c>true</c> to copy the <paramref name="actions"/> elements to the new value; <c>false</c> to assign a 
    /// reference of the <paramref name="actions"/> parameter to the new value.
    /// </param>
    /// <param name="originalMasterFileIndex">
    /// The value of the <see cref="SyncConflictEventArgs.OriginalChosenMasterFileIndex"/> property to set.
    /// </param>
    /// <param name="suggestedMasterFileIndex">The index of the master file determined by the synchronization algorithm.</param>
    /// <param name="cancel">
    /// <c>true</c> if the <see cref="SyncConflictEventArgs.Cancel"/> property value is true to cancel file synchronization process; 
    /// <c>false</c> if the component may proceed the file synchronization process.
    /// </param>
    public void SetConflictArgs(FileInfoBase[] files, bool copyFiles, SyncConflictReason[] conflictReasons,
      bool copyConflictReasons, SyncAction[] actions, bool copyActions, int originalMasterFileIndex,
      int suggestedMasterFileIndex, bool cancel)
    {
      Files = (FileInfoBase[])Synchronizer.CopyArray(Files, files, copyFiles);
      ConflictReasons = (SyncConflictReason[])Synchronizer.CopyArray(ConflictReasons, conflictReasons, copyConflictReasons);
      Actions = (SyncAction[])Synchronizer.CopyArray(Actions, actions, copyActions);
      // The original index is stored apart from MasterIndex so a handler can compare its choice
      // with the algorithm's suggestion.
      OriginalMasterIndex = originalMasterFileIndex;
      MasterIndex = suggestedMasterFileIndex;
      Cancel = cancel;
    }

    /// <summary>
    /// Sets the values of the <see cref="SyncFolderAnalysisEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="folders">
    /// The array of <see cref="FileInfoBase"/> objects each representing a folder.
    /// </param>
    /// <param name="masterFolderIndex">
    /// The index of a <see cref="FileInfoBase"/> object representing a master folder relative to the folders
    /// contained in the <paramref name="folders"/> parameter.
    /// </param>
    /// <param name="actions">
    /// An array containing the synchronization actions determined by the synchronization algorithm.
    /// </param>
    public void SetFolderOperationAnalysisArgs(FileInfoBase[] folders, int masterFolderIndex, SyncAction[] actions)
    {
      // Both arrays are shared by reference with the caller.
      SetFolderOperationAnalysisArgs(folders, false, masterFolderIndex, actions, false);
    }

    /// <summary>
    /// Sets the values of the <see cref="SyncFolderAnalysisEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="folders">
    /// The array of <see cref="FileInfoBase"/> objects each representing a folder.
    /// </param>
    /// <param name="copyFolders">
    /// <c>true</c> to copy the <paramref name="folders"/> elements to the new value; <c>false</c> to assign a 
    /// reference of the <paramref name="folders"/> parameter to the new value.
    /// </param>
    /// <param name="masterFolderIndex">
    /// The index of a <see cref="FileInfoBase"/> object representing a master folder relative to the folders
    /// contained in the <paramref name="folders"/> parameter.
    /// </param>
    /// <param name="actions">
    /// An array containing the synchronization actions determined by the synchronization algorithm.
    /// </param>
    /// <param name="copyActions">
    /// <c>true</c> to copy the <paramref name="actions"/> elements to the new value; <c>false</c> to assign a 
    /// reference of the <paramref name="actions"/> parameter to the new value.
    /// </param>
    public void SetFolderOperationAnalysisArgs(FileInfoBase[] folders, bool copyFolders, int masterFolderIndex, SyncAction[] actions, bool copyActions)
    {
      Folders = (FileInfoBase[])Synchronizer.CopyArray(Folders, folders, copyFolders);
      MasterIndex = masterFolderIndex;
      Actions = (SyncAction[])Synchronizer.CopyArray(Actions, actions, copyActions);
    }

    /// <summary>
    /// Sets the values of the <see cref="FolderSyncProgressionEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="currentFile">The <see cref="FolderSyncProgressionEventArgs.File"/> property value.</param>
    /// <param name="items">The <see cref="FolderSyncProgressionEventArgs.Items"/> property value.</param>
    /// <param name="options">The synchronization options to use.</param>
    /// <param name="copyOptions">
    /// <c>true</c> to copy the <paramref name="options"/> to the new value; <c>false</c> to assign a 
    /// reference of the <paramref name="options"/> parameter to the new value.
    /// </param>
    /// <param name="masterItemIndex">The <see cref="FolderSyncProgressionEventArgs.MasterIndex"/> property value.</param>
    /// <param name="metaDataItem">The <see cref="FolderSyncProgressionEventArgs.MetaDataItem"/> property value.</param>
    /// <param name="irrelevantItemIndexes">
    /// Array of integers representing the indexes of items in the <paramref name="items"/> parameter 
    /// that should not be operated on by the <see cref="Synchronizer"/> component.
    /// An item in the <paramref name="items"/> parameter that is represented by its index in this collection 
    /// is excluded from the folder synchronization if either its name does not match the criteria provided by the 
    /// <paramref name="filters"/> parameter or its propagation is prohibited by its attributes.
    /// The user may change the default action to synchronize a file.
    /// Another condition for a file to remain in the array of irrelevant file indexes is if the file is 
    /// determined as a file that has no differences in any of the <see cref="SyncMetaData"/> or file object members 
    /// (Name, LastAccessTimeUtc, LastWriteTimeUtc, Length, Attributes, Checksum) as compared to the rest of the files 
    /// and there is no MetaData file available.
    /// Likewise, the user may modify this collection filling it with IndexOf values or clear it.
    /// </param>
    /// <param name="filters">The <see cref="FolderSyncProgressionEventArgs.SearchCondition"/> property value.</param>
    /// <param name="copyFilters">
    /// Ignored; a reference of the <paramref name="filters"/> parameter is always assigned to the new value.
    /// </param>
    /// <param name="cancel">The <see cref="SyncAnalysisEventArgs.Cancel"/> property value.</param>
    /// <param name="abort">The <see cref="FolderSyncProgressionEventArgs.Abort"/> property value.</param>
    public void SetFolderProgressionArgs(FileInfoBase currentFile, ArrayList items, SyncOptions options,
      bool copyOptions, int masterItemIndex, FileInfoBase metaDataItem, ArrayList irrelevantItemIndexes,
      SearchCondition filters, bool copyFilters, bool cancel, bool abort)
    {
      // Some values go onto the progression args directly, while others go onto session fields.
      // Both are what the handler sees.
      var e = FolderSynchronizationProgressionArgs;
      File = currentFile;
      // The ArrayList is always converted to a new FileInfoBase array, so each element must be a
      // FileInfoBase.
      Items = (FileInfoBase[])Synchronizer.CopyArray(Items, items, typeof(FileInfoBase));
      // When copyOptions is true, options must not be null, because Clone is called on it.
      Options = copyOptions ? (SyncOptions)options.Clone() : options;
      MasterIndex = masterItemIndex;
      MetaDataItem = metaDataItem;
      // The irrelevant indexes are copied into a new int array, so each ArrayList element must be
      // a boxed Int32. A handler editing the array does not change the caller's list.
      e.IrrelevantItemIndexes = (int[])Synchronizer.CopyArray(e.IrrelevantItemIndexes, irrelevantItemIndexes, typeof(int));
      // copyFilters is not consulted: the filters reference is always shared.
      e.SearchCondition = filters;
      Cancel = cancel;
      e.Abort = abort;
    }

    /// <summary>
    /// Sets the values of the <see cref="GetSyncFileFromFolderEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="folder">The <see cref="FileInfoBase"/> object that contains information about the folder.</param>
    /// <param name="synchronizationFile">The <see cref="FileInfoBase"/> object that points to the new <see cref="GetSyncFileFromFolderEventArgs.File"/> property value.</param>
    public void SetGetFileFromFolderArgs(FileInfoBase folder, FileInfoBase synchronizationFile)
    {
      // This overload leaves Items and MasterIndex as they were, from whichever call set them
      // last.
      Folder = folder;
      File = synchronizationFile;
    }

    /// <summary>
    /// Sets the values of the <see cref="GetSyncFileFromFolderEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="items">
    /// Array of <see cref="FileInfoBase"/> objects representing the files and folders in the folder whose
    /// contents are being synchronized.</param>
    /// <param name="masterItemIndex">
    /// The index in the <paramref name="items"/> array of the <see cref="FileInfoBase"/> object that represents 
    /// the folder representing the master instance.
    /// </param>
    /// <param name="folder">The <see cref="FileInfoBase"/> object that contains information about the folder.</param>
    /// <param name="synchronizationFile">The <see cref="FileInfoBase"/> object that points to the new <see cref="GetSyncFileFromFolderEventArgs.File"/> property value.</param>
    public void SetGetFileFromFolderArgs(FileInfoBase[] items, int masterItemIndex, FileInfoBase folder, FileInfoBase synchronizationFile)
    {
      // items is shared by reference with the caller.
      SetGetFileFromFolderArgs(items, false, masterItemIndex, folder, synchronizationFile);
    }

    /// <summary>
    /// Sets the values of the <see cref="GetSyncFileFromFolderEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="items">
    /// Array of <see cref="FileInfoBase"/> objects representing the files and folders in the folder whose
    /// contents are being synchronized.</param>
    /// <param name="copyItems">
    /// <c>true</c> to copy the <paramref name="items"/> elements to the new value; <c>false</c> to assign a 
    /// reference of the <paramref name="items"/> parameter to the new value.
    /// </param>
    /// <param name="masterItemIndex">
    /// The index in the <paramref name="items"/> array of the <see cref="FileInfoBase"/> object that represents 
    /// the folder representing the master instance.
    /// </param>
    /// <param name="folder">The <see cref="FileInfoBase"/> object that contains information about the folder.</param>
    /// <param name="synchronizationFile">The <see cref="FileInfoBase"/> object that points to the new <see cref="GetSyncFileFromFolderEventArgs.File"/> property value.</param>
    public void SetGetFileFromFolderArgs(FileInfoBase[] items, bool copyItems, int masterItemIndex, FileInfoBase folder, FileInfoBase synchronizationFile)
    {
      Items = (FileInfoBase[])Synchronizer.CopyArray(Items, items, copyItems);
      MasterIndex = masterItemIndex;
      Folder = folder;
      File = synchronizationFile;
    }

    /// <summary>
    /// Sets the values of the <see cref="LoadingSyncMetaDataEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="metaDataItem">
    /// The <see cref="FileInfoBase"/> object representing the file or folder of synchronization.
    /// </param>
    /// <param name="metaDataFile">
    /// The <see cref="FileInfoBase"/> object containing information about the synchronization meta-data file.
    /// </param>
    /// <param name="metaDataXmlReader">The <see cref="XmlReader"/> object that allows reading the XML document representing the synchronization meta-data.</param>
    /// <param name="metaDataXmlWriter">The <see cref="XmlWriter"/> object that allows writing the XML document representing the synchronization meta-data.</param>
    /// <param name="synchronizationName">The name of the current synchronization.</param>
    /// <param name="lastSynchronizationDate">The date and time of the last synchronization performed, or <see cref="DateTime.MaxValue"/> if there was no previous synchronization.</param>
    /// <param name="componentAccessesMetaDataFileData">
    /// <c>True</c> if synchronization meta-data is read or written by the component assuming access to 
    /// <paramref name="metaDataFile"/>. <c>False</c> if the client application is responsible for providing 
    /// <paramref name="metaDataXmlReader"/> or <paramref name="metaDataXmlWriter"/>.
    /// </param>
    public void SetMetaDataLoadArgs(FileInfoBase metaDataItem, FileInfoBase metaDataFile,
      XmlReader metaDataXmlReader, XmlWriter metaDataXmlWriter, string synchronizationName,
      DateTime lastSynchronizationDate, bool componentAccessesMetaDataFileData)
    {
      // Load and save both write the same session fields. Saving after loading therefore
      // overwrites what the load handlers saw, and the two sets of args expose one shared state.
      MetaDataItem = metaDataItem;
      MetaDataFile = metaDataFile;
      MetaDataReader = metaDataXmlReader;
      MetaDataWriter = metaDataXmlWriter;
      // Name is assigned as given, so a null argument replaces the constructor's empty-string
      // default.
      Name = synchronizationName;
      LastSynchronizationDate = lastSynchronizationDate;
      ComponentAccessesMetaDataFileData = componentAccessesMetaDataFileData;
    }

    /// <summary>
    /// Sets the values of the <see cref="SyncMetaDataEventArgs"/> object that was associated with this 
    /// <see cref="SyncEventsSession"/> using the specified parameters.
    /// </summary>
    /// <param name="metaDataItem">
    /// The <see cref="FileInfoBase"/> object representing the file or folder of synchronization.
    /// </param>
    /// <param name="metaDataFile">
    /// The <see cref="FileInfoBase"/> object containing information about the synchronization meta-data file.
    /// </param>
    /// <param name="metaDataXmlReader">The <see cref="XmlReader"/> object that allows reading the XML document representing the synchronization meta-data.</param>
    /// <param name="metaDataXmlWriter">The <see cref="XmlWriter"/> object that allows writing the XML document representing the synchronization meta-data.</param>
    /// <param name="synchronizationName">The name of the current synchronization.</param>
    /// <param name="lastSynchronizationDate">The date and time of the last synchronization performed, or <see cref="DateTime.MaxValue"/> if there was no previous synchronization.</param>
    /// <param name="componentAccessesMetaDataFileData">
    /// <c>True</c> if synchronization meta-data is read or written by the component assuming access to 
    /// <paramref name="metaDataFile"/>. <c>False</c> if the client application is responsible for providing 
    /// <paramref name="metaDataXmlReader"/> or <paramref name="metaDataXmlWriter"/>.
    /// </param>
    public void SetMetaDataSaveArgs(FileInfoBase metaDataItem, FileInfoBase metaDataFile,
      XmlReader metaDataXmlReader, XmlWriter metaDataXmlWriter, string synchronizationName,
      DateTime lastSynchronizationDate, bool componentAccessesMetaDataFileData)
    {
      // The body is identical to SetMetaDataLoadArgs, because both args objects read the same
      // session fields.
      MetaDataItem = metaDataItem;
      MetaDataFile = metaDataFile;
      MetaDataReader = metaDataXmlReader;
      MetaDataWriter = metaDataXmlWriter;
      Name = synchronizationName;
      LastSynchronizationDate = lastSynchronizationDate;
      ComponentAccessesMetaDataFileData = componentAccessesMetaDataFileData;
    }
  }
}
