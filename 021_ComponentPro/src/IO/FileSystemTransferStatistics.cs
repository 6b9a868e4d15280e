/*
 * Keeps the counters, timing and queued item list for a multi-file transfer, copy or compare, and
 * builds that list by walking source paths. DoAddMultipleFilesRequest, AddChildItemsRequest and
 * DoAddFileTransfer are the entry points. They feed DoAddFileRequest, which resolves symlinks,
 * fills in destination info and inserts a ProgressFileItem into FileList.
 * UpdateDirectoryMemberItems lists a directory and recurses through AddChildFileRequest and
 * AddChildDirectoryRequest. Worker threads update the counters with Interlocked through the
 * Increase_, Decrease_ and AbandonItem methods, and the public getters forward to
 * m_RootTransfering when it is set. Options and GlobalTransferInfo are dereferenced without null
 * checks while queuing, so both must be assigned first.
 */
#pragma warning disable 0436
#pragma warning disable 0114
namespace ComponentPro.IO {
  using System.Threading;
  using System;
	using System.IO;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Runtime.CompilerServices;
	using System.Collections;
  

	
  // Statistics data for file transfer operations.
  public sealed partial class FileSystemTransferStatistics {
    /// <summary>
    /// Creates the file list owned by this instance. The start time is stamped only when
    /// startRecording is true; otherwise Started stays DateTime.MinValue until it is assigned.
    /// </summary>
    internal FileSystemTransferStatistics(bool startRecording) {
      m_FileList = new ProgressFileList(this);
      if(startRecording) {
        m_StartTime = DateTime.Now;
      }
    }
    
    /// <summary>
    /// With exactly one input, that same instance is returned after it is given a file list if it
    /// had none. Otherwise a new aggregate sums every counter, appends each input's file list in
    /// input order, takes the earliest start and the latest end, and uses the Bytes basis if any
    /// input uses it. Example: inputs running 10:00–10:15 and 10:05–10:20 give 10:00–10:20. With an
    /// empty input list the result keeps Started at MaxValue and Ended at MinValue.
    /// </summary>
    internal static FileSystemTransferStatistics Combine(IList<FileSystemTransferStatistics> stats) {
      if(stats.Count == 1) {
        if(stats[0].FileList == null) {
          (stats[0]).FileList = new ProgressFileList(stats[0]);
        }
        return stats[0];
      }
      // The public constructor stamps the current time as the start, but the merged minimum
      // overwrites it below.
      FileSystemTransferStatistics m_Statistics = new FileSystemTransferStatistics();
      DateTime minStart = DateTime.MaxValue, maxEnd = DateTime.MinValue;
      TransferTimeBasisType basis = TransferTimeBasisType.Items;
      for(int i = 0; i < stats.Count; ++i) {
        FileSystemTransferStatistics curStat = stats[i];
        
        if(curStat.Started < minStart) {
          minStart = curStat.Started;
        }
        if(curStat.Ended > maxEnd) {
          maxEnd = curStat.Ended;
        }
        
        // Values are read through the public properties, so an input whose m_RootTransfering is
        // set contributes its root's numbers rather than its own fields.
        Interlocked.Add(ref m_Statistics.m_TotalBytes, curStat.TotalBytes);
        Interlocked.Add(ref m_Statistics.m_TotalFiles, curStat.TotalFiles);
        Interlocked.Add(ref m_Statistics.m_TotalDirectories, curStat.TotalDirectories);
        Interlocked.Add(ref m_Statistics.m_FilesSkipped, curStat.FilesSkipped);
        Interlocked.Add(ref m_Statistics.m_DirectoriesSkipped, curStat.DirectoriesSkipped);
        Interlocked.Add(ref m_Statistics.m_TotalBytesSkipped, curStat.TotalBytesSkipped);
        Interlocked.Add(ref m_Statistics.m_BytesTransferred, curStat.TotalBytesTransferred);
        Interlocked.Add(ref m_Statistics.m_DirectoriesProcessed, curStat.DirectoriesProcessed);
        Interlocked.Add(ref m_Statistics.m_FilesProcessed, curStat.FilesProcessed);
        
        if(curStat.m_FileList != null) {
          // The aggregate's list is the object that other queuing code locks on, so AddRange takes
          // the same lock.
          lock(m_Statistics.m_FileList) {
            m_Statistics.m_FileList.AddRange(curStat.m_FileList);
          }
        }
        
        if(curStat.Basis == TransferTimeBasisType.Bytes) {
          basis = TransferTimeBasisType.Bytes;
        }
      }

      // Started and Basis are assigned before Ended because the Ended setter derives
      // BytesPerSecond from m_StartTime, m_TransferBasis and the summed bytes. Assigning Ended
      // first would compute the rate from the constructor's start time and the old basis.
      m_Statistics.Started = minStart;
      m_Statistics.Basis = basis;
      m_Statistics.Ended = maxEnd;
      return m_Statistics;
    }
    
    /// <summary>
    /// Drops the two path dictionaries and, unless ignoreFileList is set, the file list.
    /// BuildRemoteDirectory, symlink handling in DoAddFileRequest and Reset_OnRecordingStart lock
    /// on or clear these fields, so this call belongs after queuing and directory creation are
    /// finished.
    /// </summary>
    internal void ClearSharedInfo(bool ignoreFileList) {
      m_UpcomingDirectories = null;
      m_DestinationUpcomingDirectories = null;

      if(!ignoreFileList) {
        m_FileList = null;
      }
    }
		
	  private MultiFileOperationOptions m_Options;
	  /// <summary>
	  /// Read during queuing for Recursive, SearchCondition, SymlinksResolveAction,
	  /// BuildDirectoryTree and GroupSameDirectoryFiles.
	  /// </summary>
	  public MultiFileOperationOptions Options {
	    get {
	      return m_Options;
	    }
	    
      internal set {
        m_Options = value;
      }
	  }
    
    /// <summary>
    /// Creates each destination directory path at most once across threads. The lock covers the
    /// check, the creation and the recording, so two threads asking for the same path make one
    /// creation call. An empty path is ignored. If EnsuresDirectoryCreatedSync throws, the path is
    /// not recorded and a later call tries again.
    /// </summary>
    internal void BuildRemoteDirectory(FileSystem target, ProgressFileItem targetItem, string remoteDirPath, System.ComponentModel.AsyncOperation asyncOp) {
      if(remoteDirPath.Length > 0) {
        lock(m_DestinationUpcomingDirectories) {
          if(!m_DestinationUpcomingDirectories.ContainsKey(remoteDirPath)) {
            target.EnsuresDirectoryCreatedSync(remoteDirPath, targetItem, asyncOp);
            m_DestinationUpcomingDirectories.Add(remoteDirPath, true);
          }
        }
      }
    }

