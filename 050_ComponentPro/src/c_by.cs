/// <summary>
/// Declares nine ushort constants, named a to i, with no methods or state; the values stand as
/// written.
/// </summary>
internal class c_by
{
    public const ushort a = 0;

    public const ushort b = 8;

    public const ushort c = 12;

    public const ushort d = 98;

    public const ushort e = 99;

    public const ushort f = 255;

    public const ushort g = 254;

    public const ushort h = 253;

    public const ushort i = 252;
}
