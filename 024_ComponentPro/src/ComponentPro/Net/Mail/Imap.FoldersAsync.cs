/*
 * Adds task-based asynchronous folder operations to Imap: existence checks, listing, create,
 * delete, rename, subscribe, unsubscribe, folder info, checkpoint and select. Each operation pairs
 * a public event, whose add and remove accessors store handlers in a backing field, with a
 * protected virtual On...Completed method that raises that field, plus overloads that fill in
 * defaults and funnel into one full overload. The full overload validates arguments synchronously,
 * then hands AsyncHelper.RunAsync this instance, the callback, the user state, InvokeAsyncMethod,
 * an operation code and a packed argument array. Overloads without a callback pass the matching
 * On...Completed method as the callback, which is how the event gets raised.
 */
using System;
using System.Net.Mail;
using System.ComponentModel;
using System.Threading.Tasks;

namespace ComponentPro.Net.Mail
{
		public partial class Imap
		{
				/// <summary>
				/// Handlers are kept in boolCompletedHandler2 rather than a compiler-generated
				/// field; OnFolderExistsCompleted reads that same field, so the accessors and the
				/// raiser must stay pointed at one field.
				/// </summary>
				[Description("Occurs when an asynchronous FolderExistsAsync operation completes.")]
				public event ExtendedAsyncCompletedEventHandler<bool> FolderExistsCompleted
				{
						add { boolCompletedHandler2 += value; }
						remove { boolCompletedHandler2 -= value; }
				}

				/// <summary>
				/// Copies the delegate field to a local before the null check, so a handler removed
				/// on another thread between the check and the call cannot turn the call into a
				/// NullReferenceException. Subclasses may override it to see every completion that
				/// is routed through it.
				/// </summary>
				protected virtual void OnFolderExistsCompleted(object sender, ExtendedAsyncCompletedEventArgs<bool> e)
				{
						var handler = boolCompletedHandler2;
						if (handler != null)
						{
								handler(sender, e);
						}
				}

				public Task<bool> FolderExistsAsync(string folder, ExtendedAsyncCompletedEventHandler<bool> callback, object userState)
				{
						// A null name is passed on unchecked here; only names holding one of the
						// characters in s_wildcardChars are refused, before any request is queued, so the
						// caller gets the exception at once rather than through the task.
						if (folder != null && folder.IndexOfAny(s_wildcardChars) >= 0)
						{
								throw new ArgumentException("The specified folder ame contains special wildcard characters.", "folder");
						}
						// The integer tells InvokeAsyncMethod which operation to run; FolderExists uses 9,
						// ListFolders 10, GetFolderInfo 11, Select 14, the simple folder commands
						// 15 and the checkpoint 16. Changing one routes the call to a different
						// operation.
						return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 9, new object[] {folder});
				}

				/// <summary>
				/// Passes OnFolderExistsCompleted as the callback, so completion goes through the
				/// overridable raiser and on to FolderExistsCompleted subscribers.
				/// </summary>
				public Task<bool> FolderExistsAsync(string folder, object userState)
				{
						return FolderExistsAsync(folder, OnFolderExistsCompleted, userState);
				}

				/// <summary>
				/// Same as the overload above with a null userState.
				/// </summary>
				public Task<bool> FolderExistsAsync(string folder)
				{
						return FolderExistsAsync(folder, OnFolderExistsCompleted, null);
				}

				/// <summary>
				/// Typed with FolderCollection, so its handlers receive the listing result; they
				/// are stored in folderCollectionCompletedHandler.
				/// </summary>
				[Description("Occurs when an asynchronous ListFoldersAsync operation completes.")]
				public event ExtendedAsyncCompletedEventHandler<FolderCollection> ListFoldersCompleted
				{
						add { folderCollectionCompletedHandler += value; }
						remove { folderCollectionCompletedHandler -= value; }
				}

				/// <summary>
				/// Same local-copy pattern as OnFolderExistsCompleted, applied to
				/// folderCollectionCompletedHandler.
				/// </summary>
				protected virtual void OnListFoldersCompleted(object sender, ExtendedAsyncCompletedEventArgs<FolderCollection> e)
				{
						var handler = folderCollectionCompletedHandler;
						if (handler != null)
						{
								handler(sender, e);
						}
				}

