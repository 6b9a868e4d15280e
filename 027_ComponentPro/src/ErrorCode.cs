/// <summary>
/// Grouped error codes in which unset members follow the one before, so Code11001 is 69633 and
/// Code1100C through Code11010 run from 69644 to 69648.
/// </summary>
internal enum ErrorCode
{
    Code1 = 1,
    Code2,
    Code4 = 4,
    Code11000 = 69632,
    Code11001,
    Code11002,
    Code1100B = 69643,
    Code1100C,
    Code1100D,
    Code1100E,
    Code1100F,
    Code11010,
    Code11014 = 69652,
    Code11FFF = 73727,
    Code20001 = 131073,
    Code31001 = 200705,
    Code31002,
    Code31003,
    Code40001 = 262145
}
