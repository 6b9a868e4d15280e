/*
 * Holds an RSA public key as a modulus and a public exponent. When decoding, position 0 fills the
 * modulus and position 1 fills the exponent and marks the key complete; c_SBB throws if that never
 * happens. c_OGC returns RSAParameters with every private member set to null, and c_LAC writes the
 * two values in the same order.
 */
using System.Security.Cryptography;

internal class c_NG : c_GB
{
	private bool isComplete;

	private readonly c_NB modulus = new c_NB();

	private readonly c_NB publicExponent = new c_NB();

	public c_NG()
	{
	}

	public c_NG(RSAParameters parameters)
	{
		this.modulus = new c_NB(parameters.Modulus, false);
		this.publicExponent = new c_NB(parameters.Exponent, false);
	}

    public RSAParameters c_OGC()
	{
		RSAParameters result;
		result.Modulus = c_NB.c_JCC(this.modulus.c_RAC);
		result.Exponent = c_NB.c_JCC(this.publicExponent.c_RAC);
		result.D = null;
		result.DP = null;
		result.DQ = null;
		result.P = null;
		result.Q = null;
		result.InverseQ = null;
		return result;
	}

	void c_GB.c_J2B(c_FB type, bool constructed, int tag)
	{
		c_JB.c_JAC(c_FB.M, type, constructed);
	}

	c_GB c_GB.c_KAC(c_FB type, bool constructed, int tag)
	{
		switch (tag)
		{
		case 0:
			return this.modulus;
		case 1:
			this.isComplete = true;
			return this.publicExponent;
		default:
			return null;
		}
	}

	void c_GB.c_MAC(byte[] v, int tL, int vL)
	{
	}

	void c_GB.c_SBB()
	{
		if (!this.isComplete)
		{
			throw new CryptographicException("Invalid RsaPublicKey.");
		}
	}

	public void c_LAC(c_LB encoder)
	{
        encoder.c_XBC(new c_GB[] { this.modulus, this.publicExponent });
	}
}
