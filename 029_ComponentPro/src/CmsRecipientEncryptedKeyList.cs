/// <summary>
/// List that creates a CmsRecipientEncryptedKey for every child element, whatever its tag.
/// </summary>
internal class CmsRecipientEncryptedKeyList : Asn1NodeCollection, IAsn1Node
{
	public CmsRecipientEncryptedKeyList() : base(Asn1ElementTag.Sequence)
	{
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		IAsn1Node value = new CmsRecipientEncryptedKey();
		Add(value);
		return value;
	}

	public CmsRecipientEncryptedKey this[int index]
	{
		get
		{
			return (CmsRecipientEncryptedKey)base[index];
		}
	}
}
