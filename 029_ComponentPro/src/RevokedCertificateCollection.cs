/// <summary>
/// Typed list of RevokedCertificate entries encoded as a Sequence, used both for building and for
/// decoding.
/// </summary>
internal class RevokedCertificateCollection : ComponentPro.Security.Cryptography.CryptographicCollection, IAsn1Node
{
	public RevokedCertificateCollection() : base(Asn1ElementTag.Sequence)
	{
	}

	public void Add(RevokedCertificate certificate)
	{
		if (certificate == null)
		{
			throw new System.ArgumentNullException("certificate");
		}
		base.AddItem(certificate);
	}

	public void Clear()
	{
		ClearItems();
	}

	public void CopyTo(RevokedCertificate[] array, int index)
	{
		base.CopyTo(array, index);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		// Every child, whatever its tag, becomes a new entry that is added to the list before the
		// decoder fills it.
		IAsn1Node value = new RevokedCertificate();
		base.AddItem(value);
		return value;
	}

	public void Remove(RevokedCertificate certificate)
	{
		if (certificate == null)
		{
			throw new System.ArgumentNullException("certificate");
		}
		base.RemoveItem(certificate);
	}

	public RevokedCertificate this[int index]
	{
		get
		{
			return (RevokedCertificate)base[index];
		}
	}
}
