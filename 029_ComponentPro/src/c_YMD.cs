/// <summary>
/// List that creates a c_XMD for every child element, whatever its tag.
/// </summary>
internal class c_YMD : c_P8B, IAsn1Node
{
	public c_YMD() : base(Asn1ElementTag.c_Y8B)
	{
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		IAsn1Node value = new c_XMD();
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
