/*
 * Wraps a stream so that disposing the wrapper flushes the wrapped stream once but leaves it open
 * for its owner to close.
 */
using System.IO;

namespace ComponentPro.Encryption
{
    internal class DoNotDisposeBaseStream : WrapperStream
    {
        private bool _disposed;

        public DoNotDisposeBaseStream(Stream baseStream) : base(baseStream)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !this._disposed)
            {
                base.BaseStream.Flush();
            }

            this._disposed = true;
        }
    }
}
