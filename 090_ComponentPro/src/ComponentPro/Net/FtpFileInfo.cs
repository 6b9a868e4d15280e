using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using ComponentPro;
using ComponentPro.Diagnostics;
using ComponentPro.IO;
using ComponentPro.Net;

namespace ComponentPro.Net
{
	/// <summary>
	/// Provides additional data that describe a file system item that is about to be passed to the 
	/// <see cref="FtpFileInfo.ItemParse"/> event.
	/// </summary>
	/// <remarks>
	/// Set the <see cref="Item"/> property to null to skip the specified item.
	/// This class is used to pass async parameters to methods subscribed to the
	/// <see cref="FtpFileInfo.ItemParse"/> event.
	/// </remarks>
	public class FtpItemParseEventArgs : AsyncEventArgs
	{
		private readonly string _rawLine;
		private FtpFileInfo _item;

		/// <summary>
		/// Raw Ftp listing line that is subject to parsing.
		/// </summary>
		public string RawLine
		{
			get
			{
				return _rawLine;
			}
		}

		/// <summary>
		/// File system item that is subject to parsing. You can modify this property to contain 
		/// the result of your user-defined parsing routine.
		/// </summary>
		public FtpFileInfo Item
		{
			get
			{
				return _item;
			}
			set
			{
				_item = value;
			}
		}

		internal FtpItemParseEventArgs(AsyncOperation async, string rawLine, FtpFileInfo item)
			: base(async)
		{
			_rawLine = rawLine;
			_item = item;
		}
	}

	/// <summary>
	/// Provides a delegate for event handlers that are raised when a listed file system item is
	/// parsed. Event handlers that are attached to this delegate have 
	/// the ability to skip specific file system items, or provide user-defined 
	/// parsing.
	/// </summary>
	/// <remarks>
	/// To attach a handler to this delegate, use 
	/// the <see cref="ComponentPro.Net.FtpFileInfo.ItemParse"/> event.
	/// </remarks>
	public delegate void FtpItemParseEventHandler(object sender, FtpItemParseEventArgs e);


	/// <summary>
	/// Provides additional data that describe a file or folder that is received by Ftp during
	/// directory listing. This class is used to pass async parameters to methods handling
	/// received listing items.
	/// </summary>
	public class FtpListItemReceivedEventArgs : AsyncEventArgs
	{
		private readonly FtpListingCommand _listingType;
		private readonly string _rawLine;
		private readonly FtpFileInfo _file;
		private bool _abort;
		private bool _ignore;


		/// <summary>
		/// Type of listing command that was used to obtain listing.
		/// </summary>
		public FtpListingCommand ListingType
		{
			get
			{
				return _listingType;
			}
		}

		/// <summary>
		/// Gets Ftp listing line that describes the listed file or folder.
		/// </summary>
		public string RawLine
		{
			get
			{
				return _rawLine;
			}
		}

		/// <summary>
		/// Gets information about the file or folder.
		/// </summary>
		public FtpFileInfo File
		{
			get
			{
				return _file;
			}
		}


		/// <summary>
		/// Ignores the item. It will be removed from listing collection.
		/// </summary>
		public void Ignore()
		{

			_ignore = true;

		}

		/// <summary>
		/// Aborts the listing operation.
		/// </summary>
		public void Abort()
		{
			_abort = true;
		}

		internal bool MustIgnore
		{
			get
			{
				return _ignore;
			}
		}		

		internal bool MustAbort
		{
			get
			{
				return _abort;
			}
		}

		internal FtpListItemReceivedEventArgs(AsyncOperation async, FtpListingCommand listType, string rawLine, FtpFileInfo file)
			: base(async)
		{
			_listingType = listType;
			_rawLine = rawLine;
			_file = file;
		}
	}

	/// <summary>
	/// Network debugging data tagged with the connection it originates from.
	/// </summary>
	internal class FtpNetworkEventArgs : c_AZ
	{
		private readonly c_PF _source;

