// Written from its callers (c_D8A, 048's EscherArray and EscherRecordHeader): the Office Art solver container (record 0xF005),
// the last record of a drawing.
using ComponentPro.Word;

internal class c_Q9A : EscherContainerRecord
{
    internal c_Q9A() : base(OfficeArtRecordType.F)
    {
    }
}

/// <summary>The ids of the shape properties the drawing's picture store reads and sets (the picture's store
/// index: 0x0104 the picture (pib), 0x0186 the fill's picture (fillBlip)).</summary>
internal static class PictureShapePropertyIds
{
    internal const int R = 0x0104;
    internal const int c_GBC = 0x0186;
}
