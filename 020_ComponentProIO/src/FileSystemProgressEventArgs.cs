using System;
using System.ComponentModel;

namespace ComponentPro.IO
{
	/// <summary>
	/// Contains information about the progress of a file transfer operation. This class
	/// can be used for other forms transfers, such as reading and writing from/to streams.
	/// </summary>
	[Serializable]
	public class FileSystemProgressEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Set by RaiseEvent just before each file system's OnProgress call, so State can report a
		/// download or an upload depending on which side is handling the event. After RaiseEvent it
		/// still holds the last file system notified.
		/// </summary>
		internal FileSystem currentFileSystem;
		private long lastBytesTransferred;
		private ProgressFileItem currentProgressFile;
		private bool skip;
		/// <summary>
		/// Set whenever ComparisonResult is assigned, even to the same value, so the caller can
		/// tell a handler's explicit choice from the default.
		/// </summary>
		internal bool comparisonResultChanged;
		private FileComparisonResult comparisonResult;
        private FileSystem destinationFileSystem;
        /// <summary>
        /// Mutates the shared ProgressFileItem: it stores the state and the absolute byte count,
        /// and adds bytesSinceLastEvent to the running statistics total. The delta is added only in
        /// the data states (Copying, UploadingData, DownloadingData), so a Start or Copied event carrying a count never adds to the total.
        /// For example, events of 4096 and then 8192 bytes raise TotalBytesTransferred by 12288.
        /// </summary>
        public FileSystemProgressEventArgs(AsyncOperation context, TransferState state,
			long bytesTransferred, long bytesSinceLastEvent, ProgressFileItem currentProgressFile) : base(context)
		{
			this.currentProgressFile = currentProgressFile;
			// Assigned before the Copying check so the item's state matches the event even when no
			// bytes are counted.
			currentProgressFile.State = state;
			if (state == TransferState.Copying || state == TransferState.UploadingData || state == TransferState.DownloadingData)
				currentProgressFile.TransferStatistics.TotalBytesTransferred += bytesSinceLastEvent;
			currentProgressFile.BytesTransferred = bytesTransferred;
			this.lastBytesTransferred = bytesSinceLastEvent;
			// Called last so the timing sample sees the byte count just stored, which
			// RemainingTime and BytesPerSecond read.
			currentProgressFile.ComputeBytesPerSecond();
		}

        #region Internal constructors

        /// <summary>
        /// Bypasses the byte-counting path with zero counts. The explicit destination file system
        /// then takes priority over the item's DestinationFileInfo in DestinationFileSystem.
        /// </summary>
        internal FileSystemProgressEventArgs(AsyncOperation context, TransferState state,
            ProgressFileItem currentProgressFile, FileSystem destinationFileSystem) :
            this(context, state, 0, 0, currentProgressFile)
        {
            this.destinationFileSystem = destinationFileSystem;
        }

        internal FileSystemProgressEventArgs(AsyncOperation context, TransferState state,
            ProgressFileItem currentProgressFile) :
            this(context, state, 0, 0, currentProgressFile)
        {
        }

		/// <summary>
		/// Used when no per-file item exists. It builds a placeholder item whose owner list wraps
		/// the shared statistics, so TransferStatistics and the totals stay readable. The
		/// placeholder has no source or destination info, so the path properties return null and
		/// their setters throw.
		/// </summary>
		internal FileSystemProgressEventArgs(AsyncOperation context, TransferState state,
			FileSystemTransferStatistics statistics) : base(context)
		{
			currentProgressFile = new ProgressFileItem();
			// Without an owner, TransferStatistics would throw a NullReferenceException, because
			// it reads Owner.Statistics.
			currentProgressFile.Owner = new ProgressFileList(statistics);
			currentProgressFile.State = state;
        }
        #endregion

		/// <summary>
		/// Gets or sets the comparison result. This property is valid only for Comparing state. 
		/// </summary>
		public FileComparisonResult ComparisonResult
		{
			get { return comparisonResult; }
			set
			{
				// The flag is set before the value, and it is never cleared by this class.
				comparisonResultChanged = true;
				comparisonResult = value;
			}
		}

		/// <summary>
		/// Gets the remaining time for the file currently being transferred. This property is
		/// valid only for Copying state. 
		/// </summary>
		/// <seealso cref="TotalRemainingTime"/>
		public TimeSpan RemainingTime => currentProgressFile.RemainingTime;

