/*
 * Implements a pass-through codec: decoding copies input bytes unchanged, and both encode
 * overloads hand data to the base WriteData and report the full requested length as written.
 */
using System;
using ComponentPro.IO;
using ComponentPro.Zip;

namespace ComponentPro.Zip.Impl
{
  internal class StoredCodec : CodecBase
  {
    public StoredCodec(ProgressFileItem progressItem, bool ownsItem)
      : base(progressItem, ownsItem)
    {
    }
    public override bool Decode(uint flags, long length, bool isFinal, byte[] input, ref long outputLength, ref byte[] output)
    {
      output = new byte[length];
      // Copies only the first length bytes into a fresh array.
      Array.Copy(input, 0, output, 0, (int)length);
      outputLength = length;
      return true;
    }
    public override bool Encode(long offset, int length, bool isFinal, byte[] data, out long written)
    {
      bool e;
      WriteData(data, offset, length, out e);
      written = length;
      return true;
    }
    public override bool Encode(long offset, int length, ref byte[] data, out long written, out bool hasMore)
    {
      bool e;
      WriteData(data, offset, length, out e);
      written = length;
      hasMore = false;
      // Nothing stays buffered, so hasMore is false and data is emptied.
      data = new byte[0];
      return true;
    }
    /// <summary>
    /// Holds no state, so there is nothing to clear.
    /// </summary>
    public override void Reset()
    {
    }
  }
}
