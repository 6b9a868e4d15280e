/*
 * Exposes an open remote file handle as a stream: Read and Write split each call into chunks of at
 * most maxRequestSize and hand them, with the tracked position, to the c_bm instance, advancing
 * position by the bytes handled. Mode bits decide what is allowed: c_bp.b must be set to read and
 * c_bp.c to write, and with c_bp.d set, Seek, SetLength, Length and the Position getter throw.
 * Length asks c_bm for the handle's attributes on each call. Once c_24f487d8 has closed the handle
 * and cleared it, members that call CheckDisposed throw ObjectDisposedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ComponentPro.Net;

internal class c_br : c_es
{
  #region Fields

  private readonly int maxRequestSize;
  private c_bo handle;
  private c_bp mode;
  /// <summary>
  /// Local offset sent with every read and write request; only Read, Write, Seek and c_dca8f3f6
  /// move it.
  /// </summary>
  private long position;
  private readonly c_bm sftp;

  #endregion

  #region Methods

  internal c_br(c_bm sftp, c_bo handle, c_bp mode, int maxRequestSize)
  {
    if (sftp == null)
    {
      throw new ArgumentNullException("sftp");
    }
    if (handle == null)
    {
      throw new ArgumentNullException("handle");
    }

    this.sftp = sftp;
    this.handle = handle;
    this.mode = mode;
    this.maxRequestSize = maxRequestSize;
  }

  /// <summary>
  /// A null handle is the closed state, set by c_24f487d8.
  /// </summary>
  private void CheckDisposed()
  {
    if (this.handle == null)
    {
      throw new ObjectDisposedException("SftpStream");
    }
  }

  public override void Flush()
  {
    // Write sends each chunk as soon as it is called, so nothing is held locally and only the
    // closed check runs.
    CheckDisposed();

    // Nothing to do.
  }

  protected override void c_24f487d8()
  {
    base.c_24f487d8();

    // Clearing the handle after closing makes a second call skip the close.
    if (this.handle != null)
    {
      this.sftp.c_cfa1c227(this.handle, true, null);
      this.handle = null;
    }
  }

  public override int Read(byte[] buffer, int offset, int count)
  {
    CheckDisposed();

    if (buffer == null)
    {
      throw new ArgumentNullException("buffer", "Buffer cannot be null.");
    }
    if (offset < 0)
    {
      throw new ArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values.");
    }
    if (count < 0)
    {
      throw new ArgumentOutOfRangeException("count", count,
        "Argument is out of range of valid values.");
    }
    if (buffer.Length - offset < count)
    {
      throw new ArgumentException("Invalid offset.");
    }
    if ((this.mode & c_bp.b) != c_bp.b)
    {
      throw new InvalidOperationException("Stream is not readable.");
    }

    int start = offset;
    while (count > 0)
    {
      // Example: count 100000 with maxRequestSize 32768 asks for 32768, 32768, 32768 and 1696
      // bytes, unless a reply ends the loop first.
      int requestCount = Math.Min(count, this.maxRequestSize);

      byte[] data = this.sftp.c_19bbef13(this.handle, this.position, requestCount, null);
      // A null result or an empty chunk ends the read. The
      // return value is the byte count, which can be less than requested at end of file.
      if (data == null || data.Length == 0)
      {
        break;
      }

      // A chunk shorter than requested is accepted; the loop asks again from the new position.
      data.CopyTo(buffer, offset);
      this.position += data.Length;
      offset += data.Length;
      count -= data.Length;
    }

    return offset - start;
  }

  public override long Seek(long offset, SeekOrigin origin)
  {
    CheckDisposed();

    // Here c_bp.d marks the stream unseekable, the opposite sense of the other two mode checks.
    if ((this.mode & c_bp.d) == c_bp.d)
    {
      throw new InvalidOperationException("Stream is not seekable.");
    }

    long position;
    switch (origin)
    {
      case SeekOrigin.Begin:
        position = offset;
        break;
      case SeekOrigin.Current:
        position = this.position + offset;
        break;
      case SeekOrigin.End:
        // Example: a remote length of 1000 with Seek(-10, End) gives 990; moving past the end is
        // allowed, only a negative result throws.
        position = this.Length + offset;
        break;
      default:
        throw new ArgumentOutOfRangeException("origin", origin,
        "Argument is out of range of valid values.");
    }
    if (position < 0)
    {
      throw new IOException("An attempt was made to move the position before the beginning of the stream.");
    }

    this.position = position;
    return this.position;
  }

  public override void SetLength(long value)
  {
    CheckDisposed();

    if ((this.mode & c_bp.d) == c_bp.d)
    {
      throw new InvalidOperationException("Stream is not seekable.");
    }
    if ((this.mode & c_bp.c) != c_bp.c)
    {
      throw new InvalidOperationException("Stream is not writable.");
    }

    // A fresh attribute set whose only flag is Size, so the request changes nothing but the file
    // length.
    SftpFileAttributes attributes = new SftpFileAttributes();
    attributes.Size = value;
    this.sftp.c_e4bac201(this.handle, attributes, null);
  }

  internal void c_dca8f3f6()
  {
    // Places the position at the remote file's current length, then marks the stream unseekable so
    // Seek and Position cannot move it away from there.
    this.position = this.sftp.c_3832bec2(this.handle, c_c.b, true, null).Length;
    this.mode |= c_bp.d;
  }

  public override void Write(byte[] buffer, int offset, int count)
  {
    CheckDisposed();

    if (buffer == null)
    {
      throw new ArgumentNullException("buffer", "Buffer cannot be null.");
    }
    if (offset < 0)
    {
      throw new ArgumentOutOfRangeException("offset", offset,
          "Argument is out of range of valid values.");
    }
    if (count < 0)
    {
      throw new ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");
    }
    if (buffer.Length - offset < count)
    {
      throw new ArgumentException("Invalid offset.");
    }
    if ((this.mode & c_bp.c) != c_bp.c)
    {
      throw new InvalidOperationException("Stream is not writable.");
    }

    while (count > 0)
    {
      int requestCount = Math.Min(count, this.maxRequestSize);
      // Each chunk advances position by the full requested count; the call's result is not used.
      this.sftp.c_759a07c9(this.handle, this.position, buffer, offset, requestCount, null);
      this.position += requestCount;
      offset += requestCount;
      count -= requestCount;
    }
  }
  #endregion

  #region Properties

  public override bool CanRead
  {
    get
    {
      CheckDisposed();
      return (this.mode & c_bp.b) == c_bp.b;
    }
  }

  public override bool CanSeek
  {
    get
    {
      CheckDisposed();
      // Seekable means c_bp.d is absent, unlike CanRead and CanWrite, which test for a set bit.
      return (this.mode & c_bp.d) == 0;
    }
  }

  public override bool CanWrite
  {
    get
    {
      CheckDisposed();
      return (this.mode & c_bp.c) == c_bp.c;
    }
  }

  public override long Length
  {
    get
    {
      CheckDisposed();

      if ((this.mode & c_bp.d) == c_bp.d)
      {
        throw new InvalidOperationException("Stream is not seekable.");
      }

      // Fetched from the server on every call, so it reflects writes already sent.
      return this.sftp.c_3832bec2(this.handle, c_c.b, true, null).Length;
    }
  }

  public override long Position
  {
    get
    {
      CheckDisposed();

      if ((this.mode & c_bp.d) == c_bp.d)
      {
        throw new InvalidOperationException("Stream is not seekable.");
      }
      return this.position;
    }
    set
    {
      CheckDisposed();

      // Goes through Seek, so the unseekable and negative-position checks apply here too.
      this.Seek(value, SeekOrigin.Begin);
    }
  }

  #endregion
}
