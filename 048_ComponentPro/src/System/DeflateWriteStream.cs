/*
 * Exposes a c_Y3 built over the base stream as a write-only Stream. Writes are forwarded to c_FOB,
 * Close calls c_ZNB, and reading, seeking, length and position throw NotSupportedException.
 */
using System;
using System.IO;
namespace System {
    internal class DeflateWriteStream : System.IO.Stream
    {
        private c_Y3 deflater;

        public DeflateWriteStream(c_X3 level, System.IO.Stream baseStream)
        {
            deflater = new c_Y3(baseStream, true, level, false);
        }

        /// <summary>
        /// This is the only path that passes a caller-chosen final flag to c_FOB; it always starts
        /// at offset 0.
        /// </summary>
        public void Write(byte[] buffer, int count, bool final)
        {
            deflater.c_FOB(buffer, 0, count, final);
        }

        public override bool CanRead
        {
            get
            {
                return false;
            }
        }

        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        public override bool CanWrite
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Makes no call on the c_Y3 instance, so only writes and Close reach it.
        /// </summary>
        public override void Flush()
        {
        }

        public override long Length
        {
            get { throw new System.NotSupportedException();  }
        }

        public override long Position
        {
            get
            {
                throw new System.NotSupportedException();
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException();
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // The Stream override always passes false as c_FOB's last argument.
            deflater.c_FOB(buffer, offset, count, false);
        }

        public override void Close()
        {
            // c_ZNB runs before base.Close, and it runs again on each repeated Close, since
            // nothing guards it.
            deflater.c_ZNB();

            base.Close();
        }
    }
}
