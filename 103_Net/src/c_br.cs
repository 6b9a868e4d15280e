using System;
using System.IO;

/// <summary>
/// Remote-file stream that forwards every read and write to the server in chunks of at most
/// bufferSize. Its position is tracked only on the client side.
/// </summary>
internal class c_br : c_es {

    private readonly int bufferSize;
    private c_bp handle;
    private c_bq access;
    private long position;
    private readonly c_bo sftp;

    internal c_br(c_bo sftp, c_bp fileHandle, c_bq fileAccess, int bufferSize) {
        if (sftp == null) {
            throw new ArgumentNullException("sftp");
        }
        if (fileHandle == null) {
            throw new ArgumentNullException("handle");
        }
        this.sftp = sftp;
        handle = fileHandle;
        access = fileAccess;
        this.bufferSize = bufferSize;
    }

    private void CheckDisposed() {
        if (handle == null) {
            throw new ObjectDisposedException("SftpStream");
        }
    }

    public override void Flush() {
        CheckDisposed();
    }

    /// <summary>
    /// On dispose the handle is closed with errors ignored, and nulled so a second dispose does
    /// nothing and later calls hit CheckDisposed.
    /// </summary>
    protected override void c_24f487d8() {
        base.c_24f487d8();
        if (handle != null) {
            sftp.CloseHandle(handle, true, null);
            handle = null;
        }
    }

    /// <summary>
    /// Reads a sequence of bytes from the current stream and advances the position within the stream by the number of bytes read.
    /// </summary>
    /// <param name="buffer">An array of bytes.  When this method returns, the buffer contains the specified byte array with the values between <paramref name="offset"></paramref> and (<paramref name="offset"></paramref> + <paramref name="count"></paramref> - 1) replaced by the bytes read from the current source.</param>
    /// <param name="offset">The zero-based byte offset in <paramref name="buffer"></paramref> at which to begin storing the data read from the current stream.</param>
    /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
    /// <returns>
    /// The total number of bytes read into the buffer. This might be less than the number of bytes requested if that number of bytes are not currently available, or zero if the end of the stream is reached.
    /// </returns>
    public override int Read(byte[] buffer, int offset, int count) {
        CheckDisposed();
        if (buffer == null) {
            throw new ArgumentNullException("buffer", "Buffer cannot be null.");
        }
        if (offset < 0) {
            throw new ArgumentOutOfRangeException("offset", "Argument is out of range of valid values.");
        }
        if (count < 0) {
            throw new ArgumentOutOfRangeException("count", "Argument is out of range of valid values.");
        }
        if (buffer.Length - offset < count) {
            throw new ArgumentException("Invalid offset.");
        }
        if ((access & c_bq.b) == c_bq.None) {
            throw new InvalidOperationException("Stream is not readable.");
        }
        int num = offset;
        while (count > 0) {
            int num2 = Math.Min(count, bufferSize);
            byte[] buffer2 = sftp.ReadFile(handle, position, num2, null);
            // Stops at end of file (null). An empty chunk also stops the loop, whether or not any
            // bytes have already been read.
            if (buffer2 == null || buffer2.Length == 0) {
                break;
            }
            buffer2.CopyTo(buffer, offset);
            position += buffer2.Length;
            offset += buffer2.Length;
            count -= buffer2.Length;
        }
        return offset - num;
    }

    /// <summary>
    /// Sets the position within the current stream.
    /// </summary>
    /// <param name="offset">A byte offset relative to the <paramref name="origin"></paramref> parameter.</param>
    /// <param name="origin">A value of type <see cref="T:System.IO.SeekOrigin"></see> indicating the reference point used to obtain the new position.</param>
    /// <returns>
    /// The new position within the current stream.
    /// </returns>
    public override long Seek(long offset, SeekOrigin origin) {
        CheckDisposed();
        // Flag d marks append mode, which turns off seeking, Length and Position.
        if ((access & c_bq.d) != c_bq.None) {
            throw new InvalidOperationException("Stream is not seekable.");
        }
        long num;
        SeekOrigin origin2 = origin;
        switch (origin2) {
            case SeekOrigin.Begin:
                num = offset;
                break;
            case SeekOrigin.Current:
                num = (position + offset);
                break;
            case SeekOrigin.End:
                num = (this.Length + offset);
                break;
            default:
                throw new ArgumentOutOfRangeException("origin", "Argument is out of range of valid values.");
        }
        if (num < 0) {
            throw new IOException("An attempt was made to move the position before the beginning of the stream.");
        }
        position = num;
        return position;
    }

