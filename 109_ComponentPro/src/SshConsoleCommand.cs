using System;

using System.IO;

using ComponentPro.Net.Servers;

/// <summary>
/// Runs one console command handler and turns its outcome into an exit code.
/// </summary>
internal class SshConsoleCommand: c_gi
{
	private int exitCode;

	private readonly string workingPath;

	private string errorMessage;

	private readonly c_dc channel;

	private Func<string[], SshConsole, int> handler;

	private readonly c_bm fileServer;

	private readonly c_cr serverOperation;

	private SshConsole console;

	private readonly string commandName;

	private readonly string[] arguments;

	public SshConsoleCommand(c_dc channel, string commandName, string[] arguments, Func<string[], SshConsole, int> handler): base(channel)
	{
		this.channel = channel;
		this.commandName = commandName;
		this.arguments = arguments;
		fileServer = channel.get_SeldaniaIFileServer();
		this.handler = handler;
		workingPath = channel.get_SeldaniaString1();
		serverOperation = channel.get_SeldaniaIServerOperationCore();
		console = new SshConsole(this, fileServer, channel.get_SeldaniaBoolean(), workingPath);
	}

	protected override void c_8db453d8()
	{
		try
		{
			exitCode = handler(arguments, console);
		}
		catch(Exception ex)
		{
			// A thrown exception becomes the message with trailing spaces, newlines and dots
			// trimmed, and exit code 127.
			errorMessage = "error in `" + commandName + "': " + ex.Message.TrimEnd(new char[]{' ', '\n', '.'});
			exitCode = 127;
		}
		if(errorMessage != null)
		{
			c_a30b4fc("{0}: {1}", commandName, errorMessage);
			// Once an error message is set, a zero exit code is raised to 127 so the failure is
			// not reported as success.
			if(exitCode == 0)
				exitCode = 127;
		}
		c_7670c5ee(exitCode);
	}

	public Stream get_SeldaniaStream()
	{
		return get_ReadStream();
	}

	public Stream get_SeldaniaStreamgetSeldaniaStream()
	{
		return base.get_SeldaniaStream();
	}

	public Stream get_SeldaniaStreamgetWriteStream()
	{
		return get_WriteStream();
	}
}
