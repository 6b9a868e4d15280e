/*
 * Exposes one stream entry of an OLE compound file as a .NET Stream, in three layers. c_KVA
 * accepts only entries of type C. Once c_FBG has loaded the entry, c_KVA works on a stream
 * obtained from GetStreamData and writes it back through SetStreamData on Flush or Close. c_JVA
 * keeps that in-memory copy only for small entries; for larger ones it reads and writes the file
 * directly at a position it tracks itself. c_MVA forwards every Stream call to another
 * CompoundFileStream.
 */
using System;
using System.IO;
using ComponentPro.IO;
using ComponentPro.IO.Ex;
using ComponentPro.IO.Cfb;
using ComponentPro.Word;

// ReSharper disable CheckNamespace

namespace ComponentPro.IO
{
    internal class c_KVA : CompoundFileStream, c_FVA
    {
        private OleCompoundFile _file;
        private DirectoryEntry _entry;
        private Stream _stream;

        public DirectoryEntry c_ZX
        {
            get { return _entry; }
        }

        protected Stream c_O2M
        {
            get { return _stream; }
            set { _stream = value; }
        }

        public OleCompoundFile c_FBW
        {
            get { return _file; }
        }

        /// <summary>
        /// The base constructor reads entry.c_OZ before this body runs, so a null entry fails there
        /// rather than at the null check below.
        /// </summary>
        public c_KVA(OleCompoundFile file, DirectoryEntry entry)
            : base(entry.c_OZ)
        {
            if (file == null) throw new ArgumentNullException("file");
            if (entry == null) throw new ArgumentNullException("entry");
            if (entry.c_RJA != DirectoryEntry.EntryType.C)
                throw new ArgumentOutOfRangeException("entry");
            _file = file;
            _entry = entry;
        }

        /// <summary>
        /// Loads the entry's data once, and a second call keeps the existing stream. Read, Write,
        /// Seek, SetLength and Position use that stream directly, so this must run before any of
        /// them.
        /// </summary>
        public virtual void c_FBG()
        {
            if (_stream == null)
                _stream = _file.GetStreamData(_entry);
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _stream.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _stream.Seek(offset, origin);
        }

        public override void SetLength(long length)
        {
            _stream.SetLength(length);
        }

        /// <summary>
        /// Writes the data back into the file before disposing it. Leaving _stream null makes a
        /// later Flush or Dispose do nothing, and base.Close is not called.
        /// </summary>
        public override void Close()
        {
            Flush();
            if (_stream != null)
                _stream.Dispose();
            _stream = null;
        }

        public override long Length
        {
            get
            {
                // Before c_FBG runs there is no stream, so the size recorded in the entry is
                // reported instead.
                if (_stream == null)
                    return _entry.c_RYL;
                return _stream.Length;
            }
        }

        public override long Position
        {
            get
            {
                return _stream.Position;
            }
            set
            {
                _stream.Position = value;
            }
        }

        /// <summary>
        /// Pushes the whole current stream into the entry. Before loading, or after Close, there is
        /// nothing to write.
        /// </summary>
        public override void Flush()
        {
            if (_stream != null)
                _file.SetStreamData(_entry, _stream);
        }


        public override bool CanRead
        {
            get { return true; }
        }

