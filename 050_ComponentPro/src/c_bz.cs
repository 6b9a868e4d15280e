/*
 * Models a data descriptor: a CRC followed by compressed and uncompressed sizes, optionally
 * preceded by the signature 134695760. c_8bbdfe68 parses one from a stream, c_a24a0127 writes one,
 * and c_558003bb gives its byte length; all three switch between 4-byte and 8-byte sizes on
 * IsZip64. The size setters turn IsZip64 on by themselves once a value passes int.MaxValue, so
 * sizes should be set before the descriptor is written or measured.
 */
using System.IO;

internal class c_bz
{
    private const int DataDescriptorSignature = 134695760;

    private uint crc;

    private long compressedSize;

    private long uncompressedSize;

    private bool isZip64;

    /// <summary>
    /// Fixed at construction; only the five-argument constructor can clear it, which is how a
    /// parsed descriptor without a signature is written back without one.
    /// </summary>
    private readonly bool hasSignature;

    public bool IsZip64
    {
        get
        {
            return this.isZip64;
        }
        set
        {
            this.isZip64 = value;
        }
    }

    /// <summary>
    /// Int sizes select the 32-bit layout; the long overload below always selects the 8-byte
    /// layout, even for small values.
    /// </summary>
    public c_bz(uint crc, int compressedSize, int uncompressedSize)
    {
        this.hasSignature = true;
        this.isZip64 = false;
        this.crc = crc;
        this.compressedSize = compressedSize;
        this.uncompressedSize = uncompressedSize;
    }

    public c_bz(uint crc, long compressedSize, long uncompressedSize)
    {
        this.hasSignature = true;
        this.isZip64 = true;
        this.crc = crc;
        this.compressedSize = compressedSize;
        this.uncompressedSize = uncompressedSize;
    }

    public c_bz(uint crc, long compressedSize, long uncompressedSize, bool isZip64, bool hasSignature)
    {
        this.hasSignature = hasSignature;
        this.isZip64 = isZip64;
        this.crc = crc;
        this.compressedSize = compressedSize;
        this.uncompressedSize = uncompressedSize;
    }

    public static c_bz c_8bbdfe68(Stream stream, long offset, bool isZip64)
    {
        // The offset is applied relative to the current stream position, not from the start of the
        // stream.
        if (offset != 0L)
        {
            stream.Seek(offset, SeekOrigin.Current);
        }
        bool flag = true;
        BinaryReader binaryReader = new BinaryReader(stream);
        // The signature is optional: if the first 4 bytes are not the signature, they are already
        // the CRC, and flag records that no signature was present.
        int num = binaryReader.ReadInt32();
        if (num == 134695760)
        {
            num = binaryReader.ReadInt32();
        }
        else
        {
            flag = false;
        }
        long num2;
        long num3;
        // isZip64 comes from the caller, not from the data, so it must match how the descriptor
        // was written.
        if (isZip64)
        {
            num2 = binaryReader.ReadInt64();
            num3 = binaryReader.ReadInt64();
        }
        else
        {
            num2 = binaryReader.ReadInt32();
            num3 = binaryReader.ReadInt32();
        }
        return new c_bz((uint)num, num2, num3, isZip64, flag);
    }

    public uint CRC32
    {
        get
        {
            return this.crc;
        }
        set
        {
            this.crc = value;
        }
    }

    public long CompressedSize
    {
        get
        {
            return this.compressedSize;
        }
        set
        {
            // Values above 2147483647 cannot fit the 4-byte fields, so the flag switches to 8-byte
            // sizes; nothing here turns it back off.
            if (value > 2147483647L)
            {
                this.isZip64 = true;
            }
            this.compressedSize = value;
        }
    }

    public long UncompressedSize
    {
        get
        {
            return this.uncompressedSize;
        }
        set
        {
            if (value > 2147483647L)
            {
                this.isZip64 = true;
            }
            this.uncompressedSize = value;
        }
    }

    public long Signature
    {
        get
        {
            return 134695760L;
        }
    }

    public void c_a24a0127(Stream stream, long offset)
    {
        if (offset != 0L)
        {
            stream.Seek(offset, SeekOrigin.Current);
        }
        BinaryWriter binaryWriter = new BinaryWriter(stream);
        if (this.hasSignature)
        {
            binaryWriter.Write(134695760);
        }
        binaryWriter.Write(this.crc);
        if (this.isZip64)
        {
            binaryWriter.Write(this.compressedSize);
            binaryWriter.Write(this.uncompressedSize);
            return;
        }
        // These are narrowing casts: in the 32-bit layout only the low 32 bits of each size are
        // written.
        binaryWriter.Write((int)this.compressedSize);
        binaryWriter.Write((int)this.uncompressedSize);
    }

    /// <summary>
    /// Byte length of what c_a24a0127 writes: 4 for the CRC, plus 4 for the signature, plus 8 or 16
    /// for the sizes. For example, 4 + 4 + 8 = 16 with a signature and 32-bit sizes, and 24 with
    /// 64-bit sizes.
    /// </summary>
    public int c_558003bb()
    {
        int num = 4;
        if (this.hasSignature)
        {
            num += 4;
        }
        if (this.isZip64)
        {
            num += 16;
        }
        else
        {
            num += 8;
        }
        return num;
    }

    /// <summary>
    /// Returns a separate c_bz with the same field values, including the signature and layout
    /// flags.
    /// </summary>
    public object c_d24ac227()
    {
        return new c_bz(this.crc, this.compressedSize, this.uncompressedSize, this.isZip64, this.hasSignature);
    }
}
