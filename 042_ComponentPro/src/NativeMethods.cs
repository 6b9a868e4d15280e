/*
 * Holds the P/Invoke declarations for gdi32, user32 and gdiplus used by the brushes and renderer,
 * a rectangle struct passed to them, and a cached Windows NT check that callers use to choose
 * native or managed drawing.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

internal class NativeMethods
{
	/// <summary>
	/// Fields must stay in left, top, right, bottom order, since the struct is passed by reference
	/// to native calls that read it with that sequential layout.
	/// </summary>
	public struct NativeRect
	{
		private int left;

		private int top;

		private int right;

		private int bottom;

		public NativeRect(System.Drawing.Rectangle rectangle)
			: this(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height)
		{
		}

		/// <summary>
		/// Converts a size to edges: (10, 20, 30, 40) gives left 10, top 20, right 40, bottom 60.
		/// </summary>
		public NativeRect(int x, int y, int width, int height)
		{
			left = x;
			top = y;
			right = x + width;
			bottom = y + height;
		}

		public void Offset(int dx, int dy)
		{
			left += dx;
			top += dy;
			right += dx;
			bottom += dy;
		}
	}

	private static bool? isWindows;

	public static bool IsWindows
	{
		get
		{
			// Computed once and cached; racing first calls just compute the same value.
			if (!isWindows.HasValue)
			{
				isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
			}
			return isWindows.Value;
		}
	}

	/// <summary>
	/// Private constructor keeps the all-static class from being instantiated.
	/// </summary>
	private NativeMethods()
	{
	}

	[DllImport("gdi32.dll")]
	public static extern IntPtr CreateBitmap(int nWidth, int nHeight, int cPlanes, int cBitsPerPel, byte[] lpvBits);

	[DllImport("gdi32.dll")]
	public static extern IntPtr CreatePatternBrush(IntPtr hbmp);

	[DllImport("gdi32.dll")]
	public static extern IntPtr CreateRectRgn(int x1, int y1, int x2, int y2);

	[DllImport("gdi32.dll")]
	public static extern IntPtr CreateSolidBrush(int crColor);

	[DllImport("gdi32.dll")]
	public static extern int DeleteObject(IntPtr hObject);

	/// <summary>
	/// Binds the wide-character entry point; SetLastError lets callers read the Win32 error after a
	/// failed call.
	/// </summary>
	[DllImport("gdi32.dll", EntryPoint = "ExtTextOutW", CharSet = CharSet.Unicode, SetLastError = true)]
	public static extern int ExtTextOut(IntPtr hdc, int x, int y, int fuOptions, ref NativeRect lprc, ref char lpString, int cbCount, IntPtr lpDx);

	[DllImport("user32.dll")]
	public static extern int FillRect(IntPtr hDC, ref NativeRect plRect, IntPtr hBrush);

	[DllImport("gdi32.dll")]
	public static extern int GdiFlush();

	[DllImport("gdiplus.dll")]
	internal static extern int GdipSetImagePalette(IntPtr image, IntPtr palette);

	[DllImport("user32.dll")]
	public static extern int GetUpdateRgn(IntPtr hWnd, IntPtr hRgn, [MarshalAs(UnmanagedType.Bool)] bool bErase);

	[DllImport("user32.dll")]
	public static extern int PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

	/// <summary>
	/// The renderer passes an existing region handle as hrgnUpdate and reads the uncovered area
	/// back from it.
	/// </summary>
	[DllImport("user32.dll")]
	public static extern int ScrollWindowEx(IntPtr hWnd, int dx, int dy, IntPtr prcScroll, ref NativeRect prcClip, IntPtr hrgnUpdate, IntPtr prcUpdate, uint flags);

	[DllImport("gdi32.dll")]
	internal static extern int SelectClipRgn(IntPtr hdc, IntPtr hrgn);

	[DllImport("gdi32.dll")]
	public static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);

	[DllImport("gdi32.dll")]
	public static extern int SetBkColor(IntPtr hdc, int crColor);

	[DllImport("gdi32.dll")]
	public static extern int SetBkMode(IntPtr hdc, int iBkMode);

	[DllImport("gdi32.dll")]
	public static extern int SetTextAlign(IntPtr hdc, int uMode);

	[DllImport("gdi32.dll")]
	public static extern int SetTextColor(IntPtr hdc, int crColor);
}