        public override bool CanSeek
        {
            get { return true; }
        }

        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// Acts only while a stream is loaded. After Close, or if c_FBG never ran, base.Dispose is
        /// skipped and the references are kept.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_stream != null)
            {
                base.Dispose(disposing);
                _stream.Dispose();
                _stream = null;
                _file = null;
                _entry = null;
                GC.SuppressFinalize(this);
            }
        }
    }
    internal class c_JVA : c_KVA, c_FVA
    {
        /// <summary>
        /// Entries of 32768 bytes or more are not buffered in memory. For example, a 1000-byte
        /// entry is loaded by c_FBG, while a 40000-byte entry is read and written in place.
        /// </summary>
        private const int MaxBufferedSize = 0x00008000;
        /// <summary>
        /// The logical position is kept in both modes, so reads and writes continue at the same
        /// place after the buffer is dropped.
        /// </summary>
        private long _position;
        public c_JVA(OleCompoundFile file, DirectoryEntry entry)
            : base(file, entry)
        {
        }

        /// <summary>
        /// Resets the tracked position to the start on every call, even when the buffer was already
        /// loaded.
        /// </summary>
        public override void c_FBG()
        {
            if (c_ZX.c_RYL < MaxBufferedSize)
                base.c_FBG();

            _position = 0;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            int readCount;
            if (c_O2M != null)
            {
                readCount = base.Read(buffer, offset, count);
            }
            else
            {
                // In unbuffered mode, c_AYD fills a temporary array from the entry at _position
                // and returns how many bytes it got. Only those bytes are copied into buffer at
                // offset.
                byte[] temp = new byte[count];
                readCount = c_FBW.c_AYD(c_ZX, _position, temp, count);
                Buffer.BlockCopy(temp, 0, buffer, offset, readCount);
            }
            _position += readCount;
            return readCount;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (c_O2M == null)
            {
                c_FBW.c_F9V(c_ZX, _position, buffer, offset, count);
            }
            else
            {
                base.Write(buffer, offset, count);
                // Once the buffer grows past 32768 bytes, it is written into the file and dropped,
                // so later writes go straight to the file at _position. For example, a 20000-byte
                // buffer plus a 15000-byte write reaches 35000 and switches modes.
                if (c_O2M.Length > MaxBufferedSize)
                {
                    c_FBW.SetStreamData(c_ZX, c_O2M);
                    c_O2M = null;
                }
            }
            _position += count;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (c_O2M != null)
            {
                c_O2M.Seek(offset, origin);
            }
            // _position is updated in both modes. SeekOrigin.End counts from the entry's recorded
            // size c_RYL, not from the buffer's length.
            switch (origin)
            {
                case SeekOrigin.Begin:
                    _position = offset;
                    break;
                case SeekOrigin.Current:
                    _position += offset;
                    break;
                case SeekOrigin.End:
                    _position = c_ZX.c_RYL + offset;
                    break;
            }
            return _position;
        }

        public override void SetLength(long length)
        {
            if (c_O2M != null)
            {
                base.SetLength(length);
            }
            // The entry's recorded size is updated in both modes. The cast to uint keeps only the
            // low 32 bits of any length above uint.MaxValue.
            c_ZX.c_RYL = (uint)length;
        }

        public override long Length
        {
            get
            {
                if (c_O2M == null)
                    return c_ZX.c_RYL;
                return c_O2M.Length;
            }
        }

        public override long Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;
                if (c_O2M != null)
                {
                    c_O2M.Position = value;
                }
            }
        }

        public override void Flush()
        {
            // Without a buffer, writes have already gone to the file through c_F9V, so there is
            // nothing to push.
            if (c_O2M != null)
            {
                base.Flush();
            }
        }
    }

    /// <summary>
    /// Forwards every Stream member to the wrapped CompoundFileStream and passes its c_OZ to the
    /// base constructor.
    /// </summary>
    internal class c_MVA : CompoundFileStream
    {
        private CompoundFileStream _inner;
        public override bool CanRead
        {
            get { return _inner.CanRead; }
        }

        public override bool CanSeek
        {
            get { return _inner.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return _inner.CanWrite; }
        }

        public override long Length
        {
            get { return _inner.Length; }
        }

        public override long Position
        {
            get
            {
                return _inner.Position;
            }
            set
            {
                _inner.Position = value;
            }
        }

        public c_MVA(CompoundFileStream inner)
            : base(inner.c_OZ)
        {
            _inner = inner;
        }
        public override void Flush()
        {
            _inner.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return _inner.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return _inner.Seek(offset, origin);
        }

        public override void SetLength(long length)
        {
            _inner.SetLength(length);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _inner.Write(buffer, offset, count);
        }
        /// <summary>
        /// Releases only its own reference; the inner stream is neither flushed nor disposed here.
        /// A second call does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_inner != null)
            {
                base.Dispose(disposing);
                _inner = null;
                GC.SuppressFinalize(this);
            }
        }
    }
}
