using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using ComponentPro.Net.Servers;

// The types the SFTP engine (SftpServer.cs) names in its own scheme and no part defines, written from its calls: the
// subsystem base over the framed channel handler PacketChannelHandler, the buffer it reads requests from and writes replies into,
// the replies, and the user's file system on this machine, rooted in the user's folder through RootedPath.
namespace ComponentPro.Net.Secure.Ssh.Internal
{
    /// <summary>The SFTP packet types (the SSH_FXP_ names of the SFTP drafts).</summary>
    internal enum SftpPacketType
    {
        SSH_FXP_INIT = 1, SSH_FXP_VERSION, SSH_FXP_OPEN, SSH_FXP_CLOSE, SSH_FXP_READ, SSH_FXP_WRITE, SSH_FXP_LSTAT,
        SSH_FXP_FSTAT, SSH_FXP_SETSTAT, SSH_FXP_FSETSTAT, SSH_FXP_OPENDIR, SSH_FXP_READDIR, SSH_FXP_REMOVE, SSH_FXP_MKDIR,
        SSH_FXP_RMDIR, SSH_FXP_REALPATH, SSH_FXP_STAT, SSH_FXP_RENAME, SSH_FXP_READLINK, SSH_FXP_SYMLINK,
        SSH_FXP_STATUS = 101, SSH_FXP_HANDLE, SSH_FXP_DATA, SSH_FXP_NAME, SSH_FXP_ATTRS
    }

    /// <summary>The status codes of SSH_FXP_STATUS.</summary>
    internal enum SftpStatus
    {
        Ok = 0, EndOfFile, NoSuchFile, PermissionDenied, Failure, BadMessage, NoConnection, ConnectionLost,
        OperationUnsupported, InvalidHandle, NoSuchPath, FileAlreadyExists
    }

    /// <summary>The open flags of SSH_FXP_OPEN (version 3).</summary>
    [Flags]
    internal enum OpenFlags : uint
    {
        Read = 1, Write = 2, Append = 4, Create = 8, Truncate = 16, Exclusive = 32, Text = 64
    }

    internal enum FileOpenMode
    {
        CreateNew = 1, Create, Open, OpenOrCreate, Truncate
    }

    [Flags]
    internal enum FileAccessMode
    {
        Read = 1, Write = 2
    }

    internal enum FileSeekOrigin
    {
        Begin, Current, End
    }

    internal enum FileSystemItemType
    {
        File, Directory, Symlink, Other
    }

    [Flags]
    internal enum FileSystemAttributes
    {
        None = 0, ReadOnly = 1, ReparsePoint = 1024
    }

    [Flags]
    internal enum FileSystemInfoFlags
    {
        None = 0, Size = 1, Permissions = 2, Times = 4
    }

    /// <summary>A request or reply buffer: the SSH data buffer with the text encoding and the adds the engine names.</summary>
    internal class Packet : SshDataBuffer
    {
        public Packet(byte[] buffer) : base(buffer)
        {
        }

        public Encoding Encoding { get; set; }

        public void Add(byte value) { WriteByte(value); }
        public void Add(int value) { Write(value); }
    }

    /// <summary>Hands out reply buffers of the given size.</summary>
    internal class PacketBuffer
    {
        private readonly int size;

        public PacketBuffer(int size, int count)
        {
            this.size = size;
        }

        public Packet GetPacket()
        {
            return new Packet(new byte[size]);
        }
    }

    /// <summary>The channel an SFTP session runs on.</summary>
    internal class SftpChannel
    {
        private readonly IChannel channel;

        public SftpChannel(IChannel channel)
        {
            this.channel = channel;
        }

        public string ClientName { get { return channel.ClientName ?? string.Empty; } }
    }

    /// <summary>The session's settings: the user, the text encoding, the virtual root, and where errors go.</summary>
    internal class SecureShellParameters
    {
        private readonly Encoding encoding;
        private readonly Action<Exception> errorHandler;

        public SecureShellParameters(string user, Encoding encoding, Action<Exception> errorHandler)
        {
            User = user;
            this.encoding = encoding;
            this.errorHandler = errorHandler;
        }

        public string User { get; private set; }

        public Encoding GetEncoding() { return encoding; }

        public string GetRootPath() { return "/"; }

        public void ReportException(SftpChannel channel, Exception exception)
        {
            if (errorHandler != null)
                errorHandler(exception);
        }
    }

