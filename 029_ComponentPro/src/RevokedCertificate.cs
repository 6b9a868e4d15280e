/// <summary>
/// Represents one revoked-certificate entry as a Sequence of a serial number, a revocation date and
/// optional extensions. Decoding fills the fields by position through GetChild, and EndElement
/// rejects an entry that has no serial or no date. The public constructors instead build an entry
/// with one reason extension. WriteTo emits the extensions only when there are any.
/// </summary>
internal class RevokedCertificate : IAsn1Node
{
	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		switch (index)
		{
			case 0:
				_serialNumber = new ComponentPro.Security.Cryptography.DerInteger();
				return _serialNumber;
			case 1:
				_revocationDate = new Asn1Time();
				return _revocationDate;
			case 2:
				// Decoding replaces the preset empty collection, so extensions from the input are
				// not merged with any added earlier.
				_extensions = new ComponentPro.Security.Certificates.CertificateExtensionCollection();
				return _extensions;
			default:
				return null;
		}
	}

	void IAsn1Node.EndElement()
	{
		if (_serialNumber == null)
			throw new System.Security.Cryptography.CryptographicException(
				"Serial number not found in revoked certificate.");
		if (_revocationDate == null)
			throw new System.Security.Cryptography.CryptographicException(
				"Revocation date not found in revoked certificate.");
	}

	void IAsn1Node.SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		if (_extensions.Count == 0)
		{
			writer.WriteSequence(new IAsn1Node[] { _serialNumber, _revocationDate });
			return;
		}
		writer.WriteSequence(new IAsn1Node[] { _serialNumber, _revocationDate, _extensions });
	}

	internal RevokedCertificate()
	{
	}

	public RevokedCertificate(
		System.Byte[] serialNumber,
		System.DateTime revocationDate,
		ComponentPro.Security.Cryptography.Pkcs.CertificateRevocationReason reason)
	{
		_serialNumber = new ComponentPro.Security.Cryptography.DerInteger(serialNumber);
		_revocationDate = new Asn1Time(revocationDate);
		_extensions.AddItem(new ComponentPro.Security.Certificates.CertificateExtension(
			new ComponentPro.Security.Cryptography.ObjectIdentifier("2.5.29.21"),
			false,
			new Asn1Enumerated(new System.Byte[] { (System.Byte)reason }).ToDer()));
	}

	public RevokedCertificate(
		System.Int32 serialNumber,
		System.DateTime revocationDate,
		ComponentPro.Security.Cryptography.Pkcs.CertificateRevocationReason reason)
	: this(new ComponentPro.Security.Cryptography.DerInteger(serialNumber).Value, revocationDate, reason)
	{
	}

	public System.Byte[] GetSerialNumber()
	{
		return _serialNumber.Value;
	}

	public ComponentPro.Security.Certificates.CertificateExtensionCollection Extensions
	{
		get
		{
			return _extensions;
		}
	}

	public System.DateTime RevocationDate
	{
		get
		{
			return _revocationDate.ToDateTime();
		}
	}

	private Asn1Time _revocationDate;
	private ComponentPro.Security.Cryptography.DerInteger _serialNumber;
	private ComponentPro.Security.Certificates.CertificateExtensionCollection _extensions = new ComponentPro.Security.Certificates.CertificateExtensionCollection();
}
