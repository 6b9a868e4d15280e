/// <summary>
/// List that creates a c_XMD for every child element, whatever its tag.
/// </summary>
internal class c_YMD : c_P8B, c_A1B
{
	public c_YMD() : base(c_B1B.c_Y8B)
	{
	}

	c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		c_A1B value = new c_XMD();
		c_KE(value);
		return value;
	}

	public c_XMD this[int index]
	{
		get
		{
			return (c_XMD)base[index];
		}
	}
}
