using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography.Pkcs;

/// <summary>
/// TBSCertList, the signed part of a CRL (RFC 5280 5.1): version, signature algorithm, issuer,
/// thisUpdate, nextUpdate, the revoked certificates and the [0] extensions.
/// </summary>
internal sealed class c_K5H : c_A1B
{
	private ComponentPro.Security.Cryptography.DerInteger _version;
	private AlgorithmIdentifier _signature;
	private c_Y6H _issuer;
	private c_TRD _thisUpdate;
	private c_TRD _nextUpdate;
	private c_VDD _revoked = new c_VDD();
	private CertificateExtensionCollection _extensions = new CertificateExtensionCollection();

	public c_K5H()
	{
	}

	public c_K5H(X509Certificate issuerCertificate, AlgorithmIdentifier signature, System.DateTime thisUpdate, System.DateTime nextUpdate)
	{
		if (issuerCertificate == null)
		{
			throw new System.ArgumentNullException("issuerCertificate");
		}
		_version = new ComponentPro.Security.Cryptography.DerInteger(1);
		_signature = signature;
		_issuer = new c_Y6H(issuerCertificate.GetSubjectName());
		_thisUpdate = new c_TRD(thisUpdate);
		_nextUpdate = new c_TRD(nextUpdate);
	}

	/// <summary>The CRL extensions.</summary>
	public CertificateExtensionCollection c_AKG
	{
		get { return _extensions; }
	}

	/// <summary>The revoked certificates.</summary>
	public c_VDD c_Q5H
	{
		get { return _revoked; }
	}

	/// <summary>The signature algorithm named inside the signed part.</summary>
	public AlgorithmIdentifier c_G6D
	{
		get { return _signature; }
	}

	/// <summary>The issuer name.</summary>
	public DistinguishedName c_NKG
	{
		get { return _issuer.c_ZEA; }
	}

	/// <summary>thisUpdate, in UTC.</summary>
	public System.DateTime c_G5H
	{
		get { return _thisUpdate.c_DSD(); }
	}

	/// <summary>nextUpdate in UTC, or DateTime.MinValue when the list has none.</summary>
	public System.DateTime c_J5H
	{
		get { return _nextUpdate == null ? System.DateTime.MinValue : _nextUpdate.c_DSD(); }
	}

	void c_A1B.c_XRA(c_B1B tag, bool constructed, int index)
	{
		c_LYB.c_Z8B(c_B1B.c_Y8B, tag, constructed);
	}

	c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		// The optional members are told apart by their tags.
		if (index == 65536)
		{
			return new ExplicitExtensions(_extensions);
		}
		switch (tag)
		{
			case c_B1B.Integer:
				_version = new ComponentPro.Security.Cryptography.DerInteger();
				return _version;
			case c_B1B.UtcTime:
			case c_B1B.c_U8C:
				if (_thisUpdate == null)
				{
					_thisUpdate = new c_TRD();
					return _thisUpdate;
				}
				_nextUpdate = new c_TRD();
				return _nextUpdate;
			case c_B1B.c_Y8B:
				if (_signature == null)
				{
					_signature = new AlgorithmIdentifier();
					return _signature;
				}
				if (_issuer == null)
				{
					_issuer = new c_Y6H();
					return _issuer;
				}
				return _revoked;
			default:
				return null;
		}
	}

	void c_A1B.c_D1B(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
	}

	void c_A1B.c_KLB()
	{
		if (_signature == null || _issuer == null || _thisUpdate == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Invalid TBSCertList.");
		}
		// Only v2 (1) is written in the version field; v1 lists leave it out.
		if (_version != null && _version.c_LKC() != 1)
		{
			throw new System.Security.Cryptography.CryptographicException("Unsupported CRL version.");
		}
	}

	void c_A1B.c_H1B(c_E1B writer)
	{
		writer.c_B9B(new c_A1B[]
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
	private sealed class ExplicitExtensions : c_A1B
	{
		private readonly CertificateExtensionCollection _extensions;

		public ExplicitExtensions(CertificateExtensionCollection extensions)
		{
			_extensions = extensions;
		}

		public void c_XRA(c_B1B tag, bool constructed, int index)
		{
			if (tag != c_B1B.ContextSpecific || !constructed)
			{
				throw new System.Security.Cryptography.CryptographicException("Invalid CRL extensions.");
			}
		}

		public c_A1B c_C1B(c_B1B tag, bool constructed, int index)
		{
			return index == 0 ? _extensions : null;
		}

		public void c_D1B(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
		{
		}

		public void c_KLB()
		{
		}

		public void c_H1B(c_E1B writer)
		{
			writer.c_K0C(c_B1B.ContextSpecific, new c_A1B[] { _extensions });
		}
	}
}
