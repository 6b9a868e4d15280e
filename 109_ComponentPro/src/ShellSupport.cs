// The shell's scheme (ShellProcess, ScpCommand, ShellConsoleProcessor, VirtualShell, SshConsoleCommand, 107's
// FileCommandProcess, the channel handler ShellChannelHandler) names these types and no part defines them; written from those
// callers, with only the members they call. The same things stand in the SFTP engine's support under other names:
// an entry (FileItem = FileSystemInfo), its type and attributes, the open modes, and the user's file system
// (IServerOperationCore is implemented by the engine's FilesystemHandler, rooted in the user's folder by RootedPath and put
// to PathAccessAuthorization first). The command line is ShellCommandLine under the names its callers use.
global using FileItem = ComponentPro.Net.Secure.Ssh.Internal.FileSystemInfo;
global using FileItemType = ComponentPro.Net.Secure.Ssh.Internal.FileSystemItemType;
global using FileItemAttributes = ComponentPro.Net.Secure.Ssh.Internal.FileSystemAttributes;
global using FileOpenMode = ComponentPro.Net.Secure.Ssh.Internal.FileOpenMode;
global using FileAccessMode = ComponentPro.Net.Secure.Ssh.Internal.FileAccessMode;
global using ShellCommandOptions = ShellCommandLine;
global using CommandLine = ShellCommandLine;
global using PathUtility = IPathProvider;

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using ComponentPro.Net.Servers;

/// <summary>What a shell process runs in: the channel's streams, environment, directory and file system (ShellChannelHandler).</summary>
internal interface IShellManager
{
    IServerOperationCore OperationCore { get; }
    string CurrentDirectory { get; set; }
    Dictionary<string, string> EnvironmentVariables { get; }
    IChannel Session { get; }
    IFileServer FileServer { get; }
    ShellConsoleProcessor ConsoleProcessor { get; }
    bool IsInteractive { get; }
    bool IsCommandSupported(string command);
    int RunProcess(IShellProcess process);
    Stream GetStream();
    Stream GetInputStream();
    Stream GetOutputStream();
    Stream GetErrorStream();
}

/// <summary>A shell command running on its own thread (ShellProcess).</summary>
internal interface IShellProcess
{
    bool IsStarted { get; }
    int ExitCode { get; }
    event EventHandler Closed;
    void Start();
    void Close();
    void Kill();
    bool WaitForExit(int timeout);
}

/// <summary>The output a command writes (ShellProcess); the ShellCommand event's writer.</summary>
internal interface IShellConsole
{
    void Write(object value);
    void Write(string format, params object[] args);
    void WriteLine();
    void WriteLine(object value);
    void WriteLine(string format, params object[] args);
}

/// <summary>The texts a shell asks its file server for; each caller gives its own default.</summary>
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

/// <summary>The environment values ShellChannelHandler asks the file server for: SHELL, HOSTNAME, OSTYPE, OSVERSION.</summary>
internal enum ShellEnvironmentValue
{
    Shell, HostName, OsType, OsVersion
}

/// <summary>The server side of a shell: the user, texts, encoding, home folder, file system, errors, host commands.</summary>
internal interface IFileServer
{
    object Tag { get; }
    string User { get; }
    Encoding GetEncoding();
    string GetHomeDirectory();
    string GetMessage(ShellMessage message, string defaultText);
    string GetMessage(ShellEnvironmentValue message, string defaultText);
    IServerOperationCore GetFileSystem();
    void HandleException(IChannel session, Exception exception);
    bool TryExecuteCommand(IShellManager session, IShellConsole output, string commandName, ShellCommandLine command, out int exitCode, out IShellProcess process);
}

/// <summary>A file system's path rules: its separators, invalid characters and the joining of paths (PathRules).</summary>
internal interface IPathProvider
{
    char DirectorySeparatorChar { get; }
    char AltDirectorySeparatorChar { get; }
    char[] GetInvalidPathChars();
    string Combine(string currentDirectory, string path);
}

