/*
 * Implements the asynchronous, event-based side of an IMAP client component for listing messages,
 * checking whether a folder exists, listing folders and creating, deleting, renaming and
 * subscribing to folders. Each full public XxxAsync overload checks its arguments on the calling
 * thread. It then calls AsyncMethod.StartAsync with the RunSync delegate, an integer operation
 * code and an object array of arguments. The shorter overloads fill in defaults and forward to the
 * full one. When the caller gives no callback, OnXxxCompleted is supplied, so the result arrives
 * through the matching public event. Each event stores its subscribers in a private delegate
 * field.
 */
using System;
using System.Text;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using ComponentPro.IO;

using ComponentPro.Net;
using ComponentPro.Diagnostics;

#pragma warning disable 0067

namespace ComponentPro.Net.Mail {
	public partial class Imap : System.ComponentModel.Component, INetClient, ComponentPro.IAsyncProvider, ComponentPro.Diagnostics.ITraceSource {
		#region Constants
		/// <summary>
		/// Standard IMAP port for plain connections.
		/// </summary>
		public const int DefaultPort = 143;
		/// <summary>
		/// Standard port for IMAP over implicit TLS, where the TLS handshake starts as soon as the
		/// connection opens and before any IMAP command is sent.
		/// </summary>
		public const int DefaultImplicitSslPort = 993;
		#endregion
		#region Events
		/// <summary>
		/// Backing delegates for the public completion events, one per operation. A field stays
		/// null until a handler subscribes, and the OnXxxCompleted invokers check for that.
		/// </summary>
		private ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection> _listMessagesCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<bool> _folderExistsCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection> _listFoldersCompleted;
		private ComponentPro.AsyncCompletedEventHandler _createFolderCompleted;
		private ComponentPro.AsyncCompletedEventHandler _deleteFolderCompleted;
		private ComponentPro.AsyncCompletedEventHandler _renameFolderCompleted;
		private ComponentPro.AsyncCompletedEventHandler _subscribeCompleted;
		private ComponentPro.AsyncCompletedEventHandler _unsubscribeCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<Folder> _getFolderStatusCompleted;
		private ComponentPro.AsyncCompletedEventHandler _openFolderCompleted;
		private ComponentPro.AsyncCompletedEventHandler _closeFolderCompleted;
		private ComponentPro.AsyncCompletedEventHandler _purgeCompleted;
		#endregion
		#region Fields
		private object _traceSource;
		private ComponentPro.Diagnostics.XTrace _traceListenerManager;
		#region Cache
		/// <summary>
		/// Static, so one counter is shared by every Imap instance in the process, while _id below
		/// holds a separate value in each instance.
		/// </summary>
		private static int _nextId;
		private int _id;
		#endregion
		private string _userName;
		private string _serverName;
		private int _serverPort;
		private object _logSource;

		/// <summary>
		/// More completion-event backing delegates. Like the ones above, each is null until
		/// something subscribes.
		/// </summary>
		private ComponentPro.ExtendedAsyncCompletedEventHandler<ImapCopyMessageReference> _copyMessageCompleted;
		private ComponentPro.AsyncCompletedEventHandler _uidNextCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<string> _connectCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<string> _noopCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<long> _messageSizeCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<MailMessage> _retrieveMailMessageCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<MimeMessage> _retrieveMimeMessageCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<long> _retrieveMimeMessageFromFileCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<object> _retrieveUnknownMessageCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessage> _retrieveImapMessageCompleted;

		private ComponentPro.AsyncOperation _asyncOperation;
		private bool _invokeFromCurrentThreads;
		private ComponentPro.AsyncCompletedEventHandler _appendCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<string> _loginCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<string> _starttlsCompleted;
		private ComponentPro.AsyncCompletedEventHandler _negotiateClientCertificateCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<ImapResponse> _sendCommandCompleted;
		private ComponentPro.AsyncCompletedEventHandler _sendCommandAsyncCompleted;
		private ComponentPro.ExtendedAsyncCompletedEventHandler<bool> _renewSslCompleted;

