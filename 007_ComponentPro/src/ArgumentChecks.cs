using System;
using System.Linq;
using System.IO;
using System.Runtime.CompilerServices;

static class ArgumentChecks
{
	public static void CheckNotNullOrEmpty(string value, string paramName)
	{
		if (value == null)
			throw new ArgumentNullException(paramName);

		if (value.Length == 0)
			throw new ArgumentException("Argument cannot be empty.", paramName);
	}

	/// <summary>
	/// Checks preconditions on received parameters and throws exception if anyone is not satisfied.
	/// </summary>
	/// <param name="buffer">The byte array.</param>
	/// <param name="offset">The zero-based byte offset in buffer at which to begin.</param>
	/// <param name="count">The number of bytes.</param>
	public static void CheckBuffer(byte[] buffer, int offset, int count)
	{
		CheckBuffer(buffer, "buffer", offset, "offset", count, "count");
	}

	/// <summary>
	/// Checks preconditions on received parameters and throws exception if anyone is not satisfied.
	/// </summary>
	/// <param name="buffer">The byte array.</param>
	/// <param name="bufferName">The name of the byte array parameter.</param>
	/// <param name="offset">The zero-based byte offset in buffer at which to begin.</param>
	/// <param name="offsetName">The name of the zero-based byte offset parameter.</param>
	/// <param name="count">The number of bytes.</param>
	/// <param name="countName">The name of the number of bytes parameter.</param>
	public static void CheckBuffer(byte[] buffer, string bufferName, int offset, string offsetName, int count, string countName)
	{

		if (buffer == null)
			throw new ArgumentNullException(bufferName);

		// To throw a IndexOutOfRangeException, this check doesn't have to
		// be here.  It could also be done when we attempt to create array index.
		if (offset < 0 || offset > buffer.Length)
			throw new ArgumentOutOfRangeException(offsetName, offset, "Buffer offset is out of range.");

		if (count < 0)
			throw new ArgumentOutOfRangeException(countName, count, "Count is negative.");

		// Sum can wrap negative for large inputs, hence the < 0 test.
		int overflow = offset + count;

		if (overflow < 0 || overflow > buffer.Length)
			throw new ArgumentOutOfRangeException(countName, count,
					"Count is greater than the number of elements from index to the end of the array.");
	}

	public static void CheckOffsetAndLength(long offset, string offsetName, long length, string lengthName)
	{
		if (offset < 0L)
			throw new ArgumentOutOfRangeException(offsetName, offset, "Argument is out of range of valid values.");

		// -1 is accepted as a length, other negatives are rejected.
		if (length < -1L)
			throw new ArgumentOutOfRangeException(lengthName, length, "Argument is out of range of valid values.");
	}

	public static void CheckSeekOffset(SeekOrigin origin, long offset, string paramName = "offset")
	{
		switch (origin)
		{
			case SeekOrigin.Begin:
			case SeekOrigin.Current:
				if (offset < 0L)
					throw new ArgumentOutOfRangeException(paramName, offset, "Argument is out of range of valid values.");
				break;

			// Negative offsets are allowed only relative to the end.
			case SeekOrigin.End:
				break;
		}
	}

	public static void CheckNotNull(object instance, string name)
	{
		if (instance == null)
			throw new ArgumentNullException(name);
	}
}
