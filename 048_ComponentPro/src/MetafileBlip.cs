/*
 * Reads a metafile blip body into a System.Drawing Metafile and writes a metafile back out wrapped
 * in blip store headers. c_TYB parses a 16-byte id, seven 32-bit size and bounds values, a
 * compressed size and two flag bytes, then reads the payload. When the compression byte is 0 it
 * inflates the payload with ZlibInflater; otherwise it hands the bytes straight to Metafile. c_FOB
 * takes its bounds from the c_ZYA metafile, so that property must be set before calling it. It
 * emits the headers through c_PB7, then the body with the given data bytes written as they are.
 * c_ZNB clears the arrays and disposes the metafile.
 */
using ComponentPro.Word;
internal class MetafileBlip : BlipData
{
    // Properties
    internal System.Drawing.Imaging.Metafile c_ZYA
    {
        get
        {
            return this.metafile;
        }
        set
        {
            this.metafile = value;
            return;
        }
    }
    
    
    // Methods
    public MetafileBlip()
    {
        this.uid = new byte[16];
        this.secondaryUid = new byte[16];
        return;
    }
    
    public override System.Drawing.Image c_TYB(System.IO.Stream stream, int length, bool flag)
    {
        // Fills the array allocated by the constructor. After c_ZNB sets uid to null, this line
        // throws, so a released instance cannot read again.
        for (int index = 0; index < 16; index++)
        {
            this.uid[index] = (byte)stream.ReadByte();
        }
        
        this.uncompressedSize = BinaryRecord.c_SKE(stream);
        this.boundsLeft = BinaryRecord.c_SKE(stream);
        this.boundsTop = BinaryRecord.c_SKE(stream);
        this.boundsRight = BinaryRecord.c_SKE(stream);
        this.boundsBottom = BinaryRecord.c_SKE(stream);
        this.widthEmu = BinaryRecord.c_SKE(stream);
        this.heightEmu = BinaryRecord.c_SKE(stream);
        this.compressedSize = BinaryRecord.ReadUInt32(stream);
        this.compression = (byte)stream.ReadByte();
        this.filter = (byte)stream.ReadByte();
        // On a seekable stream the buffer is capped at the bytes that remain. For example, a
        // compressedSize of 5000 with 1200 bytes left gives a 1200-byte buffer. A non-seekable
        // stream takes compressedSize as it stands.
        long available = stream.CanSeek ? System.Math.Max(0L, stream.Length - stream.Position) : (long)this.compressedSize;
        this.compressedData = new byte[(int)System.Math.Min((long)this.compressedSize, available)];
        int done = 0, n;
        // Stream.Read may return fewer bytes than requested, so the loop repeats until the buffer
        // is full or a read returns 0. If the stream ends early, the rest of the buffer stays
        // zero.
        while (done < this.compressedData.Length && (n = stream.Read(this.compressedData, done, this.compressedData.Length - done)) > 0)
        {
            done += n;
        }
        System.IO.MemoryStream dataStream = new System.IO.MemoryStream(this.compressedData);
        if (((int)this.compression) == 0)
        {
            ZlibInflater inflater = new ZlibInflater(dataStream);
            System.IO.MemoryStream output = new System.IO.MemoryStream();
            byte[] chunk = new byte[4096];
            // The inflater output stops at uncompressedSize. For example, a size of 10000 is
            // filled in reads of 4096, 4096 and 1808 bytes. A negative size gives a limit of 0, so
            // nothing is inflated.
            long limit = System.Math.Max(0, this.uncompressedSize);
            while (output.Length < limit)
            {
                int read = inflater.c_TYB(chunk, 0, (int)System.Math.Min((long)chunk.Length, limit - output.Length));
                if (read <= 0)
                {
                    break;
                }
                
                output.Write(chunk, 0, read);
            }
            
            // The output stream is rewound so that Metafile reads it from the start.
            output.Position = (long)0;
            return new System.Drawing.Imaging.Metafile(output);
        }
        
        return new System.Drawing.Imaging.Metafile(dataStream);
    }
    
