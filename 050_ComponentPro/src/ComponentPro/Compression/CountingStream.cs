using System.IO;

namespace ComponentPro.Compression {
  sealed class CountingStream : MemoryStream {
    long writtenLength;

    /// <summary>
    /// Adds count to the total but keeps none of the bytes; buffer and offset go unused.
    /// </summary>
    public override void Write(byte[] buffer, int offset, int count) {
      writtenLength += count;
    }
    /// <summary>
    /// Length reports the sum of write counts, not the size of any stored data.
    /// </summary>
    public override long Length {
      get { return writtenLength; }
    }
  }
}
