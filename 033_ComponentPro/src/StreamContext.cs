/*
 * Holds a stream, a close-it flag, an index starting at -1 and a finished flag.
 */
using System;
using System.IO;

internal class StreamContext
{
	public readonly Stream Stream;
	public int Index;
	public readonly bool CloseStream;
	public bool Finished;

	public StreamContext(Stream stream, bool closeStream)
	{
		Stream = stream;
		CloseStream = closeStream;

		Index = -1;
	}
}
