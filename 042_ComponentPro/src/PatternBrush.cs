/*
 * On Windows, builds a brush from a one-plane, 1-bit-per-pixel bitmap made from the caller's bits;
 * elsewhere both handles stay zero.
 */
using System;
using System.Security;

internal class PatternBrush : GdiBrush
{
	private IntPtr bitmap;

	[SecuritySafeCritical]
	public PatternBrush(int width, int height, byte[] bits)
	{
		if (NativeMethods.IsWindows)
		{
			bitmap = NativeMethods.CreateBitmap(width, height, 1, 1, bits);
			IntPtr brushHandle = NativeMethods.CreatePatternBrush(bitmap);
			SetBrush(brushHandle);
		}
	}

	[SecuritySafeCritical]
	protected override void Dispose(bool disposing)
	{
		// The base deletes the brush before the bitmap it was made from; as Dispose(bool) is
		// virtual, the finalizer frees the bitmap too.
		base.Dispose(disposing);
		if (bitmap != IntPtr.Zero)
		{
			NativeMethods.DeleteObject(bitmap);
			bitmap = IntPtr.Zero;
		}
	}
}
