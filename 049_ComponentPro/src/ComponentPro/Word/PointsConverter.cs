namespace ComponentPro.Word
{
    /// <summary>
    /// Converts to 1/72 inch document's internal units.
    /// </summary>
    public sealed class PointsConverter
    {
        /// <summary>
        /// Converts cantimeters to document's internal units.
        /// </summary>
        public static float FromCm(float cantimeter)
        {
            // One point is 1/72 inch, so FromCm(2.54) and FromInch(1) both give 72. The result is
            // narrowed to float.
            return (float)converter.ConvertUnits(cantimeter, PrintUnits.Centimeter, PrintUnits.Point);
        }

        /// <summary>
        /// Converts inches to document's internal units.
        /// </summary>
        public static float FromInch(float inch)
        {
            return (float)converter.ConvertUnits(inch, PrintUnits.Inch, PrintUnits.Point);
        }

        /// <summary>
        /// Converts pixel to document's internal units.
        /// </summary>
        public static float FromPixel(float px)
        {
            return (float)converter.ConvertUnits(px, PrintUnits.Pixel, PrintUnits.Point);
        }

        /// <summary>
        /// One converter instance is shared by all calls.
        /// </summary>
        static UnitsConvertor converter = new UnitsConvertor();
    }
}
