using ComponentPro;

namespace ComponentPro.Word
{
    /// <summary>
    /// Specifies the unit of measurement used for printing a Doument.
    /// </summary>
    public enum PrintUnits
    {
        /// <summary>
        /// Use display device resolution.
        /// </summary>
        Display,
        /// <summary>
        /// Use document unit.
        /// </summary>
        Document,
        /// <summary>
        /// Use inch unit
        /// </summary>
        Inch = 2,
        /// <summary>
        /// Useded Millimetr unit
        /// </summary>
        Millimeter,
        /// <summary>
        /// Use centimeter unit.
        /// </summary>
        Centimeter,
        /// <summary>
        /// Use Pixel unit.
        /// </summary>
        Pixel,
        /// <summary>
        /// Use Point unit.
        /// </summary>
        Point
    }
}
