/*
 * Records an offset and length within a StreamContext, plus a later-set request id and error.
 */
using System;

internal class TransferRequest
{
	public readonly StreamContext Context;
	public readonly long Offset;
	public readonly int Length;

	public uint RequestId;

	public Exception Error;

	public TransferRequest(StreamContext context, long offset, int length)
	{
		Context = context;
		Offset = offset;
		Length = length;
	}
}