		/// <summary>
		/// Gets the total remaining time for all files of the entire transfer. This
		/// property is valid only for Copying state.
		/// </summary>
		/// <seealso cref="RemainingTime"/>
		public TimeSpan TotalRemainingTime => ProgressFileItem.CalculateRemaining(
            TransferStatistics.TotalBytes, TransferStatistics.TotalBytesTransferred, BytesPerSecond);

        /// <summary>
		///  Gets the number of bytes transferred per second for the file currently
		///  being transferred. This property is valid only for Copying state. 
		///  </summary>
		public long BytesPerSecond => currentProgressFile.BytesPerSecond;

        /// <summary>
		/// Gets the percentage of bytes transferred for this 
		/// file. This property is valid only for Copying state. 
		/// </summary>
		/// <seealso cref="ProgressFileItem.BytesTransferred"/>
		public float Percentage => currentProgressFile.Percentage;

        /// <summary>
		/// Gets the number of bytes transferred since last progress event was fired. This 
		/// property is valid only for Copying state. 
		/// </summary>
		public long LastBytesTransferred => lastBytesTransferred;

        /// <summary>
		/// Gets number of bytes transferred so far from this file. This property is valid
		/// only for Copying state. 
		/// </summary>
		/// <seealso cref="ProgressFileItem.TransferStatistics"/>
		public long BytesTransferred => currentProgressFile.BytesTransferred;

