/*
 * Represents a generic extra field: a 2-byte header id (sd), a 2-byte data size and the raw data
 * bytes. c_8bbdfe68 reads the size and data after the caller has already consumed the id.
 * c_fefe03ab and c_a24a0127 serialize the id, size and data, and subclasses change the layout by
 * overriding Data, DataSize, c_409b2aec and c_67d2d61f. Field sf caches a size override that
 * c_98c7be4e reports for c_cb.a headers; -1 means none is set.
 */
using System;
using System.IO;

internal class c_cc : ICloneable
{
    protected ushort sd;

    private ushort dataSize;

    private byte[] fieldData;

    /// <summary>
    /// Size override set by c_9d8ae2fc; any value below zero makes c_98c7be4e compute the size
    /// instead.
    /// </summary>
    protected int sf;

    protected virtual ushort DataSize
    {
        get
        {
            return this.dataSize;
        }
    }

    protected virtual byte[] Data
    {
        get
        {
            return this.fieldData;
        }
    }

    public c_cc()
    {
        this.sf = -1;
    }

    public c_cc(ushort headerId, ushort dataSize, byte[] data)
    {
        this.sd = headerId;
        this.dataSize = dataSize;
        // Stores a copy, so later changes to the caller's array do not alter the field.
        this.fieldData = (byte[])data.Clone();
        this.sf = -1;
    }

    public static c_cc c_8bbdfe68(ushort headerId, Stream stream, c_ey item)
    {
        BinaryReader binaryReader = new BinaryReader(stream);
        ushort num = binaryReader.ReadUInt16();
        byte[] array = binaryReader.ReadBytes(num);
        return new c_cc(headerId, num, array);
    }

    public void c_9d8ae2fc(int size)
    {
        this.sf = size;
    }

    public virtual void c_257e4928()
    {
        this.sf = -1;
    }

    public virtual byte[] c_fefe03ab(c_cb headerType)
    {
        byte[] array = new byte[this.c_9c986f4f(headerType)];
        BinaryWriter binaryWriter = new BinaryWriter(new MemoryStream(array));
        binaryWriter.Write(this.sd);
        binaryWriter.Write(this.DataSize);
        byte[] data = this.Data;
        if (data != null)
        {
            binaryWriter.Write(data);
        }
        // Writing a c_cb.a header discards the size override, so the next size query is recomputed
        // from the data.
        if (headerType == c_cb.a)
        {
            this.sf = -1;
        }
        return array;
    }

    public virtual void c_a24a0127(Stream stream, long position, c_cb headerType)
    {
        if (position != 0L)
        {
            stream.Position = position;
        }
        BinaryWriter binaryWriter = new BinaryWriter(stream);
        binaryWriter.Write(this.sd);
        binaryWriter.Write(this.DataSize);
        byte[] data = this.Data;
        if (data != null)
        {
            binaryWriter.Write(data);
        }
        if (headerType == c_cb.a)
        {
            this.sf = -1;
        }
    }

    /// <summary>
    /// Total on-disk size: the cached sf, used only for c_cb.a when it is set, otherwise 4 header
    /// bytes plus the data size, for example 4 + 12 = 16.
    /// </summary>
    public virtual int c_98c7be4e(c_cb headerType)
    {
        if (headerType == c_cb.a && this.sf >= 0)
        {
            return this.sf;
        }
        return this.c_9c986f4f(headerType);
    }

    internal int c_9c986f4f(c_cb headerType)
    {
        return 4 + this.c_409b2aec(headerType);
    }

    public virtual ushort c_95744c83()
    {
        return this.sd;
    }

    public virtual ushort c_409b2aec(c_cb headerType)
    {
        return this.DataSize;
    }

    public virtual byte[] c_67d2d61f(c_cb headerType)
    {
        return this.Data;
    }

    public virtual object Clone()
    {
        return new c_cc(this.sd, this.DataSize, this.Data)
        {
            sf = this.sf
        };
    }
}
