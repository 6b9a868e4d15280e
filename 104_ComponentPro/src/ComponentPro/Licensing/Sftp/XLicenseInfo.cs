using System;
using System.Collections.Generic;
using ComponentPro.Licensing.Sftp;

namespace ComponentPro.Licensing.Sftp
{
    public enum UltimateLicenseExceptionStatus
    {
        InvalidKey = 0,
        InvalidDate = 1,
        LicenseExpired = 2
    }
}

#if SFTP_STREAM_C_GE // out of the build: 104's second SftpStream, on a base (c_GE) that no part holds; the Sftp unit's stream is SshFileStream
/// <summary>
/// Seekable read/write stream over one open remote file handle. The handle is owned by the stream
/// and closed on dispose; a null handle marks the stream as disposed.
/// </summary>
internal class SftpStream : c_GE
{
    /// <summary>
    /// Reads and writes are split into requests of at most this many bytes. For example, a 150000
    /// byte write goes out as 65536, 65536 and 18928.
    /// </summary>
    private const int MaxBlockSize = 65536;

    private readonly c_NW _sftp;
    private long _position;
    private c_KW _handle;
    private c_NX _access;

    /// <summary>
    /// The access flags are kept as given and decide which of read, write and seek are allowed.
    /// </summary>
    internal SftpStream(c_NW sftp, c_KW handle, c_NX access)
    {
        if (sftp == null)
        {
            throw new System.ArgumentNullException("sftp");
        }
        if (handle == null)
        {
            throw new System.ArgumentNullException("handle");
        }
        _sftp = sftp;
        _handle = handle;
        _access = access;
    }

    /// <summary>
    /// Every public member calls this first, so any use after dispose throws rather than reaching a
    /// closed handle.
    /// </summary>
    private void CheckDisposed()
    {
        if (_handle == null)
        {
            throw new System.ObjectDisposedException("SftpStream");
        }
    }

    /// <summary>
    /// Starts the position at the current remote size so writes land at the end of the file.
    /// Seeking is then turned off, so the position cannot be moved away from the end.
    /// </summary>
    internal void PrepareForAppend()
    {
        _position = _sftp.c_S1G(_handle, ComponentPro.Net.FxpAttributes.Size, true, null).Length;
        _access |= c_NX.D; // can't seek
    }

    /// <summary>
    /// The base cleanup runs first. The handle is closed only once, and clearing it makes later
    /// calls fail through CheckDisposed.
    /// </summary>
    protected override void c_G7B()
    {
        base.c_G7B();

        if (_handle != null)
        {
            _sftp.c_ZUB(_handle, true, null);
            _handle = null;
        }
    }


    #region Stream methods and properties

