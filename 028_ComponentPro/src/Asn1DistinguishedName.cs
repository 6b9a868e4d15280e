/// <summary>
/// A Name (distinguished name) element, kept in its DER encoding.
/// </summary>
internal sealed class Asn1DistinguishedName : IAsn1RawNode
{
	private System.IO.MemoryStream _stream;
	private DistinguishedName _value;

	public Asn1DistinguishedName()
	{
	}

	public Asn1DistinguishedName(DistinguishedName value)
	{
		_value = value;
	}

	public DistinguishedName Value
	{
		get { return _value; }
	}

	public void BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
		_stream = new System.IO.MemoryStream();
	}

	public IAsn1Node GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		return null;
	}

	public void SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
		_stream.Write(buffer, offset, count);
	}

	public void EndElement()
	{
		_value = new DistinguishedName(_stream.ToArray());
		_stream = null;
	}

	public void WriteTo(Asn1Writer writer)
	{
		writer.WriteEncoded(_value.GetEncoded());
	}
}

/// <summary>
/// SubjectPublicKeyInfo of an RSA or DSA key, kept in its DER encoding.
/// </summary>
internal sealed class Asn1SubjectPublicKeyInfo : IAsn1RawNode
{
	private System.IO.MemoryStream _stream;
	private System.Byte[] _encoded;
	private Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo _info;

	public Asn1SubjectPublicKeyInfo()
	{
	}

	public Asn1SubjectPublicKeyInfo(System.Byte[] encoded)
	{
		_encoded = encoded;
		Complete();
	}

	public void BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
		_stream = new System.IO.MemoryStream();
	}

	public IAsn1Node GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		return null;
	}

	public void SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
		_stream.Write(buffer, offset, count);
	}

	public void EndElement()
	{
		_encoded = _stream.ToArray();
		_stream = null;
	}

	public void WriteTo(Asn1Writer writer)
	{
		writer.WriteEncoded(_encoded);
	}

	/// <summary>
	/// Checks the key once the element is read: it must be an RSA or DSA public key.
	/// </summary>
	public void Complete()
	{
		try
		{
			_info = Org.BouncyCastle.Asn1.X509.SubjectPublicKeyInfo.GetInstance(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(_encoded));
			Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(_info);
		}
		catch (System.Exception e)
		{
			throw new System.Security.Cryptography.CryptographicException("Invalid public key info.", e);
		}
		if (GetKeyAlgorithm() == ComponentPro.Security.Certificates.KeyAlgorithm.Unsupported)
		{
			throw new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm.");
		}
	}

	/// <summary>
	/// The algorithm of the key.
	/// </summary>
	public ComponentPro.Security.Certificates.KeyAlgorithm GetKeyAlgorithm()
	{
		switch (_info.Algorithm.Algorithm.Id)
		{
			case "1.2.840.113549.1.1.1":
				return ComponentPro.Security.Certificates.KeyAlgorithm.RSA;
			case "1.2.840.10040.4.1":
				return ComponentPro.Security.Certificates.KeyAlgorithm.DSA;
			default:
				return ComponentPro.Security.Certificates.KeyAlgorithm.Unsupported;
		}
	}

	internal Org.BouncyCastle.Crypto.AsymmetricKeyParameter GetKey()
	{
		return Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(_info);
	}
}
