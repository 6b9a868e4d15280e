/*
 * Starts and tracks terminal file transfers: StartReceiver and StartSender check that no transfer
 * is running, take the shell's data lock, require that no unread input is pending, and hand the
 * lock to the new receiver or sender, which becomes the current transfer. Transfers read the
 * settings held here, reset and check its timeout clock, and raise progress through
 * OnTransferProgressChanged; key input is filtered while one runs.
 */
using System;
using ComponentPro.Diagnostics;
using System.Collections.Generic;
namespace ComponentPro.Net.Terminal;

public class FileTransfers
{
	/// <summary>
	/// Runs the given action on each Dispose call; as an explicit interface implementation it is
	/// reachable only through an IDisposable reference or a using block.
	/// </summary>
	internal class DisposableAction : IDisposable
	{
		private Action action;

		public DisposableAction(Action action)
		{
			this.action = action;
		}

		void IDisposable.Dispose()
		{
			action.Invoke();
		}
	}

	private EventHandler<FileTransferProgressChangedEventArgs> transferProgressChanged;

	private FileTransferBlockSize blockSize;

	private readonly ITransferChannel channel;

	private bool enableStreaming;

	private readonly ITransferInput input;

	/// <summary>
	/// The receiver or sender most recently started; it is replaced on the next start and not
	/// cleared here.
	/// </summary>
	private ISeldaniaIFileTransferProgressChangedNotifiable currentTransfer;

	private readonly ITerminal terminal;

	private readonly IOutputChannel output;

	private int timeout;

	/// <summary>
	/// Environment.TickCount from the last ResetTimeout; CheckTimeout measures elapsed time from
	/// it.
	/// </summary>
	private int lastActivity;

	private readonly ITransferReporter reporter;

	public FileTransferBlockSize BlockSize
	{
		get
		{
			return blockSize;
		}
		set
		{
			blockSize = value;
		}
	}

	public bool EnableStreaming
	{
		get
		{
			return enableStreaming;
		}
		set
		{
			enableStreaming = value;
		}
	}

	public ITerminal Terminal => terminal;

	public int Timeout
	{
		get
		{
			return timeout;
		}
		set
		{
			// Below -1 throws; -1 and 0 become -1, which turns CheckTimeout off, and 1 to 999 are
			// raised to 1000, so 500 is stored as 1000 while 5000 stays 5000.
			if (value < -1)
			{
				throw new ArgumentOutOfRangeException("value", (object)value, "Timeout is out of range of valid values.");
			}
			if (value < 1)
			{
				value = -1;
			}
			else if (value < 1000)
			{
				value = 1000;
			}
			timeout = value;
		}
	}

	public event EventHandler<FileTransferProgressChangedEventArgs> TransferProgressChanged
	{
		// Lock-free subscribe: combines from a snapshot and swaps the result in only if the field
		// still holds that snapshot, retrying when another thread changed it meanwhile.
		add
		{
			EventHandler<FileTransferProgressChangedEventArgs> eventHandler = transferProgressChanged;
			EventHandler<FileTransferProgressChangedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<FileTransferProgressChangedEventArgs> value2 = (EventHandler<FileTransferProgressChangedEventArgs>)Delegate.Combine(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref transferProgressChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			// Same compare-and-swap retry, using Delegate.Remove.
			EventHandler<FileTransferProgressChangedEventArgs> eventHandler = transferProgressChanged;
			EventHandler<FileTransferProgressChangedEventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				EventHandler<FileTransferProgressChangedEventArgs> value2 = (EventHandler<FileTransferProgressChangedEventArgs>)Delegate.Remove(eventHandler2, value);
				eventHandler = System.Threading.Interlocked.CompareExchange(ref transferProgressChanged, value2, eventHandler2);
			}
			while (eventHandler != eventHandler2);
		}
	}

	internal ITransferChannel SeldaniaIFileTransferChannel => channel;

	internal bool HasTransferProgressChanged => transferProgressChanged != null;

	internal ITransferReporter TransReporter => reporter;

	// The terminals create their transfers with one data receiver as output, input and channel; it reports too.
	internal FileTransfers(ITerminal terminal, IOutputChannel output, ITransferInput input, ITransferChannel channel)
		: this(terminal, output, input, channel, (ITransferReporter)channel)
	{
	}

	internal FileTransfers(ITerminal terminal, IOutputChannel output, ITransferInput input, ITransferChannel channel, ITransferReporter reporter)
	{
		this.terminal = terminal;
		this.output = output;
		this.input = input;
		this.channel = channel;
		this.reporter = reporter;
		timeout = 60000;
	}