/// <summary>An open file.</summary>
internal interface IFileHandle
{
    int Read(byte[] buffer, int offset, int count);
    void Write(byte[] buffer, int offset, int count);
    void Close(bool completed);
}

/// <summary>A directory listing read an entry at a time; null at its end.</summary>
internal interface IDirectoryListing
{
    FileItem ReadNext();
    void Close(bool completed);
}

/// <summary>The user's file system as the shell's commands use it; failures come as ServerException.</summary>
internal interface IServerOperationCore
{
    IPathProvider GetPathProvider();
    FileItem GetItem(string path);
    IFileHandle OpenFile(string path, FileOpenMode mode, FileAccessMode access);
    IDirectoryListing ListDirectory(string path, string pattern);
    void CreateDirectory(string path);
    void DeleteDirectory(string path);
    void DeleteFile(string path);
    void Move(string path, string target);
    void Copy(string path, string target);
    void SetItemInfo(string path, FileItem info);
}

/// <summary>A refused or failed file operation, reported to the client with its message.</summary>
internal class ServerException : Exception
{
    public ServerException(string message, Exception innerException) : base(message, innerException)
    {
    }
}

internal partial class NullFileSystem
{
    private static Exception CreateException()
    {
        return new ServerException("No file system is available.", null);
    }

    FileItem IServerOperationCore.GetItem(string path)
    {
        throw CreateException();
    }
}

/// <summary>
/// A one-way byte pipe between a shell process and the channel: the writer (WriteEnd) blocks while the buffer is
/// full, the reader (ReadEnd) while it is empty; closing the writer ends the reader after what is buffered, and
/// Abort releases both ends. FreeSpace is the free space (the channel's receive window for the input pipe).
/// </summary>
internal class BytePipe
{
    private readonly byte[] buffer;
    private readonly object sync = new object();
    private int start;
    private int count;
    private bool writerClosed;
    private bool shut;

    public BytePipe(int capacity)
    {
        buffer = new byte[capacity];
        WriteEnd = new PipeStream(this, true);
        ReadEnd = new PipeStream(this, false);
    }

    /// <summary>Raised after the reader has taken data.</summary>
    public event EventHandler DataRead;

    public Stream WriteEnd { get; private set; }

    public Stream ReadEnd { get; private set; }

    public int FreeSpace
    {
        get { lock (sync) return buffer.Length - count; }
    }

    public void Abort()
    {
        lock (sync)
        {
            shut = true;
            Monitor.PulseAll(sync);
        }
    }

    private void Write(byte[] data, int offset, int length)
    {
        while (length > 0)
        {
            int chunk;
            lock (sync)
            {
                while (count == buffer.Length && !shut)
                    Monitor.Wait(sync);
                if (shut || writerClosed)
                    throw new ObjectDisposedException("pipe", "The pipe is closed.");
                chunk = Math.Min(length, buffer.Length - count);
                for (int i = 0; i < chunk; i++)
                    buffer[(start + count + i) % buffer.Length] = data[offset + i];
                count += chunk;
                Monitor.PulseAll(sync);
            }
            offset += chunk;
            length -= chunk;
        }
    }

    private int Read(byte[] data, int offset, int length)
    {
        int chunk;
        lock (sync)
        {
            while (count == 0 && !writerClosed && !shut)
                Monitor.Wait(sync);
            if (count == 0 || shut)
                return 0;
            chunk = Math.Min(length, count);
            for (int i = 0; i < chunk; i++)
                data[offset + i] = buffer[(start + i) % buffer.Length];
            start = (start + chunk) % buffer.Length;
            count -= chunk;
            Monitor.PulseAll(sync);
        }
        EventHandler handler = DataRead;
        if (handler != null)
            handler(this, EventArgs.Empty);
        return chunk;
    }

    private void CloseWriter()
    {
        lock (sync)
        {
            writerClosed = true;
            Monitor.PulseAll(sync);
        }
    }

