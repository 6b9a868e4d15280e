/*
 * Writes message data out of SMTP form: a leading dot is dropped from each line, and a line
 * holding only a dot is recorded as the terminator rather than written. Lines are written with
 * CRLF when the caller's flag asks for it, and BytesWritten counts those added bytes too.
 */
using System.IO;

internal class SmtpDataStream : c_U1
{
	public bool SplitOnCarriageReturn
	{
		get
		{
			return _splitOnCarriageReturn;
		}
		set
		{
			_splitOnCarriageReturn = value;
		}
	}

	public SmtpDataStream(Stream stream)
	{
		_stream = stream;
	}

	public long BytesWritten
	{
		get
		{
			return _bytesWritten;
		}
	}

	public bool TerminatorFound
	{
		get
		{
			return _terminatorFound;
		}
	}

	public bool DataAfterTerminator
	{
		get
		{
			return _dataAfterTerminator;
		}
	}

	public override void Close()
	{
		base.Close();
		_stream.Close();
	}

	public void ResetTerminator()
	{
		_terminatorFound = false;
	}

	private readonly Stream _stream;

	private long _bytesWritten;

	private bool _terminatorFound;

	private bool _dataAfterTerminator;

	private bool _atLineStart = true;

	private bool _splitOnCarriageReturn;

	/// <summary>
	/// With SplitOnCarriageReturn on, each CR byte ends a line: "ab" CR "cd" writes "ab" plus CRLF,
	/// then carries on with "cd".
	/// </summary>
	protected override void c_LWH(byte[] buffer, int offset, int count, bool insertCRLF)
	{
		// Any write after the terminator is flagged until a later terminator clears the flag.
		if (_terminatorFound)
		{
			_dataAfterTerminator = true;
		}
		if (_splitOnCarriageReturn)
		{
			for (int i = 0; i < count; i++)
			{
				if (buffer[offset + i] == 13)
				{
					c_LWH(buffer, offset, i, true);
					i++;
					offset += i;
					count -= i;
					if (count == 0)
					{
						return;
					}
					i = -1;
				}
			}
		}
		if (_atLineStart && count > 0 && buffer[offset] == 46)
		{
			if (count == 1)
			{
				_terminatorFound = true;
				_dataAfterTerminator = false;
				_atLineStart = insertCRLF;
				return;
			}
			offset++;
			count--;
		}
		_atLineStart = insertCRLF;
		_stream.Write(buffer, offset, count);
		_bytesWritten += count;
		if (insertCRLF)
		{
			_stream.WriteByte(13);
			_stream.WriteByte(10);
			_bytesWritten += 2L;
		}
	}
}
