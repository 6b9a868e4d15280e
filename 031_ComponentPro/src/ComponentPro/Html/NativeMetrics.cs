/*
 * Sequential interop struct holding a size, flags, a version, box edges, alignment and font-style
 * metrics. The fields stay in declaration order, so reordering them changes the native layout.
 */
using System;
using System.Runtime.InteropServices;

namespace ComponentPro.Html;

internal struct NativeMetrics
{
	public int Size;

	public uint Flags;

	public short MajorVersion;

	public short MinorVersion;

	public int Left;

	public int Top;

	public int Right;

	public short Alignment;

	public short Orientation;

	/// <summary>
	/// Marshaled inline as exactly 32 ints rather than as a pointer; in a default struct the
	/// managed array is null.
	/// </summary>
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
	public int[] Values;

	public int Width;

	public int Height;

	public int Resolution;

	public short Style;

	public byte Weight;

	public byte Charset;

	public short Ascent;

	public short Descent;

	public short LineGap;

	public short XHeight;

	public short CapHeight;

	public short AverageWidth;

	public short MaxWidth;

	public short FirstChar;
}
