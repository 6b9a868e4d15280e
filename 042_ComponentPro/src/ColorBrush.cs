/*
 * Wraps one solid color as a brush: a native GDI brush on Windows, a System.Drawing SolidBrush
 * elsewhere, with the color also kept as a packed red-green-blue integer.
 */
using ComponentPro.Net.Terminal;

internal class ColorBrush : GdiBrush
{
	private System.Drawing.Color color;

	private int colorRef;

	public System.Drawing.Color Color { get { return color; } }

	public int ColorRef { get { return colorRef; } }

	[System.Security.SecuritySafeCritical]
	public ColorBrush(System.Drawing.Color color)
	{
		this.color = color;
		colorRef = ToColorRef(color);
		if (NativeMethods.IsWindows)
		{
			System.IntPtr brushHandle = NativeMethods.CreateSolidBrush(colorRef);
			SetBrush(brushHandle);
		}
		else
		{
			System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(this.color);
			SetBrush(solidBrush);
		}
	}

	public int ToArgb()
	{
		return color.ToArgb();
	}

	private static int ToColorRef(System.Drawing.Color value)
	{
		// Red goes in the low byte and blue in the third, so (255, 0, 0) gives 255 and (0, 0, 255)
		// gives 16711680.
		return value.R + (value.G << 8) + (value.B << 16);
	}
}
