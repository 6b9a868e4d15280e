/// <summary>
/// Holds byte-array attribute values: each child given to c_KAC becomes a new c_DB, and the indexer
/// and CopyToArray return each one's c_RAC bytes.
/// </summary>
internal class AttributeValueCollection : c_QF, c_GB
{
	internal AttributeValueCollection()
		: base(c_FB.L)
	{
	}

	c_GB c_GB.c_KAC(c_FB tag, bool constructed, int tagNumber)
	{
		c_GB value = new c_DB();
		c_UEC(value);
		return value;
	}

	public new byte[] this[int index] => ((c_DB)base[index]).c_RAC;

	public void CopyToArray(byte[][] array, int index)
	{
		for (int i = 0; i < Count; i++)
		{
			array[index + i] = this[i];
		}
	}
}
