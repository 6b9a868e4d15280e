/*
 * Holds DSA domain parameters p, q and g in that element order. Decoding marks the object complete
 * when g at position 2 is reached, and c_SBB rejects input without it. c_AEC fills only P, Q and G
 * of DSAParameters, leaving the other members at their defaults.
 */
using System.Security.Cryptography;

internal class c_OG : c_GB
{
	private bool isComplete;

	private readonly c_NB p = new c_NB();

	private readonly c_NB q = new c_NB();

	private readonly c_NB g = new c_NB();

	internal c_OG()
	{
	}

	/// <summary>
	/// Keeps the given instances rather than the empty ones created by the field initializers.
	/// </summary>
	internal c_OG(c_NB p, c_NB q, c_NB g)
	{
		this.p = p;
		this.q = q;
		this.g = g;
	}

	public DSAParameters c_AEC()
	{
		return new DSAParameters
		{
			P = c_NB.c_JCC(this.p.c_RAC),
			Q = c_NB.c_JCC(this.q.c_RAC),
			G = c_NB.c_JCC(this.g.c_RAC)
		};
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
			return this.p;
		case 1:
			return this.q;
		case 2:
			this.isComplete = true;
			return this.g;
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
			throw new CryptographicException("Invalid DssParms.");
		}
	}

	public void c_LAC(c_LB encoder)
	{
        encoder.c_XBC(new c_GB[] { this.p, this.q, this.g });
	}
}
