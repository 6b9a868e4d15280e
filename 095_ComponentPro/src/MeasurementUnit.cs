/// <summary>
/// Specifies the unit of measure used by the converter.
/// </summary>
internal enum MeasurementUnit
{
    /// <summary>
    /// The order of the members is the index into UnitConverter's factors array; reordering breaks
    /// every conversion.
    /// </summary>
    Centimeter,
    Pica,
    Pixel,
    Point,
    Inch,
    Dot,
    Millimeter
}
