/*
 * Holds either a full name or a relative name. c_J2B picks one by child number and stores it in
 * current, which then receives every later c_KAC, c_MAC and c_SBB call, so c_J2B must come first.
 */
#nullable disable

internal class DistributionPointName : c_GB
{
	private c_JH fullName;

	private c_DB relativeName;

	private c_GB current;

	public string Uri
	{
		get
		{
			if (fullName == null)
			{
				return null;
			}
			string[] array = fullName.c_PFC(c_KH.C);
			if (array.Length == 0)
			{
				return null;
			}
			return array[0];
		}
		set
		{
			// Setting a Uri replaces any earlier name of either kind.
			relativeName = null;
			fullName = new c_JH();
			fullName.c_UEC(value, c_KH.C);
		}
	}

	void c_GB.c_J2B(c_FB tag, bool constructed, int tagNumber)
	{
		c_JB.c_JAC(c_FB.D, tag, constructed);
		switch (tagNumber)
		{
		case 65536:
			current = (fullName = new c_JH());
			tag = c_FB.M;
			break;
		case 65537:
			current = (relativeName = new c_DB());
			tag = c_FB.L;
			break;
		default:
			// Any other child number is rejected.
			throw new System.Exception();
		}
		current.c_J2B(tag, constructed, tagNumber);
	}

	c_GB c_GB.c_KAC(c_FB tag, bool constructed, int tagNumber)
	{
		return current.c_KAC(tag, constructed, tagNumber);
	}

	void c_GB.c_MAC(byte[] data, int offset, int count)
	{
		current.c_MAC(data, offset, count);
	}

	void c_GB.c_SBB()
	{
		current.c_SBB();
	}

	void c_GB.c_LAC(c_LB writer)
	{
		if (fullName != null)
		{
			writer.c_NAC(0, fullName);
		}
		else
		{
			writer.c_NAC(1, relativeName);
		}
	}
}
