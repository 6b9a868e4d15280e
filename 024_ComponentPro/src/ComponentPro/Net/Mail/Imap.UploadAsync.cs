using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Threading.Tasks;

using ComponentPro;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Encapsulates an IMAP4 client.
    /// </summary>
    /// <since>Version 3.5</since>
    /// <remarks>
    /// IMAP4 is an Internet application protocol used for accessing email on a remote
    /// message store server. The current version of IMAP is IMAP version 4 revision 1 or
    /// IMAP4rev1, but many servers only support IMAP4. For more information about IMAP, see
    /// RFC 3501 <see href="http://tools.ietf.org/html/rfc3501">http://tools.ietf.org/html/rfc3501</see>
    /// (which obsoletes RFC 2060).
    /// </remarks>
    public partial class Imap : Component
	{
		/// <summary>
		/// Both characters are IMAP mailbox-list wildcards. "*" matches across hierarchy
		/// delimiters, while "%" stops at the next level.
		/// </summary>
		static readonly char[] s_wildcardChars = new char[] { '*', '%' };

		/// <summary>
		/// These are the protocol names accepted as IMAP versions. Servers may report either the
		/// original IMAP4 or IMAP4rev1.
		/// </summary>
		static readonly string[] s_imap4VersionNames = new string[] { "IMAP4", "IMAP4rev1" };

		private enum ProtocolState
		{
			NotConnected,
			Login,
			Safe,
			Selected,
			Visible,
			Logout,
			State6,
			State7,
			State8,
			State9,
			State10,
			State11,
			State12,
			State13,
			State14,
			State15,
			State16,
			State17,
			State18,
			State19,
			State20,
			State21,
			State22,
			State23,
			State24,
			State25,
			State26,
			State27,
			State28,
			State29,
			State30,
			State31,
			State32,
			State33,
			State34,
			State35,
			State36,
			State37
		}

#region Uploading a message.

		/// <include file='Examples/Imap.xml' path='Imap/UploadRawMessageAsync/Overload[@name="(folder, input, flags, internalDate)"]/*' />
		public Task UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate, object userState)
		{
			// A null is passed in the position after internalDate, and completion goes to
			// OnUploadRawMessageCompleted rather than the UploadMessageCompleted handler.
			return UploadRawMessageAsync(folder, input, flags, internalDate, null, OnUploadRawMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadRawMessageAsync/Overload[@name="(folder, input, flags, internalDate)"]/*' />
		public Task UploadRawMessageAsync(string folder, Stream input, ImapMessageFlags flags, MailDateTime internalDate)
		{
			return UploadRawMessageAsync(folder, input, flags, internalDate, null, OnUploadRawMessageCompleted, null);
		}

		/// <summary>
		/// Occurs after a <see cref="UploadMessageAsync(string, MailMessage)"/> call has been completed.
		/// </summary>
		[Description("Occurs after a UploadMessageAsync call has been completed.")]
		public event ExtendedAsyncCompletedEventHandler<string> UploadMessageCompleted
		{
			// The event is stored in the bt field, which OnUploadMessageCompleted reads. It is the
			// default callback for every overload that does not take one.
			add
			{
				stringCompletedHandler4 += value;
			}
			remove
			{
				stringCompletedHandler4 -= value;
			}
		}

		/// <summary>
		/// The field is copied to a local before the null check, so a handler removed on another
		/// thread between the check and the call cannot cause a null invocation.
		/// </summary>
		protected virtual void OnUploadMessageCompleted(object sender, ExtendedAsyncCompletedEventArgs<string> e)
		{
			var handler = stringCompletedHandler4;

			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// Starts contacting the server and uploads a given message to a given folder.
		/// </summary>
		/// <param name="folder">A name of a mail folder to be written. The folder must
		/// exist on the server.</param>
		/// <param name="message">An instance of the <see cref="MailMessage"/> class that
		/// is to be written.</param>
		/// <param name="flags">Flags that are to be associated with the message for the
		/// duration of the current IMAP session.</param>
		/// <param name="keywords">A list of keywords that are to be associated with the
		/// message for the duration of the current IMAP session.</param>
		/// <param name="callback">A delegate instance which will be called when the
		/// asynchronous operation completes.</param>
		/// <param name="userState">A user-defined object that qualifies or contains
		/// information about an asynchronous operation.</param>
		/// <returns>The task object representing the asynchronous operation.</returns>
		/// <remarks>
		/// Starts the asynchronous operation of uploading a given mail message to a given folder.
		/// </remarks>
		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, message, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			if (folder == null)
			{
				throw new ArgumentNullException("folder");
			}

			if (folder.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "folder");
			}

			if (message == null)
			{
				throw new ArgumentNullException("message");
			}
			
			// Start processing.
			return AsyncHelper.RunAsync(
				this, callback, userState, InvokeAsyncMethod, 21,
				new object[] { folder, message, flags, keywords });
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, message, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords, object userState)
		{
			return UploadMessageAsync(folder, message, flags, keywords, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, message, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, string[] keywords)
		{
			return UploadMessageAsync(folder, message, flags, keywords, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, message, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(
				folder, message, flags, null, callback, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, message, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags, object userState)
		{
			return UploadMessageAsync(folder, message, flags, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, message, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, MailMessage message, ImapMessageFlags flags)
		{
			return UploadMessageAsync(folder, message, flags, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, message)"]/*' />
		public Task<string> UploadMessageAsync(string folder, MailMessage message, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(folder, message, ImapMessageFlags.None, callback, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, message)"]/*' />
		public Task<string> UploadMessageAsync(string folder, MailMessage message, object userState)
		{
			return UploadMessageAsync(folder, message, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, message)"]/*' />
		public Task UploadMessageAsync(string folder, MailMessage message)
		{
			return UploadMessageAsync(folder, message, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, from, to, subject, body, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			if (folder == null)
			{
				throw new ArgumentNullException("folder");
			}

			if (folder.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "folder");
			}

			return AsyncHelper.RunAsync(
				this, callback, userState, InvokeAsyncMethod, 22,
				new object[] { folder, from, to, subject, body, flags, keywords });
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, from, to, subject, body, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords, object userState)
		{
			return UploadMessageAsync(
				folder, from, to, subject, body, flags, keywords, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, from, to, subject, body, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, string[] keywords)
		{
			return UploadMessageAsync(
				folder, from, to, subject, body, flags, keywords, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, from, to, subject, body, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(
				folder, from, to, subject, body, flags, null, callback, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, from, to, subject, body, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags, object userState)
		{
			return UploadMessageAsync(
				folder, from, to, subject, body, flags, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, from, to, subject, body, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ImapMessageFlags flags)
		{
			return UploadMessageAsync(
				folder, from, to, subject, body, flags, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, from, to, subject, body)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(
				folder, from, to, subject, body, ImapMessageFlags.None, null, callback, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, from, to, subject, body)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body, object userState)
		{
			return UploadMessageAsync(folder, from, to, subject, body, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, from, to, subject, body)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string from, string to, string subject, string body)
		{
			return UploadMessageAsync(folder, from, to, subject, body, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, input, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			if (folder == null)
			{
				throw new ArgumentNullException("folder");
			}

			if (folder.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "folder");
			}

			if (input == null)
			{
				throw new ArgumentNullException("input");
			}

			return AsyncHelper.RunAsync(
				this, callback, userState, InvokeAsyncMethod, 23,
				new object[] { folder, input, flags, keywords });
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, input, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, string[] keywords, object userState)
		{
			return UploadMessageAsync(folder, input, flags, keywords, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, input, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, string[] keywords)
		{
			return UploadMessageAsync(folder, input, flags, keywords, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, input, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(folder, input, flags, null, callback, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, input, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags, object userState)
		{
			return UploadMessageAsync(folder, input, flags, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, input, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, Stream input, ImapMessageFlags flags)
		{
			return UploadMessageAsync(folder, input, flags, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, input)"]/*' />
		public Task<string> UploadMessageAsync(string folder, Stream input, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(
				folder, input, ImapMessageFlags.None, callback, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, input)"]/*' />
		public Task<string> UploadMessageAsync(string folder, Stream input, object userState)
		{
			return UploadMessageAsync(folder, input, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, input)"]/*' />
		public Task<string> UploadMessageAsync(string folder, Stream input)
		{
			return UploadMessageAsync(folder, input, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, path, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, string[] keywords, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			if (folder == null)
			{
				throw new ArgumentNullException("folder");
			}

			if (folder.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "folder");
			}

			if (path == null)
			{
				throw new ArgumentNullException("path");
			}

			return AsyncHelper.RunAsync(
				this, callback, userState, InvokeAsyncMethod, 24,
				new object[] { folder, path, flags, keywords });
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, path, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, string[] keywords, object userState)
		{
			return UploadMessageAsync(folder, path, flags, keywords, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, path, flags, keywords)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, string[] keywords)
		{
			return UploadMessageAsync(folder, path, flags, keywords, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, path, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(
				folder, path, flags, null, callback, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, path, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags, object userState)
		{
			return UploadMessageAsync(folder, path, flags, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, path, flags)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string path, ImapMessageFlags flags)
		{
			return UploadMessageAsync(folder, path, flags, OnUploadMessageCompleted, null);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, path)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string path, ExtendedAsyncCompletedEventHandler<string> callback, object userState)
		{
			return UploadMessageAsync(folder, path, ImapMessageFlags.None, callback, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, path)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string path, object userState)
		{
			return UploadMessageAsync(folder, path, OnUploadMessageCompleted, userState);
		}

		/// <include file='Examples/Imap.xml' path='Imap/UploadMessageAsync/Overload[@name="(folder, path)"]/*' />
		public Task<string> UploadMessageAsync(string folder, string path)
		{
			return UploadMessageAsync(folder, path, OnUploadMessageCompleted, null);
		}

#endregion Uploading a message.
	}



	/// <summary>
	/// Provides data for the <see cref="Imap.ListProcessing"/> event.
	/// </summary>
	/// <since>Version 3.5</since>
	/// <seealso cref="Imap.ListProcessing"/>
	public class ImapListProcessingEventArgs : AsyncEventArgs
	{
		private readonly string _line;

		private readonly string _response;

		private readonly ImapListProcessingType _type;

		private readonly int _lineCount;

		/// <summary>
		/// The constructor takes response before line while storing them to separate fields.
		/// Command returns _response and Line returns _line, so argument order at call sites
		/// matters.
		/// </summary>
		internal ImapListProcessingEventArgs(
			AsyncOperation asyncOp, string response, string line,
			ImapListProcessingType type, int lineCount)
			: base(asyncOp)
		{
			_line = line;
			_response = response;
			_type = type;
			_lineCount = lineCount;
		}

		/// <summary>
		/// Returns a string that contains the next IMAP response line.
		/// </summary>
		/// <since>Version 3.5</since>
		public string Line
		{
			get
			{
				return _line;
			}
		}

		/// <summary>
		/// Returns a string that contains the IMAP response text.
		/// </summary>
		/// <since>Version 3.5</since>
		public string Command
		{
			get
			{
				return _response;
			}
		}

		/// <summary>
		/// Returns the current list processing type.
		/// </summary>
		/// <since>Version 3.5</since>
		public ImapListProcessingType ListType
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// Returns the number of processed lines.
		/// </summary>
		/// <since>Version 3.5</since>
		public int ProcessedLines
		{
			get
			{
				return _lineCount;
			}
		}
	}



	/// <summary>
	/// Provides data for the <see cref="Imap.ExistsResponse"/>,
	/// <see cref="Imap.RecentResponse"/> and <see cref="Imap.ExpungeResponse"/> events.
	/// </summary>
	/// <since>Version 3.5</since>
	public class ImapUpdateEventArgs : AsyncEventArgs
	{
		private readonly ImapUpdateEvent _evt;

		private readonly ImapResponse _response;

		private readonly int _line;

		private readonly bool _solicited;

		/// <summary>
		/// Returns the corresponding event.
		/// </summary>
		/// <since>Version 3.5</since>
		public ImapUpdateEvent Event
		{
			get
			{
				return _evt;
			}
		}

		/// <summary>
		/// Returns the corresponding response object.
		/// </summary>
		/// <since>Version 3.5</since>
		public ImapResponse Response
		{
			get
			{
				return _response;
			}
		}

		/// <summary>
		/// Returns the corresponding response line.
		/// </summary>
		/// <since>Version 3.5</since>
		public int Line
		{
			get
			{
				return _line;
			}
		}

		/// <summary>
		/// Gets whether or not this response was caused by a specific user action.
		/// </summary>
		/// <since>Version 3.5</since>
		public bool Solicited
		{
			get
			{
				return _solicited;
			}
		}

		/// <summary>
		/// Returns the number carried by the corresponding response line.
		/// </summary>
		/// <since>Version 3.5</since>
		public int Number
		{
			get
			{
				// Index _line selects the response line that raised the event, and the count is
				// expected as its first parameter. A missing parameter throws
				// IndexOutOfRangeException, and non-numeric text throws FormatException from
				// Convert.ToInt32 on each read.
				ImapResponseLine[] lines = _response.GetLines();
				int number = Convert.ToInt32(lines[_line].Parameters[0]);
				return number;
			}
		}

		/// <summary>
		/// The line index and solicited flag are stored as given. Number is not computed here, so a
		/// bad line only fails when Number is read.
		/// </summary>
		internal ImapUpdateEventArgs(
			AsyncOperation asyncOp, ImapUpdateEvent evt, ImapResponse response,
			int line, bool solicited)
			: base(asyncOp)
		{
			_evt = evt;
			_response = response;
			_line = line;
			_solicited = solicited;
		}
	}



	public class ImapCopyMessageReference
	{
		private readonly Dictionary<string, string> _targetUniqueIdMap;

		private readonly Dictionary<string, string> _sourceUniqueIdMap;

		private readonly List<string> _targetUniqueIds;

		private readonly List<string> _sourceUniqueIds;

		/// <summary>
		/// Builds both directions of the copy map from paired UID arrays, where index i of
		/// sourceUids pairs with index i of destUids. A zero UIDVALIDITY on either side, or arrays
		/// of different length, is treated as an unparsable server response and throws before any
		/// map is built. Null arrays are not checked here and fail on the Length access.
		/// </summary>
		internal ImapCopyMessageReference(
			uint sourceUidValidity, uint destUidValidity, uint[] sourceUids, uint[] destUids)
		{
			if (sourceUidValidity == 0 || destUidValidity == 0 || sourceUids.Length != destUids.Length)
			{
				throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
			}

			_targetUniqueIdMap = new Dictionary<string, string>();
			_sourceUniqueIdMap = new Dictionary<string, string>();

			_targetUniqueIds = new List<string>();
			_sourceUniqueIds = new List<string>();

			// Pairs are taken in array order, so NewUniqueIds and SourceUniqueIds stay
			// index-aligned with each other and with the server's lists. If the same UID appears
			// twice, the dictionaries keep only the last pairing while the lists keep both
			// entries, so the lists can be longer than the maps.
			for (int i = 0; i < sourceUids.Length; i++)
			{
				// Each unique id combines the folder's UIDVALIDITY with the UID through
				// ImapMessageSet.MakeUniqueId, so an id from the source folder and one from the
				// target folder stay distinct even when the raw UIDs are equal.
				var sourceUniqueId = ImapMessageSet.MakeUniqueId(sourceUidValidity, sourceUids[i]);
				var targetUniqueId = ImapMessageSet.MakeUniqueId(destUidValidity, destUids[i]);

				// The indexer assignment overwrites rather than throws on a repeated key, so
				// duplicate UIDs never abort construction.
				_targetUniqueIdMap[targetUniqueId] = sourceUniqueId;
				_sourceUniqueIdMap[sourceUniqueId] = targetUniqueId;
				_sourceUniqueIds.Add(sourceUniqueId);
				_targetUniqueIds.Add(targetUniqueId);
			}
		}

		public string[] NewUniqueIds
		{
			get
			{
				// ToArray returns a new array on each call, so callers cannot change the stored
				// list through it.
				return _targetUniqueIds.ToArray();
			}
		}

		public string[] SourceUniqueIds
		{
			get
			{
				return _sourceUniqueIds.ToArray();
			}
		}

		/// <summary>
		/// A fresh set is built on every call from the target ids in copy order.
		/// </summary>
		public ImapMessageSet GetTargetMessageSet()
		{
			var set = new ImapMessageSet();
			foreach (var id in _targetUniqueIds)
			{
				set.Add(id);
			}
			return set;
		}

		public ImapMessageSet GetSourceMessageSet()
		{
			var set = new ImapMessageSet();
			foreach (var id in _sourceUniqueIds)
			{
				set.Add(id);
			}
			return set;
		}

		public string GetSourceUniqueId(string targetUniqueId)
		{
			string result;
			// TryGetValue leaves result null when the id is unknown, so callers get null rather
			// than an exception for an id outside this copy.
			_targetUniqueIdMap.TryGetValue(targetUniqueId, out result);
			return result;
		}

		public string GetTargetUniqueId(string sourceUniqueId)
		{
			string result;
			// As with GetSourceUniqueId, an unknown source id yields null.
			_sourceUniqueIdMap.TryGetValue(sourceUniqueId, out result);
			return result;
		}

		public int CopiedMessageCount
		{
			get
			{
				// This counts list entries, not map entries, so with duplicate UIDs it can exceed
				// the number of distinct pairs the lookups can resolve.
				return _targetUniqueIds.Count;
			}
		}
	}
}
