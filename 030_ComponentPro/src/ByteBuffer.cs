using System.IO;

/// <summary>
/// Implements <see cref="System.IO.MemoryStream"/> with some convenience methods.
/// </summary>
internal class ByteBuffer : MemoryStream
{
  public ByteBuffer() {}
  public ByteBuffer(int capacity) : base(capacity) {}

  /// <summary>
  /// Gets the byte at the index.
  /// </summary>
  public byte this[int index] { get { return GetBuffer()[index]; } }

  /// <summary>
  /// Removes all bytes before the index and keeps the rest.
  /// </summary>
  public void RemoveStart(int index)
  {
    // index may range from 0 to Length inclusive; passing Length empties the buffer.
    if (index < 0)
      throw new System.ArgumentException();
    if (index > Length)
      throw new System.ArgumentException();

    int remaining = (int)Length - index;
    if (remaining == 0)
    {
      SetLength(0);
      return;
    }
    // Moves the kept tail to the front of the backing array in place. With Length 10,
    // RemoveStart(4) keeps 6 bytes.
    byte[] b = GetBuffer();
    System.Array.Copy(b, index, b, 0, remaining);
    SetLength(remaining);
  }

  /// <summary>
  /// Gets a sub array of bytes starting at index.
  /// </summary>
  public byte[] ReadRange(int offset, int count)
  {
    if (offset + count > Length)
      throw new System.ArgumentException();
    // GetBuffer exposes the whole backing array, which may be longer than Length. The check above
    // keeps reads within written bytes.
    byte[] source = GetBuffer();
    byte[] dest = new byte[count];
    System.Array.Copy(source, offset, dest, 0, count);
    return dest;
  }

  /// <summary>
  /// Truncates the bytes.
  /// </summary>
  public void Clear()
  {
    SetLength(0);
  }
}
