/*
 * Represents one attribute: a type OID plus a SET of values stored as raw encoded elements. Each
 * value given to a constructor must be a complete encoding, since each is decoded into its own raw
 * element. Decoding from a stream fills the type at index 0 and hands the values collection itself
 * to the decoder at index 1.
 */
using ComponentPro.Security.Cryptography;

internal class CryptographicAttribute : IAsn1Node
{
    private Asn1Oid attributeType;

    private readonly AttributeValueCollection values = new AttributeValueCollection();

    internal CryptographicAttribute()
    {
    }

    /// <summary>
    /// Accepts any collection whose items are all byte arrays; ToByteArrays checks them before
    /// copying.
    /// </summary>
    public CryptographicAttribute(ComponentPro.Security.Cryptography.ObjectIdentifier oid, System.Collections.ICollection values) : this(oid, CryptographicAttribute.ToByteArrays(values))
    {
    }

    public CryptographicAttribute(ComponentPro.Security.Cryptography.ObjectIdentifier oid, params byte[][] values)
    {
        if (oid == null)
        {
            throw new System.ArgumentNullException("oid");
        }
        if (values == null)
        {
            throw new System.ArgumentNullException("values");
        }
        this.attributeType = new Asn1Oid(oid);
        // Each value is parsed as one whole encoded element rather than stored as loose bytes.
        for (int i = 0; i < values.Length; i++)
        {
            Asn1RawElement item = new Asn1RawElement();
            Asn1Decoder.Decode(item, values[i]);
            this.values.AddItem(item);
        }
    }

    /// <summary>
    /// The copy shares the type object but gets new raw elements built from each value's encoded
    /// bytes.
    /// </summary>
    internal CryptographicAttribute Clone()
    {
        CryptographicAttribute copy = new CryptographicAttribute();
        copy.attributeType = this.attributeType;
        for (int i = 0; i < this.values.Count; i++)
        {
            byte[] value = this.values[i];
            copy.values.AddItem(new Asn1RawElement(value));
        }
        return copy;
    }

    void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
    {
        Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
    }

    IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
    {
        switch (index)
        {
            case 0:
                this.attributeType = new Asn1Oid();
                return this.attributeType;
            // The values are not replaced but filled in place, one raw element per child, through
            // AttributeValueCollection.GetChild.
            case 1:
                return this.values;
            default:
                return null;
        }
    }

    void IAsn1Node.EndElement()
    {
        if (this.attributeType == null)
        {
            throw new System.Security.Cryptography.CryptographicException("Cryptographic attribute does not contain a type.");
        }
    }

    void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
    {
    }

    void IAsn1Node.WriteTo(Asn1Writer writer)
    {
        writer.WriteSequence(new IAsn1Node[]
        {
            this.attributeType,
            this.values
        });
    }

    /// <summary>
    /// Checks every item first and copies only afterwards, so a wrong item throws before the array
    /// is filled.
    /// </summary>
    private static byte[][] ToByteArrays(System.Collections.ICollection values)
    {
        byte[][] array = new byte[values.Count][];
        foreach (object obj in values)
        {
            if (!(obj is byte[]))
            {
                throw new System.ArgumentException("The collection contains a value that is not an array of bytes.", "values");
            }
        }
        values.CopyTo(array, 0);
        return array;
    }

    /// <summary>
    /// Returns a new empty array, not null, when there are no values.
    /// </summary>
    internal byte[] FirstValue
    {
        get
        {
            if (this.values.Count == 0)
            {
                return new byte[0];
            }
            return this.values[0];
        }
    }

    public ComponentPro.Security.Cryptography.ObjectIdentifier Oid
    {
        get
        {
            if (this.attributeType == null)
            {
                return null;
            }
            return this.attributeType.Value;
        }
    }

    public AttributeValueCollection Values
    {
        get
        {
            return this.values;
        }
    }
}
