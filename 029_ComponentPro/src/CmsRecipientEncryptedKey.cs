/// <summary>
/// Reads and writes one recipient encrypted key entry: a Sequence of a recipient identifier and an
/// encrypted key held as an octet string. The identifier is either an issuer and serial number or
/// an implicitly tagged key identifier. Which form was read decides how later children and WriteTo
/// are handled.
/// </summary>
internal class CmsRecipientEncryptedKey : IAsn1Node
{
	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		switch (index)
		{
		case 0:
			// With no key identifier read yet, index 0 is the issuer-and-serial form, filled
			// through the new SubjectIdentifier. Once a key identifier exists, index 0 is taken as
			// the encrypted key.
			if (_recipientKeyIdentifier == null)
			{
				_subjectIdentifier = new ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier(
					ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifierType.IssuerAndSerialNumber);
				return _subjectIdentifier.GetIssuerAndSerialNumber();
			}
			_encryptedKey = new ComponentPro.Security.Cryptography.DerOctetString();
			return _encryptedKey;
		case 1:
			// Index 1 is the encrypted key only in the issuer-and-serial form. With a key
			// identifier it returns null.
			if (_recipientKeyIdentifier == null)
			{
				_encryptedKey = new ComponentPro.Security.Cryptography.DerOctetString();
				return _encryptedKey;
			}
			return null;
		case 65536:
			// Index 65536 creates the key identifier, read through an implicit tag 0 wrapper.
			_recipientKeyIdentifier = new RecipientKeyIdentifier();
			return new Asn1ImplicitTag(_recipientKeyIdentifier, 0, Asn1ElementTag.Sequence);
		default:
			return null;
		}
	}

	void IAsn1Node.EndElement()
	{
		// The subject identifier is only derived from the key identifier after reading ends, so
		// RecipientIdentifier is unset until then.
		if (_recipientKeyIdentifier != null)
		{
			_subjectIdentifier = _recipientKeyIdentifier.ToSubjectIdentifier();
		}
	}

	void IAsn1Node.SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		if (_recipientKeyIdentifier == null)
		{
			// _subjectIdentifier must be set here, because this form is chosen whenever no key
			// identifier exists.
			writer.WriteSequence(new IAsn1Node[] { _subjectIdentifier.GetIssuerAndSerialNumber(), _encryptedKey });
			return;
		}
		writer.WriteSequence(new IAsn1Node[]
		{
			new Asn1ImplicitTag(_recipientKeyIdentifier, 0, Asn1ElementTag.Sequence), _encryptedKey
		});
	}

	public System.Byte[] EncryptedKey
	{
		get
		{
			return _encryptedKey.Value;
		}
	}

	public ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier RecipientIdentifier
	{
		get
		{
			return _subjectIdentifier;
		}
	}

	private ComponentPro.Security.Cryptography.DerOctetString _encryptedKey;
	private ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier _subjectIdentifier;
	private CmsRecipientEncryptedKey.RecipientKeyIdentifier _recipientKeyIdentifier;

	/// <summary>
	/// Parses the key identifier. Index 0 fills the preallocated _subjectKeyIdentifier in place,
	/// index 1 may be a GeneralizedTime or a Sequence, and index 2 takes a Sequence only after a
	/// date. WriteTo emits the identifier followed by whichever optional parts were read.
	/// </summary>
	private class RecipientKeyIdentifier : IAsn1Node
	{
		void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
		{
			Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
		}

		IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
		{
			switch (index)
			{
				case 0:
					return _subjectKeyIdentifier;
				case 1:
					// At index 1 the tag decides: a date tag reads a date, a Sequence tag reads the
					// raw element, and anything else is skipped.
					if (tag == Asn1ElementTag.GeneralizedTime)
					{
						_date = new Asn1Time();
						return _date;
					}
					else
					{
						if (tag == Asn1ElementTag.Sequence)
						{
							_other = new Asn1RawElement();
							return _other;
						}
						return null;
					}
				case 2:
					// A trailing Sequence is accepted here only after a date, since without one it
					// would have arrived at index 1.
					if (_date != null && tag == Asn1ElementTag.Sequence)
					{
						_other = new Asn1RawElement();
						return _other;
					}
					return null;
				default:
					return null;
			}
		}

		void IAsn1Node.EndElement()
		{
		}

		void IAsn1Node.SetContent(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
		{
		}

		void IAsn1Node.WriteTo(Asn1Writer writer)
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			arrayList.Add(_subjectKeyIdentifier);
			if (_date != null)
			{
				arrayList.Add(_date);
			}
			if (_other != null)
			{
				arrayList.Add(_other);
			}
			writer.WriteConstructed(Asn1ElementTag.Sequence, arrayList);
		}

		public ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier ToSubjectIdentifier()
		{
			return new ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier(_subjectKeyIdentifier);
		}

		private Asn1Time _date;
		private Asn1RawElement _other;
		private readonly ComponentPro.Security.Cryptography.DerOctetString _subjectKeyIdentifier = new ComponentPro.Security.Cryptography.DerOctetString();
	}
}
