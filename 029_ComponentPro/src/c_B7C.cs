/// <summary>
/// Holds two child nodes, _version and _iv, read by position through c_C1B and written in that
/// order by c_H1B. The key-length constructor stores a code instead of the bit length, and c_X7C
/// maps it back: 64 becomes 120, and 120 returns 64.
/// </summary>
internal class c_B7C : c_A1B
{
	public c_B7C()
	{
		_version = new c_BYB();
		_iv = new c_E0B();
	}

	public c_B7C(System.Int32 keyLength, System.Byte[] iv)
	{
		int num = keyLength;
		// Only 128, 64 and 40 are accepted. Any other length throws before the children are built.
		switch (num)
		{
			case 128:
				keyLength = 58;
				break;
			case 64:
				keyLength = 120;
				break;
			case 40:
				keyLength = 160;
				break;
			default:
				throw new System.Security.Cryptography.CryptographicException(
					"Invalid RC2 key length encountered.");
		}
		_version = new c_BYB(keyLength);
		_iv = new c_E0B(iv, true);
	}

	void c_A1B.c_XRA(c_B1B tag, bool constructed, int index)
	{
		c_LYB.c_Z8B(c_B1B.c_Y8B, tag, constructed);
	}

	c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		switch (index)
		{
			case 0:
				return _version;
			case 1:
				return _iv;
			default:
				return null;
		}
	}

	void c_A1B.c_KLB()
	{
	}

	void c_A1B.c_D1B(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
	}

	void c_A1B.c_H1B(c_E1B writer)
	{
		writer.c_E7C();
		writer.c_B9B(new c_A1B[] { _version, _iv });
		writer.c_F7C();
	}

	public System.Byte[] c_Y7C
	{
		get
		{
			return _iv.c_ZEA;
		}
	}

	public System.Int32 c_X7C
	{
		get
		{
			int num = _version.c_LKC();
			if (num == 58)
			{
				return 128;
			}
			if (num == 120)
			{
				return 64;
			}
			if (num == 160)
			{
				return 40;
			}
			// A stored code outside the three mapped values throws when read.
			throw new System.Security.Cryptography.CryptographicException("Invalid RC2 key length encountered.");
		}
	}

	private readonly c_BYB _version;
	private readonly c_E0B _iv;
}
