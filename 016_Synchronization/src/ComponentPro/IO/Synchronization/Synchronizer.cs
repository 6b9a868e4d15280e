/*
 * Synchronizes a set of files or folders by choosing one item as master and making the others
 * match it, reporting each decision through events. The public Synchronize calls and the async
 * wrappers reach SynchronizeSync, which copies the item lists, creates a session and calls
 * DoSynchronize. DoSynchronize runs stage 1 to filter the items, pick the master and name the
 * session. For files it then loads saved metadata, finds conflicts and comparison results in stage
 * 2, maps them to actions in stage 3, performs them in stage 4 and saves metadata. For folders it
 * walks the directory trees and calls DoSynchronize again for each file and subfolder, sharing one
 * session across the whole run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml;

namespace ComponentPro.IO.Synchronization
{
	/// <summary>
	/// Synchronizes files and folders.
	/// </summary>
	[AsyncSupportCode("", "RunSync", typeof(Synchronizer))]
	public class Synchronizer : ComponentPro.Diagnostics.ITraceSource, IAsyncOperationOwner
	{
		AsyncOperation IAsyncOperationOwner.CurrentOperation { get; set; }
		/// <summary>
		/// Sorts the irrelevant item indexes ascending, an order RemoveItemFromWorkList relies on
		/// to stop its backward scan early.
		/// </summary>
		private static AscendingIntComparer AscendingIntComparer = new AscendingIntComparer();
		/// <summary>
		/// Cache behind DefaultMetadataItem, shared by all instances and created on first use.
		/// </summary>
		private static FileInfoBase m_defaultMetadataFolder;
		/// <summary>
		/// UTF-16 encoding used to turn each item's type and path into bytes for the session
		/// checksum; changing it changes every session name, and with it the metadata file names
		/// and root XML element names derived from that name.
		/// </summary>
		private static Encoding Encoding = new UnicodeEncoding();
		/// <summary>
		/// Value stored under each handled path in the ProcessedContent tables; the shown code only
		/// checks whether a path key is present.
		/// </summary>
		private static object Processed = new object();

		/// <summary>Occurs after the synchronization actions are analyzed prior to actually being performed.</summary>
		public event EventHandler<SyncAnalysisEventArgs> Analysis;

		/// <summary>Occurs when file content comparison needs to take place.</summary>
		public event EventHandler<SyncCompareFileDataEventArgs> CompareFileData;

		/// <summary>Occurs when a conflict is detected.</summary>
		public event EventHandler<SyncConflictEventArgs> Conflict;

		/// <summary>Occurs after the synchronization file system actions are analyzed prior to actually being performed.</summary>
		public event EventHandler<SyncFolderAnalysisEventArgs> FolderOperationAnalysis;

		/// <summary>Occurs when the synchronization progresses, allowing you to decide whether to move onto the next file or to cancel.</summary>
		public event EventHandler<FolderSyncProgressionEventArgs> FolderSynchronizationProgression;

		/// <summary>Occurs when synchronizing folders, allowing you to choose the actual file to synchronize from a folder.</summary>
		public event EventHandler<GetSyncFileFromFolderEventArgs> GettingSynchronizationFileFromFolder;

		/// <summary>Occurs before loading synchronization meta data.</summary>
		public event EventHandler<LoadingSyncMetaDataEventArgs> LoadingMetaData;

		/// <summary>Occurs after synchronization meta data is loaded.</summary>
		public event EventHandler<LoadingSyncMetaDataEventArgs> MetaDataLoaded;

		/// <summary>Occurs after saving synchronization meta data.</summary>
		public event EventHandler<SyncMetaDataEventArgs> MetaDataSaved;

		/// <summary>Occurs before saving synchronization meta data.</summary>
		public event EventHandler<SyncMetaDataEventArgs> SavingMetaData;

		/// <summary>Occurs during file system actions to provide information about current progress.</summary>
		public event EventHandler<FileSystemProgressEventArgs> Progress;

		/// <summary>Creates an event session to be used for a synchronization.</summary>
		internal virtual SyncEventsSession CreateSession(object sender, object synchronizationEventsUserData)
		{
			SyncEventsSession session = new SyncEventsSession(this, synchronizationEventsUserData, sender, null);
			// Forwards the session's transfer progress to this object's Progress event, so
			// progress from every stage reaches subscribers through OnProgress.
			session.TransferStatistics.Progress += new EventHandler<FileSystemProgressEventArgs>(OnProgress);
			return session;
		}

		/// <summary>Raises the Analysis event.</summary>
		protected internal virtual void OnAnalysis(object sender, SyncAnalysisEventArgs e)
		{
			if (Analysis != null)
			{
				Analysis(sender, e);
			}
		}

		/// <summary>Raises the CompareFileData event.</summary>
		protected internal virtual void OnCompareFileData(object sender, SyncCompareFileDataEventArgs e)
		{
			if (CompareFileData != null)
			{
				CompareFileData(sender, e);
			}
		}

		/// <summary>Raises the Conflict event.</summary>
		protected internal virtual void OnConflict(object sender, SyncConflictEventArgs e)
		{
			if (Conflict != null)
			{
				Conflict(sender, e);
			}
		}

		/// <summary>Raises the FolderOperationAnalysis event.</summary>
		protected internal virtual void OnFolderOperationAnalysis(object sender, SyncFolderAnalysisEventArgs e)
		{
			if (FolderOperationAnalysis != null)
			{
				FolderOperationAnalysis(sender, e);
			}
		}

		/// <summary>Raises the FolderSynchronizationProgression event.</summary>
		protected internal virtual void OnFolderSynchronizationProgression(object sender, FolderSyncProgressionEventArgs e)
		{
			if (FolderSynchronizationProgression != null)
			{
				FolderSynchronizationProgression(sender, e);
			}
		}

		/// <summary>Raises the GettingSynchronizationFileFromFolder event.</summary>
		protected internal virtual void OnGettingSynchronizationFileFromFolder(object sender, GetSyncFileFromFolderEventArgs e)
		{
			if (GettingSynchronizationFileFromFolder != null)
			{
				GettingSynchronizationFileFromFolder(sender, e);
			}
		}

		/// <summary>Raises the LoadingMetaData event.</summary>
		protected internal virtual void OnLoadingMetaData(object sender, LoadingSyncMetaDataEventArgs e)
		{
			if (LoadingMetaData != null)
			{
				LoadingMetaData(sender, e);
			}
		}

		/// <summary>Raises the MetaDataLoaded event.</summary>
		protected internal virtual void OnMetaDataLoaded(object sender, LoadingSyncMetaDataEventArgs e)
		{
			if (MetaDataLoaded != null)
			{
				MetaDataLoaded(sender, e);
			}
		}

		/// <summary>Raises the MetaDataSaved event.</summary>
		protected internal virtual void OnMetaDataSaved(object sender, SyncMetaDataEventArgs e)
		{
			if (MetaDataSaved != null)
			{
				MetaDataSaved(sender, e);
			}
		}

		/// <summary>Raises the SavingMetaData event.</summary>
		protected internal virtual void OnSavingMetaData(object sender, SyncMetaDataEventArgs e)
		{
			if (SavingMetaData != null)
			{
				SavingMetaData(sender, e);
			}
		}

		/// <summary>Raises the Progress event.</summary>
		protected internal virtual void OnProgress(object sender, FileSystemProgressEventArgs e)
		{
			if (Progress != null)
			{
				Progress(sender, e);
			}
		}

		/// <summary>True if the Analysis event is used.</summary>
		internal virtual bool WantsAnalysis
		{
			// Stages test these flags before building event arguments; for example,
			// Stage2ConflictResolution calls the conflict handler only when WantsConflict is true,
			// and Stage3Analysis can ask for a retry only when WantsAnalysis is true.
			get { return Analysis != null; }
		}

		/// <summary>True if the CompareFileData event is used.</summary>
		internal virtual bool WantsCompareFileData
		{
			get { return CompareFileData != null; }
		}

		/// <summary>True if the Conflict event is used.</summary>
		internal virtual bool WantsConflict
		{
			get { return Conflict != null; }
		}

		/// <summary>True if the FolderOperationAnalysis event is used.</summary>
		internal virtual bool WantsFolderOperationAnalysis
		{
			get { return FolderOperationAnalysis != null; }
		}

		/// <summary>True if the FolderSynchronizationProgression event is used.</summary>
		internal virtual bool WantsFolderSynchronizationProgression
		{
			get { return FolderSynchronizationProgression != null; }
		}

		/// <summary>True if the GettingSynchronizationFileFromFolder event is used.</summary>
		internal virtual bool WantsGetSynchronizationFileFromFolder
		{
			get { return GettingSynchronizationFileFromFolder != null; }
		}

		/// <summary>True if the LoadingMetaData event is used.</summary>
		internal virtual bool WantsLoadingMetaData
		{
			get { return LoadingMetaData != null; }
		}

		/// <summary>True if the MetaDataLoaded event is used.</summary>
		internal virtual bool WantsMetaDataLoaded
		{
			get { return MetaDataLoaded != null; }
		}

		/// <summary>True if the MetaDataSaved event is used.</summary>
		internal virtual bool WantsMetaDataSaved
		{
			get { return MetaDataSaved != null; }
		}

		/// <summary>True if the SavingMetaData event is used.</summary>
		internal virtual bool WantsSavingMetaData
		{
			get { return SavingMetaData != null; }
		}

		/// <summary>True if the Progress event is used.</summary>
		internal virtual bool WantsSynchronizationProgression
		{
			get { return Progress != null; }
		}
		bool m_invokeFromCurrentThreads;

		/// <summary>Gets/sets whether notification events are invoked from the current threads.</summary>
		public bool InvokeFromCurrentThreads { get { return m_invokeFromCurrentThreads; } set { m_invokeFromCurrentThreads = value; } }

		/// <summary>
		/// Ids passed through the async helper so RunSync knows which SynchronizeSync overload to
		/// run.
		/// </summary>
		private enum MethodTypes
		{
			Synchronize,
			SynchronizeNoIndex,
		}

		/// <summary>
		/// Unpacks the argument array in exactly the order the matching SynchronizeAsync overload
		/// packed it, so adding a parameter means changing both places. The async operation's user
		/// state becomes the events' user data, and the operation object itself is passed as the
		/// last argument.
		/// </summary>
		private static object RunSync(object sender, AsyncOperation asyncOp, int methodId, params object[] args)
		{
			Synchronizer thisObj = (Synchronizer)sender;
			switch ((MethodTypes)methodId)
			{
				case MethodTypes.Synchronize: return thisObj.SynchronizeSync((SyncOptions)args[0], (int)args[1], (FileInfoBase)args[2], (System.Collections.IList)args[3], (System.Collections.IList)args[4], (SearchCondition)args[5], asyncOp.UserSuppliedState, asyncOp);
				case MethodTypes.SynchronizeNoIndex: return thisObj.SynchronizeSync(asyncOp.UserSuppliedState, (FileInfoBase)args[0], (SyncOptions)args[1], (SearchCondition)args[2], (FileInfoBase[])args[3], asyncOp);
				default: throw new ArgumentException(string.Format("Unexpected async method id: {0} of {1}.", methodId, typeof(Synchronizer).Name));
			}
		}
		/// <summary>Occurs when an asynchronous synchronization completes.</summary>
		public event ExtendedAsyncCompletedEventHandler<SyncResult> SynchronizeCompleted;
		/// <summary>Raises the SynchronizeCompleted event.</summary>
		protected virtual void OnSynchronizeCompleted(object sender, ExtendedAsyncCompletedEventArgs<SyncResult> e) { var h = SynchronizeCompleted; if(h != null) h(sender, e); }
		/// <summary>Asynchronously synchronizes the specified items.</summary>
		public System.Threading.Tasks.Task<SyncResult> SynchronizeAsync(SyncOptions options, int masterItemIndex, FileInfoBase metaDataItem, System.Collections.IList items, System.Collections.IList irrelevantItemIndexes, SearchCondition searchCondition, ExtendedAsyncCompletedEventHandler<SyncResult> callback, object userState = null)
		{
			// Arguments after the method id are packed in the order RunSync casts them: options,
			// master index, metadata item, items, irrelevant indexes, search condition.
			return AsyncHelper.RunAsync<SyncResult>(this, callback, userState, RunSync, (int)MethodTypes.Synchronize, options, masterItemIndex, metaDataItem, items, irrelevantItemIndexes, searchCondition);
		}
		/// <summary>Asynchronously synchronizes the specified items.</summary>
		public System.Threading.Tasks.Task<SyncResult> SynchronizeAsync(SyncOptions options, int masterItemIndex, FileInfoBase metaDataItem, System.Collections.IList items, System.Collections.IList irrelevantItemIndexes, SearchCondition searchCondition, object userState = null)
		{
			// Without a callback, completion is routed to OnSynchronizeCompleted, which raises
			// SynchronizeCompleted.
			return SynchronizeAsync(options, masterItemIndex, metaDataItem, items, irrelevantItemIndexes, searchCondition, OnSynchronizeCompleted, userState);
		}
		/// <summary>Asynchronously synchronizes the specified items.</summary>
		public System.Threading.Tasks.Task<SyncResult> SynchronizeAsync(FileInfoBase masterItem, SyncOptions options, SearchCondition searchCondition, FileInfoBase[] items, ExtendedAsyncCompletedEventHandler<SyncResult> callback, object userState = null)
		{
			// Packed as master item, options, search condition, items, which is the order RunSync
			// reads for SynchronizeNoIndex.
			return AsyncHelper.RunAsync<SyncResult>(this, callback, userState, RunSync, (int)MethodTypes.SynchronizeNoIndex, masterItem, options, searchCondition, items);
		}
		/// <summary>Asynchronously synchronizes the specified items.</summary>
		public System.Threading.Tasks.Task<SyncResult> SynchronizeAsync(FileInfoBase masterItem, SyncOptions options, SearchCondition searchCondition, FileInfoBase[] items, object userState = null)
		{
			return SynchronizeAsync(masterItem, options, searchCondition, items, OnSynchronizeCompleted, userState);
		}
		object m_traceSource;

		/// <summary>Gets/sets the source object that will be used when creating Traces defined in the TraceListenerManager.</summary>
		public object TraceSource { get { return m_traceSource; } set { m_traceSource = value; } }
		ComponentPro.Diagnostics.XTrace m_traceListenerManager;

		/// <summary>Gets/sets the instance that will help this object to create trace entries.</summary>
		public ComponentPro.Diagnostics.XTrace TraceListenerManager { get { return m_traceListenerManager; } set { m_traceListenerManager = value; } }

		/// <summary>
		/// Marks lists that SynchronizeSync builds for its own use. A list already of this type is
		/// worked on in place, and any other list is copied first, so stage 1's removals and
		/// replacements stay off a list passed in by a public caller. Only this class can create
		/// one, which lets nested folder runs hand their lists on without copying.
		/// </summary>
		private class WorkArrayList : ArrayList
		{
			public WorkArrayList() { }
			public WorkArrayList(ICollection collection) : base(collection) { }
			public WorkArrayList(int capacity) : base(capacity) { }
		}

		internal static void Log(object source, ComponentPro.Diagnostics.TraceEventType level, string message)
		{
			// Writes through the default trace instance under the fixed category FileSync, not
			// through TraceListenerManager.
			ComponentPro.Diagnostics.XTrace.Default.WriteLine(source, level, "FileSync", message);
		}

		internal static void Log(object source, ComponentPro.Diagnostics.TraceEventType level, string format, params object[] args)
		{
			ComponentPro.Diagnostics.XTrace.Default.WriteLine(source, level, "FileSync", format, args);
		}

		internal static Array CopyArray(Array dest, Array source, bool deep)
		{
			// With deep false, or with a null source, the source array itself is returned.
			// Otherwise the data goes into dest when the lengths match, and a clone of source is
			// returned when they don't. For example, a 3-element dest with a 3-element source
			// comes back filled, while a 2-element dest yields a new clone.
			if (deep && source != null)
			{
				if (dest != null && dest.Length == source.Length)
				{
					Array.Copy(source, dest, source.Length);
					return dest;
				}
				return (Array)source.Clone();
			}
			return source;
		}

		internal static Array CopyArray(Array dest, Array source, Type type)
		{
			// A null source gives null. Otherwise dest is reused when it has the same length, or a
			// new array of the given element type is allocated, and all elements are then copied.
			if (source == null)
			{
				return null;
			}
			int length = source.Length;
			if (dest == null || dest.Length != length)
			{
				dest = Array.CreateInstance(type, length);
			}
			Array.Copy(source, dest, length);
			return dest;
		}

		internal static Array CopyArray(Array dest, ArrayList source, Type type)
		{
			if (source == null)
			{
				return null;
			}
			// dest is reused only when its length equals the list's count; otherwise a new typed
			// array is built from the list. SynchronizeFolderEntities passes a null dest, so it
			// gets a fresh array every time.
			if (dest != null && dest.Length == source.Count)
			{
				source.CopyTo(dest);
				return dest;
			}
			return source.ToArray(type);
		}

		/// <summary>Returns true if the list holds at least one item and every item in it is a folder.</summary>
		public static bool ContainsFolder(IList items)
		{
			// Entries that aren't FileInfoBase are skipped. A list like [folder, text, folder]
			// returns true, a list holding no FileInfoBase at all returns false, and the first
			// file found ends the scan with false.
			int count = items.Count;
			if (count <= 0)
			{
				return false;
			}
			bool allFolders = true;
			bool anyItem = false;
			for (int i = 0; i < count; i++)
			{
				FileInfoBase item = items[i] as FileInfoBase;
				if (item != null)
				{
					anyItem = true;
					if (!item.IsDirectory)
					{
						allFolders = false;
						break;
					}
				}
			}
			return allFolders && anyItem;
		}

		/// <summary>Synchronizes the specified item collections of any number of files and folders using default settings. Unspecified arguments are null.</summary>
		public SyncResult Synchronize(SearchCondition searchCondition, params FileInfoBase[] items)
		{
			// A master index of -1 lets stage 1 choose the most recently written relevant file as
			// master. Metadata goes to the shared in-memory default folder.
			SyncOptions options = SyncOptions.Default;
			FileInfoBase metaDataItem = DefaultMetadataItem;

			return Synchronize(options, -1, metaDataItem, items, null, searchCondition, null);
		}

		/// <summary>
		/// Lazily creates a folder with a fixed name in a new MemoryFileSystem and caches its info,
		/// so metadata handled by the default overloads lives in memory only.
		/// </summary>
		private static FileInfoBase DefaultMetadataItem
		{
			get
			{
				if (m_defaultMetadataFolder == null)
				{
					const string defaultName = "IxsaVo";
					MemoryFileSystem memoryFileSystem = new MemoryFileSystem();
					memoryFileSystem.CreateDirectory(defaultName);
					m_defaultMetadataFolder = memoryFileSystem.GetItemInfoSync(defaultName, GetItemInfoParts.All, null);
				}
				return m_defaultMetadataFolder;
			}
		}

		/// <summary>Synchronizes the specified item collections of any number of files and folders using default settings. Unspecified arguments are null.</summary>
		public SyncResult Synchronize(SearchCondition searchCondition, int masterItemIndex, params FileInfoBase[] items)
		{
			SyncOptions options = SyncOptions.Default;
			FileInfoBase metaDataItem = DefaultMetadataItem;

			return Synchronize(options, masterItemIndex, metaDataItem, items, null, searchCondition, null);
		}

		/// <summary>Synchronizes the specified item collections of any number of files and folders using default settings.</summary>
		public SyncResult Synchronize(FileInfoBase masterItem, SyncOptions options, SearchCondition searchCondition, params FileInfoBase[] items)
		{
			// Passes null as the event user data.
			return Synchronize(null, masterItem, options, searchCondition, items);
		}

		/// <summary>Synchronizes the specified item collections of any number of files and folders using default settings. Unspecified arguments are null.</summary>
		public SyncResult Synchronize(SearchCondition searchCondition, object syncEventsUserData, params FileInfoBase[] items)
		{
			SyncOptions options = SyncOptions.Default;
			FileInfoBase metaDataItem = DefaultMetadataItem;

			return Synchronize(options, -1, metaDataItem, items, null, searchCondition, syncEventsUserData);
		}

		/// <summary>Synchronizes the specified item collections of any number of files and folders using default settings. Unspecified arguments are null.</summary>
		public SyncResult Synchronize(SearchCondition searchCondition, int masterItemIndex, object syncEventsUserData, params FileInfoBase[] items)
		{
			SyncOptions options = SyncOptions.Default;
			FileInfoBase metaDataItem = DefaultMetadataItem;

			return Synchronize(options, masterItemIndex, metaDataItem, items, null, searchCondition, syncEventsUserData);
		}

		/// <summary>Synchronizes the specified item collections of any number of files and folders using default settings.</summary>
		public SyncResult Synchronize(object syncEventsUserData, FileInfoBase masterItem, SyncOptions options, SearchCondition searchCondition, params FileInfoBase[] items)
		{
			return SynchronizeSync(syncEventsUserData, masterItem, options, searchCondition, items, null);
		}

		private SyncResult SynchronizeSync(object syncEventsUserData, FileInfoBase masterItem, SyncOptions options, SearchCondition searchCondition, FileInfoBase[] items, AsyncOperation asyncOp)
		{
			// Turns a master item object into its index. If the master isn't in the list, the
			// index stays -1, so stage 1 picks a master itself and the result carries
			// MasterItemNotFound. For example, a master that IsSameAs reports equal to items[2]
			// gives index 2.
			int masterItemIndex = -1;
			SyncResult syncResult = SyncResult.None;
			if (items != null && masterItem != null)
			{
				masterItemIndex = LastIndexOf(items, masterItem);
				if (masterItemIndex < 0)
				{
					syncResult |= SyncResult.MasterItemNotFound;
				}
			}
			return syncResult | SynchronizeSync(options, masterItemIndex, DefaultMetadataItem, items, null, searchCondition, syncEventsUserData, asyncOp);
		}

		/// <summary>
		/// Searches from the end, accepting the same reference or an item that IsSameAs reports
		/// equal, so with duplicates the last match wins: matches at 0 and 3 return 3. Arrays of
		/// FileInfoBase are scanned directly, while other lists are cast entry by entry. The only
		/// caller passes a non-null target.
		/// </summary>
		private static int LastIndexOf(IList items, FileInfoBase target)
		{
			FileInfoBase[] files = items as FileInfoBase[];
			if (files != null)
			{
				for (int i = files.Length - 1; i >= 0; i--)
				{
					FileInfoBase item = files[i];
					if ((object)target == (object)item || target.IsSameAs(item))
					{
						return i;
					}
				}
				return -1;
			}
			else
			{
				for (int i = items.Count - 1; i >= 0; i--)
				{
					FileInfoBase item = (FileInfoBase)items[i];
					if ((object)target == (object)item || target.IsSameAs(item))
					{
						return i;
					}
				}
				return -1;
			}
		}

		/// <summary>Synchronizes the specified item collections of any number of files and folders using default settings.</summary>
		public SyncResult Synchronize(SyncOptions options, int masterItemIndex, FileInfoBase metaDataItem, IList items, IList irrelevantItemIndexes, SearchCondition searchCondition, object syncEventsUserData)
		{
			return SynchronizeSync(options, masterItemIndex, metaDataItem, items, irrelevantItemIndexes, searchCondition, syncEventsUserData, null);
		}

		private SyncResult SynchronizeSync(SyncOptions options, int masterItemIndex, FileInfoBase metaDataItem, IList items, IList irrelevantItemIndexes, SearchCondition searchCondition, object syncEventsUserData, AsyncOperation asyncOp)
		{
			SyncResult syncResult = SyncResult.None;

			WorkArrayList workItems = items as WorkArrayList;
			if (workItems == null)
			{
				// A null list becomes an empty one, so later stages can count and index it without
				// null checks.
				if (items != null)
				{
					workItems = new WorkArrayList(items);
				}
				else
				{
					workItems = new WorkArrayList(1);
				}
			}

			WorkArrayList workIrrelevantItemIndexes = irrelevantItemIndexes as WorkArrayList;
			if (workIrrelevantItemIndexes == null)
			{
				if (irrelevantItemIndexes != null)
				{
					workIrrelevantItemIndexes = new WorkArrayList(irrelevantItemIndexes);
				}
				else
				{
					workIrrelevantItemIndexes = new WorkArrayList(1);
				}
			}

			// A null options object falls back to the defaults before anything reads it.
			if (options == null)
			{
				options = SyncOptions.Default;
			}

			//item indexes need to be sorted in ascending order if changes are made until they are analyzed
			workIrrelevantItemIndexes.Sort(AscendingIntComparer);

			// Each public call gets a new session. Nested folder runs reuse it through
			// DoSynchronize, so its result flags and statistics accumulate across the whole run.
			SyncEventsSession session = CreateSession(null, syncEventsUserData);

			session.TransferStatistics.GlobalTransferInfo = new Transferrer.Context(this);

			// The transfer statistics take their recursion and tree-building settings from the
			// sync options; the folder walk later reads Recursive and BuildDirectoryTree from
			// here.
			session.TransferStatistics.Options = new MultiFileOperationOptions();
			session.TransferStatistics.Options.Recursive = options.Recursive;
			session.TransferStatistics.Options.BuildDirectoryTree = options.BuildDirectoryTree;
			session.TransferStatistics.scalingFactor = ScalingFactor.Individual;

			ProgressFileItem progressItem = null;

			try
			{
				if (items != null && items.Count > 0)
				{
					// Only the item at masterItemIndex is acted on here. If it passes the filter
					// and is a file, a progress item is made for it so that stage 4 can report
					// copies, deletions and skips against it.
					for (int i = 0; i < items.Count; i++)
					{
						if (i == masterItemIndex)
						{
							FileInfoBase item = items[i] as FileInfoBase;
							uint checksum = 0;
							if (PerformFirstPassOnItem(session, item, options.PerformRefresh, ref checksum, searchCondition))
							{
								if (item.IsFile)
								{
									progressItem = session.TransferStatistics.CreateProgressItem(session.AsyncOp, -1, item.FileSystem, null, ref item, null, null, true, false);
									// Extra bytes are counted for every slave beyond the first.
									// For example, 4 items with a 1,000-byte master add 2,000
									// bytes to TotalBytes.
									if (items.Count > 2)
									{
										session.TransferStatistics.TotalBytes += (items.Count - 2) * progressItem.Length;
									}
								}
							}
						}
					}
				}

				// DoSynchronize returns the session's accumulated flags, which are ORed with the
				// flags gathered here.
				syncResult |= DoSynchronize(session, progressItem, options, masterItemIndex, metaDataItem, workItems, workIrrelevantItemIndexes, searchCondition);

				return syncResult;
			}
			finally
			{
				// Runs whether DoSynchronize returns, is canceled or throws, so the end time and
				// the completion progress report are produced in every case.
				session.TransferStatistics.Ended = DateTime.UtcNow;
				session.OnProgress(TransferState.MultiFileOperationCompleted);
			}
		}

		/// <summary>
		/// Runs the stages for one item set and returns the session's flags. Because the session is
		/// shared, in a folder synchronization the returned value also includes flags set by
		/// earlier files.
		/// </summary>
		private SyncResult DoSynchronize(SyncEventsSession session, ProgressFileItem progressItem, SyncOptions options, int masterItemIndex, FileInfoBase metaDataItem, WorkArrayList workItems, WorkArrayList workIrrelevantItemIndexes, SearchCondition filters)
		{
			bool folderOps;
			bool proceed;

			//stage 1
			int itemCount = workItems.Count;
			// An index past the end is dropped to -1 and flagged, so stage 1 picks the master.
			// This check is made against the list as it was before stage 1 removes anything.
			if (masterItemIndex >= itemCount)
			{
				masterItemIndex = -1;
				session.SynchronizationResult |= SyncResult.MasterItemNotFound;
			}

			// Later stages read options through session.Options. It is replaced on every call,
			// including the nested calls made for each file and each subfolder of a folder
			// synchronization.
			session.Options = (SyncOptions)options.Clone();
			// Records whether the caller named a master, before stage 1 can replace the index.
			bool hasMasterItemIndex = (masterItemIndex >= 0);

			masterItemIndex = Stage1MasterItem(
				session,
				session.Options,
				metaDataItem,
				workItems,
				workIrrelevantItemIndexes,
				masterItemIndex,
				out folderOps,
				out proceed,
				filters
			);

			if (!proceed)
			{
				session.SynchronizationResult |= SyncResult.Canceled;

				return session.SynchronizationResult;
			}

			// folderOps is true only when every remaining item is a folder. A mix of files and
			// folders has already been turned into files by stage 1.
			if (!folderOps)
			{
				//Synchronizing FILES

				if ((session.SynchronizationResult & SyncResult.FolderSynchronization) == 0)
				{
					session.SynchronizationResult |= SyncResult.FileSynchronization;
				}

				// Metadata is read only when it is enabled, stage 1 gave the session a non-empty
				// name, and there are at least two items.
				if (options.UseMetaData && session.Name.Length > 0 && workItems.Count > 1)
				{
					proceed = LoadMetaData(session, session.Options, metaDataItem);
					if (!proceed)
					{
						session.SynchronizationResult |= SyncResult.Canceled;

						return session.SynchronizationResult;
					}
				}

				// The arrays below are sized after stage 1's removals and stay parallel to files:
				// index i in reasons, actions and dataEqualToMaster refers to files[i] in every
				// stage.
				FileInfoBase[] files = (FileInfoBase[])workItems.ToArray(typeof(FileInfoBase));
				itemCount = files.Length;
				//stage 2
				SyncConflictReason[] reasons = new SyncConflictReason[itemCount];
				SyncAction[] actions = new SyncAction[itemCount];
				FileComparisonResult[] dataEqualToMaster = new FileComparisonResult[itemCount];

				bool retry = false;
				bool abort;
				DateTime lastSynchronizationDate;
				do
				{
					// Remembers whether this pass is already the retry, for the limit applied
					// after stage 3.
					bool retried = retry;
					masterItemIndex = Stage2ConflictResolution(
						session,
						progressItem,
						session.Options,
						files,
						masterItemIndex,
						hasMasterItemIndex,
						reasons,
						actions,
						ref dataEqualToMaster,
						out proceed
					);

					if (!proceed)
					{
						session.SynchronizationResult |= SyncResult.Canceled;

						return session.SynchronizationResult;
					}

					//stage 3
					lastSynchronizationDate = session.LastSynchronizationDate;
					abort = Stage3Analysis(
						session,
						session.Options,
						files,
						masterItemIndex,
						lastSynchronizationDate,
						actions,
						reasons,
						dataEqualToMaster,
						out proceed,
						out retry
					);

					// Stages 2 and 3 run once more with the master the Analysis handler chose. If
					// stage 2 drops it again (all files equal, or a conflict left open), that run stands.
					retry = retry && !retried;
					if (retry)
					{
						// The retry uses the master index the Analysis handler left in the
						// session's analysis arguments.
						masterItemIndex = session.AnalysisArgs.MasterFileIndex;
					}
				}
				while (!abort && retry != false);

				// Stage 4 and the metadata save run only when the Analysis handler didn't abort.
				if (!abort)
				{
					//stage 4
					Stage4FileOperations(
						session,
						progressItem,
						session.Options,
						files,
						masterItemIndex,
						lastSynchronizationDate,
						actions,
						reasons
					);

					// Preview runs don't save, so a preview never moves the stored last
					// synchronization date forward. The same name and item-count conditions as for
					// loading apply.
					if (!session.Options.PreviewOnly && session.Options.UseMetaData && session.Name.Length > 0 && files.Length > 1)
					{
						SaveMetaData(session, session.Options, metaDataItem, folderOps);
					}
				}

				if (abort)
				{
					session.SynchronizationResult |= SyncResult.Canceled;
				}
			}
			else
			{
				//Synchronizing FOLDERS
				if (!session.IsAFolderSynchronization)
				{
					this.SynchronizeFolders(
						session,
						options,
						masterItemIndex,
						metaDataItem,
						workItems,
						workIrrelevantItemIndexes,
						filters
					);

					//to get rid of file sync result when folder sync result was returned only because we switched to folder sync
					session.SynchronizationResult &= ~(SyncResult.FileSynchronization | SyncResult.NoFileSynchronizationRequested);

					// If the run both synchronized items and reported no action, ItemsSynchronized
					// is cleared so the result reads as no action taken.
					const SyncResult actualResult = SyncResult.ItemsSynchronized | SyncResult.NoActionTaken;
					if ((session.SynchronizationResult & actualResult) == actualResult)
					{
						session.SynchronizationResult &= ~SyncResult.ItemsSynchronized;
					}
				}
				else
				{
					this.SynchronizeFolderEntities(
						session,
						progressItem,
						session.Options,
						masterItemIndex,
						metaDataItem,
						workItems,
						workIrrelevantItemIndexes,
						filters
					);
				}
			}

			return session.SynchronizationResult;
		}

		/// <summary>
		/// Cleans the list in place and picks a master. The first pass drops null or filtered items
		/// and anything that is neither a file nor a folder, keeping the irrelevant indexes
		/// aligned. The second pass feeds every file into the checksum and tracks the
		/// latest-written relevant file. When files and folders are mixed, each folder is replaced
		/// by its child file of the master's name, or by what the
		/// GettingSynchronizationFileFromFolder handler supplies; folders left without a file are
		/// removed. Returns the master index, which may be -1.
		/// </summary>
		private static int Stage1MasterItem(SyncEventsSession session, SyncOptions options, FileInfoBase metaDataItem, ArrayList items, ArrayList irrelevantItemIndexes, int masterItemIndex, out bool allFolder, out bool proceed, SearchCondition filters)
		{
			proceed = true;

			int masterFolderIndex = -1;
			bool folders = false;
			allFolder = true;

			DateTime latestWriteDateTime = DateTime.MinValue;
			uint checksum = 0;

			FileInfoBase anyExistingFile = null;

			bool folderSpecifiedAsMasterItem = false;
			bool calculateChecksum = true;
			bool recalculateMasterItem = masterItemIndex < 0;

			int i;
			bool refreshItem = options.PerformRefresh;

			// Walks from the end so that RemoveItemFromWorkList can delete at i without shifting
			// the items still to be visited.
			for (i = items.Count - 1; i >= 0; i--)
			{
				FileInfoBase item = items[i] as FileInfoBase;
				bool valid = PerformFirstPassOnItem(session, item, refreshItem, ref checksum, filters);
				if (valid)
				{
					if (!item.IsFile)
					{
						if (item.IsDirectory)
						{
							if (masterItemIndex == i)
							{
								folderSpecifiedAsMasterItem = true;
							}
							folders = true;
						}
						else
						{
							// An item that reports itself as neither a file nor a folder is
							// removed like a filtered one, but without setting SomeItemsFiltered.
							valid = false;
						}
					}
				}
				else
				{
					session.SynchronizationResult |= SyncResult.SomeItemsFiltered;
				}

				if (!valid)
				{
					RemoveItemFromWorkList(i, items, irrelevantItemIndexes);

					// If the removed item was the master, a new master will be taken from the
					// latest-written file.
					if (i == masterItemIndex)
					{
						masterItemIndex = -1;
						recalculateMasterItem = true;
					}
				}
			}

			FileInfoBase item2;
			for (i = items.Count - 1; i >= 0; i--)
			{
				item2 = (FileInfoBase)items[i];

				// Folders are skipped here; in a mixed set they are handled below, once a child
				// file has been chosen for each.
				if (!item2.IsDirectory)
				{
					anyExistingFile = item2;
					allFolder = false;
					if (calculateChecksum)
					{
						CalculateChecksumFromItem(session, ref checksum, item2);
					}
					UpdateLatestFileIndex(item2, i, irrelevantItemIndexes, ref masterFolderIndex, ref latestWriteDateTime);
				}
			}

			// Example: files at indexes 0, 1 and 2 written at 10:00, 11:00 and 11:00 are visited
			// from 2 down. Index 2 is taken first, and index 1 doesn't replace it because its time
			// isn't strictly later, so the master becomes 2.
			if (recalculateMasterItem)
			{
				masterItemIndex = masterFolderIndex;
			}

			// An empty list counts as not all folders, so it takes the file path in DoSynchronize
			// rather than the folder walk.
			if (items.Count <= 0)
			{
				allFolder = false;
			}

			if (!allFolder)
			{
				if (folders)
				{
					FileInfoBase masterSlaveFile;
					// The name to look for in each folder comes from the master when the master is
					// a file. Otherwise it comes from the last file seen in the second pass, which
					// is the lowest-indexed file because that loop runs backwards.
					if (masterItemIndex >= 0 && !folderSpecifiedAsMasterItem)
					{
						masterSlaveFile = (FileInfoBase)items[masterItemIndex];
					}
					else
					{
						masterSlaveFile = anyExistingFile;
					}

					GetSyncFileFromFolderEventArgs getFileFromFolderArgs = session.GetFileFromFolderArgs;
					// Fills the shared event arguments once for the whole item set; the per-folder
					// call below only supplies the folder and its proposed child.
					session.SetGetFileFromFolderArgs(
						(FileInfoBase[])items.ToArray(typeof(FileInfoBase)),
						false,
						masterItemIndex,
						null,
						null
					);

					string masterSlaveFileName;
					if (masterSlaveFile != null)
					{
						masterSlaveFileName = masterSlaveFile.Name;
					}
					else
					{
						masterSlaveFileName = null;
					}
					for (i = items.Count - 1; i >= 0; i--)
					{
						FileInfoBase item = items[i] as FileInfoBase;
						if (item != null)
						{
							if (item.IsDirectory)
							{
								if (masterSlaveFileName != null)
								{
									// Proposes the folder's child with the chosen name as the file
									// to synchronize. The value read back afterwards decides the
									// slot, and a null result drops the folder. With no name at
									// all, the proposal is null.
									item2 = item.CreateChildFileInfo(masterSlaveFileName);
								}
								else
								{
									item2 = null;
								}

								session.SetGetFileFromFolderArgs(item, item2);
								session.OnGettingSynchronizationFileFromFolder();
								item2 = getFileFromFolderArgs.SynchronizationFile;
								if (item2 != null)
								{
									// The folder's slot now holds the chosen file, which also
									// joins the checksum and the latest-file search.
									items[i] = item2;
									if (calculateChecksum)
									{
										CalculateChecksumFromItem(session, ref checksum, item2);
									}
									UpdateLatestFileIndex(item2, i, irrelevantItemIndexes, ref masterFolderIndex, ref latestWriteDateTime);
								}
								else
								{
									if (i == masterItemIndex)
									{
										masterItemIndex = -1;
										recalculateMasterItem = true;
									}
									RemoveItemFromWorkList(i, items, irrelevantItemIndexes);
								}
							}
						}
					}
				}

				// A master that was removed or never given is replaced by the latest-written
				// relevant file; if there is none, it stays -1.
				if (recalculateMasterItem || masterItemIndex < 0)
				{
					masterItemIndex = masterFolderIndex;
				}
			}

			// The session name is a fixed prefix followed by the checksum as eight upper-case hex
			// digits, so checksum 0x00A1B2C3 gives a name ending in 00A1B2C3. The same items in
			// the same order give the same name, and so reach the same saved record. A zero
			// checksum gives an empty name, which turns off loading and saving metadata.
			if (calculateChecksum)
			{
				if (checksum != 0)
				{
					session.Name = string.Format("ComponentProSync_{0:X8}", checksum);
				}
				else
				{
					session.Name = string.Empty;
				}
			}

			return masterItemIndex;
		}

		/// <summary>
		/// Ignores indexes listed as irrelevant. The first relevant file seen is taken outright,
		/// and later ones replace it only with a strictly later write time, so ties keep the file
		/// seen first. A call with the index already held changes nothing.
		/// </summary>
		private static void UpdateLatestFileIndex(FileInfoBase file, int currentIndex, ArrayList irrelevantItemIndexes, ref int latestFileIndex, ref DateTime latestWriteDateTime)
		{
			if (!irrelevantItemIndexes.Contains(currentIndex))
			{
				DateTime writeTime = file.LastWriteTime;
				if (latestFileIndex >= 0 && latestFileIndex != currentIndex)
				{
					if (writeTime > latestWriteDateTime)
					{
						latestFileIndex = currentIndex;
						latestWriteDateTime = writeTime;
					}
				}
				else if (latestFileIndex != currentIndex)
				{
					latestFileIndex = currentIndex;
					latestWriteDateTime = writeTime;
				}
			}
		}

		private static void CalculateChecksumFromItem(SyncEventsSession session, ref uint checksum, FileInfoBase item)
		{
			// Joins the item's runtime type name and full path with a tilde, encodes the text with
			// the class's UTF-16 encoding and feeds the bytes into the running checksum.
			string combined = string.Format("{0}~{1}", item.GetType().FullName, item.FullName);
			byte[] bytes = Encoding.GetBytes(combined);
			checksum = Checksums.CalculateAdler32Checksum(checksum, bytes, 0, bytes.Length);
		}

		/// <summary>
		/// An item is valid when it isn't null and either no filter is given or the filter answers
		/// Yes; any other filter result rejects it. Refreshing first lets the filter see current
		/// attributes.
		/// </summary>
		private static bool PerformFirstPassOnItem(SyncEventsSession session, FileInfoBase item, bool performRefresh, ref uint checksum, SearchCondition filters)
		{
			bool valid = false;

			if (item == null)
			{
				return valid;
			}

			if (performRefresh)
			{
				item.Refresh();
			}

			if (filters != null && filters.Matches(item, null, MatchOptions.CheckFileType) != MatchResult.Yes)
			{
				//filtered out
				return valid;
			}

			valid = true;

			return valid;
		}

		/// <summary>
		/// Example: with irrelevant indexes [1, 3, 5] and index 3 removed, the backward scan turns
		/// 5 into 4, deletes 3, and stops at 1, leaving [1, 4]. The early stop is correct only
		/// because the list is sorted ascending.
		/// </summary>
		private static void RemoveItemFromWorkList(int index, IList items, IList irrelevantItemIndexes)
		{
			//irrelevant item indexes need update, they are sorted ascending
			for (int i = irrelevantItemIndexes.Count - 1; i >= 0; i--)
			{
				int irrIndex = (int)irrelevantItemIndexes[i];
				if (irrIndex > index)
				{
					irrelevantItemIndexes[i] = irrIndex - 1;
				}
				else if (irrIndex == index)
				{
					irrelevantItemIndexes.RemoveAt(i);
				}
				else
				{
					break;
				}
			}
			items.RemoveAt(index);
		}

		/// <summary>
		/// Reads the last synchronization date for this session from XML. A LoadingMetaData handler
		/// can cancel, supply its own reader or turn reading off; otherwise the file from
		/// MetaDataObtainFileFromIFileInfo is opened if it exists. Returns false when Cancel is
		/// set; a missing file or unreadable XML just leaves no saved date.
		/// </summary>
		private static bool LoadMetaData(SyncEventsSession session, SyncOptions options, FileInfoBase metaDataItem)
		{
			#region load meta data
			// MaxValue stands for no saved date. Stage 2 then flags no file as modified since the
			// last synchronization, because no write time is later than MaxValue.
			session.LastSynchronizationDate = DateTime.MaxValue;
			session.LastSynchronizationChecksums = null;

			LoadingSyncMetaDataEventArgs loadingMetaDataArgs = session.MetaDataLoadArgs;
			loadingMetaDataArgs.MetaDataItem = metaDataItem;
			loadingMetaDataArgs.MetaDataFile = null;
			loadingMetaDataArgs.MetaDataXmlReader = null;
			loadingMetaDataArgs.MetaDataXmlWriter = null;
			loadingMetaDataArgs.AllowMetaDataFileDataAccess = true;
			loadingMetaDataArgs.Cancel = false;

			session.OnLoadingMetaData();
			if (loadingMetaDataArgs.Cancel)
			{
				return false;
			}

			XmlReader reader = loadingMetaDataArgs.MetaDataXmlReader;
			XmlTextReader textReader = null;

			// When the handler supplied no reader, the default metadata location is used; if the
			// file doesn't exist there, there is nothing to read.
			if (reader == null && metaDataItem != null)
			{
				FileInfoBase metaDataFile = MetaDataObtainFileFromIFileInfo(
					session,
					options,
					metaDataItem
				);
				loadingMetaDataArgs.MetaDataFile = metaDataFile;

				if (metaDataFile != null && metaDataFile.Exists)
				{
					// The file is opened with sharing that lets others read, write and delete it
					// while it is being read.
					textReader = new XmlTextReader(metaDataFile.OpenRead(FileShare.ReadWrite | FileShare.Delete));
					textReader.XmlResolver = null;
					reader = textReader;
					loadingMetaDataArgs.MetaDataXmlReader = reader;
				}
			}

			if (loadingMetaDataArgs.AllowMetaDataFileDataAccess && reader != null)
			{
				try
				{
					// Expects a root element named after the session. A file written for another
					// item set throws XmlException here, which is caught, leaving no saved date.
					// Each SynchronizationDateUtc element holds a UTC file-time integer that is
					// converted to local time. The loop skips other nodes until the matching end
					// element or the end of the file.
					reader.ReadStartElement(session.Name);
					do
					{
						if (reader.IsStartElement() && reader.Name.Equals("SynchronizationDateUtc"))
						{
							long dateTimeValue = Convert.ToInt64(reader.ReadString());
							session.LastSynchronizationDate = DateTime.FromFileTimeUtc(dateTimeValue);
							session.LastSynchronizationDate = session.LastSynchronizationDate.ToLocalTime();
						}
						reader.Skip();
					}
					while (!reader.EOF && (reader.NodeType != XmlNodeType.EndElement || !reader.Name.Equals(session.Name)));
				}
				catch (XmlException)
				{
					//ignored
				}
			}
			// IsFirstSynchronization reads this flag: a saved date means an earlier run.
			session.HasMetaData = session.LastSynchronizationDate != DateTime.MaxValue;

			// The loaded event is raised before the reader is closed, so its handler can still use
			// it.
			session.OnMetaDataLoaded();

			if (textReader != null)
			{
				textReader.Close();
			}

			if (session.LastSynchronizationDate != DateTime.MaxValue)
			{
				session.SynchronizationResult |= SyncResult.MetadataLoaded;
			}
			#endregion load meta data

			return !loadingMetaDataArgs.Cancel;
		}

		/// <summary>
		/// Writes the session's last synchronization date as a single element under a root named
		/// after the session. The target is either a writer supplied by a SavingMetaData handler or
		/// the metadata file opened for writing. The value is the UTC file-time integer that
		/// LoadMetaData parses back.
		/// </summary>
		private static void SaveMetaData(SyncEventsSession session, SyncOptions options, FileInfoBase metaDataItem, bool folderOperation)
		{
			SyncMetaDataEventArgs saveMetaDataArgs = session.MetaDataSaveArgs;
			saveMetaDataArgs.MetaDataItem = metaDataItem;
			saveMetaDataArgs.MetaDataXmlReader = null;
			saveMetaDataArgs.MetaDataXmlWriter = null;

			session.OnSavingMetaData();

			XmlWriter writer = saveMetaDataArgs.MetaDataXmlWriter;
			XmlTextWriter textWriter = null;

			if (writer == null && metaDataItem != null)
			{
				FileInfoBase metaDataFile = MetaDataObtainFileFromIFileInfo(
					session,
					options,
					metaDataItem
				);
				saveMetaDataArgs.MetaDataFile = metaDataFile;

				Stream stream = metaDataFile.OpenWrite(true, FileShare.ReadWrite | FileShare.Delete);
				textWriter = new XmlTextWriter(stream, System.Text.Encoding.Unicode);
				writer = textWriter;
				saveMetaDataArgs.MetaDataXmlWriter = writer;
				textWriter.Formatting = Formatting.Indented;
				textWriter.Indentation = 4;
				textWriter.WriteStartDocument();
			}

			// A handler can clear AllowMetaDataFileDataAccess to keep the entry from being
			// written. The writer is flushed before MetaDataSaved is raised, so the handler sees
			// the written data.
			if (saveMetaDataArgs.AllowMetaDataFileDataAccess && writer != null)
			{
				writer.WriteStartElement(session.Name);
				string dateTimeValue = session.LastSynchronizationDate.ToFileTimeUtc().ToString();
				writer.WriteElementString("SynchronizationDateUtc", dateTimeValue);
				writer.WriteEndElement();
				writer.Flush();
			}

			session.OnMetaDataSaved();

			if (textWriter != null)
			{
				textWriter.Close();
			}
		}

		/// <summary>
		/// A folder yields a child file named with an underscore, the session name and .xml, so
		/// session name N gives _N.xml. A file is used as is, except during a folder
		/// synchronization, where only a folder is accepted. An item that is neither a file nor a
		/// folder throws.
		/// </summary>
		private static FileInfoBase MetaDataObtainFileFromIFileInfo(SyncEventsSession session, SyncOptions options, FileInfoBase metaDataItem)
		{
			if (metaDataItem.IsDirectory)
			{
				string filename;
				filename = String.Format("_{0}.xml", session.Name);
				return metaDataItem.CreateChildFileInfo(filename);
			}
			else if (!metaDataItem.IsFile)
			{
				throw new ArgumentException("metaDataItem is neither a Folder nor a File", "metaDataItem");
			}
			else if (session.IsAFolderSynchronization)
			{
				throw new ArgumentException("When performing folder synchronizations, the only supported locations for meta data are folders.", "metaDataItem");
			}

			return metaDataItem;
		}

		/// <summary>
		/// Fills reasons and actions for each file and decides whether anything needs doing. Data
		/// is compared with the master first. Each file is then checked for a write since the last
		/// synchronization, the same time as the master with different data, or a later time than
		/// an existing master. If every file matches the master in data and time, the result is
		/// AllFilesEqual. Otherwise the Conflict handler may pick a new master or cancel. Returns
		/// the master index, or -1 when none applies.
		/// </summary>
		private int Stage2ConflictResolution(SyncEventsSession session, ProgressFileItem progressFileItem, SyncOptions options, FileInfoBase[] files, int masterItemIndex, bool manualMasterItemIndex, SyncConflictReason[] reasons, SyncAction[] actions, ref FileComparisonResult[] dataEqualToMaster, out bool proceed)
		{
			bool processed = true;
			int conflictingItemCount = 0;
			int modifiedCount = 0;
			DateTime lastSynchronizationDate = session.LastSynchronizationDate;
			proceed = true;

			FileInfoBase oldMasterItem;
			DateTime oldMasterItemDateTime;
			bool oldMasterItemExists;
			// The master's time and existence are read once and used for every slave. Without a
			// master, MinValue and a non-existing master mean no file is flagged as more recent
			// than it.
			if (masterItemIndex >= 0)
			{
				oldMasterItem = files[masterItemIndex];
				oldMasterItemDateTime = oldMasterItem.LastWriteTime;
				oldMasterItemExists = oldMasterItem.Exists;
			}
			else
			{
				oldMasterItem = null;
				oldMasterItemDateTime = DateTime.MinValue;
				oldMasterItemExists = false;
			}

			CompareFileDataContent(session, options, masterItemIndex, files, ref dataEqualToMaster);

			bool allConflict = true;

			for (int i = files.Length - 1; i >= 0; i--)
			{
				FileInfoBase file = files[i];
				reasons[i] = SyncConflictReason.NoConflict;//reset
				int conflicted = 0;//reset
				DateTime fileDateTime = file.LastWriteTime;
				FileComparisonResult dataEqual = dataEqualToMaster[i];
				actions[i] = SyncAction.Process;//safety, will be overwritten
				// Example: with a last synchronization at 09:00, a file written at 10:00 gets
				// ModifiedAfterLastSynchronization and counts towards modifiedCount. With no saved
				// date the limit is MaxValue, and no file is flagged.
				if (fileDateTime > lastSynchronizationDate)
				{
					reasons[i] |= SyncConflictReason.ModifiedAfterLastSynchronization;
					conflicted++;
					modifiedCount++;
				}

				int result;
				if (i != masterItemIndex)
				{
					// A result of 0 means the times count as equal at options.TimeResolution, and
					// a positive result means the file is later. Same time with equal data needs
					// no action. Same time with different data is a conflict, also marked
					// Resumable when the comparison said so.
					result = FileInfoComparer.CompareTime(fileDateTime, oldMasterItemDateTime, options.TimeResolution);
					if (result == 0)
					{
						if (dataEqual == 0)
						{
							actions[i] = SyncAction.None;
						}
						else
						{
							reasons[i] |= SyncConflictReason.SameDateAsMasterDifferentData;
							conflicted++;
							if (dataEqual == FileComparisonResult.Resumable)
							{
								reasons[i] |= SyncConflictReason.Resumable;
							}
						}
					}
					else if (result > 0)
					{
						if (oldMasterItemExists)
						{
							reasons[i] |= SyncConflictReason.MoreRecentThanMaster;
							conflicted++;
						}
					}
				}
				else
				{
					result = 0;
				}

				// processed stays true only while every file, the master included, has data equal
				// to the master and the same time.
				processed = processed && dataEqual == 0 && result == 0;

				if (conflicted > 0)
				{
					conflictingItemCount++;
				}

				// allConflict stays true only if every file's sole reason is a write since the
				// last synchronization.
				if (reasons[i] != SyncConflictReason.ModifiedAfterLastSynchronization)
				{
					allConflict = false;
				}
			}

			// A master that is the only file changed since the last run is not treated as a
			// conflict: its flag is cleared, and if no other reason remains it stops counting. For
			// example, when only the master was edited, modifiedCount is 1, so the master's flag
			// is removed.
			if (masterItemIndex >= 0 && ((reasons[masterItemIndex] & SyncConflictReason.ModifiedAfterLastSynchronization) != 0) && modifiedCount <= 1)
			{
				reasons[masterItemIndex] &= ~SyncConflictReason.ModifiedAfterLastSynchronization;
				if (reasons[masterItemIndex] == SyncConflictReason.NoConflict)
				{
					conflictingItemCount--;
				}
			}

			// When all files already match, the master's expected copies are reported as skipped:
			// one directory skip if the progress item is a folder, otherwise its length times the
			// slave count. For example, 3 files of 500 bytes skip 1,000 bytes.
			if (processed)
			{
				if (progressFileItem != null)
				{
					if (progressFileItem.SourceFileInfo.IsDirectory)
					{
						session.TransferStatistics.UpdateByDirectorySkip();
					}
					else
					{
						session.TransferStatistics.UpdateByFileSkip(progressFileItem.Length * (files.Length - 1));
					}
					session.OnProgress(TransferState.Done, 0, 0, progressFileItem);
				}

				// A single file keeps index 0; otherwise no master is returned, so stage 3 assigns
				// no actions.
				if (files.Length != 1)
				{
					masterItemIndex = -1;
				}
				else
				{
					masterItemIndex = 0;
				}
				session.SynchronizationResult |= SyncResult.AllFilesEqual | SyncResult.ItemsSynchronized;

				return masterItemIndex;
			}

			SyncConflictEventArgs conflictArgs = session.ConflictArgs;
			bool canceled = false;
			// The handler is consulted only when some file conflicts and not every file's reason
			// is just a change since the last run. With automatic resolution the current master is
			// proposed, otherwise none. The handler's choice, or the proposal when no handler is
			// attached, becomes the master.
			if (conflictingItemCount > 0 && !allConflict)
			{
				int newMasterItemIndex;
				if (options.AutoConflictResolution)
				{
					newMasterItemIndex = masterItemIndex;
				}
				else
				{
					newMasterItemIndex = -1;
				}

				if (this.WantsConflict)
				{
					session.SetConflictArgs(files, true, reasons, false, actions, false, masterItemIndex, newMasterItemIndex, canceled);
					newMasterItemIndex = session.OnConflict();
					canceled = conflictArgs.Cancel;
				}

				masterItemIndex = newMasterItemIndex;
			}
			if (canceled)
			{
				proceed = false;
			}

			return masterItemIndex;
		}

		/// <summary>
		/// Sets dataEqualToMaster[i] for every file by comparing it with the master. Cheap cases
		/// are settled first: a missing master or file entry, the master itself, a file that exists
		/// on only one side, and a slave longer than the master. Remaining files go to
		/// options.Comparer, after the CompareFileData handler has had a chance to veto the
		/// comparison or drop files. A file left uncompared keeps NotEqual.
		/// </summary>
		private void CompareFileDataContent(SyncEventsSession session, SyncOptions options, int masterFileIndex, FileInfoBase[] files, ref FileComparisonResult[] dataEqualToMaster)
		{
			int fileCount = files.Length;
			// A single file has nothing to compare against and counts as equal; an empty list is
			// left alone.
			if (fileCount <= 1)
			{
				if (fileCount == 1)
				{
					dataEqualToMaster[0] = FileComparisonResult.Equal;
				}

				return;
			}

			int i;
			FileInfoBase defaultFile;
			// filesToCompare starts as a copy of files. Each entry settled below is nulled out,
			// and fileCount tracks how many still need the comparer.
			FileInfoBase[] filesToCompare = new FileInfoBase[fileCount];
			Array.Copy(files, filesToCompare, fileCount);

			FileInfoBase masterFile;
			if (masterFileIndex >= 0)
			{
				masterFile = files[masterFileIndex];
			}
			else
			{
				masterFile = null;
			}

			for (i = filesToCompare.Length - 1; i >= 0; i--)
			{
				dataEqualToMaster[i] = FileComparisonResult.NotEqual;//safety, will be overwritten

				defaultFile = filesToCompare[i];
				if (masterFile == null || defaultFile == null)
				{
					// With no master, any present file is NotEqual, while a null entry with a null
					// master counts as Equal. For example, a null master with a present file
					// leaves exactly one side null, so the result is NotEqual.
					dataEqualToMaster[i] = masterFile == null ^ defaultFile == null ? FileComparisonResult.NotEqual : FileComparisonResult.Equal;
					filesToCompare[i] = null;
					fileCount--;
				}
				else if (defaultFile.IsSameAs(masterFile))
				{
					dataEqualToMaster[i] = FileComparisonResult.Equal;
					filesToCompare[i] = null;
					fileCount--;
				}
				else
				{
					bool emFileInfo1Exists = masterFile.Exists;
					bool emFileInfo2Exists = defaultFile.Exists;

					if (!emFileInfo1Exists || !emFileInfo2Exists)
					{
						// Both files missing counts as Equal; only one missing counts as NotEqual.
						dataEqualToMaster[i] = !emFileInfo1Exists ^ !emFileInfo2Exists ? FileComparisonResult.NotEqual : FileComparisonResult.Equal;
						filesToCompare[i] = null;
						fileCount--;
					}
					else if (masterFile.Length < defaultFile.Length)
					{
						dataEqualToMaster[i] = FileComparisonResult.NotEqual;
						filesToCompare[i] = null;
						fileCount--;
					}
				}
			}

			SyncCompareFileDataEventArgs compareFileDataArgs = session.CompareFileDataArgs;
			// Comparison runs only when a comparer is set and at least one file is left.
			compareFileDataArgs.AllowComparison = options.Comparer != null && fileCount > 0;

			if (this.WantsCompareFileData)
			{
				session.SetCompareFileDataArgs(
					compareFileDataArgs.AllowComparison,
					dataEqualToMaster,
					false,
					files,
					true,
					filesToCompare,
					true,
					masterFileIndex
				);

				session.OnCompareFileData();

				// The handler removes a file from comparison by nulling its entry in
				// FilesToCompare; if it removes all of them, comparison is turned off.
				if (compareFileDataArgs.AllowComparison)
				{
					fileCount = filesToCompare.Length;
					for (i = filesToCompare.Length - 1; i >= 0; i--)
					{
						if (compareFileDataArgs.FilesToCompare[i] == null)
						{
							filesToCompare[i] = null;
							fileCount--;
						}
					}
					if (fileCount <= 0)
					{
						compareFileDataArgs.AllowComparison = false;
					}
				}
			}

			if (compareFileDataArgs.AllowComparison)
			{
				FileContentComparer contentComparer = options.Comparer as FileContentComparer;
				if (contentComparer != null)
				{
					// A content comparer is handed the session's transfer statistics before
					// comparing.
					contentComparer.MasterTransferStatistics = session.TransferStatistics;
				}
				FileComparisonResult[] compareResults = options.Comparer.Compare(masterFile, filesToCompare);

				// Results come back aligned with filesToCompare. Only slots still holding a file
				// are copied, so results for settled slots are ignored.
				for (i = 0; i < compareResults.Length; i++)
				{
					if (filesToCompare[i] != null)
					{
						dataEqualToMaster[i] = compareResults[i];
					}
				}
			}
		}

		/// <summary>
		/// Turns comparison results into actions and lets the Analysis handler review them. With an
		/// existing master, slaves with equal data get attributes only, different data is copied,
		/// and resumable data is resumed if allowed; creating a missing file needs AllowCreations.
		/// With a missing master, existing slaves are deleted if allowed. Actions already None from
		/// stage 2 stay None. Returns true if the handler aborts, and sets retry when it picked
		/// another master.
		/// </summary>
		private bool Stage3Analysis(SyncEventsSession session, SyncOptions options, FileInfoBase[] files, int masterFileIndex, DateTime lastSynchronizationDate, SyncAction[] actions, SyncConflictReason[] reasons, FileComparisonResult[] dataEqualToMaster, out bool proceed, out bool retry)
		{
			retry = false;

			bool masterAssigned = masterFileIndex >= 0;
			if (masterAssigned)
			{
				if (masterFileIndex >= 0)
				{
					FileInfoBase masterFile = files[masterFileIndex];
					if (masterFile.Exists)
					{
						for (int i = 0, lim = files.Length; i < lim; i++)
						{
							if (actions[i] == SyncAction.None) { continue; }
							if (i == masterFileIndex)
							{
								actions[i] = SyncAction.None;
							}
							else
							{
								FileInfoBase file = files[i];
								switch (dataEqualToMaster[i])
								{
									case FileComparisonResult.Equal:
										actions[i] = SyncAction.OverwriteAttributesOnly;
										break;
									case FileComparisonResult.NotEqual:
										// Without AllowCreations, a slave that doesn't exist yet
										// gets the suspended form, which stage 4 only reports.
										if (options.AllowCreations || file.Exists)
										{
											actions[i] = SyncAction.CreateOrOverwriteWithMaster;
										}
										else
										{
											actions[i] = SyncAction.SuspendedCreateOrOverwrite;
										}
										break;
									case FileComparisonResult.Resumable:
										// Resume wins when allowed. Otherwise the file is fully
										// overwritten, or the resume is suspended when the file
										// would have to be created and creations are off.
										if (options.AllowResuming)
										{
											actions[i] = SyncAction.Resume;
										}
										else if (options.AllowCreations || file.Exists)
										{
											actions[i] = SyncAction.CreateOrOverwriteWithMaster;
										}
										else
										{
											actions[i] = SyncAction.SuspendedResume;
										}
										break;
								}
							}
						}
					}
					else
					{
						for (int i = 0, lim = files.Length; i < lim; i++)
						{
							if (actions[i] == SyncAction.None) { continue; }
							if (i == masterFileIndex)
							{
								actions[i] = SyncAction.None;
							}
							else
							{
								FileInfoBase file = files[i];
								if (file.Exists)
								{
									if (options.AllowDeletions)
									{
										actions[i] = SyncAction.Delete;
									}
									else
									{
										actions[i] = SyncAction.SuspendedDelete;
									}
								}
								else
								{
									actions[i] = SyncAction.None;
								}
							}
						}
					}
				}
			}
			else
			{
				// Without a master, nothing is done to any file.
				for (int i = actions.Length - 1; i >= 0; i--)
				{
					actions[i] = SyncAction.None;
				}
			}

			proceed = masterAssigned && files.Length > 1 && !options.PreviewOnly;

			bool abort = false;
			if (this.WantsAnalysis)
			{
				SyncAnalysisEventArgs analysisArgs = session.AnalysisArgs;
				abort = false;
				session.SetAnalysisArgs(files, true, masterFileIndex, actions, false, reasons, false, abort);
				abort = session.OnAnalysis();

				// Comparing the index before and after the handler detects a changed master: if 0
				// was proposed and the handler sets 2, retry is true.
				retry = masterFileIndex != analysisArgs.MasterFileIndex;
			}

			return abort;
		}

		/// <summary>
		/// Performs the actions from stage 3 and updates the result flags and progress.
		/// Attribute-only updates and deletions happen in the first loop; copies and resumes are
		/// collected and run afterwards, each creating the destination's folder first. Preview mode
		/// sets the Preview flag and counts bytes as skipped instead of changing files. At the end,
		/// the session's last synchronization date becomes the master's write time, or the current
		/// time without a master, for SaveMetaData to store.
		/// </summary>
		private void Stage4FileOperations(SyncEventsSession session, ProgressFileItem progressItem, SyncOptions options, FileInfoBase[] files, int masterFileIndex, DateTime lastSynchronizationDate, SyncAction[] actions, SyncConflictReason[] reasons)
		{
			for (int i = reasons.Length - 1; i >= 0; i--)
			{
				// Any file left with a reason other than NoConflict marks the run
				// ConflictsDetected, whether or not a handler resolved it.
				if (reasons[i] != SyncConflictReason.NoConflict)
				{
					session.SynchronizationResult |= SyncResult.ConflictsDetected;
				}
			}

			FileInfoBase masterFile;
			if (masterFileIndex >= 0)
			{
				masterFile = files[masterFileIndex];
				if (progressItem != null)
				{
					progressItem.SourceFileInfo = masterFile;
				}
				else
				{
					// A master found by Stage 1 (no master index given) has no progress item yet.
					progressItem = session.TransferStatistics.CreateProgressItem(session.AsyncOp, -1, masterFile.FileSystem, null, ref masterFile, null, null, true, false);
				}
			}
			else
			{
				masterFile = null;
				session.SynchronizationResult |= SyncResult.NoMasterItemChosen;
			}

			List<FileInfoBase> implicitCreations = null;
			List<bool> resumeFlags = null;

			int c = files.Length;
			bool actionTaken = false;
			bool preview = session.Options.PreviewOnly;
			if (preview)
			{
				session.SynchronizationResult |= SyncResult.Preview;
			}

			// notProcessed counts slaves not yet handled, starting at one less than the file
			// count; each handled slave lowers it. For example, 4 files with one attribute update
			// and one copy leave 1.
			int notProcessed = c - 1;
			for (int i = 0; i < c; i++)
			{
				FileInfoBase file = files[i];
				// In a folder synchronization, recording each path under its folder's index lets
				// passes from the other folders skip files already handled.
				if (session.ProcessedContent != null)
				{
					session.ProcessedContent[i][file.FullName] = Processed;
				}
				switch (actions[i])
				{
					case SyncAction.SuspendedResume:
					case SyncAction.SuspendedDelete:
					case SyncAction.SuspendedCreateOrOverwrite:
						session.SynchronizationResult |= SyncResult.SomeActionsSuspended;
						break;
					case SyncAction.OverwriteAttributesOnly:
						if (masterFile != null)
						{
							if (!preview)
							{
								file.ApplyPropertiesFrom(masterFile);
							}
							session.SynchronizationResult |= SyncResult.ItemsSynchronized;
							actionTaken = true;
							notProcessed--;
							progressItem.TransferStatistics.UpdateTotalBytesSkipped(progressItem.Length);
							session.OnProgress(TransferState.Synchronizing, 0, 0, progressItem);
						}
						break;
					case SyncAction.CreateOrOverwriteWithMaster:
					case SyncAction.Resume:
						if (masterFile != null)
						{
							if (implicitCreations == null)
							{
								implicitCreations = new List<FileInfoBase>();
								resumeFlags = new List<bool>();
							}
							implicitCreations.Add(file);
							resumeFlags.Add(actions[i] == SyncAction.Resume);
							notProcessed--;
						}
						break;
					case SyncAction.Delete:
						// In preview a deletion is only counted as skipped bytes, but
						// SomeItemsDeleted is still set.
						if (preview)
						{
							progressItem.TransferStatistics.UpdateTotalBytesSkipped(progressItem.Length);
						}
						else
						{
							FileSystem.ExecCommand(new DeleteFileOperation(file.FullName, true, session.AsyncOp, file.FileSystem, progressItem));
							// After the delete, the parent's processed child count goes up, and
							// DeleteParents removes any parent folders this has emptied.
							if (progressItem.Parent != null)
							{
								progressItem.Parent.CurrentChildrenCount++;
							}
							progressItem.TransferStatistics.UpdateByFileCopied(progressItem.Length);
							DeleteParents(progressItem, session);
						}
						session.SynchronizationResult |= SyncResult.SomeItemsDeleted;
						actionTaken = true;
						notProcessed--;
						break;
					default:
						break;
				}
			}

			if (progressItem != null && progressItem.State != TransferState.Done)
			{
				// If no slave was handled, the remainder counts as skipped file data of length
				// times slave count; if only some were handled, just their bytes are added as
				// skipped. For example, 3 slaves of 200 bytes with none handled give 600 skipped
				// bytes.
				if (notProcessed == c - 1)
				{
					progressItem.TransferStatistics.UpdateByFileSkip(progressItem.Length * notProcessed);
					session.OnProgress(TransferState.Done, 0, 0, progressItem);
				}
				else if (notProcessed > 0)
				{
					progressItem.TransferStatistics.UpdateTotalBytesSkipped(progressItem.Length * notProcessed);
					session.OnProgress(TransferState.Done, 0, 0, progressItem);
				}
			}

			if (implicitCreations != null && implicitCreations.Count > 0)
			{
				for (int i = 0; i < implicitCreations.Count; i++)
				{
					if (!preview)
					{
						FileInfoBase destination = implicitCreations[i];
						// The destination's parent folder is created before the copy.
						destination.FileSystem.EnsuresDirectoryCreatedSync(destination.FileSystem.GetDirectoryName(destination.FullName), progressItem, session.AsyncOp);

						session.TransferStatistics.scalingFactor = ScalingFactor.Individual;
						if (resumeFlags[i])
						{
							// For a resume, both offsets start at the destination's current
							// length, and those bytes count as skipped. For example, with a
							// 1,000-byte master and a 400-byte partial slave, copying starts at
							// 400 and 400 bytes are skipped.
							progressItem.DestinationOffset = progressItem.SourceOffset = destination.Length;
							progressItem.TransferStatistics.UpdateTotalBytesSkipped(destination.Length);
						}
						progressItem.DestinationFileInfo = destination;
						progressItem.State = TransferState.WaitingForTransfer;
						progressItem.BytesTransferred = 0;
						long c2 = FileSystem.CopyToSync(progressItem, session.AsyncOp);

						// A return of -1 from CopyToSync is counted as a skip of the bytes not yet
						// counted. Otherwise any bytes neither copied nor resumed are counted as
						// skipped: a 1,000-byte source with offset 400 and 600 copied gives 0.
						// Only the first copy is counted as a copied file.
						if (c2 == -1)
						{
							session.TransferStatistics.UpdateByFileSkip(progressItem.Length - progressItem.DestinationOffset);
						}
						else
						{
							session.TransferStatistics.UpdateTotalBytesSkipped(progressItem.SourceFileInfo.Length - c2 - progressItem.DestinationOffset);
							if (i == 0)
							{
								session.TransferStatistics.UpdateByFileCopied();
							}
						}
					}
					else
					{
						progressItem.TransferStatistics.UpdateByFileSkip(progressItem.Length);
						session.OnProgress(TransferState.Done, 0, 0, progressItem);
					}

				}
				session.SynchronizationResult |= SyncResult.ItemsSynchronized;
				actionTaken = true;
			}

			if (!actionTaken)
			{
				session.SynchronizationResult |= SyncResult.NoActionTaken;
			}

			if (masterFile != null && masterFile.Exists)
			{
				// This date is what SaveMetaData stores and what the next run compares write times
				// against.
				session.LastSynchronizationDate = masterFile.LastWriteTime;
			}
			else
			{
				session.LastSynchronizationDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Climbs the progress tree from the item's parent. It deletes each folder marked
		/// NoActionTaken whose processed child count has reached its estimate, then credits that
		/// folder's own parent. It stops at the first folder that still has children left or isn't
		/// marked.
		/// </summary>
		private void DeleteParents(ProgressFileItem item, SyncEventsSession session)
		{
			while ((item = item.Parent) != null)
			{
				if (item.State == TransferState.NoActionTaken && item.EstimatedChildrenCount == item.CurrentChildrenCount)
				{
					FileSystem.ExecCommand(new DeleteEmptyDirectoryOperation(item.SourceFileInfo.OriginalPath, true, session.AsyncOp, item.SourceFileInfo.FileSystem, item, false));
					if (item.Parent != null)
					{
						item.Parent.CurrentChildrenCount++;
					}
				}
				else
				{
					break;
				}
			}
		}

		/// <summary>
		/// Creates or deletes folder entries to match the master folder. If the master folder
		/// exists, missing slave folders get a create action; if it is gone, existing slave folders
		/// get a delete action. Each becomes its suspended form when the matching option is off.
		/// The FolderOperationAnalysis handler sees the actions when any are needed, or when the
		/// folder had no files. A delete is carried out only once all of the folder's children have
		/// been processed.
		/// </summary>
		private void SynchronizeFolderEntities(SyncEventsSession session, ProgressFileItem progressFileItem, SyncOptions options, int masterItemIndex, FileInfoBase metaDataItem, WorkArrayList workItems, WorkArrayList workIrrelevantItemIndexes, SearchCondition filters)
		{
			FileInfoBase file;
			SyncAction masterAction;
			FileInfoBase[] files;
			SyncAction[] actions;
			bool abort = false;
			do
			{
				masterAction = SyncAction.CreateOrOverwriteWithMaster;
				bool actionTaken = false;
				// Without a master, the create branch applies.
				if (masterItemIndex >= 0)
				{
					FileInfoBase newMasterFile = (FileInfoBase)workItems[masterItemIndex];
					if (!newMasterFile.Exists)
					{
						masterAction = SyncAction.Delete;
					}
				}

				int count = workItems.Count;
				files = null;
				files = (FileInfoBase[])CopyArray(files, workItems, typeof(FileInfoBase));
				actions = new SyncAction[count];

				int i;
				for (i = files.Length - 1; i >= 0; i--)
				{
					if (i == masterItemIndex)
					{
						actions[i] = SyncAction.None;
						continue;
					}

					file = files[i];

					if (masterAction == SyncAction.Delete)
					{
						if (file.Exists)
						{
							actionTaken = true;
							actions[i] = options.AllowDeletions ? SyncAction.Delete : SyncAction.SuspendedDelete;
						}
					}
					else// create or overwrite with master
					{
						if (!file.Exists)
						{
							actionTaken = true;
							actions[i] = options.AllowCreations ? SyncAction.CreateOrOverwriteWithMaster : SyncAction.SuspendedCreateOrOverwrite;
						}
					}
				}

				// A folder with no files still raises the analysis event even when no action is
				// needed.
				if (!actionTaken && session.EmptyFolder)
				{
					actionTaken = true;
				}

				if (actionTaken)
				{
					session.SetFolderOperationAnalysisArgs(
						files,
						true,
						masterItemIndex,
						actions,
						abort
					);

					session.OnFolderOperationAnalysis();

					abort = false;
				}
			}
			while (abort);

			bool modified = false;

			bool previewOnly;
			if (previewOnly = session.Options.PreviewOnly)
			{
				session.SynchronizationResult |= SyncResult.Preview;
			}

			for (int i = 0, lim = actions.Length; i < lim; i++)
			{
				masterAction = actions[i];
				switch (masterAction)
				{
					case SyncAction.Delete:
						if (!previewOnly)
						{
							file = files[i];
							// The folder is removed only when every child counted in its estimate
							// has been processed. Otherwise it is marked NoActionTaken, so
							// DeleteParents can remove it after its last child goes.
							if (progressFileItem.CurrentChildrenCount == progressFileItem.EstimatedChildrenCount)
							{
								FileSystem.ExecCommand(new DeleteEmptyDirectoryOperation(file.FullName, true, session.AsyncOp, file.FileSystem, progressFileItem, false));
								if (progressFileItem.Parent != null)
								{
									progressFileItem.Parent.CurrentChildrenCount++;
								}
								DeleteParents(progressFileItem, session);
							}
							else
							{
								progressFileItem.State = TransferState.NoActionTaken;
							}
						}
						session.SynchronizationResult |= SyncResult.ItemsSynchronized | SyncResult.SomeItemsDeleted;
						modified = true;
						break;
					case SyncAction.CreateOrOverwriteWithMaster:
						if (!previewOnly)
						{
							file = files[i];
							// The destination info is set on the folder's progress item before the
							// create runs.
							progressFileItem.DestinationFileInfo = file.FileSystem.CreateFileInfo(file.FullName, false);
							FileSystem.ExecCommand(new CreateDirectoryOperation(file.FullName, true, session.AsyncOp, file.FileSystem, progressFileItem, false));
						}
						session.SynchronizationResult |= SyncResult.ItemsSynchronized;
						modified = true;
						break;
					default:
						// Any action whose numeric value is below zero is reported as suspended;
						// other actions are ignored.
						if (masterAction < 0)
						{
							session.SynchronizationResult |= SyncResult.SomeActionsSuspended;
						}
						break;
				}
			}

			// Statistics record a skipped directory when nothing changed, and one created
			// directory otherwise, even when the change was a deletion.
			if (!modified)
			{
				session.SynchronizationResult |= SyncResult.NoActionTaken;
				progressFileItem.TransferStatistics.UpdateByDirectorySkip();
				session.OnProgress(TransferState.Done, 0, 0, progressFileItem);
			}
			else
			{
				progressFileItem.TransferStatistics.UpdateByDirectoryCreated();
			}
		}

		/// <summary>
		/// Walks every folder tree against the others. The master folder, or the first folder when
		/// none is given, is walked first. If second passes are enabled, no master was given, or
		/// deletions are allowed, every other folder is walked too, so items found only there are
		/// reached. Each folder has its own table of processed paths, so a file handled in one pass
		/// isn't handled again in a later pass.
		/// </summary>
		private void SynchronizeFolders(SyncEventsSession session, SyncOptions options, int masterFolderIndex, FileInfoBase metaDataItem, WorkArrayList folders, WorkArrayList workIrrelevantItemIndexes, SearchCondition filters)
		{
			session.IsAFolderSynchronization = true;
			session.SynchronizationResult |= SyncResult.FolderSynchronization;

			int folderCount = folders.Count;
			WorkArrayList workArrayList = new WorkArrayList(folderCount);

			bool abort;

			int originalMasterItemIndex = masterFolderIndex;
			if (masterFolderIndex < 0)
			{
				masterFolderIndex = 0;
			}

			// Index i of ProcessedContent belongs to folders[i]; stage 4 writes into it by the
			// same index.
			session.ProcessedContent = new Hashtable[folderCount];
			Hashtable[] sortedFolders = session.ProcessedContent;
			for (int i = sortedFolders.Length - 1; i >= 0; i--)
			{
				sortedFolders[i] = new Hashtable();
			}

			FileInfoBase baseFolder = (FileInfoBase)folders[masterFolderIndex];
			ProgressFileItem progressFileItem = new ProgressFileItem();
			progressFileItem.SourceFileInfo = baseFolder;
			progressFileItem.Owner = session.TransferStatistics.FileList;
			progressFileItem.State = TransferState.Ready;

			// Nested runs receive originalMasterItemIndex, possibly -1, so without a given master
			// each file's master is chosen by write time; masterFolderIndex only says which folder
			// to walk.
			SynchronizeFolder(
				session,
				options,
				originalMasterItemIndex,
				metaDataItem,
				filters,
				folders,
				workArrayList,
				workIrrelevantItemIndexes,
				baseFolder,
				progressFileItem,
				masterFolderIndex,
				sortedFolders[masterFolderIndex],
				out abort
			);

			if (abort)
			{
				session.SynchronizationResult |= SyncResult.Canceled;
				return;
			}

			if (options.PerformSecondSyncOnUnnecessaryFolders || originalMasterItemIndex < 0 || options.AllowDeletions)
			{
				for (int i = 0; i < folderCount; i++)
				{
					if (i != masterFolderIndex)
					{
						FileInfoBase currentFolder = (FileInfoBase)folders[i];

						Log(session, ComponentPro.Diagnostics.TraceEventType.Verbose, "Performing 2nd synchronization");
						// Statistics are reset for each extra pass. Afterwards the skipped counts
						// are set to whatever the pass didn't process: 10 files found and 7
						// processed give 3 skipped.
						session.TransferStatistics.Reset();
						progressFileItem = new ProgressFileItem();
						progressFileItem.SourceFileInfo = currentFolder;
						progressFileItem.Owner = session.TransferStatistics.FileList;
						progressFileItem.State = TransferState.Ready;

						SynchronizeFolder(
							session,
							options,
							originalMasterItemIndex,
							metaDataItem,
							filters,
							folders,
							workArrayList,
							workIrrelevantItemIndexes,
							currentFolder,
							progressFileItem,
							i,
							sortedFolders[i],
							out abort
						);

						if (abort)
						{
							session.SynchronizationResult |= SyncResult.Canceled;
							return;
						}

						session.TransferStatistics.TotalBytesSkipped = session.TransferStatistics.TotalBytes - session.TransferStatistics.TotalBytesTransferred;
						session.TransferStatistics.FilesSkipped = session.TransferStatistics.TotalFiles - session.TransferStatistics.FilesProcessed;
						session.TransferStatistics.DirectoriesSkipped = session.TransferStatistics.TotalDirectories - session.TransferStatistics.DirectoriesProcessed;

						session.OnProgress(progressFileItem.State, 0, 0, progressFileItem);
					}
				}
			}
		}

		/// <summary>
		/// Processes one folder of the walk: lists its children through the progress tree,
		/// synchronizes its files, then recurses into its subfolders until an abort.
		/// </summary>
		private void SynchronizeFolder(SyncEventsSession session, SyncOptions options, int masterItemIndex, FileInfoBase metaDataItem, SearchCondition filters, IList masterSlaveFolders, WorkArrayList workArrayList, WorkArrayList workIrrelevantItemIndexes, FileInfoBase parentFolder, ProgressFileItem parentFolderProgressFileItem, int processingItemIndex, Hashtable processedContent, out bool abort)
		{
			abort = false;

			long oldSize;
			// Children are listed here for the top folder of a pass, for a non-recursive walk, or
			// when BuildDirectoryTree is off. The bytes found are scaled for the extra slaves: 3
			// folders and 500 new bytes add another 500.
			if (!session.TransferStatistics.Options.Recursive || parentFolderProgressFileItem.Parent == null || !session.Options.BuildDirectoryTree)
			{
				oldSize = session.TransferStatistics.TotalBytes;
				session.TransferStatistics.BuildDirectoryStructure(-1, parentFolder.FileSystem, null, parentFolderProgressFileItem, parentFolder.FullName, true, null, session.AsyncOp);
				if (masterSlaveFolders.Count > 2)
				{
					session.TransferStatistics.TotalBytes += (session.TransferStatistics.TotalBytes - oldSize) * (masterSlaveFolders.Count - 2);
				}

				if (session.TransferStatistics.Options.BuildDirectoryTree)
				{
					session.OnProgress(TransferState.Searching, 0, 0, parentFolderProgressFileItem);
				}
			}

			List<FileInfoBase> files = new List<FileInfoBase>();
			List<ProgressFileItem> fileProgressList = new List<ProgressFileItem>();

			List<FileInfoBase> folders = new List<FileInfoBase>();
			List<ProgressFileItem> folderProgressList = new List<ProgressFileItem>();

			ProgressFileItem item = parentFolderProgressFileItem.FirstChild;
			while (item != null)
			{
				if (item.SourceFileInfo.IsDirectory)
				{
					// Subfolders are collected only in recursive mode, so a non-recursive walk
					// stays at this level.
					if (session.TransferStatistics.Options.Recursive)
					{
						folders.Add(item.SourceFileInfo);
						folderProgressList.Add(item);
					}
				}
				else
				{
					files.Add(item.SourceFileInfo);
					fileProgressList.Add(item);
				}
				item = item.NextSibling;
			}

			SynchronizeFolderFiles(
				session,
				options,
				masterItemIndex,
				metaDataItem,
				filters,
				masterSlaveFolders,
				workArrayList,
				workIrrelevantItemIndexes,
				processingItemIndex,
				parentFolder,
				files.ToArray(),
				parentFolderProgressFileItem,
				fileProgressList,
				processedContent,
				out abort
			);

			// An abort from the file pass or from a previous subfolder stops the recursion.
			for (int i = 0; i < folders.Count && !abort; i++)
			{
				SynchronizeFolder(
						session,
						options,
						masterItemIndex,
						metaDataItem,
						filters,
						masterSlaveFolders,
						workArrayList,
						workIrrelevantItemIndexes,
						folders[i],
						folderProgressList[i],
						processingItemIndex,
						processedContent,
						out abort
					);
			}
		}

		/// <summary>
		/// Synchronizes each file of one folder against the same relative path in every other
		/// folder. The relative path from the walked root down to this folder is appended to every
		/// root, giving workFolders. For each file not yet processed, the list becomes those
		/// folders with the file in the walked slot, and DoSynchronize turns each other folder into
		/// the file of that name. A FolderSynchronizationProgression handler may change the list,
		/// options and master, skip the file, or abort. Below the root, the folders themselves are
		/// synchronized afterwards.
		/// </summary>
		private void SynchronizeFolderFiles(SyncEventsSession session, SyncOptions options, int masterItemIndex, FileInfoBase metaDataItem, SearchCondition filters, IList masterSlaveFolders, WorkArrayList workArrayList, WorkArrayList workIrrelevantItemIndexes, int processingIndex, FileInfoBase folder, FileInfoBase[] files, ProgressFileItem folderProgressFileItem, List<ProgressFileItem> progressList, Hashtable processedContent, out bool abort)
		{
			abort = false;

			int i, c;

			WorkArrayList workFolders = new WorkArrayList(masterSlaveFolders);
			string suffix = string.Empty;
			FileInfoBase baseFolder = folder;
			FileInfoBase workFolder = (FileInfoBase)masterSlaveFolders[processingIndex];

			// Builds the suffix one name at a time while climbing to the walked root: root /r and
			// folder /r/b/c give c, then b joined with c. At the root the suffix stays empty.
			while (baseFolder != null && !baseFolder.IsSameAs(workFolder))
			{
				suffix = folder.FileSystem.CombinePath(baseFolder.Name, suffix);
				baseFolder = baseFolder.ParentFolder;
			}

			if (suffix.Length > 0)
			{
				for (i = workFolders.Count - 1; i >= 0; i--)
				{
					workFolder = (FileInfoBase)workFolders[i];
					workFolder = workFolder.CreateChildFolderInfo(suffix);
					workFolders[i] = workFolder;
				}
			}

			FileInfoBase file;

			FolderSyncProgressionEventArgs folderSynchronizationProgressionArgs = session.FolderSynchronizationProgressionArgs;

			for (i = 0, c = files.Length; i < c && !abort; i++)
			{
				file = files[i];
				ProgressFileItem progressItem = progressList[i];

				// Paths recorded by stage 4 during an earlier pass from another folder are
				// skipped.
				if (!processedContent.ContainsKey(file.FullName))
				{
					// workArrayList is shared across calls and rebuilt for each file, so its
					// contents hold only for the current file.
					workArrayList.Clear();
					workArrayList.AddRange(workFolders);
					workArrayList[processingIndex] = file;

					if (this.WantsFolderSynchronizationProgression)
					{
						session.SetFolderProgressionArgs(
							file,
							workArrayList,
							options,
							true,
							masterItemIndex,
							metaDataItem,
							workIrrelevantItemIndexes,
							filters,
							false,
							false,
							false
						);
						session.OnFolderSynchronizationProgression();

						abort = folderSynchronizationProgressionArgs.Abort;
						workArrayList.Clear();
						// The handler's item list and irrelevant indexes replace the working ones
						// before the run. Cancel skips this file; Abort skips it and ends the
						// walk.
						workArrayList.AddRange(folderSynchronizationProgressionArgs.Items);
						workIrrelevantItemIndexes.Clear();
						workIrrelevantItemIndexes.AddRange(folderSynchronizationProgressionArgs.IrrelevantItemIndexes);
						if (!folderSynchronizationProgressionArgs.Cancel && !folderSynchronizationProgressionArgs.Abort)
						{
							DoSynchronize(
								session,
								progressItem,
								folderSynchronizationProgressionArgs.Options,
								folderSynchronizationProgressionArgs.MasterItemIndex,
								folderSynchronizationProgressionArgs.MetaDataItem,
								workArrayList,
								workIrrelevantItemIndexes,
								folderSynchronizationProgressionArgs.SearchCondition
							);
						}
					}
					else
					{
						DoSynchronize(
							session,
							progressItem,
							options,
							masterItemIndex,
							metaDataItem,
							workArrayList,
							workIrrelevantItemIndexes,
							filters
						);
					}
				}
			}

			if (suffix.Length > 0 && !abort)
			{
				// Records whether this folder had no files, so SynchronizeFolderEntities raises
				// its analysis event even with nothing to do. The folder list then goes to
				// DoSynchronize, which sends it to SynchronizeFolderEntities because the session
				// is a folder synchronization.
				session.EmptyFolder = files.Length <= 0;

				DoSynchronize(
					session,
					folderProgressFileItem,
					options,
					masterItemIndex,
					metaDataItem,
					workFolders,
					workIrrelevantItemIndexes,
					filters
				);
			}
		}
	}
}
