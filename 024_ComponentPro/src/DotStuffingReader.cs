/*
 * Reads a stream and, when dot stuffing is on, doubles each '.' that follows a line feed. Each
 * doubled dot shifts the chunk right by one byte. The byte pushed off the end goes into a pushback
 * buffer, which is filled from its end backwards and drained first on the next read. One byte is
 * read ahead after each call so that EndOfStream is known early.
 */
using System;
using System.IO;

internal class DotStuffingReader
{
	public bool EndOfStream
	{
		get
		{
			if (_pushbackIndex < _pushback.Length)
			{
				return false;
			}
			return _endOfStream;
		}
	}

	public bool NeedsTerminatingCrlf
	{
		get
		{
			// _lastBytes holds the last two returned bytes as one number, so a CR LF ending reads
			// as 0x0D0A.
			return EndOfStream && _lastBytes != 0x0D0A;
		}
	}

	public DotStuffingReader(Stream stream, bool convertSingleDot)
	{
		_stream = stream;
		_pushback = new byte[4096];
		_pushbackIndex = _pushback.Length;
		_peekedByte = -1;
		_stuffDots = convertSingleDot;
	}

	public int Read(byte[] buffer, int index, int length)
	{
		int num = 0;
		try
		{
			while (length > 0)
			{
				int num2 = 0;
				if (_pushbackIndex < _pushback.Length)
				{
					num2 = System.Math.Min(_pushback.Length - _pushbackIndex, length);
					Array.Copy(_pushback, _pushbackIndex, buffer, index, num2);
					_pushbackIndex += num2;
				}
				if (num2 < length && _peekedByte >= 0)
				{
					buffer[index + num2] = (byte)_peekedByte;
					_peekedByte = -1;
					num2++;
				}
				if (num2 < length)
				{
					// Capping the stream read at _pushbackIndex keeps the read no larger than the
					// free room at the front of _pushback.
					int num3 = Math.Min(length - num2, _pushbackIndex);
					num3 = _stream.Read(buffer, index + num2, num3);
					if (num2 == 0 && num3 == 0)
					{
						_endOfStream = true;
						return num;
					}
					num2 += num3;
				}
				if (_stuffDots)
				{
					for (int i = 0; i < num2; i++)
					{
						byte b = buffer[index + i];
						switch (b)
						{
						case 10:
							_afterLineFeed = true;
							break;
						case 46:
							if (_afterLineFeed)
							{
								byte value = buffer[index + num2 - 1];
								// Example: the chunk LF '.' 'a' 'b' becomes LF '.' '.' 'a', and
								// 'b', saved just above, starts the next read.
								Array.Copy(buffer, index + i, buffer, index + i + 1, num2 - i - 1);
								_pushbackIndex--;
								_pushback[_pushbackIndex] = value;
							}
							_afterLineFeed = false;
							break;
						default:
							_afterLineFeed = false;
							break;
						}
					}
				}
				num += num2;
				index += num2;
				length -= num2;
			}
			if (_peekedByte < 0)
			{
				_peekedByte = _stream.ReadByte();
				if (_peekedByte < 0)
				{
					_endOfStream = true;
				}
			}
			return num;
		}
		finally
		{
			if (num > 0)
			{
				if (num > 1)
				{
					_lastBytes = ((_lastBytes & 0xFF) << 8) + buffer[index - 2];
				}
				_lastBytes = ((_lastBytes & 0xFF) << 8) + buffer[index - 1];
			}
		}
	}

	private int _pushbackIndex;

	private readonly byte[] _pushback;

	private readonly Stream _stream;

	private bool _endOfStream;

	private bool _afterLineFeed;

	private int _peekedByte;

	private bool _stuffDots;

	private int _lastBytes;
}
