/*
 * Runs one console command as a shell process. The constructor reads the channel's file server,
 * working directory and operation core once and builds an SshConsole over them. Run calls the
 * handler with the arguments and turns its return value or exception into the process exit code.
 * The stream properties expose the base class's streams publicly.
 */
using System;

using System.IO;

using ComponentPro.Net.Servers;

internal class SshConsoleCommand: ShellProcess
{
	private int exitCode;

	private readonly string workingPath;

	private string errorMessage;

	private readonly IShellManager channel;

	private Func<string[], SshConsole, int> handler;

	private readonly IFileServer fileServer;

	private readonly IServerOperationCore serverOperation;

	private SshConsole console;

	private readonly string commandName;

	private readonly string[] arguments;

	public SshConsoleCommand(IShellManager channel, string commandName, string[] arguments, Func<string[], SshConsole, int> handler): base(channel)
	{
		this.channel = channel;
		this.commandName = commandName;
		this.arguments = arguments;
		fileServer = channel.FileServer;
		this.handler = handler;
		// The working path is read once, so a later directory change on the channel does not
		// affect this command.
		workingPath = channel.CurrentDirectory;
		serverOperation = channel.OperationCore;
		console = new SshConsole(this, fileServer, channel.IsInteractive, workingPath);
	}

	protected override void Run()
	{
		try
		{
			exitCode = handler(arguments, console);
		}
		catch(Exception ex)
		{
			// The exception message is trimmed of trailing spaces, newlines and periods before
			// being wrapped with the command name, and exit code 127 is used.
			errorMessage = "error in `" + commandName + "': " + ex.Message.TrimEnd(new char[]{' ', '\n', '.'});
			exitCode = 127;
		}
		// A failure is written to the output prefixed by the command name, and a zero exit code is
		// never reported alongside an error message.
		if(errorMessage != null)
		{
			WriteLine("{0}: {1}", commandName, errorMessage);
			if(exitCode == 0)
				exitCode = 127;
		}
		SetExitCode(exitCode);
	}

	public Stream InputStream
	{
		get { return ReadStream; }
	}

	public Stream ConsoleStream
	{
		get { return BaseStream; }
	}

	public Stream OutputStream
	{
		get { return WriteStream; }
	}
}
