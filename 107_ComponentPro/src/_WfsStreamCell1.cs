/*
 * Wraps another stream and forwards reads, seeks, flushes and every property to it, while noting
 * whether any write, length change or begin-write call happened. On close, if a write was noted,
 * the wrapped stream is rewound and originalContent is passed to the node's UploadStream before
 * the wrapped stream is closed. The disposed and disposing flags, guarded by syncRoot, let only
 * the first close do this work.
 */
using System;
using System.IO;

using ComponentPro.IO.FileSystem;

/// <summary>
/// Stream cell decorator.
/// </summary>
/// <remarks>
/// It notifies a VFS node when a stream is closed and passes all the operations to the original
/// stream.
/// </remarks>
internal class _WfsStreamCell1 : _WfsStreamBase
{
	private readonly Stream originalStream;
    private readonly NodeContent originalContent;
	/// <summary>
	/// Set by OnWrite and never cleared; read only by DoClose to decide on an upload.
	/// </summary>
	private bool writted;
	private readonly _WfsNode wfsNode;
    private readonly object syncRoot;
    private bool disposed;
    private bool disposing;

    /// <summary> 
    /// Initializes a new instance of the <see cref="_WfsStreamCell1"/> class.
    /// </summary>
    /// <param name="originalStream">Original stream.</param>
    /// <param name="wfsNode">Vfs node the stream is associated with.</param>
    public _WfsStreamCell1(Stream originalStream, _WfsNode
	wfsNode) : this(originalStream,
                    NodeContent.CreateReadOnlyContent(originalStream), wfsNode)
    {
    }
	
	/// <summary> 
	/// Initializes a new instance of the <see cref="_WfsStreamCell1"/> class.
	/// </summary>
	/// <param name="originalStream">Original stream.</param>
    /// <param name="originalContent">Original content.</param>
	/// <param name="wfsNode">Vfs node the stream is associated with.</param>
	public _WfsStreamCell1(Stream originalStream,
                        NodeContent originalContent, _WfsNode wfsNode)
	{
        if (originalContent == null)
        {
            throw new ArgumentNullException("content");
        }
		if (wfsNode == null)
        {
			throw new ArgumentNullException("node");
        }
		if (originalStream == null)
        {
			throw new ArgumentNullException("originalStream");
        }
		
		this.originalStream = originalStream;
        this.originalContent = originalContent;
		this.wfsNode        = wfsNode;
        this.writted        = false;
        this.disposing      = false;
        this.disposed       = false;
        syncRoot            = new object();
	}

    #region Stream properties

    public override bool CanRead
    {
        get
        {
            return originalStream.CanRead;
        }
    }

    public override bool CanSeek
    {
        get
        {
            return originalStream.CanSeek;
        }
    }

    public override bool CanWrite
    {
        get
        {
            return originalStream.CanWrite;
        }
    }

    public override long Length
    {
        get
        {
            return originalStream.Length;
        }
    }

    public override long Position
    {
        get
        {
            return originalStream.Position;
        }
        set
        {
            originalStream.Position = value;
        }
    }

    #endregion

    #region Stream methods
	
	public override IAsyncResult BeginWrite(byte[] buffer, int offset,
                                int count, AsyncCallback callback, object state)
	{
        // Marks the stream written before the base class handles the call.
        OnWrite();
		return base.BeginWrite(buffer, offset, count, callback, state);
	}

	private void OnWrite()
	{
		writted = true;
	}
	
	public override void Flush()
    {
        // Flushing alone does not mark the stream written.
        originalStream.Flush();
    }

    protected override void DoClose()
    {
        // The flag is claimed under the lock but the upload and close run outside it, so a
        // concurrent or re-entrant close sees disposing and returns at once instead of uploading
        // twice.
        lock (syncRoot)
        {
            if (disposed || disposing)
            {
                return;
            }

            disposing = true;
        }

        try
        {
            if (writted)
            {
                // Rewinds the wrapped stream so the upload starts from its first byte.
                Position = 0;
                wfsNode.UploadStream(originalContent);
            }

            originalStream.Close();

            base.DoClose();
        }
        finally
        {
            // Runs even when the upload or close throws, so the instance is still marked disposed
            // and a later close returns without retrying.
            lock (syncRoot)
            {
                disposed = true;
                disposing = false;
            }
        }
    }

    public override int Read(byte[] buffer, int offset, int count)
	{
		return originalStream.Read(buffer, offset, count);
	}
	
	public override long Seek(long offset, SeekOrigin origin)
	{
		return originalStream.Seek(offset, origin);
	}
	
	public override void SetLength(long value)
	{
        // Counts as a write even when the length does not change.
        OnWrite();
		originalStream.SetLength(value);
	}

    public override void Write(byte[] buffer, int offset, int count)
	{
		OnWrite();
		originalStream.Write(buffer, offset, count);
	}
	
	public override void WriteByte(byte value)
	{
		OnWrite();
		base.WriteByte(value);
	}
	#endregion
}
