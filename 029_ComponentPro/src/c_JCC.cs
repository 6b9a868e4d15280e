/// <summary>
/// Every child passed to c_C1B becomes a new c_KCC, stored through c_KE and returned.
/// </summary>
internal class c_JCC : c_P8B, c_A1B
{
	public c_KCC this[int index]
	{
		get
		{
			return (c_KCC)base[index];
		}
	}

	c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		c_A1B value = new c_KCC();
		c_KE(value);
		return value;
	}

	internal c_JCC() : base(c_B1B.c_Y8B)
	{
	}
}
