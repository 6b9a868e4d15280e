using System;
using System.IO;

/// <summary>
/// Standard reflected CRC-32 with the 0xEDB88320 polynomial, initial value all ones and final
/// inversion.
/// </summary>
class Crc32
{
  private static uint[] table;
  private const uint poly = 0xedb88320;

  static Crc32()
  {
    table = new uint[256];
    for(int index = 0; index < 256; index++)
    {
      uint val = (uint)index;
      for(int bit = 0; bit < 8; bit++)
      {
        uint mask = (val & 1);
        val >>= 1;
        if(mask != 0)
        {
          val ^= poly;
        }
      }
      table[index] = val;
    }
  }

  /// <summary>
  /// Register holds the inverted running value; Checksum undoes the inversion. Example: no bytes
  /// gives Checksum 0.
  /// </summary>
  private uint crc = uint.MaxValue;

  public Crc32()
  {
    Reset();
  }
  	
  /// <summary>
	/// Resets calculated checksum value. Calculation starts over.
	/// </summary>
	public void Reset()
	{
		crc = uint.MaxValue;
	}
	
	/// <summary>
	/// Gets calculated checksum value.
	/// </summary>
	public long Checksum
	{
		get { return ~crc; }
		// Setting lets a computation resume from a previously obtained checksum.
		set { crc = (uint)~value; }
	}

	/// <summary>
	/// Calculates checksum of one byte and adds it to total.
	/// </summary>
	/// <param name="b">Byte value to add to checksum.</param>
	public void Update(Byte b)
	{
		crc = (crc >> 8) ^ table[b ^ (crc & 0xff)];
	}

	/// <summary>
	/// Calculates checksum of bytes from the array and adds them to total.
	/// </summary>
	/// <param name="bytes">Byte array of values to add to checksum.</param>
	/// <param name="offset">Offset of the first byte in the array.</param>
	/// <param name="count">Count of bytes to add.</param>
	public void Update(Byte[] bytes, Int32 offset, Int32 count)
	{
		for (Int32 i = 0; i < count; i++)
		{
			// No bounds checks beyond array indexing; an out-of-range offset or count throws
			// IndexOutOfRangeException.
			crc = (crc >> 8) ^ table[bytes[offset++] ^ (crc & 0xff)];
		}
	}

	/// <summary>
	/// Calculates checksum of bytes from the array and adds them to total.
	/// </summary>
	/// <param name="bytes">Byte array of values to add to checksum.</param>
	public void Update(Byte[] bytes)
	{
		Update(bytes, 0, bytes.Length);
	}

  /// <summary>
  /// Calculates checksum reading bytes from the stream and adds them to total.
  /// Stream position changes.
  /// </summary>
  /// <param name="stream">Instance of stream to read bytes from.</param>
  public void Update(Stream stream)
	{
		var buffer = new Byte[1024];

		while (true)
		{
			var read = stream.Read(buffer, 0, buffer.Length);

			if (read == 0)
				break;

			Update(buffer, 0, read);
		}
	}

  /// <summary>
  /// Calculates checksum reading bytes from the stream and adds them to total.
  /// Stream position changes.
  /// </summary>
  /// <param name="stream">Instance of stream to read bytes from.</param>
  /// <param name="count">Count of bytes to be read from the stream.</param>
  public void Update(Stream stream, Int64 count)
	{
		var buffer = new Byte[1024];

		while (count > 0)
		{
			var read = (Int32)Math.Min(count, (Int64)buffer.Length);

			read = stream.Read(buffer, 0, read);

			// Stops early at end of stream, so fewer than count bytes may be included without any
			// error.
			if (read == 0)
				break;

			Update(buffer, 0, read);

			count -= (Int64)read;
		}
	}

	/// <summary>
	/// Calculates checksum reading bytes from the file and adds them to total.
	/// Stream position changes.
	/// </summary>
	/// <param name="fileName">File full name to read bytes from.</param>
	/// <param name="offset">Bytes offset to start computing checksum from.</param>
	/// <param name="count">Count of bytes to be read from the file.</param>
	public void UpdateFromFile(string fileName, Int64 offset, Int64 count)
	{
		using (Stream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
		{
			// Position is set directly; an offset past the end just reads nothing.
			stream.Position = offset;

			Update(stream, count);
		}
	}
}
