using ComponentPro.Security.Cryptography;

/// <summary>
/// ASN.1 OBJECT IDENTIFIER as a node.
/// </summary>
internal sealed class c_V6G : c_A1B
{
	private ObjectIdentifier _value;

	public c_V6G()
	{
	}

	public c_V6G(ObjectIdentifier value)
	{
		if (value == null)
		{
			throw new System.ArgumentNullException("value");
		}
		_value = value;
	}

	public ObjectIdentifier c_N7G
	{
		get { return _value; }
	}

	/// <summary>
	/// The content octets of a dotted OID string; a string not in dotted form is rejected.
	/// </summary>
	public static System.Byte[] c_NNA(string oid)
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

	public static c_V6G Decode(System.Byte[] encoded)
	{
		c_V6G result = new c_V6G();
		c_LYB.c_NYB(result, encoded);
		return result;
	}

	void c_A1B.c_XRA(c_B1B tag, bool constructed, int index)
	{
		c_LYB.c_Z8B(c_B1B.ObjectIdentifier, tag, constructed);
	}

	c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		return null;
	}

	void c_A1B.c_D1B(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
		System.Byte[] content = new System.Byte[count];
		System.Array.Copy(buffer, offset, content, 0, count);
		System.IO.MemoryStream encoded = new System.IO.MemoryStream();
		new c_E1B(encoded).WritePrimitive(c_B1B.ObjectIdentifier, content);
		_value = new ObjectIdentifier(Org.BouncyCastle.Asn1.DerObjectIdentifier.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(encoded.ToArray())).Id);
	}

	void c_A1B.c_KLB()
	{
	}

	void c_A1B.c_H1B(c_E1B writer)
	{
		writer.WritePrimitive(c_B1B.ObjectIdentifier, c_NNA(_value.Value));
	}
}

/// <summary>
/// An IMPLICIT context-specific tag [n] over an element of a universal type.
/// </summary>
internal sealed class c_DAD : c_A1B
{
	private readonly c_A1B _inner;
	private readonly int _tagNumber;
	private readonly c_B1B _type;

	public c_DAD(c_A1B inner, int tagNumber, c_B1B type)
	{
		_inner = inner;
		_tagNumber = tagNumber;
		_type = type;
	}

	void c_A1B.c_XRA(c_B1B tag, bool constructed, int index)
	{
		if ((int)tag != (0x80 | _tagNumber))
		{
			throw new System.Security.Cryptography.CryptographicException(string.Format("Expected the context-specific tag [{0}].", _tagNumber));
		}
		_inner.c_XRA(_type, constructed, index);
	}

	c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		return _inner.c_C1B(tag, constructed, index);
	}

	void c_A1B.c_D1B(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
		_inner.c_D1B(buffer, offset, count);
	}

	void c_A1B.c_KLB()
	{
		_inner.c_KLB();
	}

	void c_A1B.c_H1B(c_E1B writer)
	{
		writer.WriteImplicit(0x80 | _tagNumber, _inner);
	}
}