				/// <summary>
				/// The one ListFolders overload that reaches RunAsync. Unlike the other operations
				/// it checks nothing, so a null folder goes straight into the argument array,
				/// packed as folder, subscribedOnly, recursive in that order for operation 10.
				/// </summary>
				public Task<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly, bool recursive, ExtendedAsyncCompletedEventHandler<FolderCollection> callback, object userState)
				{
						return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 10, new object[] {folder, subscribedOnly, recursive});
				}

				public Task<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly, bool recursive, object userState)
				{
						return ListFoldersAsync(folder, subscribedOnly, recursive, OnListFoldersCompleted, userState);
				}

				public Task<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly, bool recursive)
				{
						return ListFoldersAsync(folder, subscribedOnly, recursive, OnListFoldersCompleted, null);
				}

				/// <summary>
				/// Overloads that omit recursive pass false for it.
				/// </summary>
				public Task<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly, ExtendedAsyncCompletedEventHandler<FolderCollection> callback, object userState)
				{
						return ListFoldersAsync(folder, subscribedOnly, false, callback, userState);
				}

				public Task<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly, object userState)
				{
						return ListFoldersAsync(folder, subscribedOnly, false, OnListFoldersCompleted, userState);
				}

				public Task<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly)
				{
						return ListFoldersAsync(folder, subscribedOnly, false, OnListFoldersCompleted, null);
				}

				/// <summary>
				/// Overloads that omit both flags pass false for subscribedOnly and for recursive.
				/// </summary>
				public Task<FolderCollection> ListFoldersAsync(string folder, ExtendedAsyncCompletedEventHandler<FolderCollection> callback, object userState)
				{
						return ListFoldersAsync(folder, false, false, callback, userState);
				}

				public Task<FolderCollection> ListFoldersAsync(string folder, object userState)
				{
						return ListFoldersAsync(folder, false, false, OnListFoldersCompleted, userState);
				}

				public Task<FolderCollection> ListFoldersAsync(string folder)
				{
						return ListFoldersAsync(folder, false, false, OnListFoldersCompleted, null);
				}

				/// <summary>
				/// Overloads with no folder pass an empty string as the folder argument, with both
				/// flags false.
				/// </summary>
				public Task<FolderCollection> ListFoldersAsync(ExtendedAsyncCompletedEventHandler<FolderCollection> callback, object userState)
				{
						return ListFoldersAsync("", false, false, callback, userState);
				}

				public Task<FolderCollection> ListFoldersAsync(object userState)
				{
						return ListFoldersAsync("", false, false, OnListFoldersCompleted, userState);
				}

				public Task<FolderCollection> ListFoldersAsync()
				{
						return ListFoldersAsync("", false, false, OnListFoldersCompleted, null);
				}

				/// <summary>
				/// Create returns no result, so this uses the plain AsyncCompletedEventHandler;
				/// handlers live in asyncCompletedHandler8.
				/// </summary>
				[Description("Occurs when an asynchronous CreateFolderAsync operation completes.")]
				public event AsyncCompletedEventHandler CreateFolderCompleted
				{
						add { asyncCompletedHandler8 += value; }
						remove { asyncCompletedHandler8 -= value; }
				}

				/// <summary>
				/// Reads asyncCompletedHandler8 once into a local before testing and calling it.
				/// </summary>
				protected virtual void OnCreateFolderCompleted(object sender, AsyncCompletedEventArgs e)
				{
						var handler = asyncCompletedHandler8;
						if (handler != null)
						{
								handler(sender, e);
						}
				}

				/// <summary>
				/// Null is tested before Length so the empty check never dereferences null; both
				/// exceptions are thrown to the caller directly, before RunAsync is reached.
				/// </summary>
				public Task CreateFolderAsync(string folder, AsyncCompletedEventHandler callback, object userState)
				{
						if (folder == null)
						{
								throw new ArgumentNullException("folder");
						}
						if (folder.Length == 0)
						{
								throw new ArgumentException("Argument cannot be empty.", "folder");
						}
						// Operation 15 takes the command word plus a nested argument array. The
						// name goes through ImapUtil.EncodeFolderName before sending, while FolderExists,
						// GetFolderInfo and Select hand the raw name to their own operation codes.
						return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 15, new object[] {"CREATE", new object[] {ImapUtil.EncodeFolderName(folder)}});
				}

				public Task CreateFolderAsync(string folder, object userState)
				{
						return CreateFolderAsync(folder, OnCreateFolderCompleted, userState);
				}

				public Task CreateFolderAsync(string folder)
				{
						return CreateFolderAsync(folder, OnCreateFolderCompleted, null);
				}

				/// <summary>
				/// Handlers live in asyncCompletedHandler9, the field OnDeleteFolderCompleted
				/// reads.
				/// </summary>
				[Description("Occurs when an asynchronous DeleteFolderAsync operation completes.")]
				public event AsyncCompletedEventHandler DeleteFolderCompleted
				{
						add { asyncCompletedHandler9 += value; }
						remove { asyncCompletedHandler9 -= value; }
				}

				/// <summary>
				/// Raises asyncCompletedHandler9 through a local copy, as the other raisers do.
				/// </summary>
				protected virtual void OnDeleteFolderCompleted(object sender, AsyncCompletedEventArgs e)
				{
						var handler = asyncCompletedHandler9;
						if (handler != null)
						{
								handler(sender, e);
						}
				}

				/// <summary>
				/// Same null and empty checks as CreateFolderAsync; only the command word differs,
				/// so operation 15 receives DELETE and a one-element array with the encoded name.
				/// </summary>
				public Task DeleteFolderAsync(string folder, AsyncCompletedEventHandler callback, object userState)
				{
						if (folder == null)
						{
								throw new ArgumentNullException("folder");
						}
						if (folder.Length == 0)
						{
								throw new ArgumentException("Argument cannot be empty.", "folder");
						}
						return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 15, new object[] {"DELETE", new object[] {ImapUtil.EncodeFolderName(folder)}});
				}

				public Task DeleteFolderAsync(string folder, object userState)
				{
						return DeleteFolderAsync(folder, OnDeleteFolderCompleted, userState);
				}

				public Task DeleteFolderAsync(string folder)
				{
						return DeleteFolderAsync(folder, OnDeleteFolderCompleted, null);
				}

				/// <summary>
				/// Handlers live in asyncCompletedHandler10, the field OnRenameFolderCompleted
				/// reads.
				/// </summary>
				[Description("Occurs when an asynchronous RenameFolderAsync operation completes.")]
				public event AsyncCompletedEventHandler RenameFolderCompleted
				{
						add { asyncCompletedHandler10 += value; }
						remove { asyncCompletedHandler10 -= value; }
				}

				/// <summary>
				/// Raises asyncCompletedHandler10 through a local copy.
				/// </summary>
				protected virtual void OnRenameFolderCompleted(object sender, AsyncCompletedEventArgs e)
				{
						var handler = asyncCompletedHandler10;
						if (handler != null)
						{
								handler(sender, e);
						}
				}

				/// <summary>
				/// The four checks run in order and the first failure wins: with folderName null
				/// and newFolderName of length 0, the caller gets ArgumentNullException for
				/// folderName, not an ArgumentException for newFolderName.
				/// </summary>
				public Task RenameFolderAsync(string folderName, string newFolderName, AsyncCompletedEventHandler callback, object userState)
				{
						if (folderName == null)
						{
								throw new ArgumentNullException("folderName");
						}
						if (folderName.Length == 0)
						{
								throw new ArgumentException("Argument cannot be empty.", "folderName");
						}
						if (newFolderName == null)
						{
								throw new ArgumentNullException("newFolderName");
						}
						if (newFolderName.Length == 0)
						{
								throw new ArgumentException("Argument cannot be empty.", "newFolderName");
						}
						// Both names are encoded separately and sent in the nested array as
						// current name first, new name second; swapping them would reverse the
						// rename.
						return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 15, new object[] {"RENAME", new object[] {ImapUtil.EncodeFolderName(folderName), ImapUtil.EncodeFolderName(newFolderName)}});
				}

				public Task RenameFolderAsync(string folderName, string newFolderName, object userState)
				{
						return RenameFolderAsync(folderName, newFolderName, OnRenameFolderCompleted, userState);
				}

				public Task RenameFolderAsync(string folderName, string newFolderName)
				{
						return RenameFolderAsync(folderName, newFolderName, OnRenameFolderCompleted, null);
				}

				/// <summary>
				/// Handlers live in asyncCompletedHandler11, the field OnSubscribeCompleted reads.
				/// </summary>
				[Description("Occurs when an asynchronous SubscribeAsync operation completes.")]
				public event AsyncCompletedEventHandler SubscribeCompleted
				{
						add { asyncCompletedHandler11 += value; }
						remove { asyncCompletedHandler11 -= value; }
				}

				/// <summary>
				/// Raises asyncCompletedHandler11 through a local copy.
				/// </summary>
				protected virtual void OnSubscribeCompleted(object sender, AsyncCompletedEventArgs e)
				{
						var handler = asyncCompletedHandler11;
						if (handler != null)
						{
								handler(sender, e);
						}
				}

				/// <summary>
				/// Validation and name encoding match CreateFolderAsync; the command word sent with
				/// operation 15 is SUBSCRIBE.
				/// </summary>
				public Task SubscribeAsync(string folder, AsyncCompletedEventHandler callback, object userState)
				{
						if (folder == null)
						{
								throw new ArgumentNullException("folder");
						}
						if (folder.Length == 0)
						{
								throw new ArgumentException("Argument cannot be empty.", "folder");
						}
						return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 15, new object[] {"SUBSCRIBE", new object[] {ImapUtil.EncodeFolderName(folder)}});
				}

				public Task SubscribeAsync(string folder, object userState)
				{
						return SubscribeAsync(folder, OnSubscribeCompleted, userState);
				}

				public Task SubscribeAsync(string folder)
				{
						return SubscribeAsync(folder, OnSubscribeCompleted, null);
				}

				/// <summary>
				/// Handlers live in asyncCompletedHandler12, the field OnUnsubscribeCompleted
				/// reads.
				/// </summary>
				[Description("Occurs when an asynchronous UnsubscribeAsync operation completes.")]
				public event AsyncCompletedEventHandler UnsubscribeCompleted
				{
						add { asyncCompletedHandler12 += value; }
						remove { asyncCompletedHandler12 -= value; }
				}

				/// <summary>
				/// Raises asyncCompletedHandler12 through a local copy.
				/// </summary>
				protected virtual void OnUnsubscribeCompleted(object sender, AsyncCompletedEventArgs e)
				{
						var handler = asyncCompletedHandler12;
						if (handler != null)
						{
								handler(sender, e);
						}
				}

				/// <summary>
				/// Mirrors SubscribeAsync with the command word UNSUBSCRIBE.
				/// </summary>
				public Task UnsubscribeAsync(string folder, AsyncCompletedEventHandler callback, object userState)
				{
						if (folder == null)
						{
								throw new ArgumentNullException("folder");
						}
						if (folder.Length == 0)
						{
								throw new ArgumentException("Argument cannot be empty.", "folder");
						}
						return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 15, new object[] {"UNSUBSCRIBE", new object[] {ImapUtil.EncodeFolderName(folder)}});
				}

				public Task UnsubscribeAsync(string folder, object userState)
				{
						return UnsubscribeAsync(folder, OnUnsubscribeCompleted, userState);
				}

				public Task UnsubscribeAsync(string folder)
				{
						return UnsubscribeAsync(folder, OnUnsubscribeCompleted, null);
				}

				/// <summary>
				/// Typed with Folder, so its handlers receive the folder result; they are stored in
				/// folderCompletedHandler.
				/// </summary>
				[Description("Occurs when an asynchronous GetFolderInfoAsync operation completes.")]
				public event ExtendedAsyncCompletedEventHandler<Folder> GetFolderInfoCompleted
				{
						add { folderCompletedHandler += value; }
						remove { folderCompletedHandler -= value; }
				}

				/// <summary>
				/// Raises folderCompletedHandler through a local copy.
				/// </summary>
				protected virtual void OnGetFolderInfoCompleted(object sender, ExtendedAsyncCompletedEventArgs<Folder> e)
				{
						var handler = folderCompletedHandler;
						if (handler != null)
						{
								handler(sender, e);
						}
				}

				/// <summary>
				/// Rejects null and empty names, which FolderExistsAsync does not, but applies no
				/// wildcard check.
				/// </summary>
				public Task<Folder> GetFolderInfoAsync(string folder, ExtendedAsyncCompletedEventHandler<Folder> callback, object userState)
				{
						if (folder == null)
						{
								throw new ArgumentNullException("folder");
						}
						if (folder.Length == 0)
						{
								throw new ArgumentException("Argument cannot be empty.", "folder");
						}
						// The name is passed through unchanged, not via ImapUtil.EncodeFolderName as in the
						// command-word operations.
						return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 11, new object[] {folder});
				}

				public Task<Folder> GetFolderInfoAsync(string folder, object userState)
				{
						return GetFolderInfoAsync(folder, OnGetFolderInfoCompleted, userState);
				}

				public Task<Folder> GetFolderInfoAsync(string folder)
				{
						return GetFolderInfoAsync(folder, OnGetFolderInfoCompleted, null);
				}

				/// <summary>
				/// Handlers live in asyncCompletedHandler13, the field
				/// OnSetMailboxCheckpointCompleted reads.
				/// </summary>
				[Description("Occurs when an asynchronous SetMailboxCheckpointAsync operation completes.")]
				public event AsyncCompletedEventHandler SetMailboxCheckpointCompleted
				{
						add { asyncCompletedHandler13 += value; }
						remove { asyncCompletedHandler13 -= value; }
				}

				/// <summary>
				/// Raises asyncCompletedHandler13 through a local copy.
				/// </summary>
				protected virtual void OnSetMailboxCheckpointCompleted(object sender, AsyncCompletedEventArgs e)
				{
						var handler = asyncCompletedHandler13;
						if (handler != null)
						{
								handler(sender, e);
						}
				}

				/// <summary>
				/// Takes no folder and validates nothing; operation 16 gets an empty argument array
				/// rather than null.
				/// </summary>
				public Task SetMailboxCheckpointAsync(AsyncCompletedEventHandler callback, object userState)
				{
						return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 16, new object[0]);
				}

				public Task SetMailboxCheckpointAsync(object userState)
				{
						return SetMailboxCheckpointAsync(OnSetMailboxCheckpointCompleted, userState);
				}

				public Task SetMailboxCheckpointAsync()
				{
						return SetMailboxCheckpointAsync(OnSetMailboxCheckpointCompleted, null);
				}

				/// <summary>
				/// Handlers live in asyncCompletedHandler14, the field OnSelectCompleted reads.
				/// </summary>
				[Description("Occurs when an asynchronous SelectAsync operation completes.")]
				public event AsyncCompletedEventHandler SelectCompleted
				{
						add { asyncCompletedHandler14 += value; }
						remove { asyncCompletedHandler14 -= value; }
				}

				/// <summary>
				/// Raises asyncCompletedHandler14 through a local copy.
				/// </summary>
				protected virtual void OnSelectCompleted(object sender, AsyncCompletedEventArgs e)
				{
						var handler = asyncCompletedHandler14;
						if (handler != null)
						{
								handler(sender, e);
						}
				}

				/// <summary>
				/// Only null is refused here; an empty name still reaches operation 14, packed with
				/// readOnly after the folder.
				/// </summary>
				public Task SelectAsync(string folder, bool readOnly, AsyncCompletedEventHandler callback, object userState)
				{
						if (folder == null)
						{
								throw new ArgumentNullException("folder");
						}
						return AsyncHelper.RunAsync(this, callback, userState, InvokeAsyncMethod, 14, new object[] {folder, readOnly});
				}

				/// <summary>
				/// Passes OnSelectCompleted as the callback so SelectCompleted subscribers are
				/// notified.
				/// </summary>
				public Task SelectAsync(string folder, bool readOnly, object userState)
				{
						return SelectAsync(folder, readOnly, OnSelectCompleted, userState);
				}

				public Task SelectAsync(string folder, bool readOnly)
				{
						return SelectAsync(folder, readOnly, OnSelectCompleted, null);
				}

				/// <summary>
				/// Overloads that omit readOnly select with readOnly false.
				/// </summary>
				public Task SelectAsync(string folder, AsyncCompletedEventHandler callback, object userState)
				{
						return SelectAsync(folder, false, callback, userState);
				}

				public Task SelectAsync(string folder, object userState)
				{
						return SelectAsync(folder, false, OnSelectCompleted, userState);
				}

				public Task SelectAsync(string folder)
				{
						return SelectAsync(folder, false, OnSelectCompleted, null);
				}

				/// <summary>
				/// Handlers live in asyncCompletedHandler15, the field OnDeselectCompleted reads.
				/// </summary>
				[Description("Occurs when an asynchronous DeselectAsync operation completes.")]
				public event AsyncCompletedEventHandler DeselectCompleted
				{
						add { asyncCompletedHandler15 += value; }
						remove { asyncCompletedHandler15 -= value; }
				}

				/// <summary>
				/// Raises asyncCompletedHandler15 through a local copy, like every other raiser in
				/// this class.
				/// </summary>
				protected virtual void OnDeselectCompleted(object sender, AsyncCompletedEventArgs e)
				{
						var handler = asyncCompletedHandler15;
						if (handler != null)
						{
								handler(sender, e);
						}
				}
	}
}
