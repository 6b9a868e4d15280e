/// <summary>
/// An ASN.1 Time: UTCTime for the years 1950 to 2049, GeneralizedTime otherwise (RFC 5280); both
/// are read.
/// </summary>
internal sealed class Asn1Time : IAsn1Node
{
	private System.DateTime _value;

	public Asn1Time()
	{
	}

	public Asn1Time(System.DateTime value)
	{
		_value = value.ToUniversalTime();
	}

	/// <summary>
	/// The time, in UTC.
	/// </summary>
	public System.DateTime ToDateTime()
	{
		return _value;
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		if (constructed || (tag != Asn1ElementTag.UtcTime && tag != Asn1ElementTag.GeneralizedTime))
		{
			throw new System.Security.Cryptography.CryptographicException("Expected an ASN.1 time.");
		}
		_tag = tag;
	}

	private Asn1ElementTag _tag;

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		return null;
	}

	void IAsn1Node.SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
		System.Byte[] content = new System.Byte[count];
		System.Array.Copy(buffer, offset, content, 0, count);
		System.IO.MemoryStream encoded = new System.IO.MemoryStream();
		new Asn1Writer(encoded).WritePrimitive(_tag, content);
		Org.BouncyCastle.Asn1.Asn1Object time = Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(encoded.ToArray());
		_value = _tag == Asn1ElementTag.UtcTime
			? ((Org.BouncyCastle.Asn1.Asn1UtcTime)time).ToDateTime(2049)
			: ((Org.BouncyCastle.Asn1.Asn1GeneralizedTime)time).ToDateTime();
		_value = System.DateTime.SpecifyKind(_value.ToUniversalTime(), System.DateTimeKind.Utc);
	}

	void IAsn1Node.EndElement()
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		System.DateTime time = new System.DateTime(_value.Year, _value.Month, _value.Day, _value.Hour, _value.Minute, _value.Second, System.DateTimeKind.Utc);
		if (time.Year >= 1950 && time.Year < 2050)
		{
			writer.WriteEncoded(new Org.BouncyCastle.Asn1.DerUtcTime(time, 2049).GetDerEncoded());
		}
		else
		{
			writer.WriteEncoded(new Org.BouncyCastle.Asn1.DerGeneralizedTime(time).GetDerEncoded());
		}
	}
}

/// <summary>
/// ASN.1 ENUMERATED given by its content octets.
/// </summary>
internal sealed class Asn1Enumerated : IAsn1Node
{
	private System.Byte[] _value;

	public Asn1Enumerated(System.Byte[] value)
	{
		_value = value;
	}

	/// <summary>
	/// The DER encoding of the element.
	/// </summary>
	public System.Byte[] ToDer()
	{
		return Asn1Writer.Encode(this);
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Enumerated, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		return null;
	}

	void IAsn1Node.SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
		_value = new System.Byte[count];
		System.Array.Copy(buffer, offset, _value, 0, count);
	}

	void IAsn1Node.EndElement()
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		writer.WritePrimitive(Asn1ElementTag.Enumerated, _value);
	}
}

/// <summary>
/// The key algorithms a key pair can be made for.
/// </summary>
internal enum KeyAlgorithmKind
{
	/// <summary>DSA.</summary>
	Dsa,
	/// <summary>RSA.</summary>
	Rsa,
}
