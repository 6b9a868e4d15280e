using System;
using System.Drawing;
using System.Security;

/// <summary>
/// Provides methods to convert different units of measurements.
/// </summary>
[SecurityCritical]
internal class UnitConverter
{
    /// <summary>
    /// Pixels per unit, indexed by the MeasurementUnit value; the array order must match the enum
    /// order.
    /// </summary>
    private double[] factors;

    /// <summary>
    /// Holds the length of a horizontal inch on the output display device, in pixels. Default is 96.
    /// </summary>
    internal static readonly float HorizontalResolution;

    /// <summary>
    /// Holds the length of a vertical inch on the output display device, in pixels. Default is 96.
    /// </summary>
    internal static readonly float VerticalResolution;

    /// <summary>
    /// Holds the display device capability with index 10.
    /// </summary>
    internal static readonly float LogicalDpiX;

    /// <summary>
    /// Holds the display device capability with index 4.
    /// </summary>
    internal static readonly float Planes;

    /// <summary>
    /// Holds the display device capability with index 6.
    /// </summary>
    internal static readonly float BitsPixel;

    /// <summary>
    /// Holds the display device capability with index 8.
    /// </summary>
    internal static readonly float Scaling;

    static UnitConverter()
    {
        // These defaults are overwritten by the device query below.
        HorizontalResolution = 96.0f;
        VerticalResolution = 96.0f;

        // Get the handle of the screen DC
        IntPtr dc = ComponentPro.HtmlToPdf.NativeMethods.CreateDC("DISPLAY", null, null,
                                     IntPtr.Zero);

        // Query it
        HorizontalResolution = ComponentPro.HtmlToPdf.NativeMethods.GetDeviceCaps(dc, 88);
        // Capability indices 88 and 90 are passed to GetDeviceCaps for the horizontal and
        // vertical values.
        VerticalResolution = ComponentPro.HtmlToPdf.NativeMethods.GetDeviceCaps(dc, 90);
        Planes = ComponentPro.HtmlToPdf.NativeMethods.GetDeviceCaps(dc, 4);
        BitsPixel = ComponentPro.HtmlToPdf.NativeMethods.GetDeviceCaps(dc, 6);
        Scaling = ComponentPro.HtmlToPdf.NativeMethods.GetDeviceCaps(dc, 8);
        LogicalDpiX = ComponentPro.HtmlToPdf.NativeMethods.GetDeviceCaps(dc, 10);

        // Release the DC
        ComponentPro.HtmlToPdf.NativeMethods.DeleteDC(dc);
    }

    /// <summary>
    /// Initializes a new instance of <see cref="UnitConverter"/> with the horizontal resolution of the display.
    /// </summary>
    public UnitConverter()
    {
        // Uses only the horizontal resolution; vertical lengths are converted with the same
        // factor.
        Initialize((float)HorizontalResolution);
    }

    /// <summary>
    /// Initializes a new instance of <see cref="UnitConverter"/> class with specified dpi value.
    /// </summary>
    /// <param name="dpi">The desired DPI.</param>
    public UnitConverter(float dpi)
    {
        Initialize(dpi);
    }

    /// <summary>
    /// Initializes a new instance of <see cref="UnitConverter"/> class with values from the specified graphics object.
    /// The DPI value for the conversion is read from the DpiX property of the graphic object.
    /// </summary>
    /// <param name="graphics">The source graphics object.</param>
    public UnitConverter(Graphics graphics)
    {
        if (graphics == null)
        {
            throw new ArgumentNullException("graphics");
        }

        // Only DpiX is used, so the graphics object's vertical DPI is ignored.
        Initialize(graphics.DpiX);
    }