    internal override void c_FOB(System.IO.Stream stream, System.IO.MemoryStream data, BlipType blipType, byte[] uidBytes)
    {
        System.Drawing.Rectangle bounds;
        this.sourceData = data.ToArray();
        // The same array is counted as both the uncompressed size and, through savedData.Length,
        // the compressed size.
        this.uncompressedSize = this.sourceData.Length;
        this.savedData = this.sourceData;
        bounds = this.metafile.GetMetafileHeader().Bounds;
        this.boundsLeft = bounds.Left;
        this.boundsTop = bounds.Top;
        this.boundsRight = bounds.Right;
        this.boundsBottom = bounds.Bottom;
        // Each bounds dimension is multiplied by 12700. For example, a width of 100 becomes
        // 1,270,000.
        this.widthEmu = bounds.Width * 12700;
        this.heightEmu = bounds.Height * 12700;
        this.compressionKind = BlipCompression.B;
        this.filter = 254;
        // The store headers must come before the body. The uidBytes array must hold at least 16
        // bytes, because c_PB7 copies its first 16 into the entry.
        this.c_PB7(stream, this.uncompressedSize, uidBytes);
        stream.Write(uidBytes, 0, uidBytes.Length);
        BinaryRecord.c_KRC(stream, this.uncompressedSize);
        BinaryRecord.c_KRC(stream, this.boundsLeft);
        BinaryRecord.c_KRC(stream, this.boundsTop);
        BinaryRecord.c_KRC(stream, this.boundsRight);
        BinaryRecord.c_KRC(stream, this.boundsBottom);
        BinaryRecord.c_KRC(stream, this.widthEmu);
        BinaryRecord.c_KRC(stream, this.heightEmu);
        BinaryRecord.c_KRC(stream, this.savedData.Length);
        stream.WriteByte((byte)((int)this.compressionKind));
        stream.WriteByte(this.filter);
        stream.Write(this.savedData, 0, this.savedData.Length);
        return;
    }
    
    private void c_PB7(System.IO.Stream stream, long size, byte[] uidBytes)
    {
        BlipRecordHeader recordHeader;
        BlipStoreEntry blipEntry;
        recordHeader = new BlipRecordHeader();
        recordHeader.RecordType = OfficeArtRecordType.H;
        recordHeader.Instance = 2;
        recordHeader.Version = 2;
        // The body c_FOB writes after these headers is 50 bytes plus the data: 16 id, 28 for seven
        // ints, 4 size and 2 flag bytes. The inner record length is therefore size + 50. The entry
        // size is size + 58, which adds that record's 8-byte header. The outer length is size +
        // 94, which adds the 36-byte store entry.
        recordHeader.c_QYB = (uint)(size + ((long)94));
        recordHeader.c_FOB(stream);
        blipEntry = new BlipStoreEntry();
        blipEntry.c_UB7 = BlipType.C;
        blipEntry.c_VB7 = BlipType.E;
        for (int index = 0; index < 16; index++)
        {
            // Copies the first 16 bytes of uidBytes into the entry's 16-byte identifier array.
            blipEntry.c_WB7[index] = uidBytes[index];
        }
        
        blipEntry.c_K3C = BlipUsage.A;
        blipEntry.c_OZ = 0;
        blipEntry.c_RYL = (uint)(size + ((long)58));
        blipEntry.c_XB7 = 68;
        blipEntry.c_YB7 = 1;
        blipEntry.c_VZ = 255;
        blipEntry.c_ZB7 = 0;
        blipEntry.c_AC7 = 0;
        blipEntry.c_FOB(stream);
        recordHeader = new BlipRecordHeader();
        recordHeader.c_QYB = (uint)(size + ((long)50));
        recordHeader.RecordType = OfficeArtRecordType.AA;
        recordHeader.Instance = 980;
        recordHeader.Version = 0;
        recordHeader.c_FOB(stream);
        return;
    }
    
    internal override void c_ZNB()
    {
        base.c_ZNB();
        // Nulls the arrays and disposes the metafile once. The null check makes a second call skip
        // Dispose.
        this.uid = null;
        this.secondaryUid = null;
        this.savedData = null;
        this.sourceData = null;
        if (this.metafile != null)
        {
            this.metafile.Dispose();
            this.metafile = null;
        }
        
        return;
    }
    
    
    // Fields
    private byte[] uid;
    private byte[] secondaryUid;
    private uint compressedSize;
    private byte compression;
    private byte[] compressedData;
    private int uncompressedSize;
    private int boundsLeft;
    private int boundsTop;
    private int boundsRight;
    private int boundsBottom;
    private int widthEmu;
    private int heightEmu;
    private BlipCompression compressionKind;
    private byte filter;
    private byte[] savedData;
    private byte[] sourceData;
    private System.Drawing.Imaging.Metafile metafile;
}
