/*
 * Internal contracts for an SSH/SFTP server and a node-based file system. Enums carry wire, status
 * and option codes, and interfaces split the work among configuration, authentication,
 * connections, channels, shells and file access. IServerConfiguration hands out an IAuthenticator
 * per connection and an IAlgorithmProvider. Authenticators return an IUserSession, which yields
 * IChannelHandler objects that are started on an IChannel. Shell sessions reach files through
 * IFileServer and ISimpleFileSystem, whose handles derive from IFileHandle, and INodeFileSystem
 * joins the node factory, resolver and property accessor into one contract.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using ComponentPro.Net;
using ComponentPro.Security.Cryptography;
/// <summary>
/// Shared base of IDirectoryHandle and IFileStreamHandle; Close takes a force flag, and SetItemInfo
/// takes c_j data through the handle.
/// </summary>
internal interface IFileHandle
{
    void Close(bool force);
    void SetItemInfo(c_j info);
}
/// <summary>
/// Each option is a single bit from 1 to 64, and All is their union, 127 = 2^7 - 1.
/// </summary>
[Flags]
internal enum SftpOpenFlags : uint
{
    Read = 1u,
    Write = 2u,
    Append = 4u,
    Create = 8u,
    Truncate = 16u,
    Exclusive = 32u,
    Text = 64u,
    All = 127u
}
/// <summary>
/// Bit values without [Flags]; AccessTime and AccessModifyTime share 8, so both names give the same
/// value, and Extended is the top bit, 2^31.
/// </summary>
internal enum SftpAttributeFlags : uint
{
    Size = 1u,
    UidGid = 2u,
    Permissions = 4u,
    AccessTime = 8u,
    AccessModifyTime = 8u,
    CreateTime = 16u,
    ModifyTime = 32u,
    Acl = 64u,
    OwnerGroup = 128u,
    SubsecondTimes = 256u,
    Extended = 2147483648u
}
/// <summary>
/// Values count up from 1: Regular 1, Directory 2, Symlink 3, Special 4, Unknown 5; the byte
/// backing keeps each one to a single byte.
/// </summary>
internal enum SftpFileType : byte
{
    Regular = 1,
    Directory,
    Symlink,
    Special,
    Unknown
}
/// <summary>
/// Keys for IFileServer.GetMessage, numbered 1 to 7 in order; VirtualShell uses them to look up the
/// host name, shell name, prompt and welcome texts.
/// </summary>
internal enum ShellMessage
{
    Banner = 1,
    HostName,
    ShellName,
    Goodbye,
    InteractiveWelcome,
    Prompt,
    Welcome
}
/// <summary>
/// Write and WriteLine take composite format strings with params arguments; Attach and Detach
/// accept any object.
/// </summary>
internal interface IShellOutput
{
    void Attach(object target);
    void Detach(object target);
    void Write(string format, params object[] args);
    void WriteLine(string format, params object[] args);
    void Flush();
}
/// <summary>
/// Request codes run from 1 to 23 in order (Init 1, Open 3, ReadDir 12, Unblock 23). Responses
/// restart at 101: Status 101, Handle 102, Data 103, Name 104, Attrs 105.
/// </summary>
internal enum SftpPacketType
{
    Init = 1,
    Version,
    Open,
    Close,
    Read,
    Write,
    LStat,
    FStat,
    SetStat,
    FSetStat,
    OpenDir,
    ReadDir,
    Remove,
    MkDir,
    RmDir,
    RealPath,
    Stat,
    Rename,
    ReadLink,
    Symlink,
    Link,
    Block,
    Unblock,
    Status = 101,
    Handle,
    Data,
    Name,
    Attrs
}
/// <summary>
/// Per-user hooks that shells call; GetMessage takes a default text, which VirtualShell supplies
/// for every lookup it makes.
/// </summary>
internal interface IFileServer
{
    object Tag
    {
        get;
    }

    string User
    {
        get;
    }

    /// <summary>
    /// Follows the Try pattern: the bool result is paired with exitCode and process as out values.
    /// </summary>
    bool TryExecuteCommand(IShellSession session, IShellOutput output, string commandName, c_x command, out int exitCode, out IShellProcess process);
    Encoding GetEncoding();
    string GetHomeDirectory();
    string GetMessage(ShellMessage message, string defaultText);
    void ReportError(IChannel channel, Exception error);
    ISimpleFileSystem GetFileSystem();
}
/// <summary>
/// Ok is 0, and codes count up by one. InvalidHandle and BadHandle are both 9, so NoSuchPath
/// follows at 10, then FileAlreadyExists 11, WriteProtect 12 and NoMedia 13.
/// </summary>
internal enum SftpStatusCode : uint
{
    Ok,
    Eof,
    NoSuchFile,
    PermissionDenied,
    Failure,
    BadMessage,
    NoConnection,
    ConnectionLost,
    OperationUnsupported,
    InvalidHandle = 9u,
    BadHandle = 9u,
    NoSuchPath,
    FileAlreadyExists,
    WriteProtect,
    NoMedia
}
/// <summary>
/// Named Windows system error codes; the numbers have gaps because each keeps its Win32 value, e.g.
/// FileNotFound 2 and AlreadyExists 183.
/// </summary>
internal enum Win32Error
{
    FileNotFound = 2,
    PathNotFound = 3,
    AccessDenied = 5,
    InvalidHandle = 6,
    NoMoreFiles = 18,
    Seek = 25,
    WriteFault = 29,
    ReadFault = 30,
    SharingViolation = 32,
    HandleDiskFull = 39,
    FileExists = 80,
    InvalidParameter = 87,
    OpenFailed = 110,
    DiskFull = 112,
    InvalidName = 123,
    DirectoryNotEmpty = 145,
    AlreadyExists = 183,
    FileNameTooLong = 206,
    Directory = 267
}
/// <summary>
/// AppendAtomic is 48 = 16 | 32, so it contains the Append bit, and BlockAll is 768 = 256 | 512, so
/// it contains Block; a test for Append or Block therefore also matches the wider value.
/// </summary>
[Flags]
internal enum OpenOptions
{
    Read = 1,
    Write = 2,
    Append = 16,
    AppendAtomic = 48,
    Block = 256,
    BlockAll = 768
}
internal enum ConnectionSide
{
    Client,
    Server
}
/// <summary>
/// The same six names and values as the public SessionState, Closed 0 through Closing 5, so a cast
/// maps each name to its namesake.
/// </summary>
internal enum SessionStatus
{
    Closed,
    Initializing,
    KeyExchange,
    Authentication,
    Running,
    Closing
}
/// <summary>
/// Creates one authenticator for each given connection and supplies the algorithm set.
/// </summary>
internal interface IServerConfiguration
{
    IAuthenticator CreateAuthenticator(IClientConnection connection);
    IAlgorithmProvider GetAlgorithms();
}
/// <summary>
/// Compress writes from a c_ih source into a caller-supplied c_if, while Decompress returns its
/// result as a c_if.
/// </summary>
internal interface ICompressor
{
    void Compress(c_ih source, c_if destination);
    c_if Decompress(c_if source);
}
/// <summary>
/// TryOpenForwarding reports the channel handler through a callback, while OpenSubsystem returns it
/// directly and puts a message in error.
/// </summary>
internal interface IUserSession
{
    object GetUserContext();
    bool TryOpenForwarding(string host, int port, Action<IChannelHandler> callback);
    IChannelHandler OpenSubsystem(string channelType, string subsystem, out string error);
}
/// <summary>
/// Supplies a named private key together with the user name it belongs to.
/// </summary>
internal interface IPrivateKeyProvider
{
    string Name
    {
        get;
    }

    SecureShellPrivateKey GetPrivateKey();
    string GetUserName();
}
/// <summary>
/// Drives one keyboard-interactive exchange: GetPrompts returns the prompt texts and echo flags
/// side by side, SubmitResponses takes answers as a string array and returns a bool, and Abort ends
/// the exchange early.
/// </summary>
internal interface IKeyboardInteractiveHandler
{
    IUserSession GetUserSession();
    void GetPrompts(out string name, out string instruction, out string[] prompts, out bool[] echo);
    bool SubmitResponses(string[] responses);
    void Abort();
}
/// <summary>
/// Disposable view of one client connection; UserState is its only settable property, and errors
/// are raised through OnError as c_y&lt;Exception&gt; arguments.
/// </summary>
internal interface IClientConnection : IDisposable
{
    object Tag
    {
        get;
    }

    object UserState
    {
        get;
        set;
    }

    int Index
    {
        get;
    }

    string UserName
    {
        get;
    }

    DateTime ConnectedTime
    {
        get;
    }

    SessionStatus State
    {
        get;
    }

    System.Net.EndPoint EndPoint
    {
        get;
    }

    event EventHandler<c_y<Exception>> OnError;

    IChannelInfo[] GetChannels();
    void Close();
    void Stop();
}
/// <summary>
/// Send and SendExtended take a buffer slice and return an int; Exit takes a nullable status, so it
/// can be called without a value.
/// </summary>
internal interface IChannel
{
    bool IsClosed
    {
        get;
    }

    int ChannelId
    {
        get;
    }

    string ClientName
    {
        get;
    }

    int Send(byte[] buffer, int offset, int count);
    int SendExtended(int dataType, byte[] buffer, int offset, int count);
    void Exit(int? exitStatus);
    void Close();
    void Abort();
}
/// <summary>
/// Algorithm lists come back as name arrays; GetCipher takes an encrypt flag, and
/// TryGetDiffieHellmanGroup looks up parameters by key size, following the Try pattern.
/// </summary>
internal interface IAlgorithmProvider
{
    int[] GetGroupExchangeSizes();
    ICompressor GetCompressor(string algorithm);
    IHashAlgorithm GetHashAlgorithm(string algorithm);
    string[] GetKeyExchangeAlgorithms();
    string[] GetHostKeyAlgorithms();
    string[] GetEncryptionAlgorithms();
    string[] GetMacAlgorithms();
    string[] GetCompressionAlgorithms();
    c_go GetCipher(string algorithm, bool encrypt);
    bool TryGetDiffieHellmanGroup(int keySize, out DiffieHellmanParameters parameters);
}
/// <summary>
/// Start receives the channel and a command string; data arrives as buffer slices through OnData,
/// and end of input and closing come through OnEof and OnClose.
/// </summary>
internal interface IChannelHandler
{
    int Id
    {
        get;
    }

    string Name
    {
        get;
    }

    void SetTerminal(string terminal, int columns, int rows);
    void Stop();
    void OnClose();
    void OnEof();
    void Start(IChannel channel, string command);
    void OnData(byte[] buffer, int offset, int count);
}
/// <summary>
/// Channel kinds numbered 1 to 4 in declaration order.
/// </summary>
internal enum ChannelKind
{
    Session = 1,
    DirectTcpip,
    ForwardedTcpip,
    X11
}
/// <summary>
/// Several names share a number because message codes are reused by method: 30 and 31 each carry
/// four key-exchange names, and 60 carries three user-auth names. The method in progress decides
/// which one is meant.
/// </summary>
internal enum SshMessageType
{
    Disconnect = 1,
    Ignore,
    Unimplemented,
    Debug,
    ServiceRequest,
    ServiceAccept,
    KexInit = 20,
    NewKeys,
    KexDhInit = 30,
    KexDhReply,
    /// <summary>
    /// Restarts at 30, so KexDhGexGroup is 31, KexDhGexInit 32, KexDhGexReply 33 and
    /// KexDhGexRequest 34.
    /// </summary>
    KexDhGexRequestOld = 30,
    KexDhGexGroup,
    KexDhGexInit,
    KexDhGexReply,
    KexDhGexRequest,
    KexEcdhInit = 30,
    KexEcdhReply = 31,
    KexGssInit = 30,
    KexGssContinue = 31,
    KexGssComplete = 32,
    KexGssHostKey = 33,
    KexGssError = 34,
    KexGssGroupRequest = 40,
    KexGssGroup = 41,
    UserAuthRequest = 50,
    UserAuthFailure = 51,
    UserAuthSuccess = 52,
    UserAuthBanner = 53,
    UserAuthPublicKeyOk = 60,
    UserAuthPasswordChangeRequest = 60,
    UserAuthInfoRequest = 60,
    UserAuthInfoResponse = 61,
    GlobalRequest = 80,
    RequestSuccess = 81,
    RequestFailure = 82,
    ChannelOpen = 90,
    ChannelOpenConfirmation = 91,
    ChannelOpenFailure = 92,
    ChannelWindowAdjust = 93,
    ChannelData = 94,
    ChannelExtendedData = 95,
    ChannelEof = 96,
    ChannelClose = 97,
    ChannelRequest = 98,
    ChannelSuccess = 99,
    ChannelFailure = 100
}
/// <summary>
/// Numbered 1 to 15 in order, HostNotAllowedToConnect 1 through IllegalUserName 15; the key
/// exchange throws with ProtocolError 2, KeyExchangeFailed 3 and ByApplication 11.
/// </summary>
internal enum DisconnectReason
{
    HostNotAllowedToConnect = 1,
    ProtocolError,
    KeyExchangeFailed,
    Reserved,
    MacError,
    CompressionError,
    ServiceNotAvailable,
    ProtocolVersionNotSupported,
    HostKeyNotVerifiable,
    ConnectionLost,
    ByApplication,
    TooManyConnections,
    AuthCancelledByUser,
    NoMoreAuthMethodsAvailable,
    IllegalUserName
}
/// <summary>
/// Path-based file operations. OpenDirectory takes a name pattern and returns a handle read entry
/// by entry through ReadEntry. OpenFile combines FileOpenMode with FileAccessMode and returns a
/// handle with Read, Write and Seek.
/// </summary>
internal interface ISimpleFileSystem
{
    void CreateLink(string linkPath, string targetPath);
    void DeleteFile(string path);
    c_i GetPathHelper();
    void DeleteDirectory(string path);
    void CreateDirectory(string path);
    c_j GetItemInfo(string path);
    IDirectoryHandle OpenDirectory(string path, string pattern);
    IFileStreamHandle OpenFile(string path, FileOpenMode mode, FileAccessMode access);
    void Rename(string oldPath, string newPath);
    void SetItemInfo(string path, c_j info);
}
/// <summary>
/// Generic get and set of a named value on any target object.
/// </summary>
internal interface IPropertyAccessor
{
    T GetValue<T>(object target, string name);
    void SetValue<T>(object target, string name, T value);
}
/// <summary>
/// Read-only string-keyed view: it has an indexer getter, key and value collections and an
/// enumerator, but no setter or add.
/// </summary>
internal interface IPropertyCollection
{
    ICollection<string> Keys
    {
        get;
    }

    ICollection<object> Values
    {
        get;
    }

    object this[string key]
    {
        get;
    }

    bool ContainsKey(string key);
    IEnumerator<KeyValuePair<string, object>> GetEnumerator();
}
internal interface IHasExtendedProperties
{
    IPropertyCollection ExtendedProperties
    {
        get;
    }
}
internal interface ISimpleFileSystemHost
{
    ISimpleFileSystem SimpleFileSystem
    {
        get;
    }
}
/// <summary>
/// A node is itself an IEnumerable&lt;INode&gt;. Mutating members such as Delete, Rename,
/// SetAttributes and SetContent return an INode rather than void.
/// </summary>
internal interface INode : IEnumerable<INode>
{
    ComponentPro.IO.FileSystem.NodeAttributes Attributes
    {
        get;
    }

    object Context
    {
        get;
        set;
    }

    c_dh ExtendedProperties
    {
        get;
    }

    string Extension
    {
        get;
    }

    INodeFileSystem FileSystemProvider
    {
        get;
    }

    bool IsDeleted
    {
        get;
    }

    bool IsDirectory
    {
        get;
    }

    bool IsFile
    {
        get;
    }

    bool IsLink
    {
        get;
    }

    bool IsRootDirectory
    {
        get;
    }

    long Length
    {
        get;
    }

    string Name
    {
        get;
    }

    ComponentPro.IO.FileSystem.NodeTimeInfo NodeTimeInfo
    {
        get;
    }

    ComponentPro.IO.FileSystem.NodeType NodeType
    {
        get;
    }

    INode ParentNode
    {
        get;
    }

    c_f Path
    {
        get;
    }

    string Protocol
    {
        get;
    }

    INode CopyToDirectory(IDirectoryNode directory);
    INode CopyTo(INode destination);
    INode Copy();
    INode Delete();
    bool Exists();
    IEnumerable<INode> GetChildren();
    IEnumerable<INode> GetChildren(ComponentPro.IO.FileSystem.NodeType nodeType);
    ComponentPro.IO.FileSystem.NodeContent GetContent(ComponentPro.IO.FileSystem.NodeContentParameters parameters);
    INode MoveTo(INode destination);
    INode Rename(string newName);
    INode SetAttributes(ComponentPro.IO.FileSystem.NodeAttributes attributes);
    INode SetContent(ComponentPro.IO.FileSystem.NodeContent content);
    INode SetTimeInfo(ComponentPro.IO.FileSystem.NodeTimeInfo timeInfo);
    bool Contains(Func<INode, bool> predicate);
}
/// <summary>
/// Each factory method takes a name, a parent directory and a c_dh property set; file nodes come
/// back as c_gg.
/// </summary>
internal interface INodeFactory
{
    IDirectoryNode CreateDirectoryNode(string name, IDirectoryNode parent, c_dh properties);
    c_gg CreateFileNode(string name, IDirectoryNode parent, c_dh properties);
    ILinkNode CreateLinkNode(string name, IDirectoryNode parent, c_dh properties);
}
/// <summary>
/// Resolves nodes by c_f path or node, one at a time or in batches, with generic overloads
/// constrained to INode classes.
/// </summary>
internal interface INodeResolver
{
    bool Exists(c_f path);
    bool Exists(INode node);
    INode GetNode(c_f path);
    T GetNode<T>(c_f path) where T : class, INode;
    IEnumerable<INode> GetNodes(IEnumerable<c_f> paths);
    IEnumerable<T> GetNodes<T>(IEnumerable<c_f> paths) where T : class, INode;
    IDirectoryNode GetRootDirectory();
}
internal interface IShellProcessFactory
{
    IShellProcess CreateProcess(IShellSession session, string commandName, c_x command);
}
/// <summary>
/// WaitForExit takes a timeout and returns a bool; HasExited and ExitCode can be read afterwards,
/// and Closed is a plain EventHandler event.
/// </summary>
internal interface IShellProcess
{
    bool HasExited
    {
        get;
    }

    int ExitCode
    {
        get;
    }

    event EventHandler Closed;

    bool WaitForExit(int timeout);
    void Start();
    void Terminate();
    void Interrupt();
}
/// <summary>
/// CurrentDirectory is the only settable member, and VirtualShell's ChangeDirectory writes it; the
/// input, output and error streams are exposed separately.
/// </summary>
internal interface IShellSession
{
    bool IsInteractive
    {
        get;
    }

    Dictionary<string, string> EnvironmentVariables
    {
        get;
    }

    IChannel Channel
    {
        get;
    }

    IFileServer FileServer
    {
        get;
    }

    ISimpleFileSystem FileSystem
    {
        get;
    }

    c_dd ShellConsoleProcessor
    {
        get;
    }

    string CurrentDirectory
    {
        get;
        set;
    }

    int RunProcess(IShellProcess process);
    System.IO.Stream GetInputStream();
    System.IO.Stream GetOutputStream();
    System.IO.Stream GetErrorStream();
    bool IsCommandSupported(string command);
}
/// <summary>
/// Adds statistics to IChannel: opened time, long byte counters in each direction and the channel
/// type string. SetHandler attaches an IChannelHandler together with that type.
/// </summary>
internal interface IChannelInfo : IChannel
{
    DateTime OpenedTime
    {
        get;
    }

    long BytesReceived
    {
        get;
    }

    long BytesSent
    {
        get;
    }

    string ChannelType
    {
        get;
    }

    IChannelHandler Manager
    {
        get;
    }

    void SetHandler(IChannelHandler handler, string channelType);
}
internal interface IDirectoryHandle : IFileHandle
{
    c_j ReadEntry();
}
internal interface IFileStreamHandle : IFileHandle
{
    int Read(byte[] buffer, int offset, int count);
    void Write(byte[] buffer, int offset, int count);
    long Seek(SeekFrom origin, long offset);
}
/// <summary>
/// AuthenticateNone, AuthenticatePublicKey and AuthenticatePassword each return an IUserSession.
/// Keyboard-interactive login instead begins with a handler from BeginKeyboardInteractive.
/// IsPublicKeyAccepted returns only a bool, with no session.
/// </summary>
internal interface IAuthenticator
{
    bool Authorize(string userName, System.Net.EndPoint endPoint, string service, string method);
    bool IsMethodAllowed(string userName, string method);
    IUserSession AuthenticateNone(string userName, string service, System.Net.EndPoint endPoint);
    IKeyboardInteractiveHandler BeginKeyboardInteractive(string userName, string service, System.Net.EndPoint endPoint);
    IUserSession AuthenticatePublicKey(string userName, string service, System.Net.EndPoint endPoint, SecureShellPublicKey key);
    bool IsPublicKeyAccepted(string userName, string service, System.Net.EndPoint endPoint, SecureShellPublicKey key);
    IUserSession AuthenticatePassword(string userName, string service, System.Net.EndPoint endPoint, string password);
    string[] GetAuthenticationMethods(string userName, string service, System.Net.EndPoint endPoint);
}
/// <summary>
/// Open modes numbered 1 to 5 in order, CreateNew 1 through Truncate 5.
/// </summary>
internal enum FileOpenMode
{
    CreateNew = 1,
    Create,
    Open,
    OpenOrCreate,
    Truncate
}
internal enum NodeItemType
{
    File,
    Directory,
    Symlink,
    Special
}
/// <summary>
/// Seek origins numbered 0 to 2: Begin, Current, End.
/// </summary>
internal enum SeekFrom
{
    Begin,
    Current,
    End
}
/// <summary>
/// ComputeHash has one overload without arguments and one taking a byte array.
/// </summary>
internal interface IHashAlgorithm
{
    byte[] ComputeHash();
    byte[] ComputeHash(byte[] data);
}
/// <summary>
/// Read 1 and Write 2 are the bits; ReadWrite is 3, both bits set.
/// </summary>
[Flags]
internal enum FileAccessMode
{
    Read = 1,
    Write,
    ReadWrite
}
/// <summary>
/// Most operations come in pairs, one taking an INode and one taking a c_f path. GetNodes defaults
/// to NodeType.All (-1), which matches every kind.
/// </summary>
internal interface INodeFileSystem : IDisposable, IPropertyAccessor, INodeFactory, INodeResolver
{
    object Context
    {
        get;
        set;
    }

    string Protocol
    {
        get;
    }

    INode CreateLink(INode link, INode target);
    INode CreateLink(INode link, c_f target);
    INode CreateLink(c_f link, INode target);
    INode Copy(INode source, INode destination);
    INode Copy(c_f source, INode destination);
    INode Delete(INode node);
    INode Delete(c_f path);
    IEnumerable<T> GetNodes<T>(INode directory, ComponentPro.IO.FileSystem.NodeType nodeType = ComponentPro.IO.FileSystem.NodeType.All) where T : class, INode;
    IEnumerable<T> GetNodes<T>(c_f directory, ComponentPro.IO.FileSystem.NodeType nodeType = ComponentPro.IO.FileSystem.NodeType.All) where T : class, INode;
    ComponentPro.IO.FileSystem.NodeContent GetContent(c_f path, ComponentPro.IO.FileSystem.NodeContentParameters parameters);
    ComponentPro.IO.FileSystem.NodeContent GetContent(INode node, ComponentPro.IO.FileSystem.NodeContentParameters parameters);
    ComponentPro.IO.FileSystem.NodeAttributes GetAttributes(INode node);
    ComponentPro.IO.FileSystem.NodeAttributes GetAttributes(c_f path);
    long GetLength(INode node);
    long GetLength(c_f path);
    ComponentPro.IO.FileSystem.NodeTimeInfo GetTimeInfo(INode node);
    ComponentPro.IO.FileSystem.NodeTimeInfo GetTimeInfo(c_f path);
    INode Move(INode source, INode destination);
    INode Move(c_f source, c_f destination);
    INode Move(c_f source, INode destination);
    INode Move(INode source, c_f destination);
    c_f GetPath(INode node);
    INode Rename(INode node, string newName);
    INode Rename(c_f path, string newName);
    INode SetContent(c_f path, ComponentPro.IO.FileSystem.NodeContent content);
    INode SetContent(INode node, ComponentPro.IO.FileSystem.NodeContent content);
    INode SetAttributes(INode node, ComponentPro.IO.FileSystem.NodeAttributes attributes);
    INode SetAttributes(c_f path, ComponentPro.IO.FileSystem.NodeAttributes attributes);
    INode SetTimeInfo(INode node, ComponentPro.IO.FileSystem.NodeTimeInfo timeInfo);
    INode SetTimeInfo(c_f path, ComponentPro.IO.FileSystem.NodeTimeInfo timeInfo);
}
/// <summary>
/// Adds child management to INode: Add returns an INode, and directories and files are listed
/// separately.
/// </summary>
internal interface IDirectoryNode : IEnumerable<INode>, INode, IEnumerable
{
    INode Add(INode node);
    INodeFileSystem GetFileSystem();
    IEnumerable<IDirectoryNode> GetDirectories();
    IEnumerable<c_gg> GetFiles();
}
/// <summary>
/// Adds link data to INode: a TargetNode property, ResolveTarget, and c_r info for both the link
/// and its target.
/// </summary>
internal interface ILinkNode : IEnumerable<INode>, INode, IEnumerable
{
    INode TargetNode
    {
        get;
    }

    INode ResolveTarget();
    c_r GetLinkInfo();
    c_r GetTargetInfo();
}
