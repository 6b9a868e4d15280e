/// <summary>
/// Sizes in bytes of common data items.
/// </summary>
internal sealed class DataSizes
{
    public const int IntSize = 4;

    public const int ShortSize = 2;

    public const int UIntSize = 4;

    public const int SectorSize = 512;

    public const int LongSize = 8;

    private DataSizes()
    {
    }
}
