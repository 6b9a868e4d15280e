/// <summary>
/// How Chpx compares one sprm's operand with another's when it matches two runs' character properties: as a
/// toggle (A), byte for byte (B), as a byte (C), a 32-bit value (D), a 16-bit signed value (E), a 16- or 32-bit
/// value (F) or a 16-bit unsigned value (G).
/// </summary>
internal enum SprmOperandComparison
{
    A,
    B,
    C,
    D,
    E,
    F,
    G
}