		public c_PF Source
		{
			get
			{
				return _source;
			}
		}

		public FtpNetworkEventArgs(c_PF source, c_AZ e)
			: base(e.c_PDB, e.c_P8B, e.c_O4C)
		{
			_source = source;
		}

		internal FtpNetworkEventArgs(c_PF source, c_AZ e, byte[] data)
			: base(e.c_PDB, e.c_P8B, e.c_O4C, data, 0, data.Length)
		{
			_source = source;
		}
	}
}


namespace ComponentPro.Net
{
	/// <summary>
	/// An FTP exception is thrown when the FTP server returns an error that cannot be ignored.
	/// <para>
	/// An FTP exception is thrown under the following circumstances.
	/// </para>
	/// <list type="Bullet">
	/// <item>
	/// The FTP server is sending an error response.
	/// </item>
	/// <item>
	/// A connection cannot be established between the client and the server.
	/// </item>
	/// <item>
	/// A connection was terminated forcibly before a complete response is received.
	/// </item>
	/// <item>
	/// Cannot open a file on the client computer.
	/// </item>
	/// <item>
	/// A timeout is reached.
	/// </item>
	/// </list>
	/// </summary>
	public class FtpException : Exception
	{
		private readonly FtpExceptionStatus _status;
		private readonly FtpResponse _response;
		private long _transferredByteCount;

		/// <summary>
		/// Gets the error status code.
		/// </summary>
		public FtpExceptionStatus Status
		{
			get
			{
				return _status;
			}
		}

		/// <summary>
		/// Gets the last FTP response that caused the error. This value is null if the error is
		/// not caused by an FTP server response.
		/// </summary>
		public FtpResponse Response
		{
			get
			{
				return _response;
			}
		}

		/// <summary>
		/// Returns the number of bytes transferred before the error has occurred. It can represent 
		/// the leftover positive of a bigger file that needs to be retransferred.
		/// </summary>
		public long Transferred
		{
			get
			{
				return _transferredByteCount;
			}
			internal set
			{
				_transferredByteCount = value;
			}
		}

		/// <summary>
		/// Constructs a new FTP exception with the specified error message and the specified FTP server 
		/// response.
		/// </summary>
		/// <param name="message">The specific error message.</param>
		/// <param name="status">The error status code.</param>
		/// <param name="response">The FTP server response that caused the exception.</param>
		public FtpException(string message, FtpExceptionStatus status, FtpResponse response)
			: base(message)
		{
			_response = response;
			_status = status;
		}

		/// <summary>
		/// Constructs a new FTP exception with the default error message.
		/// </summary>
		public FtpException()
			: this("Unclassifiable FTP error.", null, FtpExceptionStatus.UnknownError)
		{
		}

		/// <summary>
		/// Constructs a new FTP exception with the specified error message.
		/// </summary>
		/// <param name="message">The specific error message.</param>
		public FtpException(string message)
			: this(message, null, FtpExceptionStatus.UnknownError)
		{
		}

		/// <summary>
		/// Constructs a new FTP exception with the specified message and error code.
		/// </summary>
		/// <param name="message">The specific error message.</param>
		/// <param name="status">The error status code.</param>
		public FtpException(string message, FtpExceptionStatus status)
			: this(message, null, status)
		{
		}

		internal FtpException(FtpException ftPe, string newMessage)
			: base(newMessage, ftPe)
		{
			_status = ftPe._status;
			_response = ftPe._response;
			_transferredByteCount = ftPe._transferredByteCount;
		}

		internal FtpException(FtpException ftPe)
			: this(ftPe, ftPe.Message)
		{
		}

