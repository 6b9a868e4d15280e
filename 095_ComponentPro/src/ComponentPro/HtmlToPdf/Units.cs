/*
 * Converts lengths between pixels at a given DPI and seven DeviceUnit kinds through a per-instance
 * factor table. Each factor is the number of pixels per unit: FromPoints multiplies by it and
 * ToPoints divides by it. The static constructor reads the display's DPI and its size in pixels
 * and millimetres once through GDI. Instance constructors build the table from a caller-supplied
 * DPI, a Graphics object's horizontal DPI, or the display's horizontal DPI.
 */
using System;
using System.Drawing;
using System.Security;
using System.Security.Permissions;


namespace ComponentPro.HtmlToPdf
{
	[SecurityCritical]
	internal class Units
	{
		/// <summary>
		/// These are GetDeviceCaps indices: HORZSIZE and VERTSIZE give physical size in
		/// millimetres, HORZRES and VERTRES give size in pixels, and LOGPIXELSX and LOGPIXELSY give
		/// logical pixels per inch.
		/// </summary>
		private const int HORZSIZE = 4;
		private const int VERTSIZE = 6;
		private const int HORZRES = 8;
		private const int VERTRES = 10;
		private const int LOGPIXELSX = 88;
		private const int LOGPIXELSY = 90;

		static Units()
		{
			// Default values:
			xdpi = 96;
			ydpi = 96;

			// Get logical device resolution.
			IntPtr display = NativeMethods.CreateDC("DISPLAY", null, null, IntPtr.Zero);
			// These GetDeviceCaps results overwrite the 96 defaults assigned just above.
			xdpi = NativeMethods.GetDeviceCaps(display, LOGPIXELSX);
			ydpi = NativeMethods.GetDeviceCaps(display, LOGPIXELSY);
			height_mm = NativeMethods.GetDeviceCaps(display, VERTSIZE);
			width_mm = NativeMethods.GetDeviceCaps(display, HORZSIZE);
			height_px = NativeMethods.GetDeviceCaps(display, VERTRES);
			width_px = NativeMethods.GetDeviceCaps(display, HORZRES);
			// The device context must stay open until all six queries above have run, and it is
			// released only here.
			NativeMethods.DeleteDC(display);
		}

		// Default constructor. Use system's default resolution.
		public Units()
		{
			// Only the horizontal DPI feeds the table; ydpi is not used by any factor.
			Initialize(xdpi);
		}

		// Set display resolution.
		public Units(float dpi)
		{
			Initialize(dpi);
		}

		// Calculate conversion factors for the indicated Graphics dpi.
		public Units(Graphics g)
		{
			if (g == null)
				throw new ArgumentNullException("g");
			// Only DpiX is used, so a Graphics object with unequal horizontal and vertical DPI is
			// scaled horizontally.
			Initialize(g.DpiX);
		}

		public float ToPoints(float a, DeviceUnit u)
		{
			// Converts pixels to unit u. At 96 dpi, 96 / factor[Inch] = 96 / 96 gives 1 inch. A
			// dpi of 0 makes every factor except Pixel zero, so the double division yields
			// infinity or NaN instead of throwing.
			return (float)(a / factor[(int)u] );
		}

		public RectangleF ToPoints(RectangleF r, DeviceUnit u)
		{
			float x = ToPoints(r.X, u);
			float y = ToPoints(r.Y, u);
			float width = ToPoints(r.Width, u);
			float height = ToPoints(r.Height, u);
			return new RectangleF(x, y, width, height);
		}

		public PointF ToPoints(PointF p, DeviceUnit u)
		{
			float x = ToPoints(p.X, u);
			float y = ToPoints(p.Y, u);
			return new PointF(x, y);
		}

		public SizeF ToPoints(SizeF s, DeviceUnit u)
		{
			float width = ToPoints(s.Width, u);
			float height = ToPoints(s.Height, u);
			return new SizeF(width, height);
		}

		public float FromPoints(float a, DeviceUnit u)
		{
			// Converts unit u to pixels. At 96 dpi, 72 points × (96 / 72) gives 96.
			return (float)(a * factor[(int)u] );
		}

		public RectangleF FromPoints(RectangleF r, DeviceUnit u)
		{
			float x = FromPoints(r.X, u);
			float y = FromPoints(r.Y, u);
			float width = FromPoints(r.Width, u);
			float height = FromPoints(r.Height, u);
			return new RectangleF(x, y, width, height);
		}

		public PointF FromPoints(PointF p, DeviceUnit u)
		{
			float x = FromPoints(p.X, u);
			float y = FromPoints(p.Y, u);
			return new PointF(x, y);
		}

		public SizeF FromPoints(SizeF s, DeviceUnit u)
		{
			float width = FromPoints(s.Width, u);
			float height = FromPoints(s.Height, u);
			return new SizeF(width, height);
		}

		public float Convert(float a, DeviceUnit from, DeviceUnit to)
		{
			// Goes through pixels. At 96 dpi, 1 inch becomes 96 pixels, and 96 / (96 / 2.54) gives
			// 2.54 centimetres.
			return ToPoints(FromPoints(a, from), to);
		}

		// Calculate the conversion factors for the indicated Graphics dpi.
		private void Initialize(float dpi)
		{
			// Millimeter is the last DeviceUnit member, with value 6, so the array has 7 slots,
			// one per member indexed by its numeric value.
			factor = new double[(int)DeviceUnit.Millimeter+1];

			// Centimeter -> points
			factor[(int)DeviceUnit.Centimeter] = dpi / 2.54;
			// Pica -> points
			factor[(int)DeviceUnit.Pica] = dpi / 6d;
			// Pixel -> points
			factor[(int)DeviceUnit.Pixel] = 1.0;
			// Point -> points
			factor[(int)DeviceUnit.Point] = dpi / 72d;
			// Inch -> points
			factor[(int)DeviceUnit.Inch] = dpi;
			// Document unit -> points conversion factor
			factor[(int)DeviceUnit.Document] = dpi / 300d;
			// Millimeter -> points
			factor[(int)DeviceUnit.Millimeter] = dpi / 25.4;
		}

		internal static readonly float xdpi;
		internal static readonly float ydpi;
		internal static readonly float width_px;
		internal static readonly float height_px;
		internal static readonly float width_mm;
		internal static readonly float height_mm;
		/// <summary>
		/// Each instance has its own table, built by Initialize in every constructor.
		/// </summary>
		private double[] factor;
	}
}