    /// <summary>
    /// Sets the length of the current stream.
    /// </summary>
    /// <param name="value">The desired length of the current stream in bytes.</param>
    public override void SetLength(long value) {
        CheckDisposed();
        if ((access & c_bq.d) != c_bq.None) {
            throw new InvalidOperationException("Stream is not seekable.");
        }
        if ((access & c_bq.c) == c_bq.None) {
            throw new InvalidOperationException("Stream is not writable.");
        }
        SftpFileAttributes attributes = new SftpFileAttributes();
        attributes.Size = value;
        sftp.SetFileAttributes(handle, attributes, null);
    }

    /// <summary>
    /// Moves the position to the current remote size, then blocks seeking so that writes go to the
    /// end.
    /// </summary>
    internal void SetAppendMode() {
        position = sftp.FileStatus(handle, c_c.b, true, null).Length;
        access |= c_bq.d;
    }

    /// <summary>
    /// Writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
    /// </summary>
    /// <param name="buffer">An array of bytes.  This method copies <paramref name="count"></paramref> bytes from <paramref name="buffer"></paramref> to the current stream.</param>
    /// <param name="offset">The zero-based byte offset in <paramref name="buffer"></paramref> at which to begin copying bytes to the current stream.</param>
    /// <param name="count">The number of bytes to be written to the current stream.</param>
    public override void Write(byte[] buffer, int offset, int count) {
        CheckDisposed();
        if (buffer == null) {
            throw new ArgumentNullException("buffer", "Buffer cannot be null.");
        }
        if (offset < 0) {
            throw new ArgumentOutOfRangeException("offset", "Argument is out of range of valid values.");
        }
        if (count < 0) {
            throw new ArgumentOutOfRangeException("count", "Argument is out of range of valid values.");
        }
        if (buffer.Length - offset < count) {
            throw new ArgumentException("Invalid offset.");
        }
        if ((access & c_bq.c) == c_bq.None) {
            throw new InvalidOperationException("Stream is not writable.");
        }
        // Each chunk is a blocking request, so a failure partway leaves the earlier chunks already
        // written.
        while (count > 0) {
            int num = Math.Min(count, bufferSize);
            sftp.Write(handle, position, buffer, offset, num, null);
            position += num;
            offset += num;
            count -= num;
        }
    }

    /// <summary>
    /// Gets a value indicating whether the current stream supports reading.
    /// </summary>
    /// <value></value>
    /// <returns>true if the stream supports reading; otherwise, false.
    /// </returns>
    public override bool CanRead {
        get {
            CheckDisposed();
            return ((access & c_bq.b) != c_bq.None);
        }
    }

    /// <summary>
    /// Gets a value indicating whether the current stream supports seeking.
    /// </summary>
    /// <value></value>
    /// <returns>true if the stream supports seeking; otherwise, false.
    /// </returns>
    public override bool CanSeek {
        get {
            CheckDisposed();
            return ((access & c_bq.d) == c_bq.None);
        }
    }

    /// <summary>
    /// Gets a value indicating whether the current stream supports writing.
    /// </summary>
    /// <value></value>
    /// <returns>true if the stream supports writing; otherwise, false.
    /// </returns>
    public override bool CanWrite {
        get {
            CheckDisposed();
            return ((access & c_bq.c) != c_bq.None);
        }
    }

    /// <summary>
    /// Gets the length in bytes of the stream.
    /// </summary>
    /// <value></value>
    /// <returns>The length of the stream in bytes.
    /// </returns>
    public override long Length {
        get {
            CheckDisposed();
            if ((access & c_bq.d) != c_bq.None) {
                throw new InvalidOperationException("Stream is not seekable.");
            }
            return sftp.FileStatus(handle, c_c.b, true, null).Length;
        }
    }

    /// <summary>
    /// Gets or sets the position within the current stream.
    /// </summary>
    /// <value></value>
    /// <returns>The current position within the stream.</returns>
    public override long Position {
        get {
            CheckDisposed();
            if ((access & c_bq.d) != c_bq.None) {
                throw new InvalidOperationException("Stream is not seekable.");
            }
            return position;
        }
        set {
            CheckDisposed();
            Seek(value, SeekOrigin.Begin);
        }
    }
}