    /// <summary>An SFTP reply: its packet type and its body.</summary>
    internal abstract class SftpMessage
    {
        protected SftpMessage(SftpPacketType packetType)
        {
            PacketType = packetType;
        }

        public SftpPacketType PacketType { get; private set; }

        public abstract void Serialize(Packet packet);
    }

    internal class SftpStatusMessage : SftpMessage
    {
        private readonly SftpStatus status;
        private readonly string message;

        public SftpStatusMessage(SftpStatus status, string message) : base(SftpPacketType.SSH_FXP_STATUS)
        {
            this.status = status;
            this.message = message;
        }

        public override void Serialize(Packet packet)
        {
            packet.Write((int)status);
            packet.Write(message);
            packet.Write("en");
        }
    }

    internal class SftpAttributesMessage : SftpMessage
    {
        private readonly SftpFileAttributes attributes;

        public SftpAttributesMessage(SftpFileAttributes attributes) : base(SftpPacketType.SSH_FXP_ATTRS)
        {
            this.attributes = attributes;
        }

        public override void Serialize(Packet packet)
        {
            attributes.WriteTo(packet);
        }
    }

    internal class SftpNameMessage : SftpMessage
    {
        private readonly List<SftpNameEntry> entries;

        public SftpNameMessage(List<SftpNameEntry> entries) : base(SftpPacketType.SSH_FXP_NAME)
        {
            this.entries = entries;
        }

        public SftpNameMessage(SftpNameEntry entry) : this(new List<SftpNameEntry> { entry })
        {
        }

        public override void Serialize(Packet packet)
        {
            packet.Write(entries.Count);
            foreach (SftpNameEntry entry in entries)
                entry.WriteTo(packet);
        }
    }

    internal class SftpHandleMessage : SftpMessage
    {
        private readonly int handle;

        public SftpHandleMessage(int handle) : base(SftpPacketType.SSH_FXP_HANDLE)
        {
            this.handle = handle;
        }

        public override void Serialize(Packet packet)
        {
            packet.Write(4);
            packet.Write(handle);
        }
    }

    internal class SftpDataMessage : SftpMessage
    {
        private readonly byte[] data;
        private readonly int count;

        public SftpDataMessage(byte[] data, int count) : base(SftpPacketType.SSH_FXP_DATA)
        {
            this.data = data;
            this.count = count;
        }

        public override void Serialize(Packet packet)
        {
            packet.WriteBinary(data, 0, count);
        }
    }

    internal class SftpVersionMessage : SftpMessage
    {
        private readonly int version;

        public SftpVersionMessage(int version) : base(SftpPacketType.SSH_FXP_VERSION)
        {
            this.version = version;
        }

        public override void Serialize(Packet packet)
        {
            packet.Write(version);
        }
    }

    /// <summary>An entry of the file system (the listing formatter reads it as ListingEntry).</summary>
    internal class FileSystemInfo : ListingEntry
    {
        public string Name;
        public long Length;
        public FileSystemItemType ItemType;
        public FileSystemAttributes Attributes;
        public FileSystemInfoFlags Flags;
        public DateTime CreationTime;
        public DateTime LastAccessTime;
        public DateTime LastWriteTime;

        internal static FileSystemInfo From(System.IO.FileSystemInfo info)
        {
            FileSystemInfo result = new FileSystemInfo();
            result.Name = info.Name;
            FileInfo file = info as FileInfo;
            bool link = (info.Attributes & System.IO.FileAttributes.ReparsePoint) != 0;
            result.ItemType = link ? FileSystemItemType.Symlink : file != null ? FileSystemItemType.File : FileSystemItemType.Directory;
            result.Length = file != null && !link ? file.Length : 0;
            result.Attributes = (info.Attributes & System.IO.FileAttributes.ReadOnly) != 0 ? FileSystemAttributes.ReadOnly : FileSystemAttributes.None;
            result.CreationTime = info.CreationTimeUtc;
            result.LastAccessTime = info.LastAccessTimeUtc;
            result.LastWriteTime = info.LastWriteTimeUtc;
            return result;
        }

        internal override ListingEntryType get_ItemType()
        {
            return ItemType == FileSystemItemType.Directory ? ListingEntryType.Directory : ItemType == FileSystemItemType.Symlink ? ListingEntryType.Link : ListingEntryType.File;
        }

