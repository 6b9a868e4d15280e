// Written from its callers in 049 (no part holds it): a border of the .doc format (BRC80, 4 bytes: line width in
// eighths of a point, border type, colour index, then the space in points with the shadow and frame bits), as a
// table cell descriptor reads and writes it.
internal class BorderCode
{
    internal const int Length = 4;

    internal byte LineWidth;
    internal byte BorderType;
    internal byte Color;
    internal byte Space;
    internal bool Shadow;
    internal bool Frame;

    internal BorderCode()
    {
    }

    internal void FromByteArray(byte[] data, int startIndex)
    {
        LineWidth = data[startIndex];
        BorderType = data[startIndex + 1];
        Color = data[startIndex + 2];
        byte bits = data[startIndex + 3];
        Space = (byte)(bits & 0x1F);
        Shadow = (bits & 0x20) != 0;
        Frame = (bits & 0x40) != 0;
    }

    internal int ToByteArray(byte[] data, int startIndex)
    {
        data[startIndex] = LineWidth;
        data[startIndex + 1] = BorderType;
        data[startIndex + 2] = Color;
        data[startIndex + 3] = (byte)((Space & 0x1F) | (Shadow ? 0x20 : 0) | (Frame ? 0x40 : 0));
        return Length;
    }
}
