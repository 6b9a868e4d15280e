using System;
using System.Threading;

// Written for the YMODEM transfers of a TerminalShell (TerminalShell.Transfers): what VirtualTerminal and
// TerminalControl hand FileTransfers (the terminal, its shell object and its data receiver), over the shell's
// channel: its bytes as they come, the bytes a transfer reads past its end put back for the shell's next read, and
// the guard a transfer holds while it runs.
namespace ComponentPro.Net.Terminal
{
	internal sealed class ShellTransferChannel : ITerminal, ITransferShell, IOutputChannel, ITransferInput, ITransferChannel, ITransferReporter
	{
		private readonly TerminalShell shell;
		private readonly ShellChannelStream stream;
		private readonly SemaphoreSlim dataLock = new SemaphoreSlim(1, 1);

		public ShellTransferChannel(TerminalShell shell, ShellChannelStream stream)
		{
			this.shell = shell;
			this.stream = stream;
		}

		object ITerminal.ShellObject
		{
			get { return this; }
		}

		bool ITerminal.IsDisposed
		{
			get { return !shell.IsConnected; }
		}

		System.IO.TextWriter ITerminal.Recorder { get; set; }

		void ITransferShell.EnsureCanSend()
		{
			if (!shell.IsConnected)
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send data because the underlying channel is not connected.");
		}

		IDisposable ITransferShell.AcquireDataLock(bool checkConnection)
		{
			if (checkConnection && !shell.IsConnected)
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The underlying channel is not connected.");
			// a transfer that ended holds the shell's data until it is closed
			if (!dataLock.Wait(0))
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot start file transfer while another file transfer is still open.");
			return new FileTransfers.DisposableAction(() => dataLock.Release());
		}

		void IOutputChannel.Flush()
		{
		}

		void IOutputChannel.Send(string text)
		{
			stream.Write(text);
		}

		void IOutputChannel.Send(byte[] data, int offset, int dataLength)
		{
			stream.SendRaw(data, offset, dataLength);
		}

		void IOutputChannel.SendBreak(int breakLength)
		{
			stream.SendBreak(breakLength);
		}

		bool IOutputChannel.IsBound
		{
			get { return true; }
		}

		bool IOutputChannel.IsConnected
		{
			get { return shell.IsConnected; }
		}

		int ITransferInput.Available
		{
			get { return stream.PutBackLength; }
		}

		int ITransferInput.Poll(int microSeconds)
		{
			return stream.Poll(microSeconds);
		}

		int ITransferInput.Read(byte[] buffer, int offset, int count)
		{
			return stream.ReceiveRaw(buffer, offset, count);
		}

		void ITransferInput.PutBack(byte[] buffer, int offset, int count)
		{
			stream.PutBack(buffer, offset, count);
		}

		bool ITransferChannel.IsClosed
		{
			get { return stream.Channel.SeldaniaBoolean1; }
			set { stream.Channel.SeldaniaBoolean1 = value; }
		}

		public PutBackMode SeldaniaTerminalPutBackMode
		{
			get { return stream.Channel.SeldaniaTerminalPutBackMode; }
		}

		bool ITransferReporter.ForceTelnetSendEscapeCr
		{
			get { return stream.Channel.ForceTelnetSendEscapeCr; }
			set { stream.Channel.ForceTelnetSendEscapeCr = value; }
		}
	}
}