		private bool _aborting;
		private bool _abortingIdle;
		private ComponentPro.SimpleAsyncResult _async;
		private bool _authenticated;
		private ImapAuthenticationMethod[] _authTypes;
		private ImapAuthenticationMethod[] _authTypesCopy;
		private string _command;
		private bool _connected;
		private ImapResponseMsgType _responseMsgType;
		private int _currentTag;
		private Encoding _encoding;
		private string _extensions;
		private ISocketFactory _factory;
		private bool _locked;
		private bool _loginDisabled;
		private Queue _notifications;
		private bool _secured;
		private Folder _selectedFolder;
		private ImapConfig _settings;
		private ImapSocket _socket;
		private ImapState _state;
		private ImapFeatures _supportedExtensions;
		private string _tag;
		private int _timerStart;
		private ImapTransferState _transferState;
		private string _welcome;
		private EventHandler<CommandResponseEventArgs> _commandResponse;
		private EventHandler<ImapListProcessingEventArgs> _listProcessing;
		private EventHandler<ImapStateChangedEventArgs> _stateChanged;
		private EventHandler<ImapProgressEventArgs> _progress;
		private EventHandler<ImapUpdateEventArgs> _update;
		private EventHandler<ComponentPro.Security.CertificateReceivedEventArgs> _certificateReceived;
		private EventHandler<ComponentPro.Security.CertificateRequiredEventArgs> _certificateRequired;
		/// <summary>
		/// Backing delegates for the completion events of disconnect, authenticate, keep-alive and
		/// idle.
		/// </summary>
		private ComponentPro.AsyncCompletedEventHandler _disconnectCompleted;
		private ComponentPro.AsyncCompletedEventHandler _authenticateCompleted;
		private ComponentPro.AsyncCompletedEventHandler _keepAliveCompleted;
		private ComponentPro.AsyncCompletedEventHandler _idleCompleted;
		#endregion
		#region Event Invokers
		public event ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection> ListMessagesCompleted {
			// Synchronized locks on this instance, so two threads adding handlers at once cannot
			// both read the old delegate and lose one of the additions.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				// Delegate.Combine builds a new multicast delegate and returns it typed as
				// Delegate, so the cast is needed to store it back in the typed field.
				_listMessagesCompleted = (ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>)Delegate.Combine(_listMessagesCompleted, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				_listMessagesCompleted = (ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>)Delegate.Remove(_listMessagesCompleted, value);
			}
		}
		/// <summary>
		/// Raises ListMessagesCompleted. It is virtual, so a subclass can override it to see or
		/// intercept results before subscribers get them.
		/// </summary>
		protected virtual void OnListMessagesCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<ImapMessageCollection> e) {
			// The field is copied into a local first. A handler removed on another thread between
			// the null check and the call then cannot cause a NullReferenceException.
			ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection> handler = _listMessagesCompleted;
			// Casting to object makes this a plain reference null check, not a call to the
			// delegate equality operator.
			if ((object)handler != null) {
				handler(sender, e);
			}
		}
		/// <summary>
		/// The most complete ListMessages overload, to which every criteria-taking overload below
		/// forwards. It queues operation code 8 with the array [messageSet, parts, parameters]. The
		/// checks run before anything is queued, so bad arguments throw straight to the caller
		/// instead of reaching the callback. For example, ListMessagesAsync(criteria) becomes
		/// messageSet = InternalAll, parts = Envelope, callback = OnListMessagesCompleted,
		/// userState = null, and queues code 8 with [InternalAll, Envelope, criteria].
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapMessageIdCollection messageSet, ImapEnvelopeParts parts, ImapCriterion[] parameters, ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState) {
			if(messageSet == null) {
				throw new System.ArgumentNullException("messageSet");
			}
			if(parameters == null) {
				throw new System.ArgumentNullException("parameters");
			}
			// Zero selects no envelope parts. It is rejected here, while the call is still
			// synchronous.
			if(parts == (ImapEnvelopeParts)0) {
				throw new System.ArgumentException("No parts specified.", "parts");
			}
			return ComponentPro.AsyncMethod.StartAsync<ImapMessageCollection>(this, callback, userState, new ComponentPro.RunSyncDelegate(RunSync), 8, new object[3] { messageSet, parts, parameters } );
		}
		/// <summary>
		/// Without a callback argument, OnListMessagesCompleted is used, so the result is delivered
		/// through the ListMessagesCompleted event.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapMessageIdCollection messageSet, ImapEnvelopeParts parts, ImapCriterion[] parameters, object userState) {
			return ListMessagesAsync(messageSet, parts, parameters, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapMessageIdCollection messageSet, ImapEnvelopeParts parts, ImapCriterion[] parameters) {
			return ListMessagesAsync(messageSet, parts, parameters, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), null);
		}
		/// <summary>
		/// Omitting messageSet means ImapMessageIdCollection.InternalAll is passed, which never
		/// hits the null check above.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts, ImapCriterion[] parameters, ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, parts, parameters, callback, userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts, ImapCriterion[] parameters, object userState) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, parts, parameters, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts, ImapCriterion[] parameters) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, parts, parameters, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), null);
		}
		/// <summary>
		/// Omitting both the set and the parts defaults them to InternalAll and
		/// ImapEnvelopeParts.Envelope.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapCriterion[] parameters, ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, ImapEnvelopeParts.Envelope, parameters, callback, userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapCriterion[] parameters, object userState) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, ImapEnvelopeParts.Envelope, parameters, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapCriterion[] parameters) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, ImapEnvelopeParts.Envelope, parameters, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), null);
		}
		/// <summary>
		/// Second overload family with no search criteria. It queues operation code 9 with the
		/// two-element array [messageSet, parts]. The check order differs from the criteria
		/// overload: parts is tested before messageSet. So a call with both a zero parts value and
		/// a null set throws ArgumentException for parts here, but ArgumentNullException for
		/// messageSet there.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapMessageIdCollection messageSet, ImapEnvelopeParts parts, ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState) {
			if(parts == (ImapEnvelopeParts)0) {
				throw new System.ArgumentException("No parts specified.", "parts");
			}
			if(messageSet == null) {
				throw new System.ArgumentNullException("messageSet");
			}
			return ComponentPro.AsyncMethod.StartAsync<ImapMessageCollection>(this, callback, userState, new ComponentPro.RunSyncDelegate(RunSync), 9, new object[2] { messageSet, parts } );
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapMessageIdCollection messageSet, ImapEnvelopeParts parts, object userState) {
			return ListMessagesAsync(messageSet, parts, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapMessageIdCollection messageSet, ImapEnvelopeParts parts) {
			return ListMessagesAsync(messageSet, parts, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), null);
		}
		/// <summary>
		/// Defaults parts to ImapEnvelopeParts.Envelope and keeps the caller's message set.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapMessageIdCollection messageSet, ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState) {
			return ListMessagesAsync(messageSet, ImapEnvelopeParts.Envelope, callback, userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapMessageIdCollection messageSet, object userState) {
			return ListMessagesAsync(messageSet, ImapEnvelopeParts.Envelope, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapMessageIdCollection messageSet) {
			return ListMessagesAsync(messageSet, ImapEnvelopeParts.Envelope, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), null);
		}
		/// <summary>
		/// Defaults the message set to ImapMessageIdCollection.InternalAll and keeps the caller's
		/// parts.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts, ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, parts, callback, userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts, object userState) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, parts, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ImapEnvelopeParts parts) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, parts, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), null);
		}
		/// <summary>
		/// Both defaults at once: InternalAll with Envelope, queued through the code-9 path, not
		/// the criteria path.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection> callback, object userState) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, ImapEnvelopeParts.Envelope, callback, userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync(object userState) {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, ImapEnvelopeParts.Envelope, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<ImapMessageCollection> ListMessagesAsync() {
			return ListMessagesAsync(ImapMessageIdCollection.InternalAll, ImapEnvelopeParts.Envelope, new ComponentPro.ExtendedAsyncCompletedEventHandler<ImapMessageCollection>(OnListMessagesCompleted), null);
		}
		public event ComponentPro.ExtendedAsyncCompletedEventHandler<bool> FolderExistsCompleted {
			// Same locked add and remove pattern as ListMessagesCompleted, applied to
			// FolderExistsCompleted.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				_folderExistsCompleted = (ComponentPro.ExtendedAsyncCompletedEventHandler<bool>)Delegate.Combine(_folderExistsCompleted, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				_folderExistsCompleted = (ComponentPro.ExtendedAsyncCompletedEventHandler<bool>)Delegate.Remove(_folderExistsCompleted, value);
			}
		}
		/// <summary>
		/// Raises FolderExistsCompleted through the same copy-then-check pattern as
		/// OnListMessagesCompleted.
		/// </summary>
		protected virtual void OnFolderExistsCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<bool> e) {
			ComponentPro.ExtendedAsyncCompletedEventHandler<bool> handler = _folderExistsCompleted;
			if ((object)handler != null) {
				handler(sender, e);
			}
		}
		/// <summary>
		/// Queues operation code 10 with [folder]. Only a non-null name is checked. A name
		/// containing any character from Imap.FolderSpecials is refused, and the exception text
		/// calls these wildcard characters. Unlike CreateFolderAsync, a null or empty name is not
		/// refused here and is passed on as given.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<bool> FolderExistsAsync(string folder, ComponentPro.ExtendedAsyncCompletedEventHandler<bool> callback, object userState) {
			if(folder != null) {
				if(folder.IndexOfAny(Imap.FolderSpecials) >= 0) {
					throw new System.ArgumentException("The specified folder ame contains special wildcard characters.", "folder");
				}
			}
			return ComponentPro.AsyncMethod.StartAsync<bool>(this, callback, userState, new ComponentPro.RunSyncDelegate(RunSync), 10, new object[1] { folder } );
		}
		/// <summary>
		/// The shorter overloads route the boolean result to the FolderExistsCompleted event.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<bool> FolderExistsAsync(string folder, object userState) {
			return FolderExistsAsync(folder, new ComponentPro.ExtendedAsyncCompletedEventHandler<bool>(OnFolderExistsCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<bool> FolderExistsAsync(string folder) {
			return FolderExistsAsync(folder, new ComponentPro.ExtendedAsyncCompletedEventHandler<bool>(OnFolderExistsCompleted), null);
		}
		public event ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection> ListFoldersCompleted {
			// Same locked add and remove pattern, applied to ListFoldersCompleted.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				_listFoldersCompleted = (ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection>)Delegate.Combine(_listFoldersCompleted, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				_listFoldersCompleted = (ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection>)Delegate.Remove(_listFoldersCompleted, value);
			}
		}
		/// <summary>
		/// Raises ListFoldersCompleted, copying the delegate to a local before the null check.
		/// </summary>
		protected virtual void OnListFoldersCompleted(object sender, ComponentPro.ExtendedAsyncCompletedEventArgs<FolderCollection> e) {
			ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection> handler = _listFoldersCompleted;
			if ((object)handler != null) {
				handler(sender, e);
			}
		}
		/// <summary>
		/// Queues operation code 11 with [folder, subscribedOnly, recursive] and does no argument
		/// checks. Any folder value, null included, is passed on unchanged, and no wildcard filter
		/// is applied, unlike FolderExistsAsync.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly, bool recursive, ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection> callback, object userState) {
			return ComponentPro.AsyncMethod.StartAsync<FolderCollection>(this, callback, userState, new ComponentPro.RunSyncDelegate(RunSync), 11, new object[3] { folder, subscribedOnly, recursive } );
		}
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly, bool recursive, object userState) {
			return ListFoldersAsync(folder, subscribedOnly, recursive, new ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection>(OnListFoldersCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly, bool recursive) {
			return ListFoldersAsync(folder, subscribedOnly, recursive, new ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection>(OnListFoldersCompleted), null);
		}
		/// <summary>
		/// Omitting recursive passes false, so only the subscribedOnly choice is kept.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly, ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection> callback, object userState) {
			return ListFoldersAsync(folder, subscribedOnly, false, callback, userState);
		}
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly, object userState) {
			return ListFoldersAsync(folder, subscribedOnly, false, new ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection>(OnListFoldersCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(string folder, bool subscribedOnly) {
			return ListFoldersAsync(folder, subscribedOnly, false, new ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection>(OnListFoldersCompleted), null);
		}
		/// <summary>
		/// Omitting both flags passes false for subscribedOnly and for recursive.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(string folder, ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection> callback, object userState) {
			return ListFoldersAsync(folder, false, false, callback, userState);
		}
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(string folder, object userState) {
			return ListFoldersAsync(folder, false, false, new ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection>(OnListFoldersCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(string folder) {
			return ListFoldersAsync(folder, false, false, new ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection>(OnListFoldersCompleted), null);
		}
		/// <summary>
		/// Overloads without a folder pass an empty string with both flags false. For example,
		/// ListFoldersAsync() queues code 11 with ["", false, false] and reports through
		/// ListFoldersCompleted.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection> callback, object userState) {
			return ListFoldersAsync("", false, false, callback, userState);
		}
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync(object userState) {
			return ListFoldersAsync("", false, false, new ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection>(OnListFoldersCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult<FolderCollection> ListFoldersAsync() {
			return ListFoldersAsync("", false, false, new ComponentPro.ExtendedAsyncCompletedEventHandler<FolderCollection>(OnListFoldersCompleted), null);
		}
		public event ComponentPro.AsyncCompletedEventHandler CreateFolderCompleted {
			// The += and -= on a delegate field compile to Delegate.Combine and Delegate.Remove
			// with a cast, so this has the same effect as the explicit form used for the generic
			// events above.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				_createFolderCompleted += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				_createFolderCompleted -= value;
			}
		}
		/// <summary>
		/// Raises CreateFolderCompleted. The local copy keeps the null check and the call
		/// consistent if handlers change on another thread.
		/// </summary>
		protected virtual void OnCreateFolderCompleted(object sender, ComponentPro.AsyncCompletedEventArgs e) {
			ComponentPro.AsyncCompletedEventHandler handler = _createFolderCompleted;
			if ((object)handler != null) {
				handler(sender, e);
			}
		}
		/// <summary>
		/// Queues the shared folder-command operation, code 16. Its array holds the IMAP verb first
		/// and, second, an inner array of already-encoded operands. DeleteFolderAsync,
		/// RenameFolderAsync and SubscribeAsync reuse the same code with a different verb. A null
		/// name throws ArgumentNullException and an empty one throws ArgumentException.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult CreateFolderAsync(string folder, ComponentPro.AsyncCompletedEventHandler callback, object userState) {
			if(folder == null) {
				throw new System.ArgumentNullException("folder");
			}
			if(folder.Length == 0) {
				throw new System.ArgumentException("Argument cannot be empty.","folder");
			}
			// The name is converted to IMAP's modified UTF-7 mailbox-name encoding here, before
			// queuing. The operation therefore receives the wire form, and any exception from the
			// conversion reaches the caller directly, not the completion callback.
			return ComponentPro.AsyncMethod.StartAsync(this, callback, userState, new ComponentPro.RunSyncDelegate(RunSync), 16, new object[2] { "CREATE", new object[1] { ImapTools.ConvertToModUTF7(folder) } } );
		}
		public ComponentPro.ExtendedAsyncResult CreateFolderAsync(string folder, object userState) {
			// Routes completion to the CreateFolderCompleted event when the caller gives no
			// callback.
			return CreateFolderAsync(folder, new ComponentPro.AsyncCompletedEventHandler(OnCreateFolderCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult CreateFolderAsync(string folder) {
			return CreateFolderAsync(folder, new ComponentPro.AsyncCompletedEventHandler(OnCreateFolderCompleted), null);
		}
		public event ComponentPro.AsyncCompletedEventHandler DeleteFolderCompleted {
			// Locked add and remove for DeleteFolderCompleted, using the += and -= form.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				_deleteFolderCompleted += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				_deleteFolderCompleted -= value;
			}
		}
		/// <summary>
		/// Raises DeleteFolderCompleted through the copy-then-check pattern.
		/// </summary>
		protected virtual void OnDeleteFolderCompleted(object sender, ComponentPro.AsyncCompletedEventArgs e) {
			ComponentPro.AsyncCompletedEventHandler handler = _deleteFolderCompleted;
			if ((object)handler != null) {
				handler(sender, e);
			}
		}
		/// <summary>
		/// Same checks and code-16 path as CreateFolderAsync, with the verb DELETE and one encoded
		/// operand.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult DeleteFolderAsync(string folder, ComponentPro.AsyncCompletedEventHandler callback, object userState) {
			if(folder == null) {
				throw new System.ArgumentNullException("folder");
			}
			if(folder.Length == 0) {
				throw new System.ArgumentException("Argument cannot be empty.","folder");
			}
			return ComponentPro.AsyncMethod.StartAsync(this, callback, userState, new ComponentPro.RunSyncDelegate(RunSync), 16, new object[2] { "DELETE", new object[1] { ImapTools.ConvertToModUTF7(folder) } } );
		}
		public ComponentPro.ExtendedAsyncResult DeleteFolderAsync(string folder, object userState) {
			return DeleteFolderAsync(folder, new ComponentPro.AsyncCompletedEventHandler(OnDeleteFolderCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult DeleteFolderAsync(string folder) {
			return DeleteFolderAsync(folder, new ComponentPro.AsyncCompletedEventHandler(OnDeleteFolderCompleted), null);
		}
		public event ComponentPro.AsyncCompletedEventHandler RenameFolderCompleted {
			// Locked add and remove for RenameFolderCompleted.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				_renameFolderCompleted += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				_renameFolderCompleted -= value;
			}
		}
		/// <summary>
		/// Raises RenameFolderCompleted through the copy-then-check pattern.
		/// </summary>
		protected virtual void OnRenameFolderCompleted(object sender, ComponentPro.AsyncCompletedEventArgs e) {
			ComponentPro.AsyncCompletedEventHandler handler = _renameFolderCompleted;
			if ((object)handler != null) {
				handler(sender, e);
			}
		}
		/// <summary>
		/// Checks the old name first and then the new one, each for null and then for empty, so the
		/// exception names the first bad argument in that order. The operand array keeps the order
		/// [old, new], which is the order RENAME takes its arguments. Swapping them would rename in
		/// the opposite direction. Both names go through the modified UTF-7 conversion on the
		/// calling thread.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult RenameFolderAsync(string folder, string newFolderName, ComponentPro.AsyncCompletedEventHandler callback, object userState) {
			if(folder == null) {
				throw new System.ArgumentNullException("folder");
			}
			if(folder.Length == 0) {
				throw new System.ArgumentException("Argument cannot be empty.","folder");
			}
			if(newFolderName == null) {
				throw new System.ArgumentNullException("newFolderName");
			}
			if(newFolderName.Length == 0) {
				throw new System.ArgumentException("Argument cannot be empty.","newFolderName");
			}
			return ComponentPro.AsyncMethod.StartAsync(this, callback, userState, new ComponentPro.RunSyncDelegate(RunSync), 16, new object[2] { "RENAME", new object[2] { ImapTools.ConvertToModUTF7(folder), ImapTools.ConvertToModUTF7(newFolderName) } } );
		}
		/// <summary>
		/// Routes completion to RenameFolderCompleted when no callback is given.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult RenameFolderAsync(string folder, string newFolderName, object userState) {
			return RenameFolderAsync(folder, newFolderName, new ComponentPro.AsyncCompletedEventHandler(OnRenameFolderCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult RenameFolderAsync(string folder, string newFolderName) {
			return RenameFolderAsync(folder, newFolderName, new ComponentPro.AsyncCompletedEventHandler(OnRenameFolderCompleted), null);
		}
		public event ComponentPro.AsyncCompletedEventHandler SubscribeCompleted {
			// Locked add and remove for SubscribeCompleted.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				_subscribeCompleted += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				_subscribeCompleted -= value;
			}
		}
		/// <summary>
		/// Raises SubscribeCompleted through the copy-then-check pattern.
		/// </summary>
		protected virtual void OnSubscribeCompleted(object sender, ComponentPro.AsyncCompletedEventArgs e) {
			ComponentPro.AsyncCompletedEventHandler handler = _subscribeCompleted;
			if ((object)handler != null) {
				handler(sender, e);
			}
		}
		/// <summary>
		/// Same checks and code-16 path as CreateFolderAsync, with the verb SUBSCRIBE and one
		/// encoded operand.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult SubscribeAsync(string folder, ComponentPro.AsyncCompletedEventHandler callback, object userState) {
			if(folder == null) {
				throw new System.ArgumentNullException("folder");
			}
			if(folder.Length == 0) {
				throw new System.ArgumentException("Argument cannot be empty.","folder");
			}
			return ComponentPro.AsyncMethod.StartAsync(this, callback, userState, new ComponentPro.RunSyncDelegate(RunSync), 16, new object[2] { "SUBSCRIBE", new object[1] { ImapTools.ConvertToModUTF7(folder) } } );
		}
		/// <summary>
		/// Routes completion to SubscribeCompleted when no callback is given.
		/// </summary>
		public ComponentPro.ExtendedAsyncResult SubscribeAsync(string folder, object userState) {
			return SubscribeAsync(folder, new ComponentPro.AsyncCompletedEventHandler(OnSubscribeCompleted), userState);
		}
		public ComponentPro.ExtendedAsyncResult SubscribeAsync(string folder) {
			return SubscribeAsync(folder, new ComponentPro.AsyncCompletedEventHandler(OnSubscribeCompleted), null);
		}
		public event ComponentPro.AsyncCompletedEventHandler UnsubscribeCompleted {
			// Locked add and remove for UnsubscribeCompleted, in the same form as the other
			// non-generic completion events.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				_unsubscribeCompleted += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				_unsubscribeCompleted -= value;
			}
		}
		/// <summary>
		/// Raises UnsubscribeCompleted, copying the delegate to a local before the null check like
		/// the other invokers.
		/// </summary>
		protected virtual void OnUnsubscribeCompleted(object sender, ComponentPro.AsyncCompletedEventArgs e) {
			ComponentPro.AsyncCompletedEventHandler handler = _unsubscribeCompleted;
			if ((object)handler != null) {
				handler(sender, e);
			}
		}
		#endregion
	}
}
