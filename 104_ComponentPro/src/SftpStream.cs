/*
 * Presents an open remote file handle as a Stream. It tracks its own position and turns each Read,
 * Write, SetLength and Length into calls on the sftp object it was given. Transfers are split into
 * chunks of at most blockSize bytes. The Append bit in mode turns off seeking, and
 * SetInitialPositionAtTheEndOfStream adds that bit after moving the position to the file's size.
 * Disposing closes the handle and sets it to null, after which members throw
 * ObjectDisposedException.
 */
using System;
using System.IO;

using ComponentPro;

using ComponentPro.Net;

internal class SftpStream : c_dq
{
    private readonly int blockSize;
    private c_bo handle;
    private SftpOpenMode mode;
    /// <summary>
    /// Offset for the next Read or Write. Every read and write request passes it explicitly, and
    /// only this class moves it.
    /// </summary>
    private long position;
    private readonly c_bm sftp;

    internal SftpStream(c_bm sftp, c_bo handle, SftpOpenMode mode, int blockSize)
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
	this.blockSize = blockSize;
    }

    /// <summary>
    /// A null handle marks the stream as disposed. The constructor refuses null, so only Dispose
    /// sets it.
    /// </summary>
    private void CheckDisposed()
    {
	if (handle == null)
	{
	    throw new ObjectDisposedException("SftpStream");
	}
    }

    /// <summary>
    /// Nothing is buffered here, because Write hands every chunk to the sftp object at once, so
    /// Flush only checks disposal.
    /// </summary>
    public override void Flush()
    {
	CheckDisposed();
    }

    protected override void c_24f487d8() /* Dispose */
    {
	base.c_24f487d8();
	// The handle is nulled after closing, so a second Dispose skips the close and later calls fail
	// in CheckDisposed.
	if (handle != null)
	{
	    sftp.c_cfa1c227(handle, true, null); /* Close */
	    handle = null;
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
	    throw new ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");
	}
	if (buffer.Length - offset < count)
	{
	    throw new ArgumentException("Invalid offset.");
	}
	if ((mode & SftpOpenMode.Read) == 0)
	{
	    throw new InvalidOperationException("Stream is not readable.");
	}
	// Start offset, kept so the returned count can be computed.
	int num = offset;
	while (count > 0)
	{
	    // Each request asks for at most blockSize bytes; for example, count 10000 with blockSize
	    // 4096 asks for 4096, then 4096, then 1808.
	    int num2 = Math.Min(count, blockSize);
	    byte[] array = sftp.c_19bbef13(handle, position, num2, null); /* Read */
	    // A null or empty reply ends the read with a short count.
	    if (array == null || array.Length == 0)
	    {
		break;
	    }
	    array.CopyTo(buffer, offset);
	    // Advances by the bytes actually returned, so a short reply just leads to another request
	    // for the rest.
	    position += array.Length;
	    offset += array.Length;
	    count -= array.Length;
	}
	// Bytes copied into buffer, which can be fewer than count when the data runs out.
	return offset - num;
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
	CheckDisposed();
	// Append mode forbids seeking, as it does for Length and Position.
	if ((mode & SftpOpenMode.Append) != 0)
	{
	    throw new InvalidOperationException("Stream is not seekable.");
	}
	long num;
	switch (origin)
	{
	    default:
		throw new ArgumentOutOfRangeException("origin", origin, "Argument is out of range of valid values.");
	    case SeekOrigin.Begin:
		num = offset;
		break;
	    case SeekOrigin.Current:
		num = position + offset;
		break;
	    case SeekOrigin.End:
		// Reading Length sends a size query each time.
		num = Length + offset;
		break;
	}
	// Only negative results are refused; a position past the end is accepted.
	if (num < 0)
	{
	    throw new IOException("An attempt was made to move the position before the beginning of the stream.");
	}
	position = num;
	return position;
    }

    public override void SetLength(long value)
    {
	CheckDisposed();
	if ((mode & SftpOpenMode.Append) != 0)
	{
	    throw new InvalidOperationException("Stream is not seekable.");
	}
	if ((mode & SftpOpenMode.Write) == 0)
	{
	    throw new InvalidOperationException("Stream is not writable.");
	}
	// Only Size is filled in, and position is left unchanged even if it now lies past the new end.
	SftpFileAttributes sftpFileAttributes = new SftpFileAttributes();
	sftpFileAttributes.Size = value;
	sftp.c_e4bac201(handle, sftpFileAttributes, null); /* fsetstat */
    }

    internal void SetInitialPositionAtTheEndOfStream()
    {
	// Calls the size query directly instead of using Length, which would throw if mode already had
	// Append. Setting Append afterwards locks the position, so writes continue from the end.
	position = sftp.c_3832bec2(handle, SftpAttributes.Size, true, null).Length; /* fstat */
	mode |= SftpOpenMode.Append;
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
	    throw new ArgumentOutOfRangeException("offset", offset, "Argument is out of range of valid values.");
	}
	if (count < 0)
	{
	    throw new ArgumentOutOfRangeException("count", count, "Argument is out of range of valid values.");
	}
	if (buffer.Length - offset < count)
	{
	    throw new ArgumentException("Invalid offset.");
	}
	if ((mode & SftpOpenMode.Write) == 0)
	{
	    throw new InvalidOperationException("Stream is not writable.");
	}
	while (count > 0)
	{
	    int num = Math.Min(count, blockSize);
	    sftp.c_759a07c9(handle, position, buffer, offset, num, null); /* Write */
	    // Assumes each chunk is fully written and advances by its full size.
	    position += num;
	    offset += num;
	    count -= num;
	}
    }

    /// <summary>
    /// The capability getters throw ObjectDisposedException after Dispose rather than returning
    /// false.
    /// </summary>
    public override bool CanRead
    {
	get
	{
	    CheckDisposed();
	    return (mode & SftpOpenMode.Read) != 0;
	}
    }

    public override bool CanSeek
    {
	get
	{
	    CheckDisposed();
	    return (mode & SftpOpenMode.Append) == 0;
	}
    }

    public override bool CanWrite
    {
	get
	{
	    CheckDisposed();
	    return (mode & SftpOpenMode.Write) != 0;
	}
    }

    public override long Length
    {
	get
	{
	    CheckDisposed();
	    if ((mode & SftpOpenMode.Append) != 0)
	    {
		throw new InvalidOperationException("Stream is not seekable.");
	    }
	    return sftp.c_3832bec2(handle, SftpAttributes.Size, true, null).Length; /* fstat */
	}
    }

    public override long Position
    {
	get
	{
	    CheckDisposed();
	    if ((mode & SftpOpenMode.Append) != 0)
	    {
		throw new InvalidOperationException("Stream is not seekable.");
	    }
	    return position;
	}
	set
	{
	    CheckDisposed();
	    // Goes through Seek, so Append mode and negative values throw here too.
	    Seek(value, SeekOrigin.Begin);
	}
    }
}
