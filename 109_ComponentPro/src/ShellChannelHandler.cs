/*
 * Serves an SSH shell channel backed by a file server's virtual file system. The constructor picks
 * the start directory and fills the shell environment. IChannelHandler calls from the SSH side set
 * the terminal, start the shell, and handle EOF and close. IShellManager members give shell
 * commands their streams, directory and environment, and run child processes. Output and error
 * pipes are created on first request, each with its own thread that forwards the read end to the
 * channel. When the shell closes, the pipes' write ends are closed and the exit code recorded; the
 * session exits at once only if no sender thread was ever started.
 */
using ComponentPro.Net.Servers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
#pragma warning disable 1591
internal partial class ShellChannelHandler : IShellManager, IChannelHandler
{
    private IChannel session;
    private string currentDirectory;
    private Thread errorThread;
    private int terminalWidth;
    private ShellConsoleProcessor consoleProcessor;
    private IShellProcess runningProcess;
    private BytePipe inputPipe;
    private int? exitCode;
    private bool aborted;
    private Thread outputThread;
    private BytePipe outputPipe;
    /// <summary>
    /// Number of sender threads started, at most two: one for output and one for error.
    /// </summary>
    private int senderCount;
    private BytePipe errorPipe;
    private Stream inputStream;
    private IShellProcess shellProcess;
    private Stream inputWriter;
    private bool inputClosed;
    private readonly Dictionary<string, string> environment;
    private readonly IFileServer fileServer;
    private int terminalHeight;
    private readonly IServerOperationCore operations;
    private readonly ShellType shellType;
    private readonly object syncRoot;
    private string terminalType;
    public ShellChannelHandler(IFileServer fileSystemObject, ShellType type)
    {
        syncRoot = new object();
        environment = new Dictionary<string, string>();
        fileServer = fileSystemObject;
        shellType = type;
        operations = fileSystemObject.GetFileSystem();
        // With no operations from the file server, the empty NullFileSystem is used instead.
        if (operations == null)
        {
            operations = new NullFileSystem();
        }
        // HOME keeps the configured home path even when the shell falls back to "/"; PWD gets the
        // directory actually used.
        currentDirectory = fileSystemObject.GetHomeDirectory();
        environment["HOME"] = currentDirectory;
        ListingEntry item = operations.GetItem(currentDirectory);
        // If the home path is not found or is not of item type ListingEntryType.Directory, the shell starts in the root
        // directory.
        if (((item == null) || (item.get_ItemType() != ListingEntryType.Directory)))
        {
            currentDirectory = "/";
        }
        environment["USER"] = fileServer.User;
        environment["SHELL"] = fileServer.GetMessage(ShellEnvironmentValue.Shell, "bash");
        environment["HOSTNAME"] = fileServer.GetMessage(ShellEnvironmentValue.HostName, "localhost");
        environment["PWD"] = currentDirectory;
        environment["OSTYPE"] = fileServer.GetMessage(ShellEnvironmentValue.OsType, "ComponentPro Virtual Shell");
        environment["OSVERSION"] = fileServer.GetMessage(ShellEnvironmentValue.OsVersion, "1.0");
    }
    private void SendError()
    {
        // The first argument tells the streams apart: 2 here for error, null for normal output.
        SendOutput(2, errorPipe.ReadEnd);
    }
    private void OnInputRead(object sender, EventArgs e)
    {
        // Reading input frees pipe space, and WindowSize reports that free space, so the window is
        // reopened after each read.
        session.AdjustWindow();
    }
    private void OnShellClosed(object sender, EventArgs e)
    {
        bool flag;
        lock (syncRoot)
        {
            if ((null != outputPipe))
            {
                outputPipe.WriteEnd.Close();
            }
            if ((null != errorPipe))
            {
                errorPipe.WriteEnd.Close();
            }
            // The exit code is recorded and the sender count checked under syncRoot; Exit is
            // called after the lock is released.
            exitCode = shellProcess.ExitCode;
            flag = (senderCount == 0);
        }
        if (flag)
        {
            session.Exit(shellProcess.ExitCode);
        }
    }
    private void UpdateTerminal()
    {
        if ((null != consoleProcessor))
        {
            consoleProcessor.SetTerminal(terminalType, terminalWidth, terminalHeight);
            // For an 80 by 24 terminal, COLUMNS becomes "80" and ROWS "24"; nothing is updated
            // while consoleProcessor is null.
            environment["TERM"] = terminalType;
            environment["COLUMNS"] = terminalWidth.ToString();
            environment["ROWS"] = terminalHeight.ToString();
        }
    }
    int IShellManager.RunProcess(IShellProcess process)
    {
        try
        {
            // Recording the running process lets OnClose close or kill it; the finally block
            // clears it even when Start or the wait throws.
            runningProcess = process;
            process.Start();
            process.WaitForExit(-1);
            return process.ExitCode;
        }
        finally
        {
            runningProcess = null;
        }
    }
    Stream IShellManager.GetInputStream()
    {
        return inputStream;
    }
    Stream IShellManager.GetOutputStream()
    {
        lock (syncRoot)
        {
            // The pipe and its sender thread are created once, on first request; later calls get
            // the same write end. The pipe capacity is 16384.
            if ((null == outputPipe))
            {
                senderCount++;
                outputPipe = new BytePipe(16384);
                Thread thread = null;
                if (null == thread)
                {
                    thread = new Thread(SendOutput);
                }
                outputThread = thread;
                // Sender threads are named after the calling thread's name with a suffix.
                outputThread.Name = (Thread.CurrentThread.Name + ".OutputSender");
                outputThread.Start();
            }
            return outputPipe.WriteEnd;
        }
    }
    Stream IShellManager.GetErrorStream()
    {
        lock (syncRoot)
        {
            if ((null == errorPipe))
            {
                senderCount++;
                errorPipe = new BytePipe(16384);
                Thread thread = null;
                if (null == thread)
                {
                    thread = new Thread(SendError);
                }
                errorThread = thread;
                errorThread.Name = (Thread.CurrentThread.Name + ".ErrorSender");
                errorThread.Start();
            }
            return errorPipe.WriteEnd;
        }
    }
    bool IShellManager.IsCommandSupported(string command)
    {
        // In SCP mode (a user with a home folder) every command is taken; otherwise only exit.
        return ((ShellType.Scp == shellType) || "exit".Equals(command));
    }
    void IChannelHandler.SetTerminal(string terminalType, int width, int height)
    {
        this.terminalType = terminalType;
        terminalWidth = width;
        terminalHeight = height;
        UpdateTerminal();
    }
    void IChannelHandler.Start()
    {
        // The handler is attached before Start so an immediate exit still raises OnShellClosed
        // here.
        shellProcess.Closed += OnShellClosed;
        shellProcess.Start();
    }
    void IChannelHandler.OnEof()
    {
        // inputClosed is set under a lock on inputWriter; closing the writer marks the end of the
        // shell's input.
        lock (inputWriter)
        {
            inputClosed = true;
        }
        inputWriter.Close();
    }
    void IChannelHandler.OnClose()
    {
        lock (inputWriter)
        {
            inputClosed = true;
            aborted = true;
        }
        inputWriter.Close();
        // Copied to a local so a RunProcess finishing at the same time cannot clear it between the
        // check and the calls.
        IShellProcess db = runningProcess;
        if (null != db)
        {
            db.Close();
        }
        shellProcess.Close();
        // The shell gets up to 1000 ms to exit after Close; both processes are killed only if that
        // wait fails.
        bool flag = shellProcess.WaitForExit(1000);
        // The pipes are aborted before any kill, whether or not the shell exited within the wait.
        inputPipe.Abort();
        lock (syncRoot)
        {
            if (null != outputPipe)
            {
                outputPipe.Abort();
            }
            if (null != errorPipe)
            {
                errorPipe.Abort();
            }
        }
        if (!flag)
        {
            if (db != null)
            {
                db.Kill();
            }
            shellProcess.Kill();
        }
    }
    private void SendOutput()
    {
        SendOutput(default(int?), outputPipe.ReadEnd);
    }
    Dictionary<string, string> IShellManager.EnvironmentVariables
    {
        get
        {
            return environment;
        }
    }
    IChannel IShellManager.Session
    {
        get
        {
            return session;
        }
    }
    public IFileServer FileServer
    {
        get
        {
            return fileServer;
        }
    }
    int IChannelHandler.WindowSize
    {
        get
        {
            // The SSH window equals the free space in the input pipe.
            return inputPipe.FreeSpace;
        }
    }
    IServerOperationCore IShellManager.OperationCore
    {
        get
        {
            return operations;
        }
    }
    ShellConsoleProcessor IShellManager.ConsoleProcessor
    {
        get
        {
            return consoleProcessor;
        }
    }
    string IShellManager.CurrentDirectory
    {
        get
        {
            return currentDirectory;
        }
        set
        {
            currentDirectory = value;
            // PWD is kept equal to the current directory on every change.
            environment["PWD"] = value;
        }
    }
    string IChannelHandler.Name
    {
        get
        {
            return "shell";
        }
    }
    bool IShellManager.IsInteractive
    {
        get
        {
            // The session counts as interactive once a terminal type has been set.
            return (terminalType != null);
        }
    }
}
#pragma warning restore 1591
