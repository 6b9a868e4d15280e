/*
 * Base for brushes that hold a native GDI brush handle, a managed System.Drawing brush, or
 * neither; subclasses fill them through SetBrush.
 */
using System;
using System.Drawing;
using System.Security;

internal class GdiBrush : IDisposable
{
	private IntPtr handle;

	private Brush managedBrush;

	public IntPtr Handle => handle;

	public Brush ManagedBrush => managedBrush;

	public void Dispose()
	{
		Dispose(disposing: true);
		GC.SuppressFinalize(this);
	}

	[SecuritySafeCritical]
	protected virtual void Dispose(bool disposing)
	{
		if (handle != IntPtr.Zero)
		{
			NativeMethods.DeleteObject(handle);
			handle = IntPtr.Zero;
		}
		if (disposing && managedBrush != null)
		{
			managedBrush.Dispose();
			managedBrush = null;
		}
	}

	~GdiBrush()
	{
		Dispose(disposing: false);
	}

	protected void SetBrush(IntPtr brushHandle)
	{
		handle = brushHandle;
	}

	protected void SetBrush(Brush brush)
	{
		managedBrush = brush;
	}
}
