/*
 * Carries progress for one step of a copy between file systems, reading its values largely from
 * the current ProgressFileItem and its owner's FileSystemTransferStatistics. Constructing it has
 * effects: it updates the item's state, byte counts, percentage and the shared byte total.
 * RaiseProgress passes the same instance first to the source system's OnProgress and then to the
 * destination's, recording in mLastFileSystem which one is being notified; State uses that to
 * report copy states as download or upload states. Handlers can redirect the copy through the path
 * setters, set Skip, or supply a ComparisonResult.
 */
using System;

namespace ComponentPro.IO
{
   /// <summary>
   /// Provides data files copy events.
   /// </summary>
   public class FileSystemProgressEventArgs : AsyncEventArgs
   {
		/// <summary>
		/// Set by RaiseProgress to the file system currently receiving the event. State and
		/// TransferredSingleItem both read it.
		/// </summary>
		internal FileSystem mLastFileSystem;
      private long mLastBytesTransferred;
      private ProgressFileItem mCurrentFileItem;
      private bool mSkip;
		/// <summary>
		/// Becomes true only once a handler assigns ComparisonResult, so an explicit value can be
		/// told apart from the enum default.
		/// </summary>
		internal bool mCompareResultSpecified;
      private FileComparisonResult mCompareResult;
      private FileSystem mDestinationFileSystem;
      private bool mSourcePathChanged;
      private bool mDestinationPathChanged;

      /// <summary>
      /// currentProgressFile is dereferenced, so it must not be null. Only the Copying state adds
      /// bytesSinceLastEvent to the running total, so each chunk must be reported exactly once.
      /// bytesTransferred replaces the item's per-file count, and the percentage is recomputed from
      /// it.
      /// </summary>
      public FileSystemProgressEventArgs(AsyncOperation context, TransferState state,
         long bytesTransferred, long bytesSinceLastEvent, ProgressFileItem currentProgressFile)
         : base(context)
      {
            mCurrentFileItem = currentProgressFile;
            currentProgressFile.State = state;
            if (state == TransferState.Copying)
                currentProgressFile.TransferStatistics.TotalBytesTransferred += bytesSinceLastEvent;

            currentProgressFile.mBytesTransferred = bytesTransferred;
            mLastBytesTransferred = bytesSinceLastEvent;
            currentProgressFile.UpdatePercentage();
      }

		/// <summary>
		/// The destination system is stored explicitly for the case where the item does not yet
		/// hold a DestinationFileInfo.
		/// </summary>
		internal FileSystemProgressEventArgs(AsyncOperation asyncOp, TransferState state, ProgressFileItem item, FileSystem destinationFileSystem) : this(asyncOp, state, 0, 0, item)
		{
			mDestinationFileSystem = destinationFileSystem;
		}

		internal FileSystemProgressEventArgs(AsyncOperation asyncOp, TransferState state, ProgressFileItem item) : this(asyncOp, state, 0, 0, item)
		{
		}

		/// <summary>
		/// With no file item available, a placeholder item is built whose owner list wraps the
		/// given statistics, so TransferStatistics and the totals still work.
		/// </summary>
		internal FileSystemProgressEventArgs(AsyncOperation asyncOp, TransferState state, FileSystemTransferStatistics statistics) : base(asyncOp)
		{
			mCurrentFileItem = new ProgressFileItem();
			mCurrentFileItem.Owner = new ProgressFileList(statistics);
			mCurrentFileItem.State = state;
		}

		public FileComparisonResult ComparisonResult
      {
         get { return mCompareResult; }
         set
         {
            mCompareResultSpecified = true;
            mCompareResult = value;
         }
      }

      public System.TimeSpan RemainingTime
      {
         get { return mCurrentFileItem.RemainingTime; }
      }

      public System.TimeSpan TotalRemainingTime
      {
			// Uses the overall byte totals together with the current file's BytesPerSecond as the
			// rate.
			get { return ProgressFileItem.CalculateRemainingTime(TransferStatistics.TotalBytes, TransferStatistics.TotalBytesTransferred, BytesPerSecond); }
      }

      public long BytesPerSecond
      {
         get { return mCurrentFileItem.BytesPerSecond; }
      }

      public float Percentage
      {
         get { return mCurrentFileItem.Percentage; }
      }

      public long LastBytesTransferred
      {
         get { return mLastBytesTransferred; }
      }


