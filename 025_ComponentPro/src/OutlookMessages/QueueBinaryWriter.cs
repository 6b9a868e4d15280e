/*
 * BinaryWriter over its own new QueueStream; Length reports that stream's length.
 */
using System.IO;
using ComponentPro.IO;

namespace ComponentPro.OutlookMessages {
  internal class QueueBinaryWriter : BinaryWriter {
    public QueueBinaryWriter() : base(new QueueStream()) {
    }

    public long Length {
      get {
        return BaseStream.Length;
      }
    }
  }
}
