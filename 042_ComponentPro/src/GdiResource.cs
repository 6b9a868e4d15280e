using System;
using System.Drawing;
using System.Security;

/// <summary>
/// Windows resource class
/// </summary>
internal class GdiResource : IDisposable
{
    // Fields
    private IntPtr handle;
    private Brush brush;

    // Methods
    public void Dispose()
    {
        Dispose(true);
        // Resources are already freed, so the finalizer need not run.
        GC.SuppressFinalize(this);
    }

    [SecuritySafeCritical]
    protected virtual void Dispose(bool disposing)
    {
        if (handle != IntPtr.Zero)
        {
            NativeMethods.DeleteObject(handle);
            // Zeroing makes repeated Dispose calls skip DeleteObject.
            handle = IntPtr.Zero;
        }
        // The brush is managed and may already be finalized when the finalizer runs, so only the
        // native handle is released there.
        if (disposing && (brush != null))
        {
            brush.Dispose();
            brush = null;
        }
    }

    ~GdiResource()
    {
        Dispose(false);
    }

    /// <summary>
    /// Set pointer to resource
    /// </summary>
    /// <param name="resource">Native pointer</param>
    protected void SetResource(IntPtr resource)
    {
        handle = resource;
    }

    /// <summary>
    /// Set pointer to resource
    /// </summary>
    /// <param name="resource">Brush</param>
    protected void SetResource(Brush resource)
    {
        brush = resource;
    }

    // Properties
    public IntPtr Handle
    {
        get
        {
            return handle;
        }
    }

    public Brush Brush
    {
        get
        {
            return brush;
        }
    }
}
