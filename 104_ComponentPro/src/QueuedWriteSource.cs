using System.IO;

/// <summary>
/// Shared state of queued write operations.
/// </summary>
class QueuedWriteSource
{
	public readonly Stream Stream;
	public readonly bool OwnsStream;
	/// <summary>
	/// State and Completed are changed by whoever processes the queue.
	/// </summary>
	public int State;
	public bool Completed;

	public QueuedWriteSource(Stream stream, bool ownsStream)
	{
		Stream = stream;
		OwnsStream = ownsStream;
		// State starts at -1.
		State = -1;
	}
}
