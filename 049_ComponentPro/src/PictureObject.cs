/// <summary>
/// Represents a picture shape created from an ImageInfo, from raw bytes, or empty. Each constructor
/// sets at most one source and leaves the other null. The linked and modified flags are plain
/// settable state.
/// </summary>
[System.CLSCompliant(false)]
internal class PictureObject : ShapeObject
{
    private ImageInfo _image;
    private byte[] _data;
    private bool _isLinked;
    private bool _isModified;
    
    internal ImageInfo ImageInfo
    {
        get
        {
            return _image;
        }
    }

    internal PictureFormat PictureFormat
    {
        get
        {
            // Returns null if Format is not a PictureFormat.
            return Format as PictureFormat;
        }
    }

    internal byte[] Data
    {
        get
        {
            return _data;
        }
    }

    internal bool IsLinked
    {
        get
        {
            return _isLinked;
        }
        set
        {
            _isLinked = value;
        }
    }

    internal bool IsModified
    {
        get
        {
            return _isModified;
        }
        set
        {
            _isModified = value;
        }
    }

    internal PictureObject(ImageInfo image)
    {
        _image = image;
    }

    internal PictureObject(byte[] data)
    {
        _data = data;
    }

    internal PictureObject()
    {
    }

    /// <summary>
    /// Called by the ShapeObject constructor before these constructors' bodies run, so
    /// PictureFormat is available from the start.
    /// </summary>
    protected internal override void CreateFormat()
    {
        _format = new PictureFormat();
    }
}
