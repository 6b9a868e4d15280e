/*
 * Converts lengths between measure units by going through pixels at a chosen dots-per-inch value.
 * The static constructor queries the display device context once to fill DpiX, DpiY and the size
 * and resolution fields, overwriting the 96 defaults. Each instance builds a pixels-per-unit table
 * from its dpi. Every FromPixels, ToPixels and Convert overload then divides or multiplies by the
 * table entry indexed by the MeasureUnit value.
 */
using System.Drawing;
using System;
[System.Security.SecurityCritical]
internal class UnitConverter {
    internal static readonly float DpiX = 96;
    internal static readonly float HorizontalSize;
    /// <summary>
    /// Indexed by (int)MeasureUnit, so the entry order must match the enum; an undefined unit value
    /// throws IndexOutOfRangeException.
    /// </summary>
    private double[] pixelsPerUnit;
    internal static readonly float HorizontalResolution;
    internal static readonly float VerticalResolution;
    internal static readonly float DpiY = 96;
    internal static readonly float VerticalSize;
    static UnitConverter() {
        IntPtr dc = NativeMethods.CreateDC("DISPLAY", null, null, IntPtr.Zero);
        DpiX = NativeMethods.GetDeviceCaps(dc, 88);
        DpiY = NativeMethods.GetDeviceCaps(dc, 90);
        HorizontalSize = NativeMethods.GetDeviceCaps(dc, 4);
        VerticalSize = NativeMethods.GetDeviceCaps(dc, 6);
        HorizontalResolution = NativeMethods.GetDeviceCaps(dc, 8);
        VerticalResolution = NativeMethods.GetDeviceCaps(dc, 10);
        NativeMethods.DeleteDC(dc);
    }
    /// <summary>
    /// Uses the display's horizontal dpi read by the static constructor.
    /// </summary>
    public UnitConverter() {
        this.Initialize(DpiX);
    }
    public UnitConverter(float dpi) {
        this.Initialize(dpi);
    }
    public UnitConverter(Graphics g) {
        if (g == null) {
            string message = "g";
            throw new System.ArgumentNullException(message);
        }
        this.Initialize(g.DpiX);
    }
    public float FromPixels(float value, MeasureUnit unit) {
        return (float)((double)value / this.pixelsPerUnit[(int)unit]);
    }
    public RectangleF FromPixels(RectangleF rect, MeasureUnit unit) {
        float x = this.FromPixels(rect.X, unit);
        float y = this.FromPixels(rect.Y, unit);
        float width = this.FromPixels(rect.Width, unit);
        float height = this.FromPixels(rect.Height, unit);
        return new RectangleF(x, y, width, height);
    }
    public PointF FromPixels(PointF point, MeasureUnit unit) {
        float x = this.FromPixels(point.X, unit);
        float y = this.FromPixels(point.Y, unit);
        return new PointF(x, y);
    }
    public SizeF FromPixels(SizeF size, MeasureUnit unit) {
        float width = this.FromPixels(size.Width, unit);
        float height = this.FromPixels(size.Height, unit);
        return new SizeF(width, height);
    }
    public float ToPixels(float value, MeasureUnit unit) {
        return (float)((double)value * this.pixelsPerUnit[(int)unit]);
    }
    public RectangleF ToPixels(RectangleF rect, MeasureUnit unit) {
        float x = this.ToPixels(rect.X, unit);
        float y = this.ToPixels(rect.Y, unit);
        float width = this.ToPixels(rect.Width, unit);
        float height = this.ToPixels(rect.Height, unit);
        return new RectangleF(x, y, width, height);
    }
    public PointF ToPixels(PointF point, MeasureUnit unit) {
        float x = this.ToPixels(point.X, unit);
        float y = this.ToPixels(point.Y, unit);
        return new PointF(x, y);
    }
    public SizeF ToPixels(SizeF size, MeasureUnit unit) {
        float width = this.ToPixels(size.Width, unit);
        float height = this.ToPixels(size.Height, unit);
        return new SizeF(width, height);
    }
    /// <summary>
    /// Example at 96 dpi: 10 inches becomes 10 * 96 = 960 pixels, then 960 / (96 / 72) = 720
    /// points.
    /// </summary>
    public float Convert(float value, MeasureUnit fromUnit, MeasureUnit toUnit) {
        return this.FromPixels(this.ToPixels(value, fromUnit), toUnit);
    }
    private void Initialize(float dpi) {
        double[] array = new double[7];
        // Each entry is the number of pixels in one unit; at 96 dpi a centimeter is 96 / 2.54 ≈
        // 37.8 pixels and a millimeter is 96 / 25.4 ≈ 3.78 pixels.
        array[0] = (double)dpi / 2.54;
        array[1] = (double)dpi / 6.0;
        // Pixel maps to itself, so conversions to or from pixels return the value unchanged.
        array[2] = 1.0;
        array[3] = (double)dpi / 72.0;
        array[4] = (double)dpi;
        // A Document unit is therefore 1/300 inch, which at 96 dpi is 0.32 pixels.
        array[5] = (double)dpi / 300.0;
        array[6] = (double)dpi / 25.4;
        this.pixelsPerUnit = array;
    }
}
