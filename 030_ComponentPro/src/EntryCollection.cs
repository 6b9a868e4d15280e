/// <summary>
/// Keeps c_SE entries: each child passed to c_KAC gets a new c_SE, which is added to the collection
/// and returned to be filled.
/// </summary>
internal class EntryCollection : c_QF, c_GB
{
	public EntryCollection()
		: base(c_FB.L)
	{
	}

	c_GB c_GB.c_KAC(c_FB tag, bool constructed, int tagNumber)
	{
		c_GB entry = new c_SE();
		base.c_UEC(entry);
		return entry;
	}

	public new c_SE this[int index] => (c_SE)base[index];

	public void Add(c_SE entry)
	{
		base.c_UEC(entry);
	}

	public void RemoveAt(int index)
	{
		c_EKC(index);
	}
}
