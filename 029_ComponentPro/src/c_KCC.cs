/// <summary>
/// Each child becomes a new c_MCC stored through c_KE, and the indexer casts items back to c_MCC.
/// </summary>
internal class c_KCC : c_P8B, c_A1B
{
	internal c_KCC() : base(c_B1B.c_HSA)
	{
	}

	c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		c_A1B value = new c_MCC();
		c_KE(value);
		return value;
	}

	public c_MCC this[int index]
	{
		get
		{
			return (c_MCC)base[index];
		}
	}
}