    public override bool CanRead
    {
        get
        {
            CheckDisposed();

            if ((_access & c_NX.B) != 0) // can read
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public override bool CanSeek
    {
        get
        {
            CheckDisposed();

            if ((_access & c_NX.D) != 0) // can't seek
            {
                return false;
            }
            else
            {
                return true;
            }
        }
    }

    public override bool CanWrite
    {
        get
        {
            CheckDisposed();

            if ((_access & c_NX.C) != 0) // can write
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    public override void Flush()
    {
        CheckDisposed();
    }

    public override System.Int64 Length
    {
        get
        {
            CheckDisposed();

            if ((_access & c_NX.D) != 0) // can't seek
            {
                throw new System.InvalidOperationException("Stream is not seekable.");
            }
            // Each call asks the server for the current size, so it reflects writes already sent
            // but costs a round trip.
            return _sftp.c_S1G(_handle, ComponentPro.Net.FxpAttributes.Size, true, null).Length;
        }
    }

    public override System.Int64 Position
    {
        get
        {
            CheckDisposed();

            if ((_access & c_NX.D) != 0) // can't seek
            {
                throw new System.InvalidOperationException("Stream is not seekable.");
            }
            return _position;
        }
        set
        {
            CheckDisposed();
            // Setting the position goes through Seek, so it gets the same seekability check and
            // the same rejection of negative values.
            Seek(value, System.IO.SeekOrigin.Begin);
        }
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        CheckDisposed();

        if (buffer == null)
        {
            throw new System.ArgumentNullException("buffer");
        }
        if (offset < 0)
        {
            throw new System.ArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values.");
        }
        if (count < 0)
        {
            throw new System.ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");
        }
        if (buffer.Length - offset < count)
        {
            throw new System.ArgumentException("Invalid offset.");
        }

        // The argument checks run before the access check, so bad arguments are reported even on a
        // write-only stream.
        if ((_access & c_NX.B) == 0) // can't read
        {
            throw new System.InvalidOperationException("Stream is not readable.");
        }

        int initialOffset = offset;

        // Keeps requesting blocks until count is filled. The server may return fewer bytes than
        // asked, so the loop advances by the bytes actually received.
        while (count > 0)
        {
            int size = System.Math.Min(count, MaxBlockSize);
            byte[] data = _sftp.c_MPC(_handle, _position, size, null);
            // An empty reply is taken as end of file. The method then returns fewer bytes than
            // requested, or 0 at the end.
            if (data.Length == 0)
            {
                break;
            }
            data.CopyTo(buffer, offset);
            _position += data.Length;
            offset += data.Length;
            count -= data.Length;
        }
        // Bytes copied in total, which is 0 when count is 0 or when reading starts at end of file.
        return offset - initialOffset;
    }

    public override System.Int64 Seek(System.Int64 offset, System.IO.SeekOrigin origin)
    {
        CheckDisposed();

        if ((_access & c_NX.D) != 0) // can't seek
        {
            throw new System.InvalidOperationException("Stream is not seekable.");
        }

        System.Int64 pos = 0;
        switch (origin)
        {
            case System.IO.SeekOrigin.Begin:
                pos = offset;
                break;

            case System.IO.SeekOrigin.Current:
                pos = _position + offset;
                break;

            case System.IO.SeekOrigin.End:
                // Length queries the remote size, so seeking from the end costs a server call.
                pos = Length + offset;
                break;

            default:
                throw new System.ArgumentOutOfRangeException("origin", origin, "Argument is out of range of valid values.");
        }

        // A position past the end is accepted. Only a negative result is rejected, and in that
        // case the position is left unchanged.
        if (pos >= 0)
        {
            _position = pos;
        }
        else
        {
            throw c_VF.c_HOC(SftpMessages.SeekBeforeBegin, new object[0]);
        }
        return _position;
    }

    public override void SetLength(System.Int64 value)
    {
        CheckDisposed();

        if ((_access & c_NX.D) != 0) // can't seek
        {
            throw new System.InvalidOperationException("Stream is not seekable.");
        }
        if ((_access & c_NX.C) == 0) // can't write
        {
            throw new System.InvalidOperationException("Stream is not writable.");
        }

        // Only the size attribute is set and sent, so the remote file is truncated or extended.
        // The stream position is not adjusted.
        ComponentPro.Net.SftpFileAttributes attributes = new ComponentPro.Net.SftpFileAttributes();
        attributes.c_QXG = value;
        _sftp.c_U1G(_handle, attributes, null);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        CheckDisposed();

        if (buffer == null)
        {
            throw new System.ArgumentNullException("buffer");
        }
        if (offset < 0)
        {
            throw new System.ArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values.");
        }
        if (count < 0)
        {
            throw new System.ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");
        }
        if (buffer.Length - offset < count)
        {
            throw new System.ArgumentException("Invalid offset.");
        }
        if ((_access & c_NX.C) == 0) // can't write
        {
            throw new System.InvalidOperationException("Stream is not writable.");
        }

        // Each block is written at the current position, and the position then advances by the
        // full block size. A count of 0 sends nothing.
        while (count > 0)
        {
            int size = System.Math.Min(count, MaxBlockSize);
            _sftp.c_MGA(_handle, _position, buffer, offset, size, null);
            _position += size;
            offset += size;
            count -= size;
        }
    }

    #endregion
}
#endif
