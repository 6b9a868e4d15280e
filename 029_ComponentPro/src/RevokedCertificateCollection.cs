/// <summary>
/// Revocation entry list. Public add and remove reject null; reading adds each child as a new entry
/// without that check.
/// </summary>
internal class RevokedCertificateCollection : ComponentPro.Security.Cryptography.CryptographicCollection, IAsn1Node
{
	public RevokedCertificateCollection() : base(Asn1ElementTag.Sequence)
	{
	}

	public void c_KE(RevokedCertificate certificate)
	{
		if (certificate == null)
		{
			throw new System.ArgumentNullException("certificate");
		}
		base.c_OE(certificate);
	}

	public void c_TE()
	{
		// Removes every entry.
		c_Q8B();
	}

	public void c_GYB(RevokedCertificate[] array, int index)
	{
		base.CopyTo(array, index);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		IAsn1Node value = new RevokedCertificate();
		base.c_OE(value);
		return value;
	}

	public void c_AF(RevokedCertificate certificate)
	{
		if (certificate == null)
		{
			throw new System.ArgumentNullException("certificate");
		}
		base.c_EF(certificate);
	}

	public RevokedCertificate this[int index]
	{
		get
		{
			return (RevokedCertificate)base[index];
		}
	}
}
