/// <summary>
/// Holds a message's recipients as an ASN.1 Set, whether built by callers or filled by a decoder.
/// Add and Remove keep each recipient's Owner in step with the collection's PkcsCore. Decoded
/// children of other kinds go to a separate _others list and are written after the typed
/// recipients.
/// </summary>
internal class CmsRecipientCollection : Asn1NodeCollection, IAsn1Node
{
	public CmsRecipientCollection() : base(Asn1ElementTag.Set)
	{
		Clear();
	}

	internal CmsRecipientCollection(ComponentPro.Security.Cryptography.Pkcs.PkcsCore owner) : base(Asn1ElementTag.Set)
	{
		_owner = owner;
	}

	public void Add(CmsRecipient recipientInfo)
	{
		if (recipientInfo == null)
		{
			throw new System.ArgumentNullException("recipientInfo");
		}
		if (recipientInfo.Owner != null)
		{
			throw new System.Security.Cryptography.CryptographicException(
				"The recipient was already associated with another message.");
		}
		
		// Owner was checked to be null above, so SetOwner cannot throw here. With a null _owner
		// the recipient stays unowned.
		base.Add(recipientInfo);
		
		recipientInfo.SetOwner(_owner);
	}

	public void CopyTo(CmsRecipient[] array, int index)
	{
		base.CopyTo(array, index);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		IAsn1Node result;
		// Indexes below 65536 give a key-transport recipient and 65537 a key-agreement one. Every
		// other index is kept raw in _others.
		if (index < 65536)
		{
			result = new CmsKeyTransRecipient();
			
			base.Add(result);
		}
		else if (index == 65537)
		{
			result = new CmsKeyAgreeRecipient();
			
			base.Add(result);
		}
		else
		{
			// These two indexes raise HasSpecialRecipients but are still stored raw.
			if (index == 65539 || index == 65540)
			{
				_hasSpecialRecipients = true;
			}
			result = new Asn1RawElement();
			_others.Add(result);
		}
		return result;
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		writer.BeginGroup();
		IAsn1Node[] array = new IAsn1Node[Count + _others.Count];
		CopyTo(array, 0);
		for (int i = 0; i < Count; i++)
		{
			// Key-agreement recipients get implicit tag 1 only in the written array, and the
			// stored object is unchanged. For two recipients and one raw element the array holds
			// three nodes, with the raw one last.
			if (array[i] is CmsKeyAgreeRecipient)
			{
				array[i] = new Asn1ImplicitTag(array[i], 1, Asn1ElementTag.Sequence);
			}
		}
		_others.CopyTo(array, Count);
		writer.WriteConstructed(Asn1ElementTag.Set, array);
		writer.EndGroup();
	}

	public void Remove(CmsRecipient recipientInfo)
	{
		if (recipientInfo == null)
			throw new System.ArgumentNullException("recipientInfo");
		
		if (recipientInfo.Owner != _owner)
			throw new System.Security.Cryptography.CryptographicException("The signer info is associated with another message.");
		
		for (int i = 0; i < Count; i++)
		{
			if (base[i] == recipientInfo)
			{
				base.RemoveAt(i);
				// Stepping back re-checks the slot the next item shifted into, so every occurrence
				// is removed.
				i--;
				recipientInfo.SetOwner(null);
			}
		}
	}

	public new void RemoveAt(int index)
	{
		CmsRecipient recipientInfo = this[index];
		base.RemoveAt(index);

		recipientInfo.SetOwner(null);
	}

	internal bool HasSpecialRecipients
	{
		get
		{
			return _hasSpecialRecipients;
		}
	}

	public CmsRecipient this[int index]
	{
		get
		{
			return (CmsRecipient)base[index];
		}
	}

	private readonly ComponentPro.Security.Cryptography.Pkcs.PkcsCore _owner;
	private bool _hasSpecialRecipients;
	private readonly System.Collections.ArrayList _others = new System.Collections.ArrayList();
}