    // Queues the given items right after the parent item.
    // Returns true if the last item was queued.
    internal bool AddChildItemsRequest(AsyncOperation asyncOp, FileSystem source, FileSystem destination, ProgressFileItem parentItem, FileInfoCollection items, bool keepRelativePath) {
      // The whole batch runs under the list lock so that the computed positions stay valid while
      // the items are inserted.
      lock(FileList) {
        int added = 0;
        // New items go to the end when the list is append-only; otherwise they go right after the
        // parent. Example: a parent at index 4 gets its children at 5, 6 and 7 in the order of
        // items. A skipped item does not advance added, so the next item takes its slot.
        int startPosition = FileList.AppendOnly ? FileList.Count : parentItem.Index + 1;
        ProgressFileItem prevSibling = null;
        for(int i = 0; i < items.Count; ++i) {
          FileInfoBase info = items[i];
          // Files are always queued. Directories are queued only when the operation is recursive
          // and the directory matches the search condition and filter.
          if(!info.IsDirectory || (Options.Recursive && FileSystem.MatchDirectory(Options.SearchCondition, info, GlobalTransferInfo.Filter, false))) {
            ProgressFileItem itemQueued = DoAddFileRequest(asyncOp, startPosition + added, source, destination, ref info, parentItem, null, keepRelativePath, false);
            // Chains queued siblings in order. A skipped item returns null and is left out of the
            // chain.
            if(itemQueued == null) {
              continue;
            }
            if(prevSibling != null) {
              prevSibling.NextSibling = itemQueued;
            }
            prevSibling = itemQueued;
            ++added;
          }
        }
        // True when at least one item was queued.
        return prevSibling != null;
      }
    }

    // Resolves symlinks and adds an item to the list.
    // returns the item queued. returns null if it is skipped.
    internal ProgressFileItem DoAddFileRequest(AsyncOperation asyncOp, int insertPosition, FileSystem source, FileSystem destination, ref FileInfoBase fileInfo, ProgressFileItem parentItem, string destinationDir, bool keepRelativePath, bool topLevel) {
      // The loop repeats because a link's target can itself be a link. Each resolved path is
      // recorded in m_UpcomingDirectories before the next pass.
      while(fileInfo.IsSymlink) {
        // With Skip, the link is dropped before any event is raised.
        if(Options.SymlinksResolveAction == SymlinksResolveAction.Skip) {
          return null;
        }

        string msg;
        TransferConfirmEventArgs confirm;
        // With any action other than Skip or Follow, the handlers decide. They are called on the
        // source, then on the destination when it is a different non-null file system, then on
        // this instance. The default answer is FollowLink. Skip drops the item, Cancel throws, and
        // any other answer goes on to resolve the link.
        if(Options.SymlinksResolveAction != SymlinksResolveAction.Follow) {
          msg = string.Format("Symlink '{0}' found.", fileInfo.FullName);
          confirm = new TransferConfirmEventArgs(asyncOp, msg, null, source, fileInfo, destination, null, TransferConfirmNextActions.FollowLink, TransferConfirmNextActions.FollowLink | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, null, TransferConfirmReason.SymlinkDetected);
          source.OnTransferConfirm(confirm);
          if(source != destination && destination != null) {
            destination.OnTransferConfirm(confirm);
          }
          RaiseTransferConfirm(source, confirm);
          if(confirm.NextAction == TransferConfirmNextActions.Skip) {
            return null;
          }
          if(confirm.NextAction == TransferConfirmNextActions.Cancel) {
            throw new FileSystemOperationCanceledException(msg, FileSystemExceptionStatus.LinkDetected, fileInfo);
          }
        }

        // A source that cannot resolve symlinks makes the link drop out silently, with no event
        // and no exception.
        if((source.FileSystemFeatures & FileSystemFeatures.ResolveSymlink) == 0) {
          return null;
        }

        FileInfoBase linkInfo = fileInfo;
        string resolvedPath;
        // A failed resolution asks the file system handlers. Retry repeats the lookup of the same
        // link, Cancel throws with the failure as the inner exception, and any other answer skips
        // the item.
        for(;;) {
          try {
            string symlinkPath = linkInfo.SymlinkPath;
            // fileInfo is the ref parameter, so from here on the caller sees the target's info
            // instead of the link's.
            fileInfo = source.GetItemInfoSync(symlinkPath, source.FileInfoPartsToGetBeforeTransferring, asyncOp);
            if(fileInfo == null) {
              throw new FileSystemException(string.Format("Cannot resolve symlink '{0}'.", symlinkPath), FileSystemExceptionStatus.CannotResolveSymlink);
            }
            // The key used to detect loops is the link's own directory joined with the target's
            // name, not the target's full path. Example: a link /a/b/lnk whose target is named dir
            // is keyed as /a/b/dir.
            resolvedPath = source.CombinePath(source.GetDirectoryName(linkInfo.FullName), fileInfo.Name);
            break;
          }
          catch(Exception ex) {
            msg = string.Format("Cannot resolve symlink '{0}'.", linkInfo.FullName);
            confirm = new TransferConfirmEventArgs(asyncOp, msg, null, source, fileInfo, destination, null, TransferConfirmNextActions.Cancel, TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, ex, TransferConfirmReason.CannotResolveSymlink);
            source.OnTransferConfirm(confirm);
            if(source != destination && destination != null) {
              destination.OnTransferConfirm(confirm);
            }
            if(confirm.NextAction == TransferConfirmNextActions.Retry) {
              continue;
            }
            if(confirm.NextAction == TransferConfirmNextActions.Cancel) {
              throw new FileSystemException(msg, ex, FileSystemExceptionStatus.CannotResolveSymlink, true);
            }
            return null;
          }
        }

        // A key already present means the same resolved path was queued before. Follow throws at
        // once, FollowAndIgnoreRecursiveSymlinks skips quietly, and the confirmation modes ask
        // with Skip as the default and throw on any other answer.
        lock(m_UpcomingDirectories) {
          if(m_UpcomingDirectories.ContainsKey(resolvedPath)) {
            if(Options.SymlinksResolveAction == SymlinksResolveAction.Follow) {
              msg = string.Format("Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTree property of the TransferOptions object does cause any confliction.", linkInfo.FullName);
              throw new FileSystemException(msg, FileSystemExceptionStatus.RecursiveLinkDetected);
            }
            if(Options.SymlinksResolveAction == SymlinksResolveAction.FollowAndIgnoreRecursiveSymlinks) {
              return null;
            }

            msg = string.Format("Recursive symlink '{0}' found. The directory is being added twice.", linkInfo.FullName);
            confirm = new TransferConfirmEventArgs(asyncOp, msg, null, source, fileInfo, destination, null, TransferConfirmNextActions.Skip, TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, null, TransferConfirmReason.RecursiveSymlinkDetected);
            source.OnTransferConfirm(confirm);
            if(source != destination && destination != null) {
              destination.OnTransferConfirm(confirm);
            }
            if(confirm.NextAction == TransferConfirmNextActions.Skip) {
              return null;
            }

            msg = string.Format("Recursive link or duplicate item '{0}' detected. This might either be caused by recursive links or incorrect settings in the TransferOptions object. Please make sure there is no duplicate item in the list of files to transfer and the BuildDirectoryTree property of the TransferOptions object does cause any confliction.", linkInfo.FullName);
            throw new FileSystemException(msg, FileSystemExceptionStatus.RecursiveLinkDetected);
          }
          m_UpcomingDirectories.Add(resolvedPath, true);
        }
      }

      // The item is built from the resolved info, so a followed link is queued under its target's
      // name and attributes.
      ProgressFileItem newItem = new ProgressFileItem(fileInfo, parentItem, topLevel);

      // Sets destination file info:
      if(keepRelativePath && destination != null) {
        // The destination directory is destinationDir when given, otherwise the parent's
        // destination OriginalPath, joined with the item name. Example: parent original path docs
        // and name a.txt give docs/a.txt. With UseDestinationBase on and Destination /backup, the
        // full path becomes /backup/docs/a.txt, while docs/a.txt stays as the relative part.
        string directory = destination.CombinePath(destinationDir ?? parentItem.DestinationFileInfo.OriginalPath, fileInfo.Name);
        string destinationPath = (destination.IsPathRooted(directory) || !GlobalTransferInfo.UseDestinationBase) ? directory : destination.CombinePath(GlobalTransferInfo.Destination, directory);
        newItem.DestinationFileInfo = destination.CreateFileInfo(destinationPath, directory, fileInfo.IsFile);
      }

      // Adds the item to the list:
      if(insertPosition != -1) {
        FileList.Insert(insertPosition, newItem);
      }
      else {
        FileList.Add(newItem);
      }

      if(parentItem != null) {
        // AbandonItem compares the parent's skipped count against this count to decide when the
        // whole parent counts as skipped.
        parentItem.ChildrenCount++;
      }

      return newItem;
    }
    