      public long BytesTransferred
      {
         get { return mCurrentFileItem.BytesTransferred; }
      }

      public TransferState State
      {
         get
         {
            // With mLastFileSystem set, the source system's handler sees StartCopyingFile as
            // StartDownloadingFile and Copying as Downloading, while other systems see
            // StartUploadingFile and Uploading. Unmapped states, or an unset mLastFileSystem,
            // return the item's state unchanged.
            TransferState state = mCurrentFileItem.State;
            if (mLastFileSystem != null)
            {
               if (mLastFileSystem == SourceFileSystem)
               {
                  switch (state)
                  {
                     case TransferState.StartCopyingFile:
                        return TransferState.StartDownloadingFile;
                     case TransferState.Copying:
                        return TransferState.Downloading;
                     case TransferState.FileCopied:
                        return TransferState.FileDownloaded;
                     case TransferState.FileCopyFailed:
                        return TransferState.FileDownloadFailed;
                  }
               }
               else
               {
                  switch (state)
                  {
                     case TransferState.StartCopyingFile:
                        return TransferState.StartUploadingFile;
                     case TransferState.Copying:
                        return TransferState.Uploading;
                     case TransferState.FileCopied:
                        return TransferState.FileUploaded;
                     case TransferState.FileCopyFailed:
                        return TransferState.FileUploadFailed;
                  }
               }
            }

            return state;
         }
      }

      public FileSystem SourceFileSystem
      {
         get
         {
            if (mCurrentFileItem.SourceFileInfo == null)
               return null;
            return mCurrentFileItem.SourceFileInfo.FileSystem;
         }
      }

      public FileSystem DestinationFileSystem
      {
         get
         {
            // An explicitly supplied destination takes precedence over the system of the item's
            // DestinationFileInfo.
            if (mDestinationFileSystem != null)
               return mDestinationFileSystem;

            if (mCurrentFileItem.DestinationFileInfo == null)
               return null;

            return mCurrentFileItem.DestinationFileInfo.FileSystem;
         }
      }

      public string DestinationPath
      {
         get
         {
            if (mCurrentFileItem.DestinationFileInfo == null)
               return null;
            return mCurrentFileItem.DestinationFileInfo.FullName;
         }
         set
         {
            // Null or empty throws, and with no destination info it throws
            // InvalidOperationException. Assigning the current value is ignored, so
            // DestinationPathChanged becomes true only on a real change.
            if (string.IsNullOrEmpty(value))
               throw new ArgumentNullException("value");
            
            if (mCurrentFileItem.DestinationFileInfo == null)
               throw new System.InvalidOperationException("DestinationPath is not available in this state.");

            if (mCurrentFileItem.DestinationFileInfo.FullName != value)
            {
               mCurrentFileItem.DestinationFileInfo.UpdateFullName(value);
               mDestinationPathChanged = true;
            }
         }
      }

      public FileInfoBase DestinationFileInfo
      {
         get { return mCurrentFileItem.DestinationFileInfo; }
      }

      public string SourcePath
      {
         get
         {
            if (mCurrentFileItem.SourceFileInfo == null)
               return null;
            return mCurrentFileItem.SourceFileInfo.FullName;
         }
         set
         {
            // Follows the same rules as DestinationPath: empty values and a missing source info
            // throw, and only a real change sets SourcePathChanged.
            if (string.IsNullOrEmpty(value))
               throw new ArgumentNullException("value");

            if (mCurrentFileItem.SourceFileInfo == null)
               throw new System.InvalidOperationException("SourcePath is not available in this state.");

            if (mCurrentFileItem.SourceFileInfo.FullName != value)
            {
               mCurrentFileItem.SourceFileInfo.UpdateFullName(value);
               mSourcePathChanged = true;
            }
         }
      }

      public FileInfoBase SourceFileInfo
      {
         get { return mCurrentFileItem.SourceFileInfo; }
      }

		public bool SourcePathChanged
		{
			get { return mSourcePathChanged; }
		}

		public bool DestinationPathChanged
		{
			get { return mDestinationPathChanged; }
		}

		public FileInfoBase LocalFileInfo
		{
			get
			{
				// The source counts as local only when its file system has both
				// DiskFileSystemCompatible and SameSystemFileCopy, as DiskFileSystem does;
				// otherwise the destination is taken as local.
				if (SourceFileSystem != null &&
					(SourceFileSystem.FileSystemFeatures & FileSystemFeatures.DiskFileSystemCompatible) == FileSystemFeatures.DiskFileSystemCompatible &&
					(SourceFileSystem.FileSystemFeatures & FileSystemFeatures.SameSystemFileCopy) == FileSystemFeatures.SameSystemFileCopy)
					return SourceFileInfo;
				else
					return DestinationFileInfo;
		   }
		}

