/*
 * Carries one protocol report about an incoming file (state, name, length, write time and bytes so
 * far) and collects the handler's answer. The handler either calls AcceptOutputStream, which sets
 * Action to Continue and supplies the stream to write to, or Close, which sets Action to Cancel;
 * WaitForExecution lets the handler defer the answer. StreamOwner records whether this report must
 * close the current OutputStream when it is replaced or dropped.
 */
using System;
using ComponentPro.Net.Terminal;
using System.IO;

[Serializable] internal class FileReceiveReport : EventArgs
{
	private FileReceiveAction action;
	private long fileBytes;
	private string fileName;
	private YmodemPacket eventArgsEnumerator;
	private DateTime? lastWriteTime;
	private long? length;
	private Stream outputStream;
	private FileTransferState state;
	private bool streamOwner;
	private bool waitForExecution;

	public FileReceiveReport(FileTransferState state, YmodemPacket enumerator, string fileName, long? length, DateTime? lastWriteTime, FileReceiveAction action, long fileBytes, long sendBytes, int sendMiss)
	{
        // Only the packet, state, file details, action and byte count are stored.
        this.eventArgsEnumerator = enumerator;
		State = state;
		FileName = fileName;
		Length = length;
		LastWriteTime = lastWriteTime;
		Action = action;
		FileBytes = fileBytes;
	}

	/// <summary>
	/// Instructs to write incoming data to the specified stream.
	/// </summary>
	/// <param name="target"></param>
	public void AcceptOutputStream(Stream target)
	{
		// A stream can be accepted only for a Requested report, that is, the start of a new file.
		if (State != FileTransferState.Requested)
			throw new InvalidOperationException("Accept method is enabled for new file request only.");

		if (target == null)
			throw new ArgumentNullException("target", "Stream cannot be null.");
		if (!target.CanWrite)
			throw new ArgumentException("Stream is not writable.", "target");

		// An owned stream is closed before it is replaced; a caller-supplied stream is never
		// owned, so it is left open.
		if (OutputStream != null && StreamOwner)
			OutputStream.Close();

		StreamOwner = false;
		OutputStream = target;
        Action = FileReceiveAction.Continue;
	}

	/// <summary>
	/// Instructs to skip remaining of the current file. This method only works for files received from remote side.
	/// </summary>
	public void Close()
	{
		if (OutputStream != null && StreamOwner)
			OutputStream.Close();

		OutputStream = null;
        Action = FileReceiveAction.Cancel;
	}

	/// <summary>
	/// Returns null when no packet was supplied.
	/// </summary>
	public byte[] ToArray()
	{
		if (this.eventArgsEnumerator != null)
			return this.eventArgsEnumerator.ToArray();

		return null;
	}

	/// <summary>
	/// Gets the transfer action of this instance.
	/// </summary>
	public FileReceiveAction Action
	{
		get { return this.action; }
		private set { this.action = value; }
	}

	internal long FileBytes
	{
		get { return fileBytes; }
		private set { fileBytes = value; }
	}

	public string FileName
	{
		get { return fileName; }
		private set { fileName = value; }
	}

	public DateTime? LastWriteTime
	{
		get { return lastWriteTime; }
		private set { lastWriteTime = value; }
	}

	public long? Length
	{
		get { return length; }
		private set { length = value; }
	}

	internal Stream OutputStream
	{
		get { return outputStream; }
		private set { outputStream = value; }
	}

	public FileTransferState State
	{
		get { return state; }
		private set { state = value; }
	}

	internal bool StreamOwner
	{
		get { return streamOwner; }
		private set { streamOwner = value; }
	}

	/// <summary>
	/// Settable from outside so the receiver can mark a Requested report as deferred.
	/// </summary>
	internal bool WaitForExecution
	{
		get { return waitForExecution; }
		set { waitForExecution = value; }
	}
}
