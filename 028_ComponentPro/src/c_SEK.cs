/*
 * Reads and writes a constructed ASN.1 element made of a recipient identifier followed by key
 * data. c_AVH returns a decoder for each child index, c_VV finishes the decode, and c_SGD writes
 * the same two children back. The identifier is either an issuer-and-serial-number
 * SubjectIdentifier or a nested ExtendedIdentifierDecoder at index 65536, which c_VV turns into
 * subjectIdentifier.
 */
using System.Collections;

using ComponentPro.Security.Cryptography.Pkcs;

internal class c_SEK : c_WUH
{
	private SubjectIdentifier subjectIdentifier;
	/// <summary>
	/// Set only when index 65536 is decoded. Once set, it changes how later indexes are read and
	/// how c_SGD encodes.
	/// </summary>
	private ExtendedIdentifierDecoder extendedIdentifier;
	private c_KXH keyData;

	public SubjectIdentifier c_EBH {get{return subjectIdentifier;}}
	public byte[] c_WEK {get{return keyData.c_XLE;}}

	#region IAsn1Decoder Members
	void c_WUH.c_N5(c_XUH tag, bool constructed, int index)
	{
		c_YUH.c_ZUH(c_XUH.c_RVH, tag, constructed);
	}

	/// <summary>
	/// If extendedIdentifier exists, index 0 yields the key data and index 1 gets null. Otherwise
	/// index 0 is the issuer-and-serial-number identifier and index 1 is the key data.
	/// </summary>
	c_WUH c_WUH.c_AVH(c_XUH tag, bool constructed, int index)
	{
		switch (index)
		{
		case 0:
			if (extendedIdentifier == null)
			{
				subjectIdentifier = new SubjectIdentifier(SubjectIdentifierType.IssuerAndSerialNumber);
				return subjectIdentifier.c_OEK();
			}
			keyData = new c_KXH();
			return keyData;
		case 65536:
			extendedIdentifier = new ExtendedIdentifierDecoder();
			return new c_VUH(extendedIdentifier, 0, c_XUH.c_RVH);
		case 1:
			if (extendedIdentifier == null)
			{
				keyData = new c_KXH();
				return keyData;
			}
			return null;
		default:
			return null;
		}
	}

	void c_WUH.c_BVH(byte[] data, int offset, int count)
	{}

	void c_WUH.c_VV()
	{
		if (extendedIdentifier != null)
			subjectIdentifier = extendedIdentifier.ToSubjectIdentifier();
	}

	/// <summary>
	/// The extended form is wrapped in the same c_VUH (0, c_RVH) that c_AVH used at index 65536, so
	/// the output matches what decoding accepts.
	/// </summary>
	void c_WUH.c_SGD(c_CVH encoder)
	{
		if (extendedIdentifier == null)
		{
			encoder.c_ZWH(new c_WUH[] { subjectIdentifier.c_OEK(), keyData });
			return;
		}
		encoder.c_ZWH(new c_WUH[] { new c_VUH(extendedIdentifier, 0, c_XUH.c_RVH), keyData });
	}
	#endregion

	#region DecodeRecipientIdentifier
	private class ExtendedIdentifierDecoder : c_WUH
	{
		private readonly c_KXH identifier = new c_KXH();
		private c_GXH subjectKeyIdentifier;
		private c_GVH originalSubjectKeyIdentifier;

		#region PublicMethods
		public SubjectIdentifier ToSubjectIdentifier()
		{
			return new SubjectIdentifier(identifier);
		}
		#endregion

		#region IAsn1Decoder Members
		void c_WUH.c_N5(c_XUH tag, bool constructed, int index)
		{
			c_YUH.c_ZUH(c_XUH.c_RVH, tag, constructed);
		}

		/// <summary>
		/// Index 0 is always the identifier. At index 1 the tag decides: c_WVH fills
		/// subjectKeyIdentifier and c_RVH fills originalSubjectKeyIdentifier.
		/// </summary>
		c_WUH c_WUH.c_AVH(c_XUH tag, bool constructed, int index)
		{
			switch (index)
			{
			case 0: // issuer-and-serial-number
				return identifier;
			case 1: // subject-key-identifier
				// Subject key identifier.
				if (tag == c_XUH.c_WVH)
				{
					subjectKeyIdentifier = new c_GXH();
					return subjectKeyIdentifier;
				}
				// Original subject key identifier.
				else if (tag == c_XUH.c_RVH)
				{
					originalSubjectKeyIdentifier = new c_GVH();
					return originalSubjectKeyIdentifier;
				}
				else
					return null;
			// For example, children tagged c_WVH then c_RVH fill both fields. A c_RVH child at
			// index 2 with no earlier c_WVH child gets null.
			case 2:
				// Original subject key identifier must have subject key identifier
				// in preceding tag.
				if (subjectKeyIdentifier != null && tag == c_XUH.c_RVH)
				{
					originalSubjectKeyIdentifier = new c_GVH();
					return originalSubjectKeyIdentifier;
				}
				else
					return null;
			default:
				return null;
			}
		}

		void c_WUH.c_BVH(byte[] data, int offset, int count)
		{}

		void c_WUH.c_VV()
		{}
		#endregion

		#region c_WUH Members
		/// <summary>
		/// Writes the identifier first, then whichever optional identifiers were decoded, in the
		/// order c_AVH reads them.
		/// </summary>
		void c_WUH.c_SGD(c_CVH encoder)
		{
			ArrayList items = new ArrayList();
			items.Add(identifier);
			// Subject key identifier.
			if (subjectKeyIdentifier != null)
				items.Add(subjectKeyIdentifier);
			// Original subject key identifier.
			if (originalSubjectKeyIdentifier != null)
				items.Add(originalSubjectKeyIdentifier);
			encoder.c_SWH(c_XUH.c_RVH, items);
		}
		#endregion
	}
	#endregion
}
