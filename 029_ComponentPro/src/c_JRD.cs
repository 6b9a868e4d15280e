/// <summary>
/// Decodes a Sequence of a c_LFC at index 0 and a c_LCC at index 1, and writes the two back in that
/// order. c_KLB throws when either one was not read.
/// </summary>
internal class c_JRD : c_A1B
{
	public System.Security.Cryptography.RSAParameters c_WXB()
	{
		// Delegates to the decoded c_LFC, so it needs index 0 to have been read.
		return _publicKeyInfo.c_WXB();
	}

	void global::c_A1B.c_XRA(c_B1B tag, bool constructed, int index)
	{
		c_LYB.c_Z8B(c_B1B.c_Y8B, tag, constructed);
	}

	c_A1B global::c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		switch (index)
		{
			case 0:
				_publicKeyInfo = new c_LFC();
				return _publicKeyInfo;
			case 1:
				_challenge = new c_LCC();
				return _challenge;
			default:
				return null;
		}
	}

	void global::c_A1B.c_KLB()
	{
		if (_publicKeyInfo == null)
			throw new System.Security.Cryptography.CryptographicException(
				"Public key info not found in public key and challenge.");
		if (_challenge == null)
			throw new System.Security.Cryptography.CryptographicException(
				"Challenge not found in public key and challenge.");
	}

	void global::c_A1B.c_D1B(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
	}

	void global::c_A1B.c_H1B(c_E1B writer)
	{
		writer.c_B9B(new c_A1B[] { _publicKeyInfo, _challenge });
	}

	internal c_JRD()
	{
	}

	public string c_MRD
	{
		get
		{
			// The text comes from c_LCC's ToString.
			return _challenge.ToString();
		}
	}

	public c_LFC c_SAD
	{
		get
		{
			return _publicKeyInfo;
		}
	}

	private c_LCC _challenge;
	private c_LFC _publicKeyInfo;
}
