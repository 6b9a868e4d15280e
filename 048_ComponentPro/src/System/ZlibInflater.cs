// Written from its callers (the metafile blips, DecompressorHuffmanTree, DeflateWriteStream): zlib inflater and raw deflater over System.IO.Compression.
using System.IO;
using System.IO.Compression;

/// <summary>Inflates a zlib stream (two header bytes, deflate data); also hands out the input's bits to a Huffman tree.</summary>
internal class ZlibInflater
{
    private readonly Stream input;
    private DeflateStream inflater;
    private uint bitBuffer;
    private int bitCount;

    internal ZlibInflater(Stream input)
    {
        this.input = input;
        int cmf = input.ReadByte();
        int flg = input.ReadByte();
        if (cmf < 0 || flg < 0 || (cmf & 0x0F) != 8 || ((cmf << 8) | flg) % 31 != 0)
            throw new InvalidDataException("Not a zlib stream.");
    }

    /// <summary>Reads up to count inflated bytes; 0 at the end.</summary>
    internal int c_TYB(byte[] buffer, int offset, int count)
    {
        if (inflater == null) inflater = new DeflateStream(input, CompressionMode.Decompress, true);
        return inflater.Read(buffer, offset, count);
    }

    /// <summary>The next count bits (least significant first) without taking them, or -1 when the input has fewer.</summary>
    internal int PeekBits(int count)
    {
        while (bitCount < count)
        {
            int b = input.ReadByte();
            if (b < 0) return -1;
            bitBuffer |= (uint)b << bitCount;
            bitCount += 8;
        }
        return (int)(bitBuffer & ((1u << count) - 1));
    }

    /// <summary>Drops count bits taken with PeekBits.</summary>
    internal void DropBits(int count)
    {
        bitBuffer >>= count;
        bitCount -= count;
    }

    /// <summary>The bits held and not yet taken.</summary>
    internal int AvailableBits { get { return bitCount; } }
}

/// <summary>Deflates what is written to it into the base stream (raw deflate, as a ZIP entry holds it).</summary>
internal class RawDeflateStream
{
    private readonly Stream baseStream;
    private readonly DeflateStream deflater;

    internal RawDeflateStream(Stream baseStream, bool noHeader, DeflateLevel level, bool leaveOpen)
    {
        this.baseStream = baseStream;
        CompressionLevel compression = level == DeflateLevel.A ? CompressionLevel.NoCompression : level < DeflateLevel.D ? CompressionLevel.Fastest : CompressionLevel.Optimal;
        deflater = new DeflateStream(baseStream, compression, true);
    }

    /// <summary>Deflates count bytes of buffer; final ends the compressed data.</summary>
    /// <summary>Ends the compressed data.</summary>
    internal void c_ZNB()
    {
        deflater.Dispose();
    }

    internal void c_FOB(byte[] buffer, int offset, int count, bool final)
    {
        if (count > 0) deflater.Write(buffer, offset, count);
        if (final) deflater.Dispose();
    }
}
