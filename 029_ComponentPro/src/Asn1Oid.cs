using ComponentPro.Security.Cryptography;

/// <summary>
/// ASN.1 OBJECT IDENTIFIER as a node.
/// </summary>
internal sealed class Asn1Oid : IAsn1Node
{
	private ObjectIdentifier _value;

	public Asn1Oid()
	{
	}

	public Asn1Oid(ObjectIdentifier value)
	{
		if (value == null)
		{
			throw new System.ArgumentNullException("value");
		}
		_value = value;
	}

	public ObjectIdentifier Value
	{
		get { return _value; }
	}

	/// <summary>
	/// The content octets of a dotted OID string; a string not in dotted form is rejected.
	/// </summary>
	public static System.Byte[] GetContentOctets(string oid)
	{
		System.Byte[] encoded;
		try
		{
			encoded = new Org.BouncyCastle.Asn1.DerObjectIdentifier(oid).GetDerEncoded();
		}
		catch (System.FormatException e)
		{
			throw new System.Security.Cryptography.CryptographicException("Invalid object identifier: " + oid, e);
		}
		catch (System.ArgumentException e)
		{
			throw new System.Security.Cryptography.CryptographicException("Invalid object identifier: " + oid, e);
		}
		System.Byte[] content = new System.Byte[encoded.Length - 2];
		System.Array.Copy(encoded, 2, content, 0, content.Length);
		return content;
	}

	public static Asn1Oid Decode(System.Byte[] encoded)
	{
		Asn1Oid result = new Asn1Oid();
		Asn1Decoder.Decode(result, encoded);
		return result;
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.ObjectIdentifier, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		return null;
	}

	void IAsn1Node.SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
		System.Byte[] content = new System.Byte[count];
		System.Array.Copy(buffer, offset, content, 0, count);
		System.IO.MemoryStream encoded = new System.IO.MemoryStream();
		new Asn1Writer(encoded).WritePrimitive(Asn1ElementTag.ObjectIdentifier, content);
		_value = new ObjectIdentifier(Org.BouncyCastle.Asn1.DerObjectIdentifier.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(encoded.ToArray())).Id);
	}

	void IAsn1Node.EndElement()
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		writer.WritePrimitive(Asn1ElementTag.ObjectIdentifier, GetContentOctets(_value.Value));
	}
}

/// <summary>
/// An IMPLICIT context-specific tag [n] over an element of a universal type.
/// </summary>
internal sealed class Asn1ImplicitTag : IAsn1Node
{
	private readonly IAsn1Node _inner;
	private readonly int _tagNumber;
	private readonly Asn1ElementTag _type;

	public Asn1ImplicitTag(IAsn1Node inner, int tagNumber, Asn1ElementTag type)
	{
		_inner = inner;
		_tagNumber = tagNumber;
		_type = type;
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		if ((int)tag != (0x80 | _tagNumber))
		{
			throw new System.Security.Cryptography.CryptographicException(string.Format("Expected the context-specific tag [{0}].", _tagNumber));
		}
		_inner.BeginElement(_type, constructed, index);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		return _inner.GetChild(tag, constructed, index);
	}

	void IAsn1Node.SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
		_inner.SetContent(buffer, offset, count);
	}

	void IAsn1Node.EndElement()
	{
		_inner.EndElement();
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		writer.WriteImplicit(0x80 | _tagNumber, _inner);
	}
}
