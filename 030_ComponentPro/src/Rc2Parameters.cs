/*
 * Holds a key-size code and an IV. They are either read through c_KAC, which gives out version for
 * child 0 and iv for child 1, or built from key bits, and they are written in that order between
 * c_VBC and c_WBC.
 */
using System.Security.Cryptography;

#nullable disable

internal class Rc2Parameters : c_GB
{
	private readonly c_NB version;

	private readonly c_RB iv;

	public int KeySize
	{
		get
		{
			// Codes map back to bits as 160 to 40, 120 to 64 and 58 to 128; any other code throws.
			switch (version.c_HCC())
			{
			case 160:
				return 40;
			case 120:
				return 64;
			case 58:
				return 128;
			default:
				throw new CryptographicException("Invalid RC2 key length encountered.");
			}
		}
	}

	public byte[] IV => iv.c_RAC;

	public Rc2Parameters()
	{
		version = new c_NB();
		iv = new c_RB();
	}

	public Rc2Parameters(int keyBits, byte[] initializationVector)
	{
		// Only 40, 64 and 128 bits are accepted.
		switch (keyBits)
		{
		case 40:
			keyBits = 160;
			break;
		case 64:
			keyBits = 120;
			break;
		case 128:
			keyBits = 58;
			break;
		default:
			throw new CryptographicException("Invalid RC2 key length encountered.");
		}
		version = new c_NB(keyBits);
		iv = new c_RB(initializationVector, true);
	}

	void c_GB.c_J2B(c_FB tag, bool constructed, int tagNumber)
	{
		c_JB.c_JAC(c_FB.M, tag, constructed);
	}

	c_GB c_GB.c_KAC(c_FB tag, bool constructed, int tagNumber)
	{
		switch (tagNumber)
		{
		case 0:
			return version;
		case 1:
			return iv;
		default:
			return null;
		}
	}

	void c_GB.c_MAC(byte[] data, int offset, int count)
	{
	}

	void c_GB.c_SBB()
	{
	}

	void c_GB.c_LAC(c_LB writer)
	{
		writer.c_VBC();
		writer.c_XBC(new c_GB[] { version, iv });
		writer.c_WBC();
	}
}
