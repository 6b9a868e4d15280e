/// <summary>
/// One recipient with its encrypted key. The recipient is named either by issuer and serial number
/// or by a key identifier.
/// </summary>
internal class c_XMD : c_A1B
{
	void c_A1B.c_XRA(c_B1B tag, bool constructed, int index)
	{
		c_LYB.c_Z8B(c_B1B.c_Y8B, tag, constructed);
	}

	c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
	{
		switch (index)
		{
		case 0:
			// Once an index-65536 element has set the key identifier, index 0 is the encrypted key
			// and index 1 is skipped. Otherwise index 0 is the issuer-and-serial identifier and
			// index 1 is the key.
			if (_recipientKeyIdentifier == null)
			{
				_subjectIdentifier = new ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier(
					ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifierType.IssuerAndSerialNumber);
				return _subjectIdentifier.c_ULD();
			}
			_encryptedKey = new ComponentPro.Security.Cryptography.DerOctetString();
			return _encryptedKey;
		case 1:
			if (_recipientKeyIdentifier == null)
			{
				_encryptedKey = new ComponentPro.Security.Cryptography.DerOctetString();
				return _encryptedKey;
			}
			return null;
		case 65536:
			_recipientKeyIdentifier = new RecipientKeyIdentifier();
			return new c_DAD(_recipientKeyIdentifier, 0, c_B1B.c_Y8B);
		default:
			return null;
		}
	}

	void c_A1B.c_KLB()
	{
		// The subject identifier is only derived from the key identifier after reading ends, so
		// c_NLD is unset until then.
		if (_recipientKeyIdentifier != null)
		{
			_subjectIdentifier = _recipientKeyIdentifier.c_ZMD();
		}
	}

	void c_A1B.c_D1B(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
	{
	}

	void c_A1B.c_H1B(c_E1B writer)
	{
		// Writing mirrors reading: the key-identifier form is wrapped the same way it was
		// unwrapped.
		if (_recipientKeyIdentifier == null)
		{
			writer.c_B9B(new c_A1B[] { _subjectIdentifier.c_ULD(), _encryptedKey });
			return;
		}
		writer.c_B9B(new c_A1B[]
		{
			new c_DAD(_recipientKeyIdentifier, 0, c_B1B.c_Y8B), _encryptedKey
		});
	}

	public System.Byte[] c_QLD
	{
		get
		{
			return _encryptedKey.c_ZEA;
		}
	}

	public ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier c_NLD
	{
		get
		{
			return _subjectIdentifier;
		}
	}

	private ComponentPro.Security.Cryptography.DerOctetString _encryptedKey;
	private ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier _subjectIdentifier;
	private c_XMD.RecipientKeyIdentifier _recipientKeyIdentifier;

	/// <summary>
	/// Key identifier, then an optional date, then an optional raw element. A raw element at index
	/// 2 is accepted only after a date.
	/// </summary>
	private class RecipientKeyIdentifier : c_A1B
	{
		void c_A1B.c_XRA(c_B1B tag, bool constructed, int index)
		{
			c_LYB.c_Z8B(c_B1B.c_Y8B, tag, constructed);
		}

		c_A1B c_A1B.c_C1B(c_B1B tag, bool constructed, int index)
		{
			switch (index)
			{
				case 0:
					return _subjectKeyIdentifier;
				case 1:
					// At index 1 the tag decides: a date tag reads a date, a c_Y8B tag reads the
					// raw element, and anything else is skipped.
					if (tag == c_B1B.c_U8C)
					{
						_date = new c_TRD();
						return _date;
					}
					else
					{
						if (tag == c_B1B.c_Y8B)
						{
							_other = new c_LXB();
							return _other;
						}
						return null;
					}
				case 2:
					if (_date != null && tag == c_B1B.c_Y8B)
					{
						_other = new c_LXB();
						return _other;
					}
					return null;
				default:
					return null;
			}
		}

		void c_A1B.c_KLB()
		{
		}

		void c_A1B.c_D1B(System.Byte[] buffer, System.Int32 offset, System.Int32 count)
		{
		}

		void c_A1B.c_H1B(c_E1B writer)
		{
			// Absent optional parts are left out rather than written empty.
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
			writer.c_K0C(c_B1B.c_Y8B, arrayList);
		}

		public ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier c_ZMD()
		{
			return new ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier(_subjectKeyIdentifier);
		}

		private c_TRD _date;
		private c_LXB _other;
		private readonly ComponentPro.Security.Cryptography.DerOctetString _subjectKeyIdentifier = new ComponentPro.Security.Cryptography.DerOctetString();
	}
}
