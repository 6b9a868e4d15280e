/*
 * Represents extra field id 1, which holds 64-bit sizes, a header offset and a disk number; -1 (or
 * uint.MaxValue for the disk) marks a value as absent. It has two layouts chosen by c_cb. For
 * c_cb.a, only both sizes are written (16 bytes), or nothing when both are absent. For c_cb.b,
 * each present value is written in a fixed order. The base class writes the c_cb.b layout through
 * the Data and DataSize overrides, while c_fefe03ab, c_a24a0127 and the size methods build c_cb.a
 * output directly. c_8bbdfe68 decides which values are present from the escaped 32-bit values on
 * the entry.
 */
using System.IO;

internal class c_fd : c_cc
{
    private const ushort ExtraFieldId = 1;

    private long uncompressedSize;

    private long compressedSize;

    private long localHeaderOffset;

    private uint startDiskNumber;

    public c_fd(long uncompressedSize, long compressedSize, long localHeaderOffset, uint startDiskNumber)
    {
        this.sd = 1;
        this.compressedSize = compressedSize;
        this.uncompressedSize = uncompressedSize;
        this.localHeaderOffset = localHeaderOffset;
        this.startDiskNumber = startDiskNumber;
    }

    /// <summary>
    /// All values are zero, so every value counts as present: c_cb.b data is 8 + 8 + 8 + 4 = 28
    /// bytes and c_cb.a data is 16 bytes.
    /// </summary>
    public c_fd() : this(0L, 0L, 0L, 0u)
    {
    }

    public static c_fd c_8bbdfe68(Stream stream, c_ey item)
    {
        BinaryReader binaryReader = new BinaryReader(stream);
        ushort num = binaryReader.ReadUInt16();
        ushort num2 = 0;
        // These defaults mark values as absent unless they are read below; absent values come back
        // as -1 and uint.MaxValue.
        long value = -1L;
        long value2 = -1L;
        long value3 = -1L;
        uint value4 = uint.MaxValue;
        // A 64-bit value is present when the matching 32-bit entry value is 4294967295; 16 bytes
        // without an escaped offset hold both sizes, as a local header stores them. The values
        // appear in a fixed order: uncompressed size, compressed size, header offset.
        bool bothSizes = num == 16 && item.RelativeLocalHeaderOffset != 4294967295L;
        if (bothSizes || item.UncompressedSize == 4294967295L)
        {
            value = binaryReader.ReadInt64();
            num2 += 8;
        }
        if (bothSizes || item.CompressedSize == 4294967295L)
        {
            value2 = binaryReader.ReadInt64();
            num2 += 8;
        }
        if (item.RelativeLocalHeaderOffset == 4294967295L)
        {
            value3 = binaryReader.ReadInt64();
            num2 += 8;
        }
        // The disk number is read only if the declared size has bytes left; for example, declared
        // 28 after three 8-byte values (24 bytes) leaves 4.
        if (num2 < num)
        {
            value4 = binaryReader.ReadUInt32();
        }
        return new c_fd(value, value2, value3, value4);
    }

    public override int c_98c7be4e(c_cb headerType)
    {
        // For c_cb.a, a field with both sizes absent takes no space and is left out of the header
        // entirely; otherwise the base size, including any cached sf, applies.
        if (headerType == c_cb.a && this.compressedSize == -1L && this.uncompressedSize == -1L)
        {
            return 0;
        }
        return base.c_98c7be4e(headerType);
    }

    public override byte[] c_fefe03ab(c_cb headerType)
    {
        // c_cb.b goes through the base writer, which picks up the c_cb.b layout through the Data
        // and DataSize overrides.
        if (headerType == c_cb.b)
        {
            return base.c_fefe03ab(headerType);
        }
        byte[] array = new byte[this.c_98c7be4e(headerType)];
        // An empty array means nothing is written for this header.
        if (array.Length == 0)
        {
            return array;
        }
        BinaryWriter binaryWriter = new BinaryWriter(new MemoryStream(array));
        binaryWriter.Write(this.sd);
        binaryWriter.Write(this.c_409b2aec(headerType));
        binaryWriter.Write(this.c_67d2d61f(headerType));
        return array;
    }

