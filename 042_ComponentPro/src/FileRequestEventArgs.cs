/*
 * Carries a file request to a handler and records its answer: while the state is Requested, the
 * handler calls Next with a source stream and file details, or Finish, or Abort, each setting
 * Action for the caller to read. A stream given to Next is owned by this object and closed when
 * replaced, finished or aborted.
 */
using System;
using ComponentPro.Net.Terminal;
using System.IO;

[Serializable]
internal class FileRequestEventArgs : EventArgs
{
	private FileRequestAction action;

	private long fileBytes;

	private string fileName;

	private Stream inputStream;

	private DateTime? lastWriteTime;

	private long? length;

	private FileTransferState state;

	private bool streamOwner;

	public FileRequestAction Action
	{
		get
		{
			return action;
		}
		private set
		{
			action = value;
		}
	}

	internal long FileBytes
	{
		get
		{
			return fileBytes;
		}
		private set
		{
			fileBytes = value;
		}
	}

	public string FileName
	{
		get
		{
			return fileName;
		}
		private set
		{
			fileName = value;
		}
	}

	internal Stream InputStream
	{
		get
		{
			return inputStream;
		}
		private set
		{
			inputStream = value;
		}
	}

	internal DateTime? LastWriteTime
	{
		get
		{
			return lastWriteTime;
		}
		private set
		{
			lastWriteTime = value;
		}
	}

	internal long? Length
	{
		get
		{
			return length;
		}
		private set
		{
			length = value;
		}
	}

	public FileTransferState State
	{
		get
		{
			return state;
		}
		private set
		{
			state = value;
		}
	}

	internal bool StreamOwner
	{
		get
		{
			return streamOwner;
		}
		private set
		{
			streamOwner = value;
		}
	}

	/// <summary>
	/// InputStream starts null and StreamOwner false until Next supplies a stream.
	/// </summary>
	internal FileRequestEventArgs(FileTransferState state, string fileName, long? length, DateTime? lastWriteTime, FileRequestAction action, long fileBytes, long totalBytes, int fileCount)
	{
		State = state;
		FileName = fileName;
		Length = length;
		LastWriteTime = lastWriteTime;
		Action = action;
		FileBytes = fileBytes;
	}

	/// <summary>
	/// Only allowed for a Requested state; clears the stream and file details so nothing is left
	/// alongside the Finish action.
	/// </summary>
	public void Finish()
	{
		if (State != FileTransferState.Requested)
		{
			throw new InvalidOperationException("Finish method is enabled for new file request only.");
		}
		if (InputStream != null && StreamOwner)
		{
			InputStream.Close();
		}
		InputStream = null;
		FileName = null;
		Length = null;
		LastWriteTime = null;
		Action = FileRequestAction.Finish;
	}

	/// <summary>
	/// All checks run before any field changes, so a rejected call keeps the previous stream and
	/// details. File names must be 1 to 127 characters: 127 passes, 128 throws.
	/// </summary>
	public void Next(Stream source, string fileName, long? length, DateTime? lastWriteTime)
	{
		if (State != FileTransferState.Requested)
		{
			throw new InvalidOperationException("Next method is enabled for new file request only.");
		}
		if (source == null)
		{
			throw new ArgumentNullException("source", "Stream cannot be null.");
		}
		if (!source.CanRead)
		{
			throw new ArgumentException("Stream is not readable.", "source");
		}
		if (fileName == null)
		{
			throw new ArgumentNullException("fileName", "String cannot be null.");
		}
		if (fileName.Length == 0)
		{
			throw new ArgumentException("String cannot have zero length.", "fileName");
		}
		if (fileName.Length >= 128)
		{
			throw new ArgumentException("File name is too long.", "fileName");
		}
		// Calling Next twice closes the first stream before taking the second.
		if (InputStream != null && StreamOwner)
		{
			InputStream.Close();
		}
		InputStream = source;
		// Ownership passes here: the caller's stream will be closed by a later Next, Finish or
		// Abort.
		StreamOwner = true;
		FileName = fileName;
		Length = length;
		LastWriteTime = lastWriteTime;
		Action = FileRequestAction.Continue;
	}

	/// <summary>
	/// Unlike Finish and Next, works in any state; it drops the stream but leaves FileName, Length
	/// and LastWriteTime as they were.
	/// </summary>
	public void Abort()
	{
		if (InputStream != null && StreamOwner)
		{
			InputStream.Close();
		}
		InputStream = null;
		Action = FileRequestAction.Cancel;
	}
}