        /// <summary>
		/// Gets the state class the event occurred for. 
		/// </summary>
		public TransferState State
		{
			// Copy states are renamed by direction. When the file system being notified is the
			// source, bytes are leaving it, so this reports a download; any other file system is
			// reported as an upload. Non-copy states, and events raised with no current file
			// system, come back unchanged.
			get
			{
				TransferState state = currentProgressFile.State;
				if (currentFileSystem != null)
				{
					// Compared by reference. When source and destination are the same instance,
					// RaiseEvent notifies it only once, and it always sees the download names.
					if (currentFileSystem == SourceFileSystem)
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

		/// <summary>
		/// Gets the source file system for the event.
		/// </summary>
		public FileSystem SourceFileSystem
        {
            get
            {
                if (currentProgressFile.SourceFileInfo == null)
                    return null;
                return currentProgressFile.SourceFileInfo.FileSystem;
            }
        }

        /// <summary>
		/// Gets the destination file system for the event.
		/// </summary>
		public FileSystem DestinationFileSystem
        {
            get
            {
                // An explicit destination passed to the internal constructor takes priority over
                // the destination file info of the item.
                if (destinationFileSystem != null)
                    return destinationFileSystem;
                if (currentProgressFile.DestinationFileInfo == null)
                    return null;
                return currentProgressFile.DestinationFileInfo.FileSystem;
            }
        }

        /// <summary>
		/// Gets or sets the path to the destination file over which the transfer process 
		/// will occur. Use this propery to redirect the target file. You can call 
		/// <see cref="FileSystem.GetPathInfo"/> on the new path to obtain its <see cref="ProgressFileItem"/> 
		/// and use it later instead of the current one. You can cancel the operation by 
		/// calling <see cref="AsyncEventArgs.Cancel"/> or skip the file being transferred 
		/// by setting the <see cref="Skip"/> property to true. The property is only valid 
		/// when State is Start for a file copying operation. 
		///  </summary>
		public string DestinationPath
        {
            get
            {
                if (currentProgressFile.DestinationFileInfo == null)
                    return null;
                return currentProgressFile.DestinationFileInfo.FullName;
            }
            // A null or empty value throws ArgumentNullException. Setting the path it already has
            // is a no-op and leaves DestinationPathChanged false. The change renames the shared
            // FileInfoBase object in place, so anyone else holding that object sees the new path
            // too.
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value");
                if (currentProgressFile.DestinationFileInfo == null)
                    throw new InvalidOperationException("DestinationPath is not available in this state.");
                if (currentProgressFile.DestinationFileInfo.FullName != value)
                {
                    currentProgressFile.DestinationFileInfo.UpdateFullName(value);
                    // This flag is never reset, so a change back to the original path still reads
                    // as changed.
                    destinationPathChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets the destination path information for the current file.
        /// </summary>
        public FileInfoBase DestinationFileInfo
        {
            get
            {
                return currentProgressFile.DestinationFileInfo;
            }
        }

        /// <summary>
		/// Gets or sets the path to the source file on which the transfer process 
		/// operates. Use this propery to redirect the source file. You can call 
		/// <see cref="FileSystem.GetPathInfo"/> on the new path to obtain its <see cref="ProgressFileItem"/> 
		/// and use it later instead of the current one. You can cancel the operation by 
		/// calling <see cref="AsyncEventArgs.Cancel"/> or skip the file being transferred 
		/// by setting the <see cref="Skip"/> property to true. The property is only valid 
		/// when State is Start for a file copying operation. 
		///  </summary>
        public string SourcePath
        {
            get
            {
                if (currentProgressFile.SourceFileInfo == null)
                    return null;
                return currentProgressFile.SourceFileInfo.FullName;
            }
            // Follows the same rules as the DestinationPath setter. The existing SourceFileInfo
            // object is updated in place rather than replaced.
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("value");
                if (currentProgressFile.SourceFileInfo == null)
                    throw new InvalidOperationException("SourcePath is not available in this state.");
                if (currentProgressFile.SourceFileInfo.FullName != value)
                {
                    currentProgressFile.SourceFileInfo.UpdateFullName(value);
                    sourcePathChanged = true;
                }
            }
        }

        /// <summary>
        /// Gets the source path information for the current file.
        /// </summary>
        public FileInfoBase SourceFileInfo
        {
            get
            {
                return currentProgressFile.SourceFileInfo;
            }
        }

        private bool sourcePathChanged;
        private bool destinationPathChanged;

        /// <summary>
        /// Gets a boolean value indicating whether the SourcePath was changed.
        /// </summary>
        public bool SourcePathChanged => sourcePathChanged;

        /// <summary>
        /// Gets a boolean value indicating whether the DestinationPath was changed.
        /// </summary>
        public bool DestinationPathChanged => destinationPathChanged;

        /// <summary>
        /// Gets the file information of the local file being copied or moved from/to, if any.
        /// A local file can be on the same machine or on the same external disk drive.
        /// </summary>
        public FileInfoBase LocalFileInfo
        {
            get
            {
                // The source counts as local only when its file system has both the
                // DiskFileSystemCompatible and SameSystemFileCopy features; one of them alone is
                // not enough. In every other case the destination is treated as local, even when
                // the source is null.
                if (SourceFileSystem != null
                    && (SourceFileSystem.FileSystemFeatures & (FileSystemFeatures.DiskFileSystemCompatible | FileSystemFeatures.SameSystemFileCopy)) ==
                    (FileSystemFeatures.DiskFileSystemCompatible | FileSystemFeatures.SameSystemFileCopy))
                    return SourceFileInfo;
                return DestinationFileInfo;
            }
        }

        /// <summary>
        /// Gets the file information of the remote file being copied or moved from/to, if any.
        /// A remote file can be on any machine on the network or any external meida.
        /// </summary>
        public FileInfoBase RemoteFileInfo
        {
            get
            {
                // Compared by reference. If source and destination are the same object, the remote
                // side is the destination.
                if (LocalFileInfo == SourceFileInfo)
                    return DestinationFileInfo;
                return SourceFileInfo;
            }
        }

        /// <summary>
        /// Gets or sets the full path of the local file being copied or moved of/to, if any.
        /// A local file can be on the same machine or on the same external disk drive.
        /// </summary>
        public string LocalPath
        {
            get
            {
                if (LocalFileInfo == SourceFileInfo)
                    return SourcePath;
                return DestinationPath;
            }
            set
            {
                // The write goes through SourcePath or DestinationPath, so their null and state
                // checks and their changed flags apply here too.
                if (LocalFileInfo == SourceFileInfo)
                    SourcePath = value;
                else
                    DestinationPath = value;
            }
        }

        /// <summary>
        /// Gets or sets the full path of the remote file being copied or moved of/to, if any.
        /// A remote file can be on any machine on the network or any external meida.
        /// </summary>
        public string RemotePath
        {
            get
            {
                if (LocalFileInfo == SourceFileInfo)
                    return DestinationPath;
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

        /// <summary>
		/// Gets source offset, in bytes in case according copy options are specified. 
		/// For details on copy offset see copy operation methods. 
		/// </summary>
		public long SourceOffset => currentProgressFile.SourceOffset;

        /// <summary>
		/// Gets destination offset, in bytes in case according copy options are specified. 
		/// For details on copy offset see copy operation methods. 
		/// </summary>
		public long DestinationOffset => currentProgressFile.DestinationOffset;

        /// <summary>
		/// Gets or sets a value indicating whether the current file or directory should be skipped from
		/// transfer. This property is valid only for non-file copying operations 
		/// executed using copy methods in the file system when the state is start. Setting this property
		/// to true will cause the current file or directory to be skipped. To skip non-copying
		/// operations, use the Cancel property. To skip copying a file, use the SkipFile method
		/// on the TransferStatistics class instead.
		/// </summary>
		public bool Skip
        {
            get { return skip; }
            set { skip = value; }
        }

        /// <summary>
		/// Gets the current length of the file being transferred. 
		/// </summary>
		public long Length => currentProgressFile.Length;

        /// <summary>
		/// Gets a reference to the transfer statics class to get total 
		/// transferrd bytes, total bytes, remaining time, total remaining time. 
		/// </summary>
		public FileSystemTransferStatistics TransferStatistics => currentProgressFile.Owner._Statistics;

        /// <summary>
		/// Returns the current file progress information. 
		/// </summary>
		public ProgressFileItem CurrentProgressFileItem => currentProgressFile;

        /// <summary>
		/// Gets total size in bytes of the entire transfer. 
		/// </summary>
		public long TotalSize => TransferStatistics.TotalBytes;

        /// <summary>
		/// Gets total bytes transferred so far. 
		/// </summary>
		/// <seealso cref="BytesTransferred"/>
		public long TotalBytesTransferred => TransferStatistics.TotalBytesTransferred;

        /// <summary>
		/// Gets the total number of files in the entire transfer. 
		/// </summary>
		public int TotalFiles => TransferStatistics.TotalFiles;

        /// <summary>
		/// Gets number of files transferred so far. 
		/// </summary>
		public int FilesTransferred => TransferStatistics.FilesProcessed;

        /// <summary>
		/// Gets number of files skipped so far. 
		/// </summary>
		public int FilesSkipped => TransferStatistics.FilesSkipped;

        /// <summary>
		/// Gets total number of directories in the entire transfer. 
		/// </summary>
		public int TotalDirectories => TransferStatistics.TotalDirectories;

        /// <summary>
		/// Gets number of directories transferred so far. 
		/// </summary>
		public int DirectoriesTransferred => TransferStatistics.DirectoriesProcessed;

        /// <summary>
		/// Gets number of directories skipped so far. 
		/// </summary>
		public int DirectoriesSkipped => TransferStatistics.DirectoriesSkipped;

        /// <summary>
		/// Gets total bytes skipped so far. 
		/// </summary>
		public long TotalBytesSkipped => TransferStatistics.TotalBytesSkipped;

        /// <summary>
		/// Gets the percent of transferred bytes in the entire transfer. 
		/// </summary>
		public float TotalPercentage => TransferStatistics.TotalPercentage;

        /// <summary>
        /// Raises the progress event on the source and destination file systems of the specified event data.
        /// </summary>
        /// <param name="e">The event data.</param>
        public static void RaiseEvent(FileSystemProgressEventArgs e)
        {
            // Uses the file systems found on the event itself; the internal overload lets callers
            // name them explicitly.
            RaiseEvent(e, e.SourceFileSystem, e.DestinationFileSystem);
        }

        /// <summary>
        /// Order matters here. The source is notified first, then the destination, and then the
        /// statistics object with whichever file system was notified last. When both sides are the
        /// same instance, that file system is notified only once.
        /// </summary>
        internal static void RaiseEvent(FileSystemProgressEventArgs e, FileSystem sourceFileSystem, FileSystem destinationFileSystem)
        {
            if (sourceFileSystem != null)
            {
                e.currentFileSystem = sourceFileSystem;
                sourceFileSystem.OnProgress(e);
            }
            if (destinationFileSystem != null && destinationFileSystem != sourceFileSystem)
            {
                e.currentFileSystem = destinationFileSystem;
                destinationFileSystem.OnProgress(e);
            }
            // When neither file system is given, currentFileSystem keeps its earlier value, which
            // may be null. The statistics are still notified.
            e.TransferStatistics.RaiseEvent(e.currentFileSystem, e);
        }
    }
}
