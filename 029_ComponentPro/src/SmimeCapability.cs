/*
 * Holds one S/MIME capability, an identifier with optional parameters, and reads and writes it
 * through the c_A1B callbacks. GetChild fills the identifier and parameters by index, and
 * EndElement rejects a capability without an identifier.
 */
using System.Security.Cryptography;
using ComponentPro.Security.Cryptography;

internal class SmimeCapability : c_A1B
{
	private c_T8B identifier;
	private c_LXB parameters;

	internal SmimeCapability()
	{
	}

	public SmimeCapability(ObjectIdentifier oid) : this(oid, null)
	{
	}

	public SmimeCapability(ObjectIdentifier oid, byte[] encodedParameters)
	{
		identifier = new c_T8B(oid);
		// parameters stays null without bytes, so Parameters then returns null.
		if (encodedParameters != null)
		{
			c_LXB decoded = new c_LXB();
			c_LYB.c_NYB(decoded, encodedParameters);
			parameters = decoded;
		}
	}

	internal SmimeCapability Clone()
	{
		SmimeCapability copy = new SmimeCapability();
		// The identifier is shared with the copy; only the parameters object is duplicated through
		// c_L7C.
		copy.identifier = identifier;
		if (parameters != null)
		{
			copy.parameters = parameters.c_L7C();
		}
		return copy;
	}

	void c_A1B.c_XRA(c_B1B tag, bool constructed, int index)
	{
		c_LYB.c_Z8B(c_B1B.c_Y8B, tag, constructed);
	}

	c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		// Each child index gets a fresh object: index 0 is the identifier and index 1 the
		// parameters.
		switch (index)
		{
		case 0:
			return identifier = new c_T8B();
		case 1:
			return parameters = new c_LXB();
		default:
			return null;
		}
	}

	void c_A1B.c_KLB()
	{
		if (identifier == null)
		{
			throw new CryptographicException("S/MIME capability does not contain an identifier.");
		}
	}

	void c_A1B.c_D1B(byte[] buffer, int offset, int count)
	{
	}

	void c_A1B.c_H1B(c_E1B writer)
	{
		// Parameters are written only when present, so a capability without them round-trips
		// unchanged.
		if (parameters == null)
		{
			writer.c_B9B(new c_A1B[] { identifier });
		}
		else
		{
			writer.c_B9B(new c_A1B[] { identifier, parameters });
		}
	}

	public ObjectIdentifier Oid
	{
		get { return identifier.c_O9B; }
	}

	public byte[] Parameters
	{
		get
		{
			if (parameters == null)
			{
				return null;
			}

			return parameters.c_ZEA;
		}
	}
}
