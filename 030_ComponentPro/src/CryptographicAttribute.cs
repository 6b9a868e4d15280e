/*
 * Pairs a type object with a collection of byte-array values. It is built either from an OID and
 * values or by being filled through the c_GB callbacks. During filling, c_KAC hands out the type
 * for child 0 and the value collection for child 1, and c_SBB then requires that a type was seen;
 * c_LAC passes the type and then the values to the writer.
 */
using System;

#nullable disable

internal class CryptographicAttribute : c_GB
{
	private c_RG attributeType;

	private readonly AttributeValueCollection attributeValues = new AttributeValueCollection();

	public c_GE Oid
	{
		get
		{
			if (attributeType == null)
			{
				return null;
			}
			return attributeType.c_CEC;
		}
	}

	public AttributeValueCollection Values => attributeValues;

	internal byte[] FirstValue
	{
		get
		{
			// With no values, an empty array is returned rather than null or an exception.
			if (attributeValues.Count == 0)
			{
				return new byte[0];
			}
			return attributeValues[0];
		}
	}

	internal CryptographicAttribute()
	{
	}

	public CryptographicAttribute(c_GE oid, System.Collections.ICollection values)
		: this(oid, ToByteArrays(values))
	{
	}

	private static byte[][] ToByteArrays(System.Collections.ICollection values)
	{
		byte[][] array = new byte[values.Count][];
		// Every item is checked before any copying, so a null or non-byte[] entry throws
		// ArgumentException and nothing is copied; an empty collection gives an empty array.
		foreach (object item in values)
		{
			if (!(item is byte[]))
			{
				throw new ArgumentException("The collection contains a value that is not an array of bytes.", "values");
			}
		}
		values.CopyTo(array, 0);
		return array;
	}

	public CryptographicAttribute(c_GE oid, params byte[][] values)
	{
		if (oid == null)
		{
			throw new ArgumentNullException("oid");
		}
		if (values == null)
		{
			throw new ArgumentNullException("values");
		}
		attributeType = new c_RG(oid);
		for (int i = 0; i < values.Length; i++)
		{
			c_DB value = new c_DB();
			c_JB.c_IBC(value, values[i]);
			attributeValues.c_UEC(value);
		}
	}

	internal CryptographicAttribute Clone()
	{
		CryptographicAttribute clone = new CryptographicAttribute();
		// The type object is shared with the copy, while each value gets its own new c_DB.
		clone.attributeType = attributeType;
		for (int i = 0; i < attributeValues.Count; i++)
		{
			byte[] value = attributeValues[i];
			clone.attributeValues.c_UEC(new c_DB(value));
		}
		return clone;
	}

	void c_GB.c_J2B(c_FB tag, bool constructed, int tagNumber)
	{
		c_JB.c_JAC(c_FB.M, tag, constructed);
	}

	c_GB c_GB.c_KAC(c_FB tag, bool constructed, int tagNumber)
	{
		switch (tagNumber)
		{
		case 0:
			attributeType = new c_RG();
			return attributeType;
		case 1:
			return attributeValues;
		default:
			return null;
		}
	}

	void c_GB.c_MAC(byte[] data, int offset, int count)
	{
	}

	void c_GB.c_SBB()
	{
		if (attributeType == null)
		{
			throw new System.Security.Cryptography.CryptographicException("Cryptographic attribute does not contain a type.");
		}
	}

	void c_GB.c_LAC(c_LB writer)
	{
		writer.c_XBC(new c_GB[] { attributeType, attributeValues });
	}
}
