/// <summary>
/// Revocation entry list. Public add and remove reject null; reading adds each child as a new entry
/// without that check.
/// </summary>
internal class c_VDD : ComponentPro.Security.Cryptography.CryptographicCollection, IAsn1Node
{
	public c_VDD() : base(Asn1ElementTag.c_Y8B)
	{
	}

	public void c_KE(c_UDD certificate)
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

	public void c_GYB(c_UDD[] array, int index)
	{
		CopyTo(array, index);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		IAsn1Node value = new c_UDD();
		base.c_OE(value);
		return value;
	}

	public void c_AF(c_UDD certificate)
	{
		if (certificate == null)
		{
			throw new System.ArgumentNullException("certificate");
		}
		base.c_EF(certificate);
	}

	public c_UDD this[int index]
	{
		get
		{
			return (c_UDD)base[index];
		}
	}
}