	  /// <summary>
	  /// Holds the resolved symlink paths already queued, so loops and duplicates can be detected.
	  /// Both this dictionary and the next one are locked on themselves.
	  /// </summary>
	  private DictionaryEx<string, bool> m_UpcomingDirectories = new DictionaryEx<string, bool>();
	  /// <summary>
	  /// Holds the destination directory paths that BuildRemoteDirectory has already created.
	  /// </summary>
	  private DictionaryEx<string, bool> m_DestinationUpcomingDirectories = new DictionaryEx<string, bool>();
	  private EventHandler<FileSystemProgressEventArgs> m_OnProgress;
	  /// <summary>
	  /// Subscribing is lock-free: the handler is combined with a snapshot of the field, and the
	  /// result is stored only if the field still holds that snapshot. Otherwise another thread
	  /// changed it and the loop retries.
	  /// </summary>
	  public event EventHandler<FileSystemProgressEventArgs> Progress {
	    add {
		    EventHandler<FileSystemProgressEventArgs> initialEventDelegate, changedEvent;
		    do {
		      initialEventDelegate = m_OnProgress;
		      changedEvent = (EventHandler<FileSystemProgressEventArgs>)Delegate.Combine(initialEventDelegate, value);
		    } while(Interlocked.CompareExchange(ref m_OnProgress, changedEvent, initialEventDelegate) !=
		  initialEventDelegate);
	    }
	    remove {
		    EventHandler<FileSystemProgressEventArgs> initialEventDelegate, changedEvent;
		    do {
		      initialEventDelegate = m_OnProgress;
		      changedEvent = (EventHandler<FileSystemProgressEventArgs>)Delegate.Remove(initialEventDelegate, value);
		    } while(Interlocked.CompareExchange(ref m_OnProgress, changedEvent, initialEventDelegate) !=
		  initialEventDelegate);
	    }
	  }
	  
	  private EventHandler<TransferConfirmEventArgs> m_OnTransferConfirm;
	  /// <summary>
	  /// Uses the same compare-and-swap pattern as Progress, so concurrent subscribers are not
	  /// lost.
	  /// </summary>
	  public event EventHandler<TransferConfirmEventArgs> TransferConfirm {
	    add {
		    EventHandler<TransferConfirmEventArgs> initialEventDelegate, changedEvent;
		    do {
		      initialEventDelegate = m_OnTransferConfirm;
		      changedEvent = (EventHandler<TransferConfirmEventArgs>)Delegate.Combine(initialEventDelegate, value);
		    } while(Interlocked.CompareExchange(ref m_OnTransferConfirm, changedEvent, initialEventDelegate) !=
		  initialEventDelegate);
	    }
	    remove {
		    EventHandler<TransferConfirmEventArgs> initialEventDelegate, changedEvent;
		    do {
		      initialEventDelegate = m_OnTransferConfirm;
		      changedEvent = (EventHandler<TransferConfirmEventArgs>)Delegate.Remove(initialEventDelegate, value);
		    } while(Interlocked.CompareExchange(ref m_OnTransferConfirm, changedEvent, initialEventDelegate) !=
		  initialEventDelegate);
		  }
		}

    
    // Makes a request of a file transferred, copied or compared.
    // returns the item queued. returns null if it is skipped.
    private ProgressFileItem AddChildFileRequest(int insertPosition, FileSystem source, FileSystem destination, ProgressFileItem sourceItem, FileInfoBase fileInfo, bool keepRelativePath, InfoGetter infoGetter, AsyncOperation asyncOp) {
      // Cancellation is checked before each child is queued. The exception reaches
      // UpdateDirectoryMemberItems, which marks the directory Canceled and rethrows.
      if (destination != null && destination.Cancelled() ||
        source.Cancelled()) {
        throw new FileSystemOperationCanceledException("The operation was canceled.", fileInfo);
      }

      // fileInfo is passed by ref, so a directory reached through a link is expanded below using
      // the target's FullName. Unlike AddChildDirectoryRequest, this path does not check
      // Options.Recursive.
      ProgressFileItem itemQueued = DoAddFileRequest(asyncOp, insertPosition, source, destination, ref fileInfo, sourceItem, null, keepRelativePath, false); 

      // With BuildDirectoryTree on and grouping off, a directory reached through a link is
      // expanded at once. Its children go one slot after it, so they follow the directory
      // entry.
      if(itemQueued != null && fileInfo.IsDirectory && Options.BuildDirectoryTree && !Options.GroupSameDirectoryFiles) {
        UpdateDirectoryMemberItems(insertPosition != -1 ? (insertPosition + 1) : -1, source, destination, itemQueued, fileInfo.FullName, keepRelativePath, infoGetter, asyncOp);
      }
      
      return itemQueued;
    }
    
