/// <summary>
/// Pairs a content type OID with content bytes. The type is fixed at construction, while the bytes
/// can be replaced through SetContent.
/// </summary>
internal class PkcsContent
{
    private byte[] content;

    private readonly ComponentPro.Security.Cryptography.ObjectIdentifier contentType;

    /// <summary>
    /// Without an explicit type, the content gets the PKCS #7 data content type OID.
    /// </summary>
    public PkcsContent(byte[] content) : this(new ComponentPro.Security.Cryptography.ObjectIdentifier("1.2.840.113549.1.7.1"), content)
    {
    }

    public PkcsContent(ComponentPro.Security.Cryptography.ObjectIdentifier contentType, byte[] content)
    {
        if (contentType == null)
        {
            throw new System.ArgumentNullException("contentType");
        }
        if (content == null)
        {
            throw new System.ArgumentNullException("content");
        }
        this.contentType = contentType;
        this.content = content;
    }

    /// <summary>
    /// Replaces the bytes while keeping the content type. The array is stored as given, as in the
    /// constructor.
    /// </summary>
    internal void SetContent(byte[] data)
    {
        this.content = data;
    }

    public byte[] Content
    {
        get
        {
            return this.content;
        }
    }

    public ComponentPro.Security.Cryptography.ObjectIdentifier ContentType
    {
        get
        {
            return this.contentType;
        }
    }
}
