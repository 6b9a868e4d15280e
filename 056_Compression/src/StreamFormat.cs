/// <summary>
/// Stream framing choices; values start at 1950, not 0.
/// </summary>
enum StreamFormat
{
    Zlib = 1950,
    Deflate = 1951,
    Gzip = 1952
}