    /// <summary>
    /// Queues a listed directory without symlink resolution or duplicate detection. Its destination
    /// path is always joined under GlobalTransferInfo.Destination. Expanding it, and with it the
    /// recursion, needs BuildDirectoryTree, Recursive and no grouping.
    /// </summary>
    private ProgressFileItem AddChildDirectoryRequest(int insertPosition, FileSystem source, FileSystem destination, ProgressFileItem sourceItem, FileInfoBase fileInfo, bool keepRelativePath, InfoGetter infoGetter, AsyncOperation asyncOp) {
      if (destination != null && destination.Cancelled() ||
        source.Cancelled()) {
        throw new FileSystemOperationCanceledException("The operation was canceled.", fileInfo);
      }
      
      #region Add item
      
      ProgressFileItem newItem = new ProgressFileItem(fileInfo, sourceItem, false);

      // Sets destination file info:
      if(keepRelativePath && destination != null) {
        string directory = destination.CombinePath(sourceItem.DestinationFileInfo.OriginalPath, fileInfo.Name);
        string destinationPath = destination.CombinePath(sourceItem.TransferStatistics.GlobalTransferInfo.Destination, directory);
        newItem.DestinationFileInfo = destination.CreateFileInfo(destinationPath, directory, fileInfo.IsFile);
      }
      
      // Adds the item to the list:
      if(insertPosition != -1) {
        FileList.Insert(insertPosition, newItem); 
      }
      else {
        FileList.Add(newItem);
      }
      
      if(sourceItem != null) {
        sourceItem.ChildrenCount++;
      }
      
      #endregion
      
      if(Options.BuildDirectoryTree && !Options.GroupSameDirectoryFiles && Options.Recursive) {
        // Children go one slot after the new directory entry so that they follow it. The listing
        // uses the directory's OriginalPath.
        UpdateDirectoryMemberItems(insertPosition != -1 ? (insertPosition + 1) : -1, source, destination, newItem, fileInfo.OriginalPath, keepRelativePath, infoGetter, asyncOp);
      }
      
      return newItem;
    }
    