		/// <summary>
		/// Constructs a new FTP exception with the specified message, inner exception and error 
		/// code.
		/// </summary>
		/// <param name="newMessage">The specific error message.</param>
		/// <param name="innerException">The exception that caused this exception to occur.</param>
		/// <param name="status">The error status code.</param>
		/// <param name="transferredByteCount">Number of bytes that has been transfered.</param>
		internal FtpException(string newMessage, FtpException innerException, FtpExceptionStatus status, long transferredByteCount)
			: this(newMessage, innerException, status)
		{
			_transferredByteCount = transferredByteCount;
		}

		/// <summary>
		/// Constructs a new FTP exception with the specified error message and inner exception.
		/// </summary>
		/// <param name="message">The specific error message.</param>
		/// <param name="innerException">The exception that caused this exception to occur.</param>
		public FtpException(string message, Exception innerException)
			: this(message, innerException, FtpExceptionStatus.UnknownError)
		{
		}

		/// <summary>
		/// Constructs a new FTP exception with the specified error message, inner exception and
		/// error code.
		/// </summary>
		/// <param name="message">The specific error message.</param>
		/// <param name="innerException">The exception that caused this exception to occur.</param>
		/// <param name="status">The error status code.</param>
		public FtpException(string message, Exception innerException, FtpExceptionStatus status)
			: base(message, innerException)
		{
			if (status == FtpExceptionStatus.ProtocolError)
			{
				_status = FtpExceptionStatus.UnknownError;
				return;
			}
			_status = status;
		}

		/// <summary>
		/// Constructs a new FTP exception from the specified socket exception and error code.
		/// </summary>
		internal FtpException(SocketException innerException, FtpExceptionStatus status)
			: this(ProxySocketException.GetSocketExceptionMessage(innerException), innerException, status)
		{
		}

		/// <summary>
		/// Constructs a new FTP exception with the specified Ftp response.
		/// </summary>
		/// <param name="response">The Ftp response that caused the exception.</param>
		public FtpException(FtpResponse response)
			: base(response.Description.Trim(' ', '.') + " (" + response.Code + ")." )
		{
			_response = response;
			_status = FtpExceptionStatus.ProtocolError;
		}

		/// <summary>
		/// Constructs the Ftp exception with an inner exception and an Ftp
		/// response. 
		/// </summary>
		internal FtpException(FtpResponse response, Exception innerException)
			: base(response.Description.Trim(' ', '.') + " (" + response.Code + ").", innerException)
		{
			_response = response;
			_status = FtpExceptionStatus.ProtocolError;
		}

		internal WebException ToWebException()
		{
			WebExceptionStatus status;
			switch (_status)
			{
				case FtpExceptionStatus.ConnectionFailed:
					status = WebExceptionStatus.ConnectFailure;
					break;
				case FtpExceptionStatus.ConnectionClosed:
					status = WebExceptionStatus.ConnectionClosed;
					break;
				case FtpExceptionStatus.UnknownHost:
					status = WebExceptionStatus.NameResolutionFailure;
					break;
				case FtpExceptionStatus.NotFinished:
					status = WebExceptionStatus.Pending;
					break;
				case FtpExceptionStatus.ProtocolError:
					status = WebExceptionStatus.ProtocolError;
					break;
				case FtpExceptionStatus.UnknownProxyHost:
					status = WebExceptionStatus.ProxyNameResolutionFailure;
					break;
				case FtpExceptionStatus.ReceiveFailure:
					status = WebExceptionStatus.ReceiveFailure;
					break;
				case FtpExceptionStatus.SendFailure:
					status = WebExceptionStatus.SendFailure;
					break;
				case FtpExceptionStatus.InvalidResponse:
					status = WebExceptionStatus.ServerProtocolViolation;
					break;
				case FtpExceptionStatus.Timeout:
					status = WebExceptionStatus.Timeout;
					break;
				default:
					status = WebExceptionStatus.RequestCanceled;
					break;
			}
			return new WebException(Message, this, status, null);
		}
	}
}