	/// <summary>
	/// True only while a current transfer exists and reports IsFinished false; before any transfer
	/// it is false.
	/// </summary>
	private bool get_IsFinished()
	{
		if (currentTransfer != null)
		{
			return !currentTransfer.IsFinished;
		}
		return false;
	}

	internal void CheckTimeout()
	{
		// Timeout is -1 or at least 1000, so the positive test skips checking when disabled; with
		// 60000 and 61000 ticks since ResetTimeout it throws.
		if (Timeout > 0 && Environment.TickCount - lastActivity > Timeout)
		{
			throw new TerminalException(TerminalExceptionStatus.Timeout, "Response reading timed out.");
		}
	}

	internal bool ShouldProcessKey(ConsoleKeyInfo keyInfo)
	{
		// During an active transfer only Ctrl+X, with Control as the sole modifier, gets through;
		// Ctrl+Shift+X and every other key are held back.
		if (get_IsFinished())
		{
			if (keyInfo.Modifiers == ConsoleModifiers.Control)
			{
				return keyInfo.Key == ConsoleKey.X;
			}
			return false;
		}
		return true;
	}

	internal void Trace(TraceEventType eventType, string format, params object[] args)
	{
		if (XTrace.Default.ShouldLog(eventType))
		{
			XTrace.Default.WriteLine(this, eventType, "FileTransferring", format, args);
		}
	}

	internal void OnTransferProgressChanged(object sender, FileTransferProgressChangedEventArgs e)
	{
		// Copies the field first so a concurrent unsubscribe cannot null it between the check and
		// the call.
		EventHandler<FileTransferProgressChangedEventArgs> eventHandler = transferProgressChanged;
		if (eventHandler != null)
		{
			eventHandler.Invoke(sender, e);
		}
	}

	internal void ResetTimeout()
	{
		lastActivity = Environment.TickCount;
	}

	public FileReceiver StartReceiver()
	{
		return CreateReceiver(TransferProtocol.Ymodem);
	}

	private FileReceiver CreateReceiver(TransferProtocol protocol)
	{
		// Only Ymodem is accepted; any other value throws.
		switch (protocol)
		{
		default:
			throw new ArgumentOutOfRangeException("protocol", (object)protocol, "Argument is out of range of valid values.");
		case TransferProtocol.Ymodem:
		{
			if (get_IsFinished())
			{
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot start file transfer while another file transfer is still in progress.");
			}
			((ITransferShell)terminal.ShellObject).EnsureCanSend();
			// Taken after the busy check and EnsureCanSend, so those failures need no cleanup;
			// from here any exception, including one from the receiver constructor, disposes the
			// lock before rethrowing.
			IDisposable lockHandle = ((ITransferShell)terminal.ShellObject).AcquireDataLock(true);
			try
			{
				if (input.Available > 0)
				{
					throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot start file transfer, make sure you processed all incoming data first.");
				}
				var protocolObj = EnumText.GetProtocolText(protocol);
				Trace(TraceEventType.Information, "StartReceiver({0}) [StreamMode={1}]", protocolObj, (object)EnableStreaming);
				// On success the lock is not released here; the receiver takes the handle along
				// with the output and input.
				FileReceiver receiver = new FileReceiver(this, output, input, lockHandle);
				currentTransfer = receiver;
				return receiver;
			}
			catch
			{
				lockHandle.Dispose();
				throw;
			}
		}
		}
	}

	public FileSender StartSender()
	{
		return CreateSender(TransferProtocol.Ymodem);
	}

	/// <summary>
	/// Same sequence as CreateReceiver but without a protocol check.
	/// </summary>
	internal FileSender CreateSender(TransferProtocol protocol)
	{
		if (get_IsFinished())
		{
			throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot start file transfer while another file transfer is still in progress.");
		}
		((ITransferShell)terminal.ShellObject).EnsureCanSend();
		IDisposable lockHandle = ((ITransferShell)terminal.ShellObject).AcquireDataLock(true);
		try
		{
			if (input.Available > 0)
			{
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot start file transfer, make sure you processed all incoming data first.");
			}
			var protocolObj = EnumText.GetProtocolText(protocol);
			Trace(TraceEventType.Information, "StartSender({0}) [BlockSize={1}]", protocolObj, (object)BlockSize);
			FileSender sender = new FileSender(this, output, input, lockHandle);
			currentTransfer = sender;
			return sender;
		}
		catch
		{
			lockHandle.Dispose();
			throw;
		}
	}
}