    /// <summary>
    /// Converts a floating-point value from pixels to the specified unit of measurement.
    /// </summary>
    /// <param name="value">The source value.</param>
    /// <param name="unit">The unit to convert to.</param>
    /// <returns>The converted floating-point value.</returns>
    public float FromPixels(float value, MeasurementUnit unit)
    {
        double factor = factors[(int)unit];
        // Divides by the factor. For example, 96 px at 96 dpi converted to Point gives 96 / (96 /
        // 72) = 72.
        return (float)(value / factor);
    }
    /// <summary>
    /// Converts a rectangular area from pixels to the specified unit of measurement.
    /// </summary>
    /// <param name="rectangle">The source rectangular area.</param>
    /// <param name="unit">The unit to convert to.</param>
    /// <returns>The converted rectangular area.</returns>
    public RectangleF FromPixels(RectangleF rectangle, MeasurementUnit unit)
    {
        float x = FromPixels(rectangle.X, unit);
        float y = FromPixels(rectangle.Y, unit);
        float width = FromPixels(rectangle.Width, unit);
        float height = FromPixels(rectangle.Height, unit);
        return new RectangleF(x, y, width, height);
    }
    /// <summary>
    /// Converts a point from pixels to the specified unit of measurement.
    /// </summary>
    /// <param name="point">The source point.</param>
    /// <param name="unit">The unit to convert to.</param>
    /// <returns>The converted point.</returns>
    public PointF FromPixels(PointF point, MeasurementUnit unit)
    {
        float x = FromPixels(point.X, unit);
        float y = FromPixels(point.Y, unit);
        return new PointF(x, y);
    }
    /// <summary>
    /// Converts a size from pixels to the specified unit of measurement.
    /// </summary>
    /// <param name="size">The source size.</param>
    /// <param name="unit">The unit to convert to.</param>
    /// <returns>The converted size.</returns>
    public SizeF FromPixels(SizeF size, MeasurementUnit unit)
    {
        float width = FromPixels(size.Width, unit);
        float height = FromPixels(size.Height, unit);
        return new SizeF(width, height);
    }
    /// <summary>
    /// Converts a floating-point value from the specified unit of measurement to pixels.
    /// </summary>
    /// <param name="value">The source value.</param>
    /// <param name="unit">The unit to convert from.</param>
    /// <returns>The converted floating-point value.</returns>
    public float ToPixels(float value, MeasurementUnit unit)
    {
        double factor = factors[(int)unit];
        // At 96 dpi, 1 Inch becomes 96 px and 10 Millimeter becomes 10 × 96 / 25.4 ≈ 37.8 px.
        return (float)(value * factor);
    }
    /// <summary>
    /// Converts a rectangular area from the specified unit of measurement to pixels.
    /// </summary>
    /// <param name="rectangle">The source rectangular area.</param>
    /// <param name="unit">The unit to convert from.</param>
    /// <returns>The converted rectangular area.</returns>
    public RectangleF ToPixels(RectangleF rectangle, MeasurementUnit unit)
    {
        float x = ToPixels(rectangle.X, unit);
        float y = ToPixels(rectangle.Y, unit);
        float width = ToPixels(rectangle.Width, unit);
        float height = ToPixels(rectangle.Height, unit);
        return new RectangleF(x, y, width, height);
    }
    /// <summary>
    /// Converts a point from the specified unit of measurement to pixels.
    /// </summary>
    /// <param name="point">The source point.</param>
    /// <param name="unit">The unit to convert from.</param>
    /// <returns>The converted point.</returns>
    public PointF ToPixels(PointF point, MeasurementUnit unit)
    {
        float x = ToPixels(point.X, unit);
        float y = ToPixels(point.Y, unit);
        return new PointF(x, y);
    }
    /// <summary>
    /// Converts a size from the specified unit of measurement to pixels.
    /// </summary>
    /// <param name="size">The source size.</param>
    /// <param name="unit">The unit to convert from.</param>
    /// <returns>The converted size.</returns>
    public SizeF ToPixels(SizeF size, MeasurementUnit unit)
    {
        float width = ToPixels(size.Width, unit);
        float height = ToPixels(size.Height, unit);
        return new SizeF(width, height);
    }
    /// <summary>
    /// Converts a floating-point value from one unit of measurement to another.
    /// </summary>
    /// <param name="value">The source value.</param>
    /// <param name="fromUnit">The unit to convert from.</param>
    /// <param name="toUnit">The unit to convert to.</param>
    /// <returns>The converted floating-point value.</returns>
    public float ConvertUnit(float value, MeasurementUnit fromUnit, MeasurementUnit toUnit)
    {
        // Converts through pixels, so the dpi value cancels out: 1 Inch to Point is 72 for any
        // nonzero dpi. The float casts can add rounding error.
        return FromPixels(ToPixels(value, fromUnit), toUnit);
    }

    private void Initialize(float dpi)
    {
        // Each entry is the number of pixels in one unit. A Pica is 1/6 inch, a Point is 1/72
        // inch, and a Dot is 1/300 inch.
        factors = new[]
        {
            dpi / 2.54, // Centimeter
            dpi / 6.0, // Pica
            1.0, // Pixel
            dpi / 72.0, // Point
            1.0 * dpi, // Inch
            dpi / 300.0, // Dot
            dpi / 25.4 // Millimeter
        };
    }
}
