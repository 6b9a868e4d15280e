using System;
using ComponentPro.Net;

namespace ComponentPro.Net
{
  /// <summary>
  /// Describes one read from a transfer stream at a fixed position. Error and RequestId are filled
  /// in later, while the request is in flight.
  /// </summary>
  internal class ReadOperation
  {


    /// <summary>
    /// Zero-based index of the source item to be read.
    /// </summary>
    public readonly int SourceItemIndex;
    public System.Exception Error;

    public readonly TransferStreamState ReadStream;

    /// <summary>
    /// Read position.
    /// </summary>
    public readonly long ReadPosition;
    public uint RequestId;

    /// <param name="readStream">The stream to read from.</param>
    /// <param name="readPosition">The read position on the stream.</param>
    /// <param name="sourceItemIndex">Zero-based index of the source item.</param>
    public ReadOperation(TransferStreamState readStream, long readPosition, int sourceItemIndex)
    {
      this.ReadStream = readStream;
      this.ReadPosition = readPosition;
      this.SourceItemIndex = sourceItemIndex;
    }

  }
}