		public FileInfoBase RemoteFileInfo
		{
			get
			{
				// Whichever side LocalFileInfo did not pick, decided by a reference comparison.
				if (LocalFileInfo == SourceFileInfo)
					return DestinationFileInfo;
				else
					return SourceFileInfo;
			}
		}

		public string LocalPath
		{
			get
			{
				// LocalPath and RemotePath route to SourcePath or DestinationPath by the same
				// reference test, so setting them also raises the matching changed flag.
				if (LocalFileInfo == SourceFileInfo)
					return SourcePath;
				else
					return DestinationPath;
			}
			set
			{
				if (LocalFileInfo == SourceFileInfo)
					SourcePath = value;
				else
					DestinationPath = value;
			}
		}

		public string RemotePath
		{
			get
			{
				if (LocalFileInfo == SourceFileInfo)
					return DestinationPath;
				else
					return SourcePath;
			}
			set
			{
				if (LocalFileInfo == SourceFileInfo)
					DestinationPath = value;
				else
					SourcePath = value;
			}
		}

      public long SourceOffset
      {
         get { return mCurrentFileItem.SourceOffset; }
      }

      public long DestinationOffset
      {
         get { return mCurrentFileItem.DestinationOffset; }
      }

      /// <summary>
      /// A handler sets this to ask that the current item be skipped.
      /// </summary>
      public bool Skip
      {
         get { return mSkip; }
         set { mSkip = value; }
      }

      public long Length
      {
         get { return mCurrentFileItem.Length; }
      }
   
		public FileSystemTransferStatistics TransferStatistics
      {
			// The statistics belong to the owning list and are shared by its items, so the totals
			// below describe the whole transfer and not the current file.
			get { return mCurrentFileItem.Owner.mTransferStatistics; }
      }

      public ProgressFileItem CurrentProgressFileItem
      {
         get { return mCurrentFileItem; }
      }

      public long TotalSize
      {
         get { return TransferStatistics.TotalBytes; }
      }

      public long TotalBytesTransferred
      {
         get { return TransferStatistics.TotalBytesTransferred; }
      }

      public int TotalFiles
      {
         get { return TransferStatistics.TotalFiles; }
      }

      public int FilesTransferred
      {
         get { return TransferStatistics.FilesProcessed; }
      }

      public int FilesSkipped
      {
         get { return TransferStatistics.FilesSkipped; }
      }

      public int TotalDirectories
      {
         get { return TransferStatistics.TotalDirectories; }
      }

      public int DirectoriesTransferred
      {
         get { return TransferStatistics.DirectoriesProcessed; }
      }

      public int DirectoriesSkipped
      {
         get { return TransferStatistics.DirectoriesSkipped; }
      }
    
      public long TotalBytesSkipped
      {
         get { return TransferStatistics.TotalBytesSkipped; }
      }

      public float TotalPercentage
      {
         get { return TransferStatistics.TotalPercentage; }
      }

      /// <summary>
      /// Public entry point that notifies the systems found on the event's own source and
      /// destination infos.
      /// </summary>
      public static void RaiseEvent(FileSystemProgressEventArgs e)
      {
			RaiseProgress(e, e.SourceFileSystem, e.DestinationFileSystem);
      }

		internal static void RaiseProgress(FileSystemProgressEventArgs e, FileSystem sourceFileSystem, FileSystem destinationFileSystem)
		{
         if (sourceFileSystem != null)
         {
				e.mLastFileSystem = sourceFileSystem;
				sourceFileSystem.OnProgress(e);
         }
         // When the destination is the same system as the source, it is skipped, so a same-system
         // copy notifies that system only once.
         if (destinationFileSystem != null && destinationFileSystem != sourceFileSystem)
         {
				e.mLastFileSystem = destinationFileSystem;
				destinationFileSystem.OnProgress(e);
			}
         
			// Statistics are updated once, after the handlers, using mLastFileSystem as left by
			// the last notification. If neither system was notified, it keeps its earlier value.
			e.TransferStatistics.TransferredSingleItem(e.mLastFileSystem, e);
		}
	}
}
