// Written from its callers in 048, 049 and 113 (no part holds it): converts lengths between points, inches,
// millimetres, centimetres, display units (1/100 inch), document units (1/300 inch) and pixels at a resolution.
using System;
using System.Drawing;

namespace ComponentPro.Word
{
    public partial class UnitsConvertor
    {
        private static readonly UnitsConvertor instance = new UnitsConvertor();
        private readonly float dpiX = 96f;
        private readonly float dpiY = 96f;

        public UnitsConvertor()
        {
        }

        /// <summary>Converts pixels at the resolution of the graphics.</summary>
        public UnitsConvertor(Graphics graphics)
        {
            dpiX = graphics.DpiX;
            dpiY = graphics.DpiY;
        }

        /// <summary>A converter at 96 pixels per inch.</summary>
        public static UnitsConvertor Instance
        {
            get { return instance; }
        }

        // The size of one unit in inches.
        private static double InchesPer(PrintUnits unit, float dpi)
        {
            switch (unit)
            {
                case PrintUnits.Display:
                    return 1 / 100.0;
                case PrintUnits.Document:
                    return 1 / 300.0;
                case PrintUnits.Inch:
                    return 1;
                case PrintUnits.Millimeter:
                    return 1 / 25.4;
                case PrintUnits.Centimeter:
                    return 1 / 2.54;
                case PrintUnits.Pixel:
                    return 1 / (double)dpi;
                default:
                    return 1 / 72.0;
            }
        }

        public double ConvertUnits(double value, PrintUnits from, PrintUnits to)
        {
            return value * InchesPer(from, dpiX) / InchesPer(to, dpiX);
        }

        public float ConvertToPixels(float value, PrintUnits from)
        {
            return (float)ConvertUnits(value, from, PrintUnits.Pixel);
        }

        public float ConvertFromPixels(float value, PrintUnits to)
        {
            return (float)ConvertUnits(value, PrintUnits.Pixel, to);
        }

        public SizeF ConvertFromPixels(SizeF size, PrintUnits to)
        {
            return new SizeF((float)(size.Width * InchesPer(PrintUnits.Pixel, dpiX) / InchesPer(to, dpiX)),
                (float)(size.Height * InchesPer(PrintUnits.Pixel, dpiY) / InchesPer(to, dpiY)));
        }

        /// <summary>Converts pixels at the given resolution.</summary>
        public SizeF ConvertFromPixels(SizeF size, PrintUnits to, float dpi)
        {
            double scale = InchesPer(PrintUnits.Pixel, dpi) / InchesPer(to, dpi);
            return new SizeF((float)(size.Width * scale), (float)(size.Height * scale));
        }
    }
}
