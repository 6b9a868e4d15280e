/// <summary>
/// Deflate settings; several CompressionLevel names alias one value, such as NoCompression and
/// Level0.
/// </summary>
enum CompressionStrategy
{
    Default = 0,
    Filtered = 1,
    HuffmanOnly = 2,
    Rle = 3,
    Fixed = 4
}

enum CompressionLevel
{
    NoCompression = 0,
    Level0 = 0,
    BestSpeed = 1,
    Level1 = 1,
    Level2 = 2,
    Level3 = 3,
    Level4 = 4,
    Level5 = 5,
    Default = 6,
    Level6 = 6,
    Level7 = 7,
    Level8 = 8,
    BestCompression = 9,
    Level9 = 9
}