        internal override DateTime GetLastWriteTime() { return LastWriteTime; }
        internal override long GetLength() { return Length; }
        internal override string GetName() { return Name; }
    }

    /// <summary>An open file or directory handle.</summary>
    internal abstract class FileBase
    {
        public abstract void Close(bool completed);

        public virtual void SetFileInfo(FileSystemInfo info)
        {
        }
    }

    /// <summary>An open file.</summary>
    internal partial class FileWrapper : FileBase
    {
        private readonly FileStream stream;
        private readonly Action<long, bool> closed;
        private long read;
        private long written;

        public FileWrapper(FileStream stream, Action<long, bool> closed)
        {
            this.stream = stream;
            this.closed = closed;
        }

        public long Seek(FileSeekOrigin origin, long offset)
        {
            return stream.Seek(offset, origin == FileSeekOrigin.Begin ? SeekOrigin.Begin : origin == FileSeekOrigin.End ? SeekOrigin.End : SeekOrigin.Current);
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            int n = stream.Read(buffer, offset, count);
            read += n;
            return n;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
            written += count;
        }

        /// <summary>Closes the file and reports what was transferred (an upload when opened for writing, else a download).</summary>
        public override void Close(bool completed)
        {
            bool upload = stream.CanWrite;
            stream.Dispose();
            if (closed != null)
                closed(upload ? written : read, upload);
        }

        public override void SetFileInfo(FileSystemInfo info)
        {
            if ((info.Flags & FileSystemInfoFlags.Size) != 0)
                stream.SetLength(info.Length);
        }
    }

    /// <summary>An open directory, read an entry at a time.</summary>
    internal class DirectoryBase : FileBase
    {
        private readonly IEnumerator<System.IO.FileSystemInfo> entries;

        public DirectoryBase(DirectoryInfo directory)
        {
            entries = directory.EnumerateFileSystemInfos().GetEnumerator();
        }

        public FileSystemInfo ReadEntry()
        {
            return entries.MoveNext() ? FileSystemInfo.From(entries.Current) : null;
        }

        public override void Close(bool completed)
        {
            entries.Dispose();
        }
    }

    /// <summary>Joins a virtual path to the current one, "." and ".." resolved, never above "/" (PathRules's rule).</summary>
    internal class SafePathResolver
    {
        private static readonly PathRules Virtual = new PathRules('/', '/', ':', true, new[] { '\0' });

        public string Combine(string basePath, string path)
        {
            if (path.IndexOf('\0') >= 0)
                throw new ArgumentException("Invalid path.");
            return Virtual.CombinePath(basePath, path);
        }
    }

    /// <summary>
    /// The user's file system on this machine: a virtual path is rooted in the user's folder (RootedPath refuses a path
    /// that leaves it), and each operation is put to the server's PathAccessAuthorization event first.
    /// </summary>
    internal partial class FilesystemHandler
    {
        private static readonly PathRules Local = new PathRules(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar, Path.VolumeSeparatorChar, true, Path.GetInvalidPathChars());
        private readonly string rootPath;
        private readonly SftpSshServer server;
        private readonly ServerSession session;
        private readonly FileServerUser user;

        public FilesystemHandler(string rootPath, SftpSshServer server, ServerSession session, FileServerUser user)
        {
            this.rootPath = rootPath;
            this.server = server;
            this.session = session;
            this.user = user;
        }

        public SafePathResolver CreatePathResolver()
        {
            return new SafePathResolver();
        }

        private string Map(string path, FileSystemOperation operation, FileServerAction action)
        {
            RootedPath rooted = new RootedPath(path, rootPath, Local);
            if (server != null && !server.OnPathAccessAuthorization(session, user, rooted, operation, action))
                throw new UnauthorizedAccessException("Access denied.");
            return rooted.FullPath;
        }

        public FileSystemInfo GetFileInfo(string path)
        {
            string local = Map(path, FileSystemOperation.Read, FileServerAction.GetItemInfo);
            if (File.Exists(local))
                return FileSystemInfo.From(new FileInfo(local));
            if (Directory.Exists(local))
            {
                FileSystemInfo info = FileSystemInfo.From(new DirectoryInfo(local));
                if (path == "/")
                    info.Name = "/";
                return info;
            }
            return null;
        }

