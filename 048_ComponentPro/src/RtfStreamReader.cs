/*
 * Wraps a stream in a StreamReader and counts characters as they are read one at a time. It can
 * also take all text before the first closing brace and then swap in a new reader over the rest,
 * resetting position and length.
 */
using System;
using System.IO;
using System.Text;

internal class RtfStreamReader
{
	private Stream baseStream;

	private StreamReader reader;

	private int position;

	private long length;

	public Stream BaseStream => baseStream;

	public StreamReader Reader => reader;

	public int Position
	{
		get
		{
			return position;
		}
		set
		{
			position = value;
		}
	}

	public long Length
	{
		get
		{
			return length;
		}
		set
		{
			length = value;
		}
	}

	public RtfStreamReader(Stream stream)
	{
		baseStream = stream;
		reader = new StreamReader(baseStream);
		length = stream.Length;
	}

	public char ReadChar()
	{
		char result = (char)reader.Read();
		position++;
		return result;
	}

	public string ReadUntilClosingBrace()
	{
		string text = reader.ReadToEnd();
		text = text.Replace("\r\n", "");
		int length = text.Length;
		int num = text.IndexOf('}');
		// With no '}' present, IndexOf gives -1 and Substring throws.
		string result = text.Substring(0, num);
		// The remainder keeps the brace, so "ab}c" returns "ab" and the next ReadChar yields '}'.
		string s = text.Substring(num, length - num);
		// ASCII encoding turns any non-ASCII character of the remainder into '?'.
		byte[] bytes = Encoding.ASCII.GetBytes(s);
		MemoryStream stream = new MemoryStream(bytes);
		reader = new StreamReader(stream);
		position = 0;
		this.length = stream.Length;
		return result;
	}
}
