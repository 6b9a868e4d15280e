using System;

/// <summary>
/// Data for a single queued write operation.
/// </summary>
class QueuedWrite
{
	public readonly QueuedWriteSource Source;
	public readonly long Offset;
	public readonly int Length;
	/// <summary>
	/// The request id is filled in later and starts at 0.
	/// </summary>
	public uint RequestId;
	/// <summary>
	/// Error stays null unless the write fails.
	/// </summary>
	public Exception Error;

	public QueuedWrite(QueuedWriteSource source, long offset, int length)
	{
		Source = source;
		Offset = offset;
		Length = length;
	}
}
