using System;

#nullable disable

[Serializable]
internal class DistinguishedName
{
	private System.Security.Cryptography.X509Certificates.X500DistinguishedName name;

	public DistinguishedName(byte[] encoded)
	{
		name = new System.Security.Cryptography.X509Certificates.X500DistinguishedName(encoded);
	}

	public DistinguishedName(string dn)
	{
		if (dn == null)
		{
			throw new ArgumentNullException("dn");
		}
		// Parsed with the Reversed flag, then rebuilt from its own encoding so this instance is
		// identical to one made from the same bytes by the other constructor.
		name = new System.Security.Cryptography.X509Certificates.X500DistinguishedName(dn, System.Security.Cryptography.X509Certificates.X500DistinguishedNameFlags.Reversed);
		name = new System.Security.Cryptography.X509Certificates.X500DistinguishedName(name.RawData);
	}

	[System.Security.SecuritySafeCritical]
	internal c_JK ToNativeBlob()
	{
		byte[] rawData = name.RawData;
		// Layout is the byte count at offset 0, a pointer at IntPtr.Size, then the name bytes from
		// 2 * IntPtr.Size. In a 64-bit process a 100-byte name needs 116 bytes, and the pointer is
		// the buffer start + 16.
		c_JK buffer = new c_JK(rawData.Length + 2 * IntPtr.Size);
		buffer.c_A8B(0, rawData.Length);
		buffer.c_B8B(IntPtr.Size, new IntPtr(buffer.c_X7B().ToInt64() + 2 * IntPtr.Size));
		buffer.c_C8B(rawData, 0, rawData.Length, 2 * IntPtr.Size);
		return buffer;
	}

	public string GetCommonName()
	{
		byte[] rawData = name.RawData;
		c_SF sequence = new c_SF();
		c_JB.c_IBC(sequence, rawData);
		foreach (c_TF rdn in sequence)
		{
			foreach (c_UF attribute in rdn)
			{
				// Returns the first commonName found, even if more appear later.
				if (attribute.c_MAA.c_RAC == "2.5.4.3")
				{
					c_PB value = c_PB.c_ICC(attribute.c_RAC);
					return value.c_SCC;
				}
			}
		}
		return null;
	}

	public string[] GetEmailAddresses()
	{
		byte[] rawData = name.RawData;
		System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
		c_SF sequence = new c_SF();
		c_JB.c_IBC(sequence, rawData);
		foreach (c_TF rdn in sequence)
		{
			foreach (c_UF attribute in rdn)
			{
				// Values whose string form is null are skipped.
				if (attribute.c_MAA.c_RAC == "1.2.840.113549.1.9.1")
				{
					c_PB value = c_PB.c_ICC(attribute.c_RAC);
					if (value.c_SCC != null)
					{
						arrayList.Add(value.c_SCC);
					}
				}
			}
		}
		// An empty array, never null, when the name holds no e-mail attribute.
		return (string[])arrayList.ToArray(typeof(string));
	}

	internal bool HasEmailAddress(string emailAddress)
	{
		byte[] rawData = name.RawData;
		c_SF sequence = new c_SF();
		c_JB.c_IBC(sequence, rawData);
		foreach (c_TF rdn in sequence)
		{
			foreach (c_UF attribute in rdn)
			{
				if (attribute.c_MAA.c_RAC == "1.2.840.113549.1.9.1")
				{
					c_PB value = c_PB.c_ICC(attribute.c_RAC);
					// Case-insensitive and culture-invariant.
					if (string.Compare(value.ToString(), emailAddress, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	internal DistinguishedName RemoveUnstructuredNames()
	{
		byte[] rawData = name.RawData;
		c_SF sequence = new c_SF();
		c_JB.c_IBC(sequence, rawData);
		for (int i = 0; i < sequence.Count; i++)
		{
			c_TF rdn = sequence[i];
			for (int j = 0; j < rdn.Count; j++)
			{
				c_UF attribute = (c_UF)rdn[j];
				// Removing at j and stepping back keeps the next attribute from being skipped.
				if (attribute.c_MAA.c_RAC == "1.2.840.113549.1.9.2")
				{
					rdn.c_EKC(j);
					j--;
				}
			}
			// An RDN left with no attributes is dropped whole, so no empty set is encoded.
			if (rdn.Count == 0)
			{
				sequence.c_EKC(i);
				i--;
			}
		}
		rawData = c_LB.c_CCC(sequence);
		return new DistinguishedName(rawData);
	}

	public override bool Equals(object obj)
	{
		if (!(obj is DistinguishedName other))
		{
			return false;
		}
		byte[] rawData = name.RawData;
		byte[] rawData2 = other.name.RawData;
		// Equality is byte-for-byte on the encoding, so names that differ only in string type
		// compare unequal.
		if (rawData.Length != rawData2.Length)
		{
			return false;
		}
		for (int i = 0; i < rawData.Length; i++)
		{
			if (rawData[i] != rawData2[i])
			{
				return false;
			}
		}
		return true;
	}

	public override int GetHashCode()
	{
		byte[] rawData = name.RawData;
		int num = 0;
		for (int i = 0; i < rawData.Length; i++)
		{
			// Hashes the same bytes Equals compares. For bytes 30 0A: 0x30, then (0x30 << 4) ^
			// 0x0A = 0x30A.
			num = (num << 4) ^ ((int)rawData[i] ^ (num >> 28));
		}
		return num;
	}

	public byte[] GetEncoded()
	{
		// A copy, so caller changes do not reach this instance.
		return (byte[])name.RawData.Clone();
	}

	public override string ToString()
	{
		return name.Name;
	}
}
