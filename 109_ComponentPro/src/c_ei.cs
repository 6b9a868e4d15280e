using ComponentPro.Net.Servers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
#pragma warning disable 1591
internal partial class c_ei : c_dc, c_ch
{
    private c_cf session;
    private string currentDirectory;
    private Thread errorThread;
    private int terminalWidth;
    private c_dd consoleProcessor;
    private c_db runningProcess;
    private c_ds inputPipe;
    private int? exitCode;
    private bool aborted;
    private Thread outputThread;
    private c_ds outputPipe;
    private int senderCount;
    private c_ds errorPipe;
    private Stream inputStream;
    private c_db shellProcess;
    private Stream inputWriter;
    private bool inputClosed;
    private readonly Dictionary<string, string> environment;
    private readonly c_bm fileServer;
    private int terminalHeight;
    private readonly c_cr operations;
    private readonly ShellType shellType;
    private readonly object syncRoot;
    private string terminalType;
    public c_ei(c_bm fileSystemObject, ShellType type)
    {
        syncRoot = new object();
        environment = new Dictionary<string, string>();
        fileServer = fileSystemObject;
        shellType = type;
        operations = fileSystemObject.c_7dfe01ae();
        // With no operations from the file server, c_du is used instead.
        if (operations == null)
        {
            operations = new c_du();
        }
        currentDirectory = fileSystemObject.c_47d64447();
        // HOME keeps the configured directory even when it is missing and PWD falls back to the
        // root.
        environment["HOME"] = currentDirectory;
        c_j item = operations.c_2b64e712(currentDirectory);
        // If the home path is not found or is not of item type c_l.b, the shell starts in the root
        // directory.
        if (((item == null) || (item.get_ItemType() != c_l.b)))
        {
            currentDirectory = "/";
        }
        environment["USER"] = fileServer.get_User();
        environment["SHELL"] = fileServer.c_9c09bef6(c_bk.a, "bash");
        environment["HOSTNAME"] = fileServer.c_9c09bef6(c_bk.b, "localhost");
        environment["PWD"] = currentDirectory;
        environment["OSTYPE"] = fileServer.c_9c09bef6(c_bk.c, "ComponentPro Virtual Shell");
        environment["OSVERSION"] = fileServer.c_9c09bef6(c_bk.d, "1.0");
    }
    private void SendError()
    {
        c_7185702c(2, errorPipe.CproStream1);
    }
    private void OnInputRead(object sender, EventArgs e)
    {
        session.c_8db45fd4();
    }
    private void OnShellClosed(object sender, EventArgs e)
    {
        bool flag;
        lock (syncRoot)
        {
            if ((null != outputPipe))
            {
                outputPipe.CproStream.Close();
            }
            if ((null != errorPipe))
            {
                errorPipe.CproStream.Close();
            }
            exitCode = shellProcess.get_CproInt32();
            // The exit status is sent here only when no output senders were created; otherwise it
            // is left for the senders.
            flag = (senderCount == 0);
        }
        if (flag)
        {
            session.c_fb56414b(shellProcess.get_CproInt32());
        }
    }
    private void UpdateTerminal()
    {
        // Terminal settings only reach the environment when a console processor exists.
        if ((null != consoleProcessor))
        {
            consoleProcessor.c_bad74a34(terminalType, terminalWidth, terminalHeight);
            environment["TERM"] = terminalType;
            environment["COLUMNS"] = terminalWidth.ToString();
            environment["ROWS"] = terminalHeight.ToString();
        }
    }
    int c_dc.c_767fc5ee(c_db process)
    {
        try
        {
            runningProcess = process;
            process.c_735ac219();
            // Waits with -1; runningProcess is cleared even when the wait throws.
            process.c_ece7eb0(-1);
            return process.get_CproInt32();
        }
        finally
        {
            runningProcess = null;
        }
    }
    Stream c_dc.c_10698033()
    {
        return inputStream;
    }
    /// <summary>
    /// Output pipe and its sender thread are created once, on first request, under syncRoot;
    /// senderCount counts them.
    /// </summary>
    Stream c_dc.c_ac54de49()
    {
        lock (syncRoot)
        {
            if ((null == outputPipe))
            {
                senderCount++;
                outputPipe = new c_ds(16384);
                Thread thread = null;
                if (null == thread)
                {
                    thread = new Thread(SendOutput);
                }
                outputThread = thread;
                outputThread.Name = (Thread.CurrentThread.Name + ".OutputSender");
                outputThread.Start();
            }
            return outputPipe.CproStream;
        }
    }
    Stream c_dc.c_944b3c1a()
    {
        lock (syncRoot)
        {
            if ((null == errorPipe))
            {
                senderCount++;
                errorPipe = new c_ds(16384);
                Thread thread = null;
                if (null == thread)
                {
                    thread = new Thread(SendError);
                }
                errorThread = thread;
                errorThread.Name = (Thread.CurrentThread.Name + ".ErrorSender");
                errorThread.Start();
            }
            return errorPipe.CproStream;
        }
    }
    bool c_dc.c_f4e0fce6(string command)
    {
        // In SCP mode every command ends the shell; otherwise only the command exit does.
        return ((ShellType.Scp == shellType) || "exit".Equals(command));
    }
    void c_ch.c_cfbb6ac(string terminalType, int width, int height)
    {
        this.terminalType = terminalType;
        terminalWidth = width;
        terminalHeight = height;
        UpdateTerminal();
    }
    void c_ch.c_8db45fd7()
    {
        shellProcess.add_Closed(OnShellClosed);
        shellProcess.c_735ac219();
    }
    void c_ch.c_8db45fd9()
    {
        // Locks on the input stream so inputClosed and aborted are changed together with other
        // users of that lock.
        lock (inputWriter)
        {
            inputClosed = true;
        }
        inputWriter.Close();
    }
    void c_ch.c_8db45fd8()
    {
        lock (inputWriter)
        {
            inputClosed = true;
            aborted = true;
        }
        inputWriter.Close();
        c_db db = runningProcess;
        if (null != db)
        {
            db.c_5df33344();
        }
        shellProcess.c_5df33344();
        // Waits up to 1000 ms after the stop request; if the shell has not exited, both processes
        // are stopped by the second call below.
        bool flag = shellProcess.c_ece7eb0(1000);
        // Pipes are shut after the wait so senders blocked on reads are released.
        inputPipe.c_7330527();
        lock (syncRoot)
        {
            if (null != outputPipe)
            {
                outputPipe.c_7330527();
            }
            if (null != errorPipe)
            {
                errorPipe.c_7330527();
            }
        }
        if (!flag)
        {
            if (db != null)
            {
                db.c_88de3344();
            }
            shellProcess.c_88de3344();
        }
    }
    private void SendOutput()
    {
        c_7185702c(default(int?), outputPipe.CproStream1);
    }
    Dictionary<string, string> c_dc.CproDictionaryG2
    {
        get
        {
            return environment;
        }
    }
    c_cf c_dc.CproICproctorIShellManagerHandleExceptionCproStringInt32RBooleanHandleExce
    {
        get
        {
            return session;
        }
    }
    public c_bm CproIFileServer
    {
        get
        {
            return fileServer;
        }
    }
    int c_ch.CproInt32
    {
        get
        {
            return inputPipe.CproInt32;
        }
    }
    c_cr c_dc.CproIServerOperationCore
    {
        get
        {
            return operations;
        }
    }
    c_dd c_dc.CproShellConsoleProcessor
    {
        get
        {
            return consoleProcessor;
        }
    }
    string c_dc.CproString1
    {
        get
        {
            return currentDirectory;
        }
        set
        {
            currentDirectory = value;
            // Changing the working directory also updates PWD so the two never differ.
            environment["PWD"] = value;
        }
    }
    string c_ch.Name
    {
        get
        {
            return "shell";
        }
    }
    bool c_dc.CproBoolean
    {
        get
        {
            // A terminal counts as present once a terminal type has been set.
            return (terminalType != null);
        }
    }
}
#pragma warning restore 1591