namespace ComponentPro.Net
{
	/// <summary>
	/// Ftp file system item.
	/// </summary>
	public class FtpFileInfo : AbstractFileInfo
	{
		private long _length;
		private FtpFileType _type;
		private bool _isSymlink;
		private string _symlinkPath;
		private DateTime _lastModified;
		private DateTime _creationTime = DateTime.MinValue;
		private FtpFileOs _os;
		private FtpFilePermissions _permissions;
		private string _owner;
		private string _group;
		private FileAttributes _attributes;
		private Ftp _fileSystem;
		private string _fullName;
		private int _nameIndex;
	
		private static FtpItemParseEventHandler _itemParse;



		/// <summary>
		/// Occurs when a file system item is parsed. Attached handlers can provide an arbitrary 
		/// implementation to parse raw Ftp listing lines to <see cref="FtpFileInfo"/> objects.
		/// This event is useful when the built-in parser fails to recognize the 
		/// server's listing format. You can add/remove event handlers using
		/// <c>+=</c> and <c>-=</c> operators of this event.
		/// </summary>
		public static event FtpItemParseEventHandler ItemParse
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				_itemParse += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				_itemParse -= value;
			}
		}



		/// <summary>
		/// Gets the current listed name.
		/// </summary>
		public override string Name
		{
			get
			{
				if (_nameIndex != -1)
				{
					// Name is the text after the last separator recorded by UpdateFullName; -1
					// means the full name holds no separator and is returned whole.
					return _fullName.Substring(_nameIndex + 1);
				}
				return _fullName;
			}
		}


		/// <summary>
		/// Gets the type of the listed item, such as <see cref="FtpFileType.Directory"/>, 
		/// <see cref="FtpFileType.File"/> or <see cref="FtpFileType.Symlink"/>.
		/// </summary>
		public FtpFileType Type
		{
			get
			{
				return _type;
			}
		}

		/// <summary>
		/// Gets the name of the symbolic link's target if the <see cref="FtpFileType.Symlink"/> type
		/// is retrieved from a directory listing of symbolic links. This property has no meaning for 
		/// any other <see cref="FtpFileType"/> types.
		/// </summary>
		public override string SymlinkPath
		{
			get
			{
				return _symlinkPath;
			}
		}

		/// <summary>
		/// Gets the size of the file.
		/// </summary>
		public override long Length
		{
			get
			{
				return _length;
			}
		}

		/// <summary>
		/// Gets the last modified date of the item.
		/// </summary>
		public override DateTime LastWriteTime
		{
			get
			{
				return _lastModified;
			}
		}


		/// <summary>
		/// Gets or sets the system under which this file system item is listed. Items returned by 
		/// a custom <see cref="ItemParse"/> handler are marked as <see cref="FtpFileOs.Custom"/>.
		/// </summary>
		/// <remarks>When the type is unknown, this value is <see cref="FtpFileOs.Unknown"/>.</remarks>
		public FtpFileOs System
		{
			get
			{
				return _os;
			}
			set
			{
				_os = value;
			}
		}

		/// <summary>
		/// Gets the permissions of the file in an enum representation.
		/// </summary>
		public FtpFilePermissions Permissions
		{
			get
			{
				return _permissions;
			}
		}
		/// <summary>
		/// Gets the permissions of the file in a string representation.
		/// </summary>
		public string PermissionsString
		{
			get 
			{
				return GetPermissionsString(_permissions);
			}
		}

		/// <summary>
		/// Gets the owner of the file.
		/// </summary>
		public string Owner
		{
			get
			{
				return _owner;
			}
		}

		/// <summary>
		/// Gets the group of the file.
		/// </summary>
		public string Group
		{
			get
			{
				return _group;
			}
		}


		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class with the specified 
		/// full name, size, type and timestamps.
		/// </summary>
		/// <param name="fileSystem">The parent Ftp client.</param>
		/// <param name="fullName">Full name of the file or directory in <see cref="Ftp"/>
		/// filing system.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">Listed type of the item.</param>
		/// <param name="lastWriteTime">Timestamp of the item.</param>
		/// <param name="creationTime">Creation time of the file.</param>
		public FtpFileInfo(Ftp fileSystem, string fullName, long size, FtpFileType type, DateTime lastWriteTime, DateTime creationTime)
			: this(fileSystem, FtpFileOs.Unknown, fullName, size, type, false, lastWriteTime, creationTime, null, FtpFilePermissions.None, null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class with the specified 
		/// file system type, size, full name, timestamp, and listing system.
		/// </summary>
		/// <param name="fileSystem">The parent Ftp client.</param>
		/// <param name="os">Remote operating system.</param>
		/// <param name="fullName">Full name of the file or directory in <see cref="Ftp"/>
		/// filing system.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">Listed type of the item.</param>
		/// <param name="isSymlink">True if the item is a symbolic link.</param>
		/// <param name="lastModified">Timestamp of the item.</param>
		/// <param name="creationTime">Gets the creation time of the file. 
		/// This value will be <see cref="DateTime.MinValue"/> if the client is not able to retrieve it.</param>
		/// <param name="symlinkPath">Target path of the symlink.</param>
		/// <param name="permissions">File permission in binary format.</param>
		/// <param name="owner">Owner of the file.</param>
		/// <param name="group">Group of the file.</param>
		public FtpFileInfo(Ftp fileSystem, FtpFileOs os, string fullName, long size, FtpFileType type,
			bool isSymlink, DateTime lastModified, DateTime creationTime, string symlinkPath, FtpFilePermissions permissions, string owner, string group)
		{
			FileSystemPath.ValidateRemotePath(fullName, "fullName");
			if (symlinkPath != null && symlinkPath.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty.", "symlinkPath");
			}
			if (size < -1L)
			{
				throw new ArgumentOutOfRangeException("size", "Argument is out of range of valid values.");
			}
			if (!Enum.IsDefined(typeof(FtpFileType), type))
			{
				throw new ArgumentOutOfRangeException("type", "Argument is out of range of valid values.");
			}
			if (type == FtpFileType.Symlink && symlinkPath == null)
			{
				throw new ArgumentNullException("symlinkPath");
			}


			_fileSystem = fileSystem;
			_os = os;
			// This runs after _fileSystem is set, because UpdateFullName reads the client's
			// DirectorySeparators; swapping the two lines would fail on a null client.
			UpdateFullName(fullName);
			_length = size;
			_type = type;
			_isSymlink = isSymlink;
			_lastModified = lastModified;
			_creationTime = creationTime;
			_symlinkPath = symlinkPath;
			_permissions = permissions;
			_owner = owner;
			_group = group;

			// Normal stays in the flags even for directories, so the result is Normal|Directory
			// rather than Directory alone.
			_attributes = FileAttributes.Normal;

			if (this.IsDirectory)
			{
				_attributes |= FileAttributes.Directory;
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class with the specified 
		/// file system type, size, and name.
		/// </summary>
		/// <param name="fileSystem">The parent Ftp client.</param>
		/// <param name="os">Remote operating system</param>
		/// <param name="filename">Full name of the file or directory in <see cref="Ftp"/>
		/// filing system.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">Listed type of the item.</param>
		/// <param name="lastModified">Timestamp of the item.</param>
		/// <param name="creationTime">Creation time of the file.</param>
		/// <param name="symlinkPath">Target path of the symlink.</param>
		public FtpFileInfo(Ftp fileSystem, FtpFileOs os, string filename, long size, FtpFileType type,
			DateTime lastModified, DateTime creationTime, string symlinkPath)
			: this(fileSystem, os, filename, size, type, false, lastModified, creationTime, symlinkPath, FtpFilePermissions.None, null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class with the specified 
		/// file system type, size, and name.
		/// </summary>
		/// <param name="fileSystem">The parent Ftp client.</param>
		/// <param name="os">Remote operating system</param>
		/// <param name="filename">Full name of the file or directory in <see cref="Ftp"/>
		/// filing system.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">Listed type of the item.</param>
		public FtpFileInfo(Ftp fileSystem, FtpFileOs os, string filename, long size, FtpFileType type)
			: this(fileSystem, os, filename, size, type, false, DateTime.MinValue, DateTime.MinValue, null, FtpFilePermissions.None, null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FtpFileInfo"/> class with the specified 
		/// file system type, size, full name, timestamp, listing system and raw listing line.
		/// </summary>
		/// <param name="fileSystem">The parent Ftp client.</param>
		/// <param name="rawLine">Ftp listing line of the file or directory.</param>
		/// <param name="os">Remote operating system.</param>
		/// <param name="fullName">Full name of the file or directory in <see cref="Ftp"/>
		/// filing system.</param>
		/// <param name="size">Size of the file.</param>
		/// <param name="type">Listed type of the item.</param>
		/// <param name="isSymlink">True if the item is a symbolic link.</param>
		/// <param name="lastModified">Timestamp of the item.</param>
		/// <param name="creationTime">Gets the creation time of the file. 
		/// This value will be <see cref="DateTime.MinValue"/> if the client is not able to retrieve it.</param>
		/// <param name="symlinkPath">Target path of the symlink.</param>
		/// <param name="permissions">File permission data in binary format.</param>
		/// <param name="owner">Owner of the file.</param>
		/// <param name="group">Group of the file.</param>
		public FtpFileInfo(Ftp fileSystem, string rawLine, FtpFileOs os, string fullName, long size,
			FtpFileType type, bool isSymlink, DateTime lastModified, DateTime creationTime, string symlinkPath,
			FtpFilePermissions permissions, string owner, string group)
			: this(fileSystem, os, fullName, size, type, isSymlink, lastModified, creationTime, symlinkPath, permissions, owner, group)
		{
		}


		/// <summary>
		/// Parses the given Ftp listing line and returns the file system item listed by this line.
		/// </summary>
		/// <param name="fileSystem">The parent Ftp client.</param>
		/// <param name="rawLine">Ftp listing that has information about and describes a file system
		/// item.</param>
		/// <returns>A new instance of <c>FtpFileInfo</c> class that represents the listed file
		/// system item.</returns>
		public static FtpFileInfo Parse(Ftp fileSystem, string rawLine)
		{
			return Parse(fileSystem, rawLine, FtpListingCommand.List);
		}

		/// <summary>
		/// Parses the given Ftp list or nlst listing line and returns the file system item listed 
		/// by this line.
		/// </summary>
		/// <param name="fileSystem">The parent Ftp client.</param>
		/// <param name="rawLine">A list or nlst listing line that has information about and describes a file system
		/// item.</param>
		/// <param name="listingType">The listing command used to fetch listing. </param>
		/// <returns>A new instance of <c>FtpFileInfo</c> class that represents the listed file
		/// system item.</returns>
		public static FtpFileInfo Parse(Ftp fileSystem, string rawLine, FtpListingCommand listingType)
		{
			// The built-in parser always runs first, and its result is offered to any ItemParse
			// handlers as the default.
			FtpFileInfo fileInfo = FtpFileParser.CreateFileInfoObject(fileSystem, rawLine, listingType);
			if (_itemParse != null)
			{
				FtpItemParseEventArgs args = new FtpItemParseEventArgs(fileSystem._async, rawLine, fileInfo);
				// The sender is null because the event is static and shared by every client; the
				// args carry the client's async operation instead.
				_itemParse(null, args);
				if (args.Item == null)
				{
					// A handler that sets Item to null drops the line, so callers must expect null
					// from Parse.
					return null;
				}
				if (args.Item != fileInfo)
				{
					// Only a replacement object is tagged Custom; a handler that edits the
					// built-in object in place keeps its detected system.
					args.Item.System = FtpFileOs.Custom;
				}
				return args.Item;
			}
			return fileInfo;
		}

		/// <summary>
		/// Returns the name of the item.
		/// </summary>
		public override string ToString()
		{
			return Name;
		}

		#region Accessors

		#region Calculated Accessors
	
		/// <summary>
		/// Gets a value indicating whether the file is a directory.
		/// </summary>
		public override bool IsDirectory
		{
			get
			{
				return _type == FtpFileType.Directory;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the file is an ordinary file.
		/// </summary>
		public override bool IsFile
		{
			get
			{
				return _type == FtpFileType.File;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the file is a symbolic link.
		/// </summary>
		public override bool IsSymlink
		{
			get
			{
				// An item listed as a file or directory can still count as a symlink through the
				// isSymlink flag.
				return (_type == FtpFileType.Symlink || _isSymlink);
			}
		}

		/// <summary>
		/// Gets the creation time of the file. 
		/// This value will be <see cref="DateTime.MinValue"/> if the client is not able to retrieve it.</summary>
		public override DateTime CreationTime
		{
			get
			{
				return _creationTime;
			}
		}

		/// <summary>
		/// Gets the last accessed time of the file. 
		/// This value is always <see cref="DateTime.MinValue"/>.
		/// </summary>
		public override DateTime LastAccessTime
		{
			get
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// Gets the absolute path of the file.
		/// </summary>
		/// <seealso cref="Name"/>
		public override string FullName
		{
			get
			{
				return _fullName;
			}
		}

		/// <summary>
		/// Updates the full name of the file.
		/// </summary>
		public override void UpdateFullName(string newFullName)
		{
			_fullName = newFullName;
			_nameIndex = _fullName.LastIndexOfAny(_fileSystem.DirectorySeparators);
			// With a trailing separator, as in "/a/b/", the name is taken from the segment before
			// it. Name then keeps that trailing separator, giving "b/".
			if (_nameIndex == _fullName.Length - 1)
			{
				_nameIndex--;
				// The scan walks back to the previous separator, or to -1 when there is none,
				// which makes Name return the whole string.
				while (_nameIndex >= 0 && !FileSystemPath.IsSeparatorChar(_fullName[_nameIndex], _fileSystem.DirectorySeparators))
				{
					_nameIndex--;
				}
			}
		}

		#endregion

		/// <summary>
		/// Gets the Ftp file system through which the file or directory or symbolic link pointed to by 
		/// the object is accessible.
		/// </summary>
		public override FileSystem FileSystem
		{
			get
			{
				return _fileSystem;
			}
			internal set
			{
				_fileSystem = (Ftp) value;
			}
		}

		/// <summary>
		/// Gets the attribute flags of the file.
		/// </summary>
		public override FileAttributes Attributes
		{
			get 
			{
				return _attributes;
			}
		}
		#endregion


		#region Methods

		/// <summary>
		/// Creates a string representation of permission bits so that they are human readable.
		/// </summary>
		/// <param name="permissions">Permissions to convert to string.</param>
		/// <returns>String representation of permissions.</returns>
		/// <remarks>This method converts a <see cref="FtpFilePermissions"/> value into a string 
		/// of owner, group and other flags such as <c>rwxr-xr-x</c>.
		/// </remarks>
		public static string GetPermissionsString(FtpFilePermissions permissions)
		{
			int perms = (int) permissions;
			string text = "";
			// Each pass handles one three-bit group, starting with the lowest (other) and ending
			// with owner. Characters are prepended, so the owner group ends up leftmost. For
			// example, 0x1ED (octal 755) gives "rwxr-xr-x".
			for(int i = 0;	i < 3;	i++)
			{
				// execute flag
				if((perms & (1 << (i*3))) != 0)
				{
					text = 'x' + text;
				}
				else
				{
					text = '-' + text;
				}
				// write flag
				if((perms & (2 << (i*3))) != 0)
				{
					text = 'w' + text;
				}
				else
				{
					text = '-' + text;
				} 
				// read flag
				if((perms & (4 << (i*3))) != 0)
				{
					text = 'r' + text;
				}
				else
				{
					text = '-' + text;
				}
			}
			return text;			
		}

		internal override void CopyStampTo(AbstractFileInfo target, AsyncOperation async)
		{
			// A target with no known write time (MinValue) is skipped, so no bogus timestamp is
			// written.
			if (_fileSystem.RestoreFileProperties && target.LastWriteTime != DateTime.MinValue)
			{
				// The offset converts the target file system's time into this server's time before
				// it is set.
				TimeSpan offset = FileSystem.GetTimeOffset(target.FileSystem, _fileSystem);
				try
				{
					_fileSystem.SetLastWriteTime(_fullName, target.LastWriteTime + offset, async);
				}
				catch( Exception ex)
				{
					_fileSystem.c_FJA(TraceEventType.Information, c_DB.N, "The '{0}' operation is not supported.. Error: "+ex.Message, "SetLastWriteTime");
				}
			}
		}

		internal override bool RefreshInfo(AsyncOperation async)
		{
			FtpFileInfo dirInfo = _fileSystem.GetFileInfo(_fullName, async) as FtpFileInfo;
			// When the server returns no item, the current fields are left untouched and the
			// caller gets false.
			if (dirInfo == null)
			{
				return false;
			}
			_length = dirInfo.Length;
			_type = dirInfo.Type;
			_isSymlink = dirInfo._isSymlink;
			_symlinkPath = dirInfo.SymlinkPath;
			_lastModified = dirInfo.LastWriteTime;
			_creationTime = dirInfo.CreationTime;
			_os = dirInfo._os;
			_permissions = dirInfo.Permissions;
			_owner = dirInfo.Owner;
			_group = dirInfo.Group;
			_attributes = dirInfo._attributes;
			// The name and its index are copied together, so Name stays consistent without calling
			// UpdateFullName again.
			_fullName = dirInfo._fullName;
			_nameIndex = dirInfo._nameIndex;
			return true;
		}

		/// <summary>
		/// Determines if the given file system object refers to the same file system object as the 
		/// current object.
		/// </summary>
		/// <param name="target">The file system object to compare to the current one.</param>
		/// <returns>True if the paths of the specified objects point to the same file or directory;
		/// otherwise, false.</returns>
		public override bool IsSameAs(AbstractFileInfo target)
		{
			FtpFileInfo ftpFileInfo = target as FtpFileInfo;
			// Equality is an exact, case-sensitive comparison of full paths; the owning client is
			// not compared.
			return (ftpFileInfo != null && ftpFileInfo._fullName == _fullName);
		}

		/// <summary>
		/// Opens a file with read-only access.
		/// </summary>
		/// <param name="share">A FileShare constant specifying the level of access other Stream objects 
		/// can have to this file. This value is ignored.</param>
		/// <returns>A ReadOnly Stream object.</returns>
		public override Stream OpenRead(FileShare share)
		{
			return _fileSystem.OpenRead(this, 0L, null);
		}

		/// <summary>
		/// Opens a file with write-only access.
		/// </summary>
		/// <param name="overwrite">True to overwrite the target file if it exists; otherwise false.
		/// </param>
		/// <param name="share">A FileShare constant specifying the level of access other Stream objects 
		/// can have to this file. This value is ignored.</param>
		/// <returns>A WriteOnly Stream object.</returns>
		public override Stream OpenWrite(bool overwrite, FileShare share)
		{
			// Without overwrite, writing starts at the cached length, so the data is appended
			// after the bytes known from the last listing or refresh.
			if (overwrite)
			{
				return _fileSystem.OpenWrite(this, 0L, null);
			}
			return _fileSystem.OpenWrite(this, _length, null);
		}
		#endregion
	}
}
