/*
 * Measure units whose values directly index UnitConverter's pixels-per-unit table.
 */
using System.Security;
enum MeasureUnit : int {
    Centimeter = 0,
    Pica = 1,
    Pixel = 2,
    Point = 3,
    Inch = 4,
    Document = 5,
    Millimeter = 6,
}
