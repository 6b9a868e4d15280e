/// <summary>
/// Holds a picture either as a c_XYA object or as raw bytes, depending on which constructor is
/// used, along with two settable flags. Its c_OS7 override gives c_PS7 a new PictureAnchorLayout,
/// which c_QDX reads back through c_NDX.
/// </summary>
[System.CLSCompliant(false)]
internal class c_V9A : c_W9A
{
    // Properties
    internal c_XYA c_XYA
    {
        get
        {
            return this.image;
        }
    }
    
    internal PictureAnchorLayout c_QDX
    {
        get
        {
            // The `as` cast gives null if c_NDX holds some other layout type.
            return (PictureAnchorLayout)(this.c_NDX as PictureAnchorLayout);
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
        set
        {
            this.isMetafile = value;
            return;
        }
    }
    
    internal bool c_KDX
    {
        get
        {
            return this.compressionFlag;
        }
        set
        {
            this.compressionFlag = value;
            return;
        }
    }
    
    
    // Methods
    internal c_V9A(c_XYA image)
    {
        this.image = image;
        return;
    }
    
    internal c_V9A(byte[] data)
    {
        // Stores the array reference itself, so later changes by the caller show through c_T0W.
        this.data = data;
        return;
    }
    
    internal c_V9A()
    {
        return;
    }
    
    protected internal override void c_OS7()
    {
        this.c_PS7 = new PictureAnchorLayout();
        return;
    }
    
    
    // Fields
    private c_XYA image;
    private byte[] data;
    private bool isMetafile;
    private bool compressionFlag;
}
