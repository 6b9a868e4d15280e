using System;
using System.Threading;

// Written for the YMODEM transfers of a TerminalShell (TerminalShell.Transfers): what VirtualTerminal and
// TerminalControl hand FileTransfers (the terminal, its shell object and its data receiver), over the shell's
// channel: its bytes as they come, the bytes a transfer reads past its end put back for the shell's next read, and
// the guard a transfer holds while it runs.
namespace ComponentPro.Net.Terminal
{
	internal sealed class ShellTransferChannel : ITerminal, c_y, c_h, c_i, c_j, c_k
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

		void c_y.c_560c3b52()
		{
			if (!shell.IsConnected)
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot send data because the underlying channel is not connected.");
		}

		IDisposable c_y.AcquireDataLock(bool checkConnection)
		{
			if (checkConnection && !shell.IsConnected)
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "The underlying channel is not connected.");
			// a transfer that ended holds the shell's data until it is closed
			if (!dataLock.Wait(0))
				throw new TerminalException(TerminalExceptionStatus.OperationFailure, "Cannot start file transfer while another file transfer is still open.");
			return new FileTransfers.DisposableAction(() => dataLock.Release());
		}

		void c_h.c_8db45fd6()
		{
		}

		void c_h.c_31c59141(string text)
		{
			stream.Write(text);
		}

		void c_h.c_31c59141(byte[] data, int offset, int dataLength)
		{
			stream.SendRaw(data, offset, dataLength);
		}

		void c_h.c_cfba6c0(int breakLength)
		{
			stream.SendBreak(breakLength);
		}

		bool c_h.IsBound
		{
			get { return true; }
		}

		bool c_h.IsConnected
		{
			get { return shell.IsConnected; }
		}

		int c_i.Available
		{
			get { return stream.PutBackLength; }
		}

		int c_i.c_47a4a80e(int microSeconds)
		{
			return stream.Poll(microSeconds);
		}

		int c_i.c_210d955d(byte[] buffer, int offset, int count)
		{
			return stream.ReceiveRaw(buffer, offset, count);
		}

		void c_i.c_29a694b6(byte[] buffer, int offset, int count)
		{
			stream.PutBack(buffer, offset, count);
		}

		bool c_j.IsClosed
		{
			get { return stream.Channel.SeldaniaBoolean1; }
			set { stream.Channel.SeldaniaBoolean1 = value; }
		}

		public c_ca SeldaniaTerminalPutBackMode
		{
			get { return stream.Channel.SeldaniaTerminalPutBackMode; }
		}

		bool c_k.ForceTelnetSendEscapeCr
		{
			get { return stream.Channel.ForceTelnetSendEscapeCr; }
			set { stream.Channel.ForceTelnetSendEscapeCr = value; }
		}
	}
}