        public void SetFileInfo(string path, FileSystemInfo info)
        {
            string local = Map(path, FileSystemOperation.Write, FileServerAction.SetItemInfo);
            if ((info.Flags & FileSystemInfoFlags.Times) != 0 && File.Exists(local))
                File.SetLastWriteTimeUtc(local, info.LastWriteTime);
        }

        public void DeleteFile(string path)
        {
            string local = Map(path, FileSystemOperation.Delete, FileServerAction.DeleteFile);
            if (!File.Exists(local))
                throw new FileNotFoundException("File not found.");
            File.Delete(local);
        }

        public void CreateDirectory(string path)
        {
            string local = Map(path, FileSystemOperation.Create, FileServerAction.CreateDirectory);
            if (Directory.Exists(local) || File.Exists(local))
                throw new IOException("Already exists.");
            Directory.CreateDirectory(local);
        }

        public void DeleteDirectory(string path)
        {
            string local = Map(path, FileSystemOperation.Delete, FileServerAction.DeleteDirectory);
            if (!Directory.Exists(local))
                throw new DirectoryNotFoundException("Directory not found.");
            Directory.Delete(local, false);
        }

        public void Rename(string path, string newPath)
        {
            string local = Map(path, FileSystemOperation.Delete, FileServerAction.SetItemInfo);
            string target = Map(newPath, FileSystemOperation.Create, FileServerAction.SetItemInfo);
            if (Directory.Exists(local))
                Directory.Move(local, target);
            else
                File.Move(local, target);
        }

        public DirectoryBase OpenDirectory(string path, string mask)
        {
            string local = Map(path, FileSystemOperation.List, FileServerAction.OpenDirectory);
            if (!Directory.Exists(local))
                throw new DirectoryNotFoundException("Directory not found.");
            return new DirectoryBase(new DirectoryInfo(local));
        }

        public FileWrapper OpenFile(string path, FileOpenMode mode, FileAccessMode access)
        {
            bool write = (access & FileAccessMode.Write) != 0;
            string local = Map(path, write ? FileSystemOperation.Write : FileSystemOperation.Read, FileServerAction.OpenFile);
            FileMode fileMode = mode == FileOpenMode.CreateNew ? FileMode.CreateNew : mode == FileOpenMode.Create ? FileMode.Create
                : mode == FileOpenMode.OpenOrCreate ? FileMode.OpenOrCreate : mode == FileOpenMode.Truncate ? FileMode.Truncate : FileMode.Open;
            FileAccess fileAccess = access == FileAccessMode.Read ? FileAccess.Read : access == FileAccessMode.Write ? FileAccess.Write : FileAccess.ReadWrite;
            FileStream stream = new FileStream(local, fileMode, fileAccess, FileShare.ReadWrite);
            RootedPath rooted = new RootedPath(path, rootPath, Local);
            return new FileWrapper(stream, delegate(long bytes, bool uploaded)
            {
                if (server == null)
                    return;
                if (uploaded)
                    server.OnFileUploaded(session, user, rooted, bytes);
                else
                    server.OnFileDownloaded(session, user, rooted, bytes);
            });
        }
    }

    /// <summary>The SFTP subsystem base: the framed channel handler PacketChannelHandler under the engine's names.</summary>
    internal abstract class LegacySshSubsystem : PacketChannelHandler, ComponentPro.Net.Servers.Core.SshSubsystem
    {
        protected LegacySshSubsystem(string name) : base(name)
        {
        }

        protected override void OnChannelStarted(IChannel session)
        {
            OnOperationCompleted(new SftpChannel(session));
        }

        protected override void OnChannelError(Exception e)
        {
            OnExceptionOccurred(e);
        }

        protected override void OnChannelClosed()
        {
            OnClosed();
        }

        protected abstract void OnOperationCompleted(SftpChannel channel);

        protected abstract void OnExceptionOccurred(Exception exception);

        protected abstract void OnClosed();
    }
}

/// <summary>An entry as the listing formatter (FileListingFormatter) reads it.</summary>
internal abstract class ListingEntry
{
    internal abstract ListingEntryType get_ItemType();
    internal abstract DateTime GetLastWriteTime();
    internal abstract long GetLength();
    internal abstract string GetName();
}

/// <summary>The kind of a listed entry.</summary>
internal enum ListingEntryType
{
    File, Directory, Link
}