    private class PipeStream : Stream
    {
        private readonly BytePipe pipe;
        private readonly bool writer;

        public PipeStream(BytePipe pipe, bool writer)
        {
            this.pipe = pipe;
            this.writer = writer;
        }

        public override bool CanRead { get { return !writer; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return writer; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return pipe.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            pipe.Write(buffer, offset, count);
        }

        protected override void Dispose(bool disposing)
        {
            if (writer)
                pipe.CloseWriter();
            base.Dispose(disposing);
        }
    }
}

namespace ComponentPro.Net.Secure.Ssh.Internal
{
    internal partial class FileWrapper : IFileHandle
    {
    }

    /// <summary>The user's file system as the shell and SCP use it; each failure becomes a ServerException.</summary>
    internal partial class FilesystemHandler : IServerOperationCore
    {
        private static readonly PathRules Virtual = new PathRules('/', '/', ':', true, new[] { '\0' });

        private static T Run<T>(Func<T> operation)
        {
            try
            {
                return operation();
            }
            catch (ServerException)
            {
                throw;
            }
            catch (Exception exception)
            {
                throw new ServerException(exception.Message, exception);
            }
        }

        private static void Run(Action operation)
        {
            Run<object>(delegate { operation(); return null; });
        }

        IPathProvider IServerOperationCore.GetPathProvider() { return Virtual; }

        FileItem IServerOperationCore.GetItem(string path) { return Run(() => GetFileInfo(path)); }

        IFileHandle IServerOperationCore.OpenFile(string path, FileOpenMode mode, FileAccessMode access)
        {
            return Run(() => OpenFile(path, mode, access));
        }

        IDirectoryListing IServerOperationCore.ListDirectory(string path, string pattern)
        {
            return Run(() => new PatternListing(OpenDirectory(path, pattern), pattern));
        }

        void IServerOperationCore.CreateDirectory(string path) { Run(() => CreateDirectory(path)); }

        void IServerOperationCore.DeleteDirectory(string path) { Run(() => DeleteDirectory(path)); }

        void IServerOperationCore.DeleteFile(string path) { Run(() => DeleteFile(path)); }

        void IServerOperationCore.Move(string path, string target) { Run(() => Rename(path, target)); }

        void IServerOperationCore.SetItemInfo(string path, FileItem info) { Run(() => SetFileInfo(path, info)); }

        /// <summary>Copies a file, or a folder with all it holds, through the checked operations.</summary>
        void IServerOperationCore.Copy(string path, string target)
        {
            Run(delegate
            {
                FileSystemInfo item = GetFileInfo(path);
                if (item != null && item.ItemType == FileSystemItemType.Directory)
                {
                    CreateDirectory(target);
                    DirectoryBase listing = OpenDirectory(path, "*");
                    try
                    {
                        for (FileSystemInfo child = listing.ReadEntry(); child != null; child = listing.ReadEntry())
                            ((IServerOperationCore)this).Copy(Virtual.Combine(path, child.Name), Virtual.Combine(target, child.Name));
                    }
                    finally
                    {
                        listing.Close(true);
                    }
                    return;
                }
                FileWrapper source = OpenFile(path, FileOpenMode.Open, FileAccessMode.Read);
                bool done = false;
                try
                {
                    FileWrapper destination = OpenFile(target, FileOpenMode.Create, FileAccessMode.Write);
                    try
                    {
                        byte[] buffer = new byte[8192];
                        for (int n = source.Read(buffer, 0, buffer.Length); n > 0; n = source.Read(buffer, 0, buffer.Length))
                            destination.Write(buffer, 0, n);
                        done = true;
                    }
                    finally
                    {
                        destination.Close(done);
                    }
                }
                finally
                {
                    source.Close(done);
                }
            });
        }

        /// <summary>The entries whose names match a pattern of '*' and '?' wildcards.</summary>
        private class PatternListing : IDirectoryListing
        {
            private readonly DirectoryBase directory;
            private readonly Regex pattern;