    // Handles operations where any exception occurs when building directory structure.
    // Returns 0 to cancel the entire operation.
    // Returns 1 to ignore the exception. Same as the file system cannot retrieve any file.
    // Returns 2 to retry.
    internal static int HandleListDirectoryException(FileSystem source, FileSystem destination, ProgressFileItem item, String fullName, Exception e, AsyncOperation asyncOp) {
      string msg = string.Format("Unable to retrieve directory hierarchy of '{0}'.", fullName);
      TransferConfirmEventArgs closing = new TransferConfirmEventArgs(asyncOp, msg, item, source, item.SourceFileInfo, destination, item.DestinationFileInfo, TransferConfirmNextActions.Cancel, TransferConfirmNextActions.Retry | TransferConfirmNextActions.Skip | TransferConfirmNextActions.Cancel, e, TransferConfirmReason.DirectoryStructureRetrievalFailed);
      TransferConfirmEventArgs.RaiseEvent(closing);
      if (closing.NextAction == TransferConfirmNextActions.Retry) {
        return 2; // retry
      }

      if (closing.NextAction == TransferConfirmNextActions.Skip) {
        return 1; // ignore the exception. Same as the file system cannot retrieve any file.
      }

      item.Error = e;
      FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, TransferState.DirectoryStructureRetrievalFailed, item));
      return 0; // cancel the entire operation.
    }

    /// <summary>
    /// Lists one directory and queues its children at startPosition, or at the end for -1.
    /// Subdirectories are expanded depth-first through the AddChild methods.
    /// FileRequestQueuedWaitHandle is set on every exit, including skips, early returns and
    /// exceptions.
    /// </summary>
    internal void UpdateDirectoryMemberItems(int startPosition, FileSystem source, FileSystem destination, ProgressFileItem dirItem, string directory, bool keepRelativePath, InfoGetter infoGetter, AsyncOperation asyncOp) {
      try {
        
        // Handlers can skip the directory before it is listed. A skip counts it as a skipped
        // directory and queues none of its children.
        FileSystemProgressEventArgs e = new FileSystemProgressEventArgs(asyncOp, TransferState.BuildingDirectoryStructure, dirItem, destination);
        FileSystemProgressEventArgs.RaiseEvent(e); 
        if(e.Skip) {
          dirItem.TransferStatistics.AbandonItem(dirItem, 0);
          return;
        }
      
        FileInfoCollection items;
        for(;;) {
          // infoGetter runs before every listing attempt, retries included.
          if(infoGetter != null) {
            infoGetter.Invoke(dirItem);   
          }
      
          try {
            items = source.ListDirectorySync(directory, GlobalTransferInfo.Filter, Options.SearchCondition, FileSystem.ComputeGetDirectoryStructureFlags(true, Options.Recursive, Options.SearchCondition), asyncOp);
            // startPosition 0 comes only from DoAddMultipleFilesRequest listing sourceDir itself.
            // If that path is really a file, the listing returns just that file, so it is replaced
            // by the file's own info and GlobalTransferInfo.Source moves up to the parent
            // directory. TotalItemsOnBuilding is not set on this path.
            if(startPosition == 0 && items.Count == 1) {
              FileInfoBase listItem = items[0];
              if(listItem.IsFile && string.CompareOrdinal(listItem.Name, source.GetFileName(directory)) == 0) {
                FileInfoBase fileInfo = source.GetItemInfo(directory);
                if(fileInfo is FileInfoBase && fileInfo.IsFile) {
                  items.Clear();
                  items.Add(fileInfo);
                  GlobalTransferInfo.Source = source.GetDirectoryName(GlobalTransferInfo.Source);
                  break;
                }
              }
            }
            dirItem.TotalItemsOnBuilding = items.UnfilteredCount;
            break;
          }
          catch (FileSystemOperationCanceledException) {
            throw;
          }
          catch(Exception ex) {
            // When listing fails but the path names a file, that file is queued as the only item.
            // If GetItemInfo itself throws, the exception leaves the retry loop and reaches the
            // outer catch.
            if(!string.IsNullOrEmpty(directory)) {
              FileInfoBase itemInfo = source.GetItemInfo(directory);
              if(itemInfo is FileInfoBase && itemInfo.IsFile) {
                items = source.CreateItemCollection();
                items.Add(itemInfo);
                GlobalTransferInfo.Source = source.GetDirectoryName(GlobalTransferInfo.Source);
                break;
              }
            }
            
            FileInfoBase directoryInfo = source.CreateFileInfo(directory, false);
           
            // 1 abandons the directory, 2 lists it again, and anything else throws with
            // directoryInfo attached.
            switch(HandleListDirectoryException(source, destination, dirItem, directory, ex, asyncOp)) {
              case 1: // ignore the exception. Same as the file system cannot retrieve any file.
                dirItem.TransferStatistics.AbandonItem(dirItem, 0);
                return;
              
              case 2: // retry
                continue;

              default: // cancel the entire operation.
                throw new FileSystemException(string.Format("Unable to retrieve directory hierarchy of '{0}'.", directory), ex, FileSystemExceptionStatus.DirectoryStructureRetrievalFailed, directoryInfo, null);
            }
          }
        }
                    
        // -1 is turned into the list length at this moment, so the children are appended.
        if(startPosition == -1) {
          startPosition = FileList.Count; // add to bottom
        }
       
        ProgressFileItem prevSibling = null;
        // Iterating backwards while inserting at a fixed position reproduces the listing order.
        // Example: [a, b, c] at 5 inserts c at 5, then b at 5 (c moves to 6), then a at 5, giving
        // a, b, c at 5–7. A subdirectory's own children, inserted just after it, shift down
        // together with it. Sibling links follow iteration order, from the last listed item toward
        // the first.
        for(int i = items.Count - 1; i >= 0; --i) {
          FileInfoBase info = items[i];
          if(!info.IsDirectory) {
            ProgressFileItem childItemQueued = AddChildFileRequest(startPosition, source, destination, dirItem, info, keepRelativePath, infoGetter, asyncOp);
            if(prevSibling != null) {
              prevSibling.NextSibling = childItemQueued;
            }
            prevSibling = childItemQueued;
          }
          else if(Options.Recursive && FileSystem.MatchDirectory(Options.SearchCondition, info, GlobalTransferInfo.Filter, false)) {
            ProgressFileItem childItemQueued = AddChildDirectoryRequest(startPosition, source, destination, dirItem, info, keepRelativePath, infoGetter, asyncOp);
            if(prevSibling != null) {
              prevSibling.NextSibling = childItemQueued;
            }
            prevSibling = childItemQueued;
          }
        }
        
        // An item already marked ItemSkipped keeps that state instead of being reported as built.
        if(dirItem.State != TransferState.ItemSkipped) {
          dirItem.State = TransferState.DirectoryStructureBuilt;
        }
      }
      catch(Exception ex) {
        // Cancellation marks the directory Canceled. Any other error is recorded on the item and
        // reported as DirectoryStructureRetrievalFailed. Both are rethrown.
        if(ex is FileSystemOperationCanceledException) {
          dirItem.State = TransferState.Canceled;
          throw;
        }
        
        dirItem.Error = ex;
        FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(asyncOp, TransferState.DirectoryStructureRetrievalFailed, dirItem, destination));
        
        throw;
      }
      finally {
        dirItem.FileRequestQueuedWaitHandle.Set();
      }
    }
    
    // Queues transferring all local files matching the matchString and located under the directory directly or indirectly.
    // Returns whether the handlers asked to skip.
    internal bool DoAddMultipleFilesRequest(FileSystem source, FileSystem destination, string sourceDir, IEnumerable sourceFilesToTransfer, string destinationDir, bool keepRelativePath, AsyncOperation asyncOp) {
      List<FileInfoBase> fileInfos = null;
      string oriSourceDir = sourceDir;
      
      if(sourceFilesToTransfer != null) {
        fileInfos = new List<FileInfoBase>();
        // Every entry is resolved before anything is queued. Cancellation is checked per entry. An
        // empty string, a path that cannot be found, or an object that is neither a string nor a
        // FileInfoBase throws.
        foreach(object file in sourceFilesToTransfer) {
          string path = file as string;
          if (source.Cancelled()) {
            throw new FileSystemOperationCanceledException("The operation was canceled.", null);
          }

          FileInfoBase fileInfo;
          if(path != null) {
            if(path.Length == 0) {
              throw new ArgumentException("Source file list contains an empty file name.");
            }
            
            if(!source.IsPathRooted(path)) {
              path = FileSystemPath.NormalizePath(sourceDir, path, source.DirectorySeparators);
            }
            
            fileInfo = source.GetItemInfoSync(path, source.FileInfoPartsToGetBeforeTransferring, asyncOp);
            if(fileInfo == null) {
              throw new FileSystemItemNotFoundException(path);
            }
          }
          else {            
            fileInfo = file as FileInfoBase;
            if(fileInfo == null) {
              throw new ArgumentException("Source file list must comprise paths in String and FileInfoBase instances.");
            }
            else if(!source.IsPathRooted(fileInfo.FullName)) {
              // reset its full path
              fileInfo.UpdateFullName(FileSystemPath.NormalizePath(sourceDir, fileInfo.OriginalPath, source.DirectorySeparators));
            }
          }
          fileInfos.Add(fileInfo);
        }
      }
      
      ProgressFileItem dirItem;

      // A stand-alone parent item for sourceDir that is not added to the list. Its
      // DirectoryCreated state stops AbandonItem from cascading into it once all its children are
      // skipped.
      if(sourceDir != null) {
        dirItem = new ProgressFileItem();
        dirItem.SourceFileInfo = source.CreateFileInfo(sourceDir, false);
        if(keepRelativePath && destination != null) {
          dirItem.DestinationFileInfo = destination.CreateFileInfo(destinationDir, false);
        }
        dirItem.Owner = FileList;
        dirItem.State = TransferState.DirectoryCreated;
        dirItem.UserValue = -2;
      }
      else {
        dirItem = null;
      }
      
      if(fileInfos != null && fileInfos.Count > 0) {
        string sourceDirWithoutSep;
        if(oriSourceDir != null) {
          // One trailing separator is removed before matching. Example: /data/ becomes /data.
          int len = sourceDir.Length;
          sourceDirWithoutSep = (len > 0 && FileSystemPath.IsDirectorySeparator(sourceDir[len - 1], source.DirectorySeparators)) ? sourceDir.Substring(0, len - 1) : sourceDir;
        }
        else {
          sourceDirWithoutSep = null;
        }

        // Each item is inserted at 0 while walking the list backwards, so the final order matches
        // the input order. Each item's expansion goes at 1, directly after it.
        for(int i = fileInfos.Count - 1; i >= 0; --i) {
          FileInfoBase info = fileInfos[i];
          if(info == null) {
            continue;
          }

          if(source.Cancelled()) {
            throw new FileSystemOperationCanceledException("The operation was canceled.", info);
          }

          // Only rooted paths are checked. The test is a case-insensitive search for the base plus
          // any separator anywhere in the full name. Example: base /data with '/' accepts
          // /data/x.txt and rejects /other/x.txt.
          if(sourceDirWithoutSep != null && source.IsPathRooted(info.FullName)) {
            bool isUnderSourceDir = false;
            for(int j = 0; j < source.DirectorySeparators.Length; ++j) {
              if(info.FullName.IndexOf(sourceDirWithoutSep + source.DirectorySeparators[j], 0, StringComparison.OrdinalIgnoreCase) != -1) {
                isUnderSourceDir = true;
                break;
              }
            }
        
            if(!isUnderSourceDir) {
              throw new ArgumentException(string.Format("File or directory '{0}' is invalid, it must be under '{1}'. You may consider setting the sourceBasePath, baseDirectoryPath, localDirectoryPath, or remoteDirectoryPath parameter or a parameter with a similar name to null. That will avoid checking the input file list.", info.FullName, sourceDir), "sourceFilesToTransfer");
            }
          }

          string keptDir = null;
          // keptDir keeps the item's subdirectory below the common base. Example: base /data, item
          // directory /data/sub/deep and destinationDir /backup give the relative part sub/deep
          // and keptDir /backup/sub/deep. Items not under the base go straight into
          // destinationDir.
          if(keepRelativePath) {
            string dir = info.DirectoryName;
            if(destinationDir != null) {
              string commonDirectoryPath = GlobalTransferInfo.SourceDirectory ?? sourceDir;
              if(commonDirectoryPath != null && source.IsBaseDirectory(dir, commonDirectoryPath)) {
                int pos = commonDirectoryPath.Length;
                while(pos < dir.Length && FileSystemPath.IsDirectorySeparator(dir[pos], source.DirectorySeparators)) {
                  ++pos;
                }
        
                string relativeDir = dir.Substring(pos);
                keptDir = destination.NormalizePath(destination.CombinePath(destinationDir, relativeDir));
              }
              else {
                keptDir = destinationDir;
              }
            }
            else {
              keptDir = null;
            }
          }

          ProgressFileItem queued = DoAddFileRequest(asyncOp, 0, source, destination, ref info, null, keptDir, keepRelativePath, true);
          if(queued != null && info.IsDirectory && Options.BuildDirectoryTree && !Options.GroupSameDirectoryFiles) {
            // A relative OriginalPath is joined with sourceDir so that the listing gets a rooted
            // path.
            UpdateDirectoryMemberItems(1, source, destination, queued, source.IsPathRooted(info.OriginalPath) ? info.OriginalPath : source.CombinePath(sourceDir, info.OriginalPath), keepRelativePath, null, asyncOp);
          }
        }
      }
      else {
        // Position 0 here enables the single-file check inside UpdateDirectoryMemberItems.
        UpdateDirectoryMemberItems(0, source, destination, dirItem, sourceDir, keepRelativePath, null, asyncOp);
      }
      
      // The event carries the stand-alone directory item when there is one, otherwise this
      // statistics object. It is then passed on to both file systems, and handlers can set Skip.
      FileSystemProgressEventArgs e = dirItem != null ? new FileSystemProgressEventArgs(asyncOp, TransferState.DirectoryStructureBuilt, dirItem) : new FileSystemProgressEventArgs(asyncOp, TransferState.DirectoryStructureBuilt, this);
      FileSystemProgressEventArgs.CarryOver(e, source, destination);
      return e.Skip;
    }

    /// <summary>
    /// The public constructor starts recording at once.
    /// </summary>
    public FileSystemTransferStatistics() : this(true) {
    }
    
    /// <summary>
    /// With a path, the source side fetches the info parts the decision file system needs, unless
    /// that is NoParts. The destination side (src false) always builds a bare info without a query.
    /// With no path, a StreamHelper whose name exists on disk becomes a DiskFileInfo, and any
    /// exception in that probe is swallowed. Any other stream is wrapped in a StreamItem.
    /// </summary>
    internal static FileInfoBase GetFileInfo(bool src, AsyncOperation asyncOp, FileSystem fileSystem, string filePath, Stream stream, FileSystem decisionFileSystem) {
      if(filePath != null) {
        GetItemInfoParts fip = fileSystem.GetItemInfoPartsBeforeTransferring(decisionFileSystem, src);
        return (!src || fip == GetItemInfoParts.NoParts) ? (FileInfoBase)(fileSystem.CreateFileInfo(filePath, true)) : (FileInfoBase)(fileSystem.CreateFileInfoSync(filePath, fip, asyncOp));
      }

      StreamHelper helper = stream as StreamHelper;
      if(helper != null) {
        try {
          string name = helper.Name;
          if(fileSystem == null) {
            fileSystem = new DiskFileSystem();
          }

          if(fileSystem.FileExists(name)) {
            return new DiskFileInfo(name, true, (DiskFileSystem)fileSystem, OptionValue.MemberValueNotExist);
          }
        }
        catch {}
      }
      return new StreamItem(stream, fileSystem);
    }
    
    /// <summary>
    /// Builds a one-item transfer between two files or streams. A fresh statistics object that
    /// keeps its file list holds the item, with totals set to its length and one file. The item is
    /// returned. It throws when either side cannot be resolved or both sides are the same file.
    /// </summary>
    internal static ProgressFileItem DoAddFileTransfer(AsyncOperation asyncOp, FileSystem localFileSystem, FileInfoBase localFileInfo, string localFilePath, Stream localStream, long localOffset, FileSystem fileSystem, FileInfoBase filemInfo, string filePath, Stream stream, long offset, long sourceLength) {
      FileSystemTransferStatistics m_Statistics = new FileSystemTransferStatistics() { m_bKeepFileList = true };
      if(localFileInfo == null) {
        localFileInfo = GetFileInfo(true, asyncOp, localFileSystem, localFilePath, localStream, fileSystem);
        if(localFileInfo == null) {
          throw new FileSystemItemNotFoundException(localFilePath);
        }
      }
      
      if(filemInfo == null) {
        filemInfo = GetFileInfo(false, asyncOp, fileSystem, filePath, stream, fileSystem);
        if(filemInfo == null) {
          throw new FileSystemItemNotFoundException(filePath);
        }
      }
      
      if(localFileInfo.IsSameAs(filemInfo)) {
        throw new InvalidOperationException("Cannot copy to the same file.");
      }

      ProgressFileItem item = new ProgressFileItem(localFileInfo, null, false);
      item.SourceStream = localStream;
      item.SourceOffset = localOffset;

      item.DestinationStream = stream;
      item.DestinationFileInfo = filemInfo;
      item.DestinationOffset = offset;
      // UserValue carries sourceLength for the transfer code.
      item.UserValue = sourceLength;
      m_Statistics.FileList.Add(item);

      m_Statistics.m_TotalBytes = item.Length;
      m_Statistics.m_TotalFiles = 1;
      
      return item;
    }

    /// <summary>
    /// Corrects the expected total once the real length is known. Example: an estimate of 1000 and
    /// an actual length of 1200 add 200.
    /// </summary>
    internal void Adjust_BytesTransferred(long oriLen, long actualLen) {
      Interlocked.Add(ref m_TotalBytes, actualLen - oriLen);
    }

    /// <summary>
    /// Adds len to the expected byte total and counts one more file. A negative total stays as it
    /// is; TotalPercentage reports 0% for -1. A non-positive len adds nothing, but the file is
    /// still counted.
    /// </summary>
    internal void Increase_TotalBytesTransferred(long len) {
      if(m_TotalBytes >= 0 && len > 0) {
        Interlocked.Add(ref m_TotalBytes, len);
      }
      Interlocked.Increment(ref m_TotalFiles);
    }
    
    internal void Increase_TotalDirectories() {
      Interlocked.Increment(ref m_TotalDirectories);
    }
    
    /// <summary>
    /// Takes a file back out of the totals. The processed count drops only for completed states.
    /// FileCompared leaves it, ItemSkipped lowers the skipped count instead, and other states
    /// change only the totals. Skipped bytes are not reversed.
    /// </summary>
    internal void Decrease_FilesProcessed(ProgressFileItem item) {
      Interlocked.Add(ref m_TotalBytes, -item.SourceFileInfo.Length);
      Interlocked.Decrement(ref m_TotalFiles);

      switch(item.State) {
        case TransferState.FileCopied:
          Interlocked.Decrement(ref m_FilesProcessed);
          break;
          
        case TransferState.FileUploaded:
          Interlocked.Decrement(ref m_FilesProcessed);
          break;
          
        case TransferState.FileDownloaded:
          Interlocked.Decrement(ref m_FilesProcessed);
          break;

        case TransferState.FileCompared:
          break;

        case TransferState.FileDeleted:
          Interlocked.Decrement(ref m_FilesProcessed);
          break;
          
        case TransferState.ItemMoved:
          Interlocked.Decrement(ref m_FilesProcessed);
          break;
          
        case TransferState.FilePermissionSet:
          Interlocked.Decrement(ref m_FilesProcessed);
          break;

        case TransferState.FileAttributeSet:
          Interlocked.Decrement(ref m_FilesProcessed);
          break;
          
        case TransferState.ItemSkipped:
          Interlocked.Decrement(ref m_FilesSkipped);
          return;
      }
    }

    /// <summary>
    /// The directory counterpart: a FileDeleted state leaves the processed and skipped counts
    /// unchanged.
    /// </summary>
    internal void Decrease_DirectoriesProcessed(ProgressFileItem item) {
      Interlocked.Decrement(ref m_TotalDirectories);
      
      switch(item.State) {
        case TransferState.DirectoryCreated:
          Interlocked.Decrement(ref m_DirectoriesProcessed);
          break;
          
        case TransferState.FileDeleted:
          break;

        case TransferState.DirectoryDeleted:
          Interlocked.Decrement(ref m_DirectoriesProcessed);
          break;
          
        case TransferState.ItemMoved:
          Interlocked.Decrement(ref m_DirectoriesProcessed);
          break;
          
        case TransferState.ItemSkipped:
          Interlocked.Decrement(ref m_DirectoriesSkipped);
          return;
      }
    }
    
    /// <summary>
    /// The file is always counted. Zero or negative byte counts never reduce the skipped-byte
    /// total.
    /// </summary>
    internal void Increase_FilesSkipped(long bytesSkipped) {
      Interlocked.Increment(ref m_FilesSkipped);
      if(bytesSkipped > 0) {
        Interlocked.Add(ref m_TotalBytesSkipped, bytesSkipped);
      }
    }
    
    internal void Increase_BytesSkipped(long bytesSkipped) {
      if (bytesSkipped > 0) {
        Interlocked.Add(ref m_TotalBytesSkipped, bytesSkipped);
      }
    }

    /// <summary>
    /// Counts the item as skipped, raises ItemSkipped, and bumps the parent's skip count. When
    /// every counted child of the parent is skipped, the parent is abandoned too, recursively,
    /// unless it is already skipped or in the DirectoryCreated state. For a canceled file, the
    /// bytes already sent are taken out. Example: 500 skipped minus 200 transferred records 300.
    /// </summary>
    internal void AbandonItem(ProgressFileItem item, long bytesSkipped) {
      if (item.SourceFileInfo.IsDirectory) {
        Increase_DirectoriesSkioped();
      }
      else {
        if (item.State == TransferState.Canceled) {
          Increase_FilesSkipped(bytesSkipped - item.BytesTransferred);
        }
        else {
          Increase_FilesSkipped(bytesSkipped);
        }
      }

      FileSystemProgressEventArgs.RaiseEvent(new FileSystemProgressEventArgs(GlobalTransferInfo != null ? GlobalTransferInfo.AsyncOperation : null, TransferState.ItemSkipped, item));
      if(item.Parent != null) {
        Interlocked.Increment(ref item.Parent.ItemSkipped);
        if(item.Parent.ItemSkipped == item.Parent.ChildrenCount &&
            item.Parent.State != TransferState.ItemSkipped &&
            item.Parent.State != TransferState.DirectoryCreated) {
          AbandonItem(item.Parent, 0);
        }
      }
    }
    
    internal void Increase_FilesProcessed() {
      Interlocked.Increment(ref m_FilesProcessed);
    }

    /// <summary>
    /// Counts one finished file and adds its transferred bytes.
    /// </summary>
    internal void Increase_FilesProcessed(long len) {
      Interlocked.Increment(ref m_FilesProcessed);
      Interlocked.Add(ref m_BytesTransferred, len);
    }

    internal void Increase_DirectoriesSkioped() {
      Interlocked.Increment(ref m_DirectoriesSkipped);
    }
    
    internal void Increase_DirectoriesProcessed() {
      Interlocked.Increment(ref m_DirectoriesProcessed);
    }

    /// <summary>
    /// These counters are written with Interlocked from worker threads. A total of -1 marks an
    /// unknown size.
    /// </summary>
    private long m_TotalBytes = 0;
    private int m_TotalFiles = 0;
    private int m_TotalDirectories = 0;
    private int m_FilesProcessed = 0;
    private int m_FilesSkipped = 0;
    private int m_DirectoriesProcessed = 0;
    private int m_DirectoriesSkipped = 0;
    private long m_BytesTransferred = 0;
    private long m_TotalBytesSkipped = 0;
    private DateTime m_StartTime = DateTime.MinValue;
    private DateTime m_EndTime = DateTime.MinValue;
    private long m_BytesPerSecond = 0;
    private Exception m_LastException = null;
    private ProgressFileList m_FileList;
    private TransferTimeBasisType m_TransferBasis;
    private Transferrer.GlobalTransferInfo m_CurrentTransferInfo;

    /// <summary>
    /// When set, every public getter reports the root's values, while internal setters and the
    /// Increase_ methods still write this instance's own fields.
    /// </summary>
    internal FileSystemTransferStatistics m_RootTransfering;
    /// <summary>
    /// Set to true for the single-item statistics created by DoAddFileTransfer.
    /// </summary>
    internal bool m_bKeepFileList;
    internal TransferTimeBasisType Basis {
      get {
        return m_TransferBasis;
      }

      set {
        m_TransferBasis = value;
      }
    }

    public long TotalBytes {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_TotalBytes;
        }
        return m_TotalBytes;
      }
      internal set {
        m_TotalBytes = value;
      }
    }

    public int TotalFiles {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_TotalFiles;
        }
        return m_TotalFiles;
      }
      internal set {
        m_TotalFiles = value;
      }
    }

    public int TotalDirectories {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_TotalDirectories;
        }
        return m_TotalDirectories;
      }
      internal set {
        m_TotalDirectories = value;
      }
    }

    public int FilesProcessed {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_FilesProcessed;
        }
        return m_FilesProcessed;
      }
      internal set {
        m_FilesProcessed = value;
      }
    }

    public int FilesSkipped {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_FilesSkipped;
        }
        return m_FilesSkipped;
      }
      internal set {
        m_FilesSkipped = value;
      }
    }

    public int DirectoriesProcessed {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_DirectoriesProcessed;
        }
        return m_DirectoriesProcessed;
      }
      internal set {
        m_DirectoriesProcessed = value;
      }
    }

    public int DirectoriesSkipped {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_DirectoriesSkipped;
        }
        return m_DirectoriesSkipped;
      }
      internal set {
        m_DirectoriesSkipped = value;
      }
    }

    public long TotalBytesTransferred {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_BytesTransferred;
        }
        return m_BytesTransferred;
      }
      internal set {
        m_BytesTransferred = value;
      }
    }

    public long TotalBytesSkipped {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_TotalBytesSkipped;
        }
        return m_TotalBytesSkipped;
      }
      internal set {
        m_TotalBytesSkipped = value;
      }
    }      

    /// <summary>
    /// Bytes basis: (transferred + skipped bytes) / total. Example: 300 + 100 of 800 gives 50. A
    /// total of 0 falls back to counting items, and -1 returns 0. File basis counts files only. Any
    /// other basis counts files and directories: 4 processed plus 1 skipped of 10 gives 50. The
    /// equality checks give exactly 100, and any overshoot is capped at 100.
    /// </summary>
    public float TotalPercentage {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.TotalPercentage;
        }

        TransferTimeBasisType basis = m_TransferBasis;
        if(basis == TransferTimeBasisType.Bytes) {
          if(m_TotalBytes == 0) {
            basis = TransferTimeBasisType.Items; // counts items if the total size is 0.
          }
          else if(m_TotalBytes == -1) {
            return 0;
          }
        }

        float overall = 0;
        switch(basis) {
          case TransferTimeBasisType.Bytes:
            long bytesProcessed = m_BytesTransferred + m_TotalBytesSkipped;
            if(bytesProcessed == m_TotalBytes) {
              overall = 100;
            }
            else {
              overall = bytesProcessed * 100.0F / m_TotalBytes;
            }
            break;
          
          case TransferTimeBasisType.File: 
            if(m_TotalFiles > 0) {
              if(m_FilesProcessed + m_FilesSkipped == m_TotalFiles) {
                overall = 100;
              }
              else {
                // The File basis counts processed and skipped files, as the 100 check does.
                overall = (m_FilesProcessed + m_FilesSkipped) * 100.0F / m_TotalFiles;
              }
            }
            break;
          
          default:
            int totalItems = m_TotalFiles + m_TotalDirectories;
            if(totalItems > 0) {
              int itemsProcessed = m_FilesProcessed + m_DirectoriesProcessed + m_FilesSkipped + m_DirectoriesSkipped;
              if(itemsProcessed == totalItems) {
                overall = 100;
              }
              else {
                overall = itemsProcessed * 100.0F / totalItems;
              }
            }
            break;
        }

        if(overall > 100) {
          overall = 100;
        }

        return overall;
      }
    }

    public Exception LastException {
      get {
        return m_LastException;
      }
      internal set {
        m_LastException = value;
      }
    }

    /// <summary>
    /// Only the progress counters restart. Totals and skip counts stay as they are.
    /// </summary>
    internal void Reset_OnMultipleFilesRetry() {
      m_FilesProcessed = 0;
      m_DirectoriesProcessed = 0;
      m_BytesTransferred = 0;
    }

    /// <summary>
    /// Clears every counter, both times, the list and both dictionaries. It needs the list and
    /// dictionaries to exist, so it cannot follow ClearSharedInfo.
    /// </summary>
    internal void Reset_OnRecordingStart() {
      m_UpcomingDirectories.Clear();
      m_StartTime = DateTime.MinValue;
      m_EndTime = DateTime.MinValue;
      m_BytesPerSecond = 0;
      m_FileList.Clear();
      m_DestinationUpcomingDirectories.Clear();
      m_DirectoriesSkipped = 0;
      m_DirectoriesProcessed = 0;
      m_FilesSkipped = 0;
      m_FilesProcessed = 0;
      m_TotalBytesSkipped = 0;
      m_BytesTransferred = 0;
      m_TotalDirectories = 0;
      m_TotalFiles = 0;
      m_TotalBytes = 0;
    }

    public DateTime Started {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_StartTime;
        }
        return m_StartTime;
      }
      internal set {
        m_StartTime = value;
      }
    }

    public DateTime Ended {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_EndTime;
        }
        return m_EndTime;
      }

      // The rate is derived only on the Bytes basis and only for a positive duration. Example:
      // 10,000,000 bytes over 4 s gives 2,500,000 per second. The value is written to this
      // instance even when the getters forward to a root.
      internal set {
        m_EndTime = value;
        if(m_TransferBasis == TransferTimeBasisType.Bytes) {
          TimeSpan etime = m_EndTime - m_StartTime;
          double seconds = etime.TotalSeconds;
          if(seconds > 0) {
            m_BytesPerSecond = (long)(m_BytesTransferred / seconds);
          }
        }
      }
    }
    
    /// <summary>
    /// While no end is set (MinValue), or the end lies in the future, the current time is used.
    /// Otherwise the span is end minus start.
    /// </summary>
    public TimeSpan ElapsedTime {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.ElapsedTime;
        }
        
        // calculate the elapsed time
        DateTime endTime = DateTime.Now;
        return (endTime < m_EndTime || m_EndTime == DateTime.MinValue ? endTime : m_EndTime) - m_StartTime;
      }
    }

    public long BytesPerSecond {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_BytesPerSecond;
        }
        return m_BytesPerSecond;
      }
    }

    public ProgressFileList FileList {
      get {
        if(m_RootTransfering != null) {
          return m_RootTransfering.m_FileList;
        }
        return m_FileList;
      }
      internal set {
        m_FileList = value;
      }
    }

    /// <summary>
    /// Returns null until GlobalTransferInfo is assigned.
    /// </summary>
    public ITransferThreadInfoCollection Threads {
      get {
        if(m_CurrentTransferInfo == null) {
          return null;
        }
        return m_CurrentTransferInfo.Threads;
      }
    }

    // Temporarily stores the GlobalTransferInfo
    internal ComponentPro.IO.Transferrer.GlobalTransferInfo GlobalTransferInfo {
      get {
        return m_CurrentTransferInfo;
      }

      set {
        m_CurrentTransferInfo = value;
      }
    }
    
    private DictionaryEx<int, object> m_TagList = null;
    /// <summary>
    /// Creates the dictionary on first use. A null tag removes an existing key and a non-null tag
    /// stores or replaces it. A first call with null only creates the empty dictionary.
    /// </summary>
    public void SetTag(int keyId, object userTag) {
      if(m_TagList == null) {
        m_TagList = new DictionaryEx<int, object>();
      }
      else if(userTag == null) {
        if(m_TagList.ContainsKey(keyId)) {
          lock(m_TagList) {
            if(m_TagList.ContainsKey(keyId)) {
              m_TagList.Remove(keyId);
            }
          }
        }
      }

      if(userTag != null) {
        lock(m_TagList) {
          m_TagList[keyId] = userTag;
        }
      }
    }
    
    /// <summary>
    /// Returns null when nothing was ever stored or the key is absent.
    /// </summary>
    public object GetTag(int keyId) {
      if(m_TagList == null) {
        return null;
      }

      object tag;
      m_TagList.TryGetValue(keyId, out tag);
      return tag;
    }

    /// <summary>
    /// Returns null when the file list has been dropped, for example by ClearSharedInfo.
    /// </summary>
    internal ProgressFileItem GetAvailableDirectory() {
      if(m_FileList == null) {
        return null;
      }
      return m_FileList.GetAvailableDirectory();
    }

    /// <summary>
    /// Called with the directory item before each listing attempt in UpdateDirectoryMemberItems.
    /// </summary>
    internal delegate void InfoGetter(ProgressFileItem temp);
  }
}