    public override byte[] c_67d2d61f(c_cb headerType)
    {
        return this.BuildData(headerType);
    }

    public override ushort c_409b2aec(c_cb headerType)
    {
        return this.GetDataSize(headerType);
    }

    public override void c_a24a0127(Stream stream, long position, c_cb headerType)
    {
        if (headerType == c_cb.b)
        {
            base.c_a24a0127(stream, position, headerType);
            return;
        }
        // Nothing is written when no value is present for this header type.
        if (this.GetDataSize(headerType) > 0)
        {
            if (position != 0L)
            {
                stream.Position = position;
                BinaryWriter binaryWriter = new BinaryWriter(stream);
                binaryWriter.Write(this.sd);
                binaryWriter.Write(this.GetDataSize(headerType));
                binaryWriter.Write(this.BuildData(headerType));
                return;
            }
            // At position 0, only c_cb.a output is written, at the stream's current position.
            if (headerType == c_cb.a)
            {
                BinaryWriter binaryWriter2 = new BinaryWriter(stream);
                binaryWriter2.Write(this.sd);
                binaryWriter2.Write(this.GetDataSize(headerType));
                binaryWriter2.Write(this.BuildData(headerType));
            }
        }
    }

    public override object Clone()
    {
        return new c_fd(this.uncompressedSize, this.compressedSize, this.localHeaderOffset, this.startDiskNumber)
        {
            sf = this.sf
        };
    }

    public long UncompressedFileSize
    {
        get
        {
            return this.uncompressedSize;
        }
        set
        {
            this.uncompressedSize = value;
        }
    }

    public long CompressedFileSize
    {
        get
        {
            return this.compressedSize;
        }
        set
        {
            this.compressedSize = value;
        }
    }

    public long LocalHeaderOffset
    {
        get
        {
            return this.localHeaderOffset;
        }
        set
        {
            this.localHeaderOffset = value;
        }
    }

    public uint StartDiskNumber
    {
        get
        {
            return this.startDiskNumber;
        }
        set
        {
            this.startDiskNumber = value;
        }
    }

    protected override byte[] Data
    {
        get
        {
            return this.BuildData(c_cb.b);
        }
    }

    protected override ushort DataSize
    {
        get
        {
            return this.GetDataSize(c_cb.b);
        }
    }

    private ushort GetDataSize(c_cb headerType)
    {
        if (headerType == c_cb.a)
        {
            // If either size is present both are written, so the size is 16 even when one of them
            // is -1.
            if (this.uncompressedSize > -1L || this.compressedSize > -1L)
            {
                return 16;
            }
            return 0;
        }
        else
        {
            // Each present value adds its width; for example, uncompressed size and offset present
            // with the disk at uint.MaxValue gives 8 + 8 = 16.
            ushort num = 0;
            if (this.uncompressedSize > -1L)
            {
                num += 8;
            }
            if (this.compressedSize > -1L)
            {
                num += 8;
            }
            if (this.localHeaderOffset > -1L)
            {
                num += 8;
            }
            if (this.startDiskNumber < uint.MaxValue)
            {
                num += 4;
            }
            return num;
        }
    }

    private byte[] BuildData(c_cb headerType)
    {
        MemoryStream memoryStream = new MemoryStream();
        BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
        if (headerType == c_cb.a)
        {
            // Follows the same rule as GetDataSize: both sizes are written together, uncompressed
            // first, so the byte count stays 16.
            if (this.uncompressedSize >= 0L || this.compressedSize >= 0L)
            {
                binaryWriter.Write(this.uncompressedSize);
                binaryWriter.Write(this.compressedSize);
            }
        }
        else
        {
            // The order uncompressed, compressed, offset, disk matches the order in which
            // c_8bbdfe68 reads them.
            if (this.uncompressedSize > -1L)
            {
                binaryWriter.Write(this.uncompressedSize);
            }
            if (this.compressedSize > -1L)
            {
                binaryWriter.Write(this.compressedSize);
            }
            if (this.localHeaderOffset > -1L)
            {
                binaryWriter.Write(this.localHeaderOffset);
            }
            if (this.startDiskNumber < uint.MaxValue)
            {
                binaryWriter.Write(this.startDiskNumber);
            }
        }
        return memoryStream.ToArray();
    }
}
