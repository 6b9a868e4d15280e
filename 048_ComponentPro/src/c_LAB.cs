/*
 * Parses a picture entry from a memory stream at a given offset. It reads a PictureDescriptor,
 * builds a shape container from the bytes that follow, takes a name from shape property 897, and
 * keeps the blip's image bytes, using the metafile record's saved data for EMF or WMF images. If
 * any step throws before a shape container exists, it falls back to copying the raw bytes after
 * the descriptor into rawData. Apart from the goal size and c_UZW, everything is read-only once
 * construction ends.
 */
using ComponentPro.Word;
[System.CLSCompliant(false)]
internal class c_LAB : c_OBB
{
    // Fields
    private string caption = string.Empty;
    private PictureDescriptor header = new PictureDescriptor();
    /// <summary>
    /// The stream passed in, held by reference. Construction moves its Position.
    /// </summary>
    private readonly System.IO.MemoryStream buffer;
    private int offset;
    private System.Drawing.Image image;
    private ShapeContainerRecord shape;
    private byte[] data;
    private bool isMetafile;
    private bool compressionFlag;
    private string name;
    private byte[] rawData;
    /// <summary>
    /// Stream position just after the descriptor. The fallback copies raw bytes starting here.
    /// </summary>
    private int dataOffset;
    
    // Properties
    internal string c_GU7
    {
        get
        {
            return this.caption;
        }
    }
    
    public short c_VQH
    {
        get
        {
            return this.header.GoalWidth;
        }
        set
        {
            this.header.GoalWidth = value;
            return;
        }
    }
    
    public short c_PYL
    {
        get
        {
            return this.header.GoalHeight;
        }
        set
        {
            this.header.GoalHeight = value;
            return;
        }
    }
    
    public System.Drawing.Image c_XYA
    {
        get
        {
            return this.image;
        }
    }
    
    public int c_UEX
    {
        get
        {
            return this.header.ScaleX;
        }
    }
    
    public int c_REX
    {
        get
        {
            return this.header.ScaleY;
        }
    }
    
    internal ShapeContainerRecord c_JEX
    {
        get
        {
            return this.shape;
        }
    }
    
    internal PictureDescriptor c_R0W
    {
        get
        {
            return this.header;
        }
    }
    
    internal byte[] c_T0W
    {
        get
        {
            return this.data;
        }
    }
    
    internal bool c_MDX
    {
        get
        {
            return this.isMetafile;
        }
    }
    
    internal bool c_KDX
    {
        get
        {
            return this.compressionFlag;
        }
    }
    
    internal string c_UZW
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
            return;
        }
    }
    
    internal byte[] c_KEX
    {
        get
        {
            return this.rawData;
        }
    }
    
    
    // Methods
    internal c_LAB(System.IO.MemoryStream source, int position)
    {
        try
        {
            // An offset past the end returns at once and leaves every field at its default,
            // including a null shape and image data.
            if (position > source.Length)
            {
                return;
            }
            
            this.buffer = source;
            this.offset = position;
            this.buffer.Position = (long)position;
            System.IO.BinaryReader reader = new System.IO.BinaryReader(source);
            this.header.c_TYB(reader);
            // Recorded before the shape is parsed, so the fallback still knows where the shape
            // data starts if parsing fails.
            this.dataOffset = (int)this.buffer.Position;
            // The shape data length is the total minus the header. For example, TotalLength 500
            // with HeaderLength 68 gives 432 bytes.
            this.shape = ShapeContainerRecord.c_VR7(this.header.TotalLength - this.header.HeaderLength, this.buffer);
            // Needs this.shape, so it must run after the line above.
            this.c_GH3();
            BlipRecord blip = ShapeContainerRecord.c_XR7(this.shape);
            // Only EMF and WMF blips take the metafile path. Every other format uses the blip's
            // c_T0W bytes.
            this.isMetafile = blip.ImageKind.Equals(System.Drawing.Imaging.ImageFormat.Emf) || blip.ImageKind.Equals(System.Drawing.Imaging.ImageFormat.Wmf);
            if (this.isMetafile)
            {
                MetafileBlipRecord metafileBlip = blip as MetafileBlipRecord;
                // c_KDX is true exactly when the metafile's Compression value is 0.
                this.compressionFlag = ((int)metafileBlip.Compression) == 0;
                this.data = metafileBlip.SavedData;
            }
            else
            {
                this.data = blip.c_T0W;
            }
        }
        catch
        {
            // Raw bytes are kept only if the shape container was never built. If a later step
            // throws, rawData stays null and data may be unset.
            if (this.shape == null)
            {
                int size = this.header.TotalLength - this.header.HeaderLength;
                if (size > 0)
                {
                    // Reads the whole buffer from the start and leaves Position at its end.
                    this.buffer.Position = (long)0;
                    byte[] allBytes = new byte[this.buffer.Length];
                    this.buffer.Read(allBytes, 0, allBytes.Length);
                    // Clamps to the bytes that exist after dataOffset. For example, size 432 with
                    // a 300-byte buffer and dataOffset 100 copies 200 bytes.
                    size = System.Math.Min(size, System.Math.Max(0, allBytes.Length - this.dataOffset));
                    this.rawData = new byte[size];
                    for (int index = 0; index < size; index++)
                    {
                        this.rawData[index] = allBytes[this.dataOffset + index];
                    }
                }
            }
        }
    }
    
    private void c_GH3()
    {
        // A null result leaves the name as it was.
        byte[] nameBytes = this.shape.c_WN7(897);
        if (nameBytes != null)
        {
            string text = System.Text.Encoding.Unicode.GetString(nameBytes);
            // The bytes are decoded as UTF-16 and every NUL character is removed, including any
            // terminator.
            this.name = text.Replace("\0", string.Empty);
        }
        
        return;
    }
}
