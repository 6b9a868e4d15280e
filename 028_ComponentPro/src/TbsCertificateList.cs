using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography.Pkcs;

/// <summary>
/// TBSCertList, the signed part of a CRL (RFC 5280 5.1): version, signature algorithm, issuer,
/// thisUpdate, nextUpdate, the revoked certificates and the [0] extensions.
/// </summary>
internal sealed class TbsCertificateList : IAsn1Node
{
	private ComponentPro.Security.Cryptography.DerInteger _version;
	private AlgorithmIdentifier _signature;
	private Asn1DistinguishedName _issuer;
	private Asn1Time _thisUpdate;
	private Asn1Time _nextUpdate;
	private RevokedCertificateCollection _revoked = new RevokedCertificateCollection();
	private CertificateExtensionCollection _extensions = new CertificateExtensionCollection();

	public TbsCertificateList()
	{
	}

	public TbsCertificateList(X509Certificate issuerCertificate, AlgorithmIdentifier signature, System.DateTime thisUpdate, System.DateTime nextUpdate)
	{
		if (issuerCertificate == null)
		{
			throw new System.ArgumentNullException("issuerCertificate");
		}
		_version = new ComponentPro.Security.Cryptography.DerInteger(1);
		_signature = signature;
		_issuer = new Asn1DistinguishedName(issuerCertificate.GetSubjectName());
		_thisUpdate = new Asn1Time(thisUpdate);
		_nextUpdate = new Asn1Time(nextUpdate);
	}

	/// <summary>The CRL extensions.</summary>
	public CertificateExtensionCollection Extensions
	{
		get { return _extensions; }
	}

	/// <summary>The revoked certificates.</summary>
	public RevokedCertificateCollection RevokedCertificates
	{
		get { return _revoked; }
	}

	/// <summary>The signature algorithm named inside the signed part.</summary>
	public AlgorithmIdentifier SignatureAlgorithm
	{
		get { return _signature; }
	}

	/// <summary>The issuer name.</summary>
	public DistinguishedName Issuer
	{
		get { return _issuer.Value; }
	}

	/// <summary>thisUpdate, in UTC.</summary>
	public System.DateTime ThisUpdate
	{
		get { return _thisUpdate.ToDateTime(); }
	}

	/// <summary>nextUpdate in UTC, or DateTime.MinValue when the list has none.</summary>
	public System.DateTime NextUpdate
	{
		get { return _nextUpdate == null ? System.DateTime.MinValue : _nextUpdate.ToDateTime(); }
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		// The optional members are told apart by their tags.
		if (index == 65536)
		{
			return new ExplicitExtensions(_extensions);
		}
		switch (tag)
		{
			case Asn1ElementTag.Integer:
				_version = new ComponentPro.Security.Cryptography.DerInteger();
				return _version;
			case Asn1ElementTag.UtcTime:
			case Asn1ElementTag.GeneralizedTime:
				if (_thisUpdate == null)
				{
					_thisUpdate = new Asn1Time();
					return _thisUpdate;
				}
				_nextUpdate = new Asn1Time();
				return _nextUpdate;
			case Asn1ElementTag.Sequence:
				if (_signature == null)
				{
					_signature = new AlgorithmIdentifier();
					return _signature;
				}
				if (_issuer == null)
				{
					_issuer = new Asn1DistinguishedName();
					return _issuer;
				}
				return _revoked;
			default:
				return null;
		}
	}

	void IAsn1Node.SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
	}

	void IAsn1Node.EndElement()
	{
		if (_signature == null || _issuer == null || _thisUpdate == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Invalid TBSCertList.");
		}
		// Only v2 (1) is written in the version field; v1 lists leave it out.
		if (_version != null && _version.ToInt32() != 1)
		{
			throw new System.Security.Cryptography.CryptographicException("Unsupported CRL version.");
		}
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		writer.WriteSequence(new IAsn1Node[]
		{
			_version,
			_signature,
			_issuer,
			_thisUpdate,
			_nextUpdate,
			_revoked.Count > 0 ? _revoked : null,
			_extensions.Count > 0 ? new ExplicitExtensions(_extensions) : null
		});
	}

	/// <summary>
	/// [0] EXPLICIT around the extensions.
	/// </summary>
	private sealed class ExplicitExtensions : IAsn1Node
	{
		private readonly CertificateExtensionCollection _extensions;

		public ExplicitExtensions(CertificateExtensionCollection extensions)
		{
			_extensions = extensions;
		}

		public void BeginElement(Asn1ElementTag tag, bool constructed, int index)
		{
			if (tag != Asn1ElementTag.ContextSpecific || !constructed)
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid CRL extensions.");
			}
		}

		public IAsn1Node GetChild(Asn1ElementTag tag, bool constructed, int index)
		{
			return index == 0 ? _extensions : null;
		}

		public void SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
		{
		}

		public void EndElement()
		{
		}

		public void WriteTo(Asn1Writer writer)
		{
			writer.WriteConstructed(Asn1ElementTag.ContextSpecific, new IAsn1Node[] { _extensions });
		}
	}
}
