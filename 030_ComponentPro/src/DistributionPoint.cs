/*
 * Holds a distribution point's name plus reasons and issuer values that are filled while reading;
 * the Uri comes from the name, or is null when there is no name.
 */
#nullable disable

internal class DistributionPoint : c_GB
{
	private DistributionPointName distributionPointName;

	private c_DB reasons;

	private c_DB crlIssuer;

	public string Uri
	{
		get
		{
			if (distributionPointName == null)
			{
				return null;
			}
			return distributionPointName.Uri;
		}
	}

	internal DistributionPoint()
	{
	}

	public DistributionPoint(string uri)
	{
		distributionPointName = new DistributionPointName();
		distributionPointName.Uri = uri;
	}

	void c_GB.c_J2B(c_FB tag, bool constructed, int tagNumber)
	{
		c_JB.c_JAC(c_FB.M, tag, constructed);
	}

	c_GB c_GB.c_KAC(c_FB tag, bool constructed, int tagNumber)
	{
		// Child numbers 65536 to 65538 fill the name, reasons and issuer in turn, each wrapped in
		// a c_CB with index 0, 1 or 2.
		switch (tagNumber)
		{
		case 65536:
			distributionPointName = new DistributionPointName();
			return new c_CB(distributionPointName, 0);
		case 65537:
			reasons = new c_DB();
			return new c_CB(reasons, 1);
		case 65538:
			crlIssuer = new c_DB();
			return new c_CB(crlIssuer, 2);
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
		// Only the name is handed to the writer.
		writer.c_XBC(new c_GB[] { new c_CB(distributionPointName, 0) });
	}
}
