/*
 * Pairs a digest algorithm identifier with digest bytes. Both objects are created either by the
 * constructor or, during decoding, when their position (0 or 1) appears. c_SBB throws if either is
 * still null, and c_LAC writes the identifier before the digest.
 */
using System.Security.Cryptography;

internal class c_PG : c_GB
{
	private c_SE algorithmIdentifier;

	private c_RB digest;

	public c_PG()
	{
	}

    public c_PG(c_GE algorithm, byte[] digestValue)
    {
        // The identifier takes the parameters from new c_QB().c_ECC().
        this.algorithmIdentifier = new c_SE(algorithm, new c_QB().c_ECC());
        this.digest = new c_RB(digestValue, false);
    }

    public c_GE c_O8C
    {
        get
        {
            return this.algorithmIdentifier.c_CEC;
        }
    }

    public byte[] c_HDA
    {
		get
		{
			return this.digest.c_RAC;
		}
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
			// Fresh objects are made at each position, so null after decoding means that element
			// was absent.
			this.algorithmIdentifier = new c_SE();
			return this.algorithmIdentifier;
		case 1:
			this.digest = new c_RB();
			return this.digest;
		default:
			return null;
		}
	}

	void c_GB.c_MAC(byte[] v, int tL, int vL)
	{
	}

	void c_GB.c_SBB()
	{
		if (this.algorithmIdentifier == null)
		{
			throw new CryptographicException("Digest algorithm not found in DigestInfo.");
		}
		if (this.digest == null)
		{
			throw new CryptographicException("Digest not found in DigestInfo.");
		}
	}

	public void c_LAC(c_LB encoder)
	{
        encoder.c_XBC(new c_GB[] { this.algorithmIdentifier, this.digest });
	}
}
