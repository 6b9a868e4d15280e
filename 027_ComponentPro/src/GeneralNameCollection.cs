/// <summary>
/// Represents an Abstract Syntax Notation One (ASN.1) type used in Cryptographic Message Syntax (CMS).
/// </summary>
/// <exclude/>
internal class GeneralNameCollection : ComponentPro.Security.Cryptography.CryptographicCollection, c_ZK
{
    internal GeneralNameCollection()
        : base(c_YK.L)
    {
    }

    /// <summary>
    /// Only tags 65537, 65538 and 65542 are accepted. Each becomes a c_UK around an empty c_JM with
    /// index tag − 65536 (65542 gives 6) and c_YK.Q, and it is added to the collection before being
    /// returned. Any other tag returns null and adds nothing.
    /// </summary>
    c_ZK c_ZK.c_ALD(c_YK tagClass, bool constructed, int tag)
    {
        c_ZK c;
		switch (tag)
		{
			case (65537):	c = new c_UK(new c_JM(), (tag - 65536), c_YK.Q);
				break;
			case (65538):	c = new c_UK(new c_JM(), (tag - 65536), c_YK.Q);
				break;
			case (65542):	c = new c_UK(new c_JM(), (tag - 65536), c_YK.Q);
				break;
			default: return null;
		}
        c_TNB(c);
        return c;
    }

    public void AddName(string value, c_GO nameType)
    {
        c_TNB(new c_UK(
            new c_JM(c_YK.Q, c_BB.c_GHB.GetBytes(value)), (int)nameType, c_YK.Q));
    }

    public string[] GetNames(c_GO nameType)
    {
        int tag = (int)nameType;

        System.Collections.ArrayList names = new System.Collections.ArrayList();
        // Every element is cast to c_UK. If nothing matches, the result is an empty array.
        foreach (c_UK c in this)
        {
            if (c.c_NT == tag)
                names.Add(((c_JM)c.c_HHD).c_UUD);
        }

        return (string[])names.ToArray(typeof(string));
    }
}
