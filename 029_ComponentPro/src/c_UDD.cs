/// <summary>
/// One revoked certificate entry: serial number, revocation date and optional extensions.
/// </summary>
internal class c_UDD : c_A1B
{
	void c_A1B.c_XRA(c_B1B tag, bool constructed, int index)
	{
		c_LYB.c_Z8B(c_B1B.c_Y8B, tag, constructed);
	}

	c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		switch (index)
		{
			case 0:
				_serialNumber = new ComponentPro.Security.Cryptography.DerInteger();
				return _serialNumber;
			case 1:
				_revocationDate = new c_TRD();
				return _revocationDate;
			case 2:
				_extensions = new ComponentPro.Security.Certificates.CertificateExtensionCollection();
				return _extensions;
			default:
				return null;
		}
	}

	/// <summary>
	/// Serial number and date are required; extensions may be absent.
	/// </summary>
	void c_A1B.c_KLB()
	{
		if (_serialNumber == null)
			throw new System.Security.Cryptography.CryptographicException(
				"Serial number not found in revoked certificate.");
		if (_revocationDate == null)
			throw new System.Security.Cryptography.CryptographicException(
				"Revocation date not found in revoked certificate.");
	}

	void c_A1B.c_D1B(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
	}

	void c_A1B.c_H1B(c_E1B writer)
	{
		// An empty extension list is left out instead of being written as an empty element.
		if (_extensions.Count == 0)
		{
			writer.c_B9B(new c_A1B[] { _serialNumber, _revocationDate });
			return;
		}
		writer.c_B9B(new c_A1B[] { _serialNumber, _revocationDate, _extensions });
	}

	internal c_UDD()
	{
	}

	public c_UDD(
		System.Byte[] serialNumber,
		System.DateTime revocationDate,
		ComponentPro.Security.Cryptography.Pkcs.CertificateRevocationReason reason)
	{
		_serialNumber = new ComponentPro.Security.Cryptography.DerInteger(serialNumber);
		_revocationDate = new c_TRD(revocationDate);
		// The reason goes into a non-critical extension as one byte. The enum value is cast to a
		// byte, so only its low 8 bits are kept.
		_extensions.c_OE(new ComponentPro.Security.Certificates.CertificateExtension(
			new ComponentPro.Security.Cryptography.ObjectIdentifier("2.5.29.21"),
			false,
			new c_GJD(new System.Byte[] { (System.Byte)reason }).c_X8B()));
	}

	public c_UDD(
		System.Int32 serialNumber,
		System.DateTime revocationDate,
		ComponentPro.Security.Cryptography.Pkcs.CertificateRevocationReason reason)
	: this(new ComponentPro.Security.Cryptography.DerInteger(serialNumber).c_ZEA, revocationDate, reason)
	{
	}

	public System.Byte[] c_O5B()
	{
		return _serialNumber.c_ZEA;
	}

	public ComponentPro.Security.Certificates.CertificateExtensionCollection c_L4B
	{
		get
		{
			return _extensions;
		}
	}

	public System.DateTime c_HSD
	{
		get
		{
			// Throws if no revocation date has been read or set.
			return _revocationDate.c_DSD();
		}
	}

	private c_TRD _revocationDate;
	private ComponentPro.Security.Cryptography.DerInteger _serialNumber;
	private ComponentPro.Security.Certificates.CertificateExtensionCollection _extensions = new ComponentPro.Security.Certificates.CertificateExtensionCollection();
}
