/*
 * Wraps an X500DistinguishedName and answers questions about it by parsing its DER bytes with
 * Bouncy Castle. Each query walks the outer sequence of sets and each set's type-and-value pairs,
 * comparing type OIDs. Names built from a string and names built from bytes both end up holding
 * only the encoded form, so equality, hashing, copying and rebuilding after attribute removal all
 * work on RawData.
 */
using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X500;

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
		name = new System.Security.Cryptography.X509Certificates.X500DistinguishedName(dn, System.Security.Cryptography.X509Certificates.X500DistinguishedNameFlags.Reversed);
		// Rebuilding from RawData leaves this instance in the same state as one made by the byte[]
		// constructor from the same encoding, with Name derived from those bytes.
		name = new System.Security.Cryptography.X509Certificates.X500DistinguishedName(name.RawData);
	}

	[System.Security.SecuritySafeCritical]
	internal ComponentPro.Security.Certificates.ProtectedMemoryBuffer ToNativeBlob()
	{
		byte[] rawData = name.RawData;
		// The layout is a 32-bit length at offset 0, a pointer at offset IntPtr.Size, and the
		// encoded bytes from offset 2 * IntPtr.Size; for a 100-byte name in a 64-bit process the
		// buffer is 116 bytes, and the pointer holds the buffer address plus 16.
		ComponentPro.Security.Certificates.ProtectedMemoryBuffer buffer = new ComponentPro.Security.Certificates.ProtectedMemoryBuffer(rawData.Length + 2 * IntPtr.Size);
		System.Runtime.InteropServices.Marshal.WriteInt32(buffer.GetHandle(), 0, rawData.Length);
		System.Runtime.InteropServices.Marshal.WriteIntPtr(buffer.GetHandle(), IntPtr.Size, new IntPtr(buffer.GetHandle().ToInt64() + 2 * IntPtr.Size));
		System.Runtime.InteropServices.Marshal.Copy(rawData, 0, new IntPtr(buffer.GetHandle().ToInt64() + 2 * IntPtr.Size), rawData.Length);
		return buffer;
	}

	public string GetCommonName()
	{
		byte[] rawData = name.RawData;
		foreach (Asn1Encodable rdn in Asn1Sequence.GetInstance(rawData))
		{
			foreach (Asn1Encodable item in Asn1Set.GetInstance(rdn))
			{
				AttributeTypeAndValue attribute = AttributeTypeAndValue.GetInstance(item);
				if (attribute.Type.Id == "2.5.4.3")
				{
					// Only the first matching attribute counts, and its text is null if its value
					// is not a string type.
					return AttributeText(attribute);
				}
			}
		}
		return null;
	}

	public string[] GetEmailAddresses()
	{
		byte[] rawData = name.RawData;
		System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
		foreach (Asn1Encodable rdn in Asn1Sequence.GetInstance(rawData))
		{
			foreach (Asn1Encodable item in Asn1Set.GetInstance(rdn))
			{
				AttributeTypeAndValue attribute = AttributeTypeAndValue.GetInstance(item);
				if (attribute.Type.Id == "1.2.840.113549.1.9.1")
				{
					string value = AttributeText(attribute);
					if (value != null)
					{
						arrayList.Add(value);
					}
				}
			}
		}
		// The result is an empty array when no matching attribute has a string value.
		return (string[])arrayList.ToArray(typeof(string));
	}

	internal bool HasEmailAddress(string emailAddress)
	{
		byte[] rawData = name.RawData;
		foreach (Asn1Encodable rdn in Asn1Sequence.GetInstance(rawData))
		{
			foreach (Asn1Encodable item in Asn1Set.GetInstance(rdn))
			{
				AttributeTypeAndValue attribute = AttributeTypeAndValue.GetInstance(item);
				if (attribute.Type.Id == "1.2.840.113549.1.9.1")
				{
					// The comparison ignores case and uses the invariant culture.
					if (string.Compare(AttributeText(attribute), emailAddress, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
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
		Asn1EncodableVector sequence = new Asn1EncodableVector();
		foreach (Asn1Encodable set in Asn1Sequence.GetInstance(rawData))
		{
			Asn1EncodableVector rdn = new Asn1EncodableVector();
			foreach (Asn1Encodable item in Asn1Set.GetInstance(set))
			{
				// unstructuredName attributes are left out.
				if (AttributeTypeAndValue.GetInstance(item).Type.Id != "1.2.840.113549.1.9.2")
				{
					rdn.Add(item);
				}
			}
			// A set whose attributes were all removed is dropped instead of being written empty.
			if (rdn.Count != 0)
			{
				sequence.Add(new DerSet(rdn));
			}
		}
		rawData = new DerSequence(sequence).GetDerEncoded();
		return new DistinguishedName(rawData);
	}

	// The text of a directory string attribute value, or null for other value types.
	private static string AttributeText(AttributeTypeAndValue attribute)
	{
		IAsn1String text = attribute.Value as IAsn1String;
		return text != null ? text.GetString() : null;
	}

	public override bool Equals(object obj)
	{
		if (!(obj is DistinguishedName other))
		{
			return false;
		}
		byte[] rawData = name.RawData;
		byte[] rawData2 = other.name.RawData;
		// Equality is byte-for-byte on the encodings, and a length mismatch ends the check early.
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
			// A rotate-and-XOR over the encoded bytes, so equal encodings give equal hashes; bytes
			// 0x30 then 0x05 give 0x30, then (0x30 << 4) ^ 0x05 = 0x305.
			num = (num << 4) ^ ((int)rawData[i] ^ (num >> 28));
		}
		return num;
	}

	// A copy of this name.
	internal DistinguishedName Clone()
	{
		return new DistinguishedName(name.RawData);
	}

	public byte[] GetEncoded()
	{
		// Callers get a separate array, so changing it cannot change this name.
		return (byte[])name.RawData.Clone();
	}

	public override string ToString()
	{
		return name.Name;
	}
}
