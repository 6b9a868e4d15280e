/*
 * Keeps CryptographicAttribute items, creating and adding a fresh attribute for each child c_KAC
 * is asked for, and offers lookup and removal by OID string through each item's Oid.c_RAC.
 */
using System;

internal class CryptographicAttributeCollection : c_QF, c_GB
{
	internal CryptographicAttributeCollection()
		: base(c_FB.L)
	{
	}

	c_GB c_GB.c_KAC(c_FB tag, bool constructed, int tagNumber)
	{
		c_GB attribute = new CryptographicAttribute();
		base.c_UEC(attribute);
		return attribute;
	}

	public new CryptographicAttribute this[int index]
	{
		get
		{
			return (CryptographicAttribute)base[index];
		}
		set
		{
			base[index] = value;
		}
	}

	public CryptographicAttribute this[string oid]
	{
		get
		{
			if (oid == null)
			{
				throw new ArgumentNullException("oid");
			}
			// A linear scan returns the first match, or null if none matches.
			foreach (CryptographicAttribute item in this)
			{
				if (item.Oid.c_RAC == oid)
				{
					return item;
				}
			}
			return null;
		}
	}

	public void Add(CryptographicAttribute attribute)
	{
		if (attribute == null)
		{
			throw new ArgumentNullException("attribute");
		}
		base.c_UEC(attribute);
	}

	public void Remove(CryptographicAttribute attribute)
	{
		if (attribute == null)
		{
			throw new ArgumentNullException("attribute");
		}
		base.c_BKC(attribute);
	}

	internal void Remove(string oid)
	{
		if (oid == null)
		{
			throw new ArgumentNullException("oid");
		}
		for (int i = 0; i < Count; i++)
		{
			if (this[i].Oid.c_RAC == oid)
			{
				c_EKC(i);
				// Stepping back re-checks the slot the next item moved into; with [A, A, B] and
				// oid A, both A entries go and B remains.
				i--;
			}
		}
	}

	public void CopyToArray(CryptographicAttribute[] array, int index)
	{
		CopyTo(array, index);
	}
}