            public PatternListing(DirectoryBase directory, string pattern)
            {
                this.directory = directory;
                this.pattern = new Regex("^" + Regex.Escape(pattern ?? "*").Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.Singleline);
            }

            public FileItem ReadNext()
            {
                return Run(delegate
                {
                    FileSystemInfo entry;
                    do
                        entry = directory.ReadEntry();
                    while (entry != null && !pattern.IsMatch(entry.Name));
                    return entry;
                });
            }

            public void Close(bool completed)
            {
                directory.Close(completed);
            }
        }
    }
}

namespace ComponentPro.Net.Servers
{
    /// <summary>
    /// The file server of one user's shell: the server's shell settings, the user's home folder and file system, its
    /// errors to ErrorOccurred and its commands to the ShellCommand event.
    /// </summary>
    internal class ShellFileServer : IFileServer
    {
        private readonly SftpSshServer server;
        private readonly ServerSession session;
        private readonly FileServerUser user;
        private readonly IServerOperationCore fileSystem;

        public ShellFileServer(SftpSshServer server, ServerSession session, FileServerUser user, IServerOperationCore fileSystem)
        {
            this.server = server;
            this.session = session;
            this.user = user;
            this.fileSystem = fileSystem;
        }

        public object Tag { get { return user; } }

        public string User { get { return user.Name; } }

        public Encoding GetEncoding()
        {
            return server != null ? server.Config.ShellEncoding : Encoding.UTF8;
        }

        public string GetHomeDirectory()
        {
            return user.GetTerminalHomeDirectory();
        }

        public string GetMessage(ShellMessage message, string defaultText)
        {
            string text = null;
            if (server != null)
            {
                switch (message)
                {
                    case ShellMessage.HostName: text = server.Config.ShellHostName; break;
                    case ShellMessage.ShellName: text = server.Config.ShellName; break;
                    case ShellMessage.Prompt: text = server.Config.ShellPrompt; break;
                    case ShellMessage.Welcome:
                    case ShellMessage.InteractiveWelcome:
                        // Without ForceShellWelcomeMessage an SCP shell (a user with a folder) shows none ("").
                        text = server.Config.ForceShellWelcomeMessage || user.EffectiveShellType != ShellType.Scp
                            ? server.Config.ShellWelcomeMessage : string.Empty;
                        break;
                }
            }
            return text ?? defaultText;
        }

        public string GetMessage(ShellEnvironmentValue message, string defaultText)
        {
            string text = null;
            if (server != null)
            {
                switch (message)
                {
                    case ShellEnvironmentValue.HostName: text = server.Config.ShellHostName; break;
                    case ShellEnvironmentValue.OsType: text = server.Config.ShellSystemType; break;
                    case ShellEnvironmentValue.OsVersion: text = server.Config.ShellSystemVersion; break;
                }
            }
            return text ?? defaultText;
        }

        public IServerOperationCore GetFileSystem()
        {
            return fileSystem;
        }

        public void HandleException(IChannel channel, Exception exception)
        {
            if (server != null)
                server.OnErrorOccurred(session, typeof(Core.ShellModule), exception);
        }

        /// <summary>
        /// Raises ShellCommand: a handler that sets Action runs it as the command (SshConsoleCommand); one that only
        /// writes output has handled the command with its ExitCode. Otherwise the shell runs its own command.
        /// </summary>
        public bool TryExecuteCommand(IShellManager shell, IShellConsole output, string commandName, ShellCommandLine command, out int exitCode, out IShellProcess process)
        {
            exitCode = 0;
            process = null;
            if (server == null)
                return false;
            string[] arguments = command.Items.ToArray();
            ShellCommandEventArgs e = new ShellCommandEventArgs(user, commandName, arguments, session, output);
            server.OnShellCommand(session, e);
            if (e.Action != null)
            {
                process = new SshConsoleCommand(shell, commandName, arguments, e.Action);
                return true;
            }
            exitCode = e.ExitCode;
            return e.HasWritten;
        }
    }
}
