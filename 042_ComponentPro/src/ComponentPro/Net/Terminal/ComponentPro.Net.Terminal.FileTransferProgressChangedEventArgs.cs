/*
 * Progress data for transfer listeners: the constructor maps the internal transfer state to a
 * public progress state and, for completed files and data blocks, derives a percentage from bytes
 * transferred over file length.
 */
using ComponentPro.Net.Terminal;
using System;
namespace ComponentPro.Net.Terminal;

public class FileTransferProgressChangedEventArgs : EventArgs
{
	private long bytesTransferred;

	private string fileName;

	private DateTime? lastWriteTime;

	private long? length;

	private double progressPercentage;

	private FileTransferProgressState state;

	public long BytesTransferred
	{
		get
		{
			return bytesTransferred;
		}
		private set
		{
			bytesTransferred = value;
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

	public DateTime? LastWriteTime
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

	public long? Length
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

	public double ProgressPercentage
	{
		get
		{
			return progressPercentage;
		}
		private set
		{
			progressPercentage = value;
		}
	}

	public FileTransferProgressState State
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

	/// <summary>
	/// Requested maps to FileTransferring, Completed to FileTransferred, Ready to TransferCompleted
	/// and every other state to DataBlockTransferred; Requested and Ready leave ProgressPercentage
	/// at 0.
	/// </summary>
	internal FileTransferProgressChangedEventArgs(FileTransferState transferState, string fileName, long? length, DateTime? lastWriteTime, long bytesTransferred)
	{
		FileName = fileName;
		Length = length;
		LastWriteTime = lastWriteTime;
		BytesTransferred = bytesTransferred;
		switch (transferState)
		{
		case FileTransferState.Requested:
			State = FileTransferProgressState.FileTransferring;
			break;
		case FileTransferState.Completed:
			State = FileTransferProgressState.FileTransferred;
			UpdateProgress(true);
			break;
		case FileTransferState.Ready:
			State = FileTransferProgressState.TransferCompleted;
			break;
		default:
			State = FileTransferProgressState.DataBlockTransferred;
			UpdateProgress(false);
			break;
		}
	}

	/// <summary>
	/// With no known length, the percentage can only be 100 for a finished file or 0 otherwise.
	/// </summary>
	private void UpdateProgress(bool completed)
	{
		if (Length.HasValue)
		{
			ProgressPercentage = ComputePercentage(BytesTransferred, Length.Value);
		}
		else
		{
			ProgressPercentage = (completed ? 100 : 0);
		}
	}

	/// <summary>
	/// Clamps to 0..100, and the transferred &gt;= total test runs before dividing, so a
	/// zero-length file gives 100 rather than a division by zero; 250 of 1000 bytes gives 25.0.
	/// </summary>
	private static double ComputePercentage(long transferred, long total)
	{
		if (total < 0)
		{
			return 0.0;
		}
		if (transferred >= total)
		{
			return 100.0;
		}
		double num = 100.0 * transferred / total;
		if (num >= 100.0)
		{
			return 100.0;
		}
		if (num <= 0.0)
		{
			return 0.0;
		}
		return num;
	}
}
