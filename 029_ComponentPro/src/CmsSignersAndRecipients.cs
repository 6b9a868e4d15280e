using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Cryptography.Pkcs;
using Bc = Org.BouncyCastle.Asn1;
using X509Certificate = ComponentPro.Security.Certificates.X509Certificate;

/// <summary>
/// A signer of a SignedMessage (SignerInfo): it signs the content digest with signed attributes
/// (content type, signing time, message digest) by the private key of its certificate, and
/// verifies them. The element is read and written through BouncyCastle's SignerInfo.
/// </summary>
internal class CmsSigner : IAsn1Node, IAsn1RawNode
{
	private const string RsaEncryption = "1.2.840.113549.1.1.1";
	private SignedMessage _owner;
	private X509Certificate _certificate;
	private SubjectIdentifier _identifier;
	private AlgorithmIdentifier _digestAlgorithm;
	private Bc.Asn1Set _signedAttributes;
	private Bc.X509.AlgorithmIdentifier _signatureAlgorithm;
	private byte[] _signature;
	private Bc.Asn1Set _unsignedAttributes;

	internal CmsSigner()
	{
	}

	/// <summary>A signer with the certificate (and its private key), digesting with SHA-256.</summary>
	public CmsSigner(X509Certificate certificate) : this(certificate, HashAlgorithmType.SHA256)
	{
	}

	public CmsSigner(X509Certificate certificate, HashAlgorithmType hashAlgorithm)
	{
		if (certificate == null)
			throw new ArgumentNullException("certificate");
		_certificate = certificate;
		_digestAlgorithm = AlgorithmIdentifier.ForDigest(hashAlgorithm);
	}

	public X509Certificate Certificate
	{
		get { return _certificate; }
	}

	/// <summary>A copy bound to another message.</summary>
	internal CmsSigner Clone(SignedMessage owner)
	{
		CmsSigner copy = (CmsSigner)MemberwiseClone();
		copy._owner = owner;
		return copy;
	}

	/// <summary>Binds the signer to a message (null unbinds it).</summary>
	internal void SetOwner(SignedMessage owner)
	{
		_owner = owner;
	}

	/// <summary>
	/// Finds the signer's certificate in the message's certificates when it is not known, and
	/// names an unsigned signer's certificate the given way.
	/// </summary>
	internal void ResolveCertificate(CmsCertificateLookup certificates, SubjectIdentifierKind identifierType)
	{
		if (_certificate == null && certificates != null && _identifier != null)
			_certificate = certificates.Find(_identifier);
		if (_signature == null && _certificate != null)
			_identifier = new SubjectIdentifier(_certificate, identifierType.Type);
	}

	/// <summary>The SignerInfo version: 3 for a key identifier, 1 otherwise.</summary>
	internal int Version
	{
		get { return _identifier != null && _identifier.Type == SubjectIdentifierType.SubjectKeyIdentifier ? 3 : 1; }
	}

	/// <summary>True once signed (or read from a message).</summary>
	internal bool IsSigned
	{
		get { return _signature != null; }
	}

	/// <summary>Adds the signer's certificate to the message's certificates.</summary>
	internal void AddCertificate(CmsCertificateSet certificates, CertIncludeOption option)
	{
		if (_certificate == null)
			return;
		byte[] raw = _certificate.GetRawCertData();
		foreach (X509Certificate present in certificates)
			if (DerInteger.ArrayEquals(present.GetRawCertData(), raw))
				return;
		certificates.Add(_certificate);
	}

	/// <summary>True when the signer digests with the algorithm.</summary>
	internal bool DigestsWith(AlgorithmIdentifier algorithm)
	{
		return _digestAlgorithm != null && _digestAlgorithm.Oid.Value == algorithm.Oid.Value;
	}

	private HashAlgorithmType HashType
	{
		get { return _digestAlgorithm.GetHashAlgorithm(); }
	}

	private byte[] Hash(byte[] data)
	{
		using (HashAlgorithm hash = _digestAlgorithm.CreateHashAlgorithm())
			return hash.ComputeHash(data);
	}

	/// <summary>Signs the message content.</summary>
	internal void Sign(SigningFlags flags)
	{
		if (_owner == null)
			throw new CryptographicException("The signer is not associated with a message.");
		if (!_certificate.HasPrivateKey())
			throw new CryptographicException("The signer certificate has no private key.");
		byte[] digest = _owner.GetContentDigest(_digestAlgorithm);
		Bc.Asn1EncodableVector attributes = new Bc.Asn1EncodableVector();
		attributes.Add(new Bc.Cms.Attribute(Bc.Cms.CmsAttributes.ContentType,
			new Bc.DerSet(new Bc.DerObjectIdentifier(_owner.ContentType.Value))));
		attributes.Add(new Bc.Cms.Attribute(Bc.Cms.CmsAttributes.SigningTime,
			new Bc.DerSet(new Bc.Cms.Time(DateTime.UtcNow))));
		attributes.Add(new Bc.Cms.Attribute(Bc.Cms.CmsAttributes.MessageDigest,
			new Bc.DerSet(new Bc.DerOctetString(digest))));
		_signedAttributes = new Bc.DerSet(attributes);
		_signatureAlgorithm = new Bc.X509.AlgorithmIdentifier(new Bc.DerObjectIdentifier(RsaEncryption), Bc.DerNull.Instance);
		_signature = _certificate.SignDigest(Hash(_signedAttributes.GetEncoded(Bc.Asn1Encodable.Der)), HashType, false);
	}

	/// <summary>
	/// Checks the signature over the content digest (through the signed attributes when there
	/// are any) and, unless signatureOnly, the certificate's chain.
	/// </summary>
	internal SignatureValidationResult CheckSignature(bool signatureOnly, ChainPolicyFlags flags, CertificateChainEngine chainEngine)
	{
		SignatureValidationResult result = new SignatureValidationResult();
		if (_certificate == null)
		{
			result.AddStatus(SignatureValidationStatus.CertificateNotAvailable);
			return result;
		}
		byte[] digest = _owner.GetContentDigest(_digestAlgorithm);
		if (digest == null)
		{
			result.AddStatus(SignatureValidationStatus.UnsupportedDigestAlgorithm);
			return result;
		}
		byte[] signed = digest;
		if (_signedAttributes != null)
		{
			Bc.Cms.AttributeTable table = new Bc.Cms.AttributeTable(_signedAttributes);
			Bc.Cms.Attribute messageDigest = table[Bc.Cms.CmsAttributes.MessageDigest];
			Bc.Cms.Attribute contentType = table[Bc.Cms.CmsAttributes.ContentType];
			if (messageDigest == null || !DerInteger.ArrayEquals(
				Bc.Asn1OctetString.GetInstance(messageDigest.AttrValues[0]).GetOctets(), digest))
				result.AddStatus(SignatureValidationStatus.InvalidSignature);
			if (contentType != null && Bc.DerObjectIdentifier.GetInstance(contentType.AttrValues[0]).Id != _owner.ContentType.Value)
				result.AddStatus(SignatureValidationStatus.ContentTypeMismatch);
			signed = Hash(_signedAttributes.GetEncoded(Bc.Asn1Encodable.Der));
		}
		try
		{
			if (!_certificate.VerifySignature(signed, HashType, _signature))
				result.AddStatus(SignatureValidationStatus.InvalidSignature);
		}
		catch (CryptographicException)
		{
			result.AddStatus(SignatureValidationStatus.InvalidSignature);
		}
		if (!signatureOnly)
			result.AddCertificateResult(_certificate.ValidateCertificateChain(null, flags, chainEngine));
		return result;
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		return null;
	}

	void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
	{
		byte[] encoded = new byte[count];
		Array.Copy(buffer, offset, encoded, 0, count);
		Bc.Cms.SignerInfo info = Bc.Cms.SignerInfo.GetInstance(Bc.Asn1Object.FromByteArray(encoded));
		Bc.Asn1Encodable id = info.SignerID.ID;
		if (info.SignerID.IsTagged)
			_identifier = new SubjectIdentifier(new DerOctetString(Bc.Asn1OctetString.GetInstance(id).GetOctets()));
		else
		{
			_identifier = new SubjectIdentifier(SubjectIdentifierType.IssuerAndSerialNumber);
			Asn1Decoder.Decode(_identifier.GetIssuerAndSerialNumber(), id.GetDerEncoded());
		}
		_digestAlgorithm = AlgorithmIdentifier.FromStructure(info.DigestAlgorithm);
		_signedAttributes = info.SignedAttrs;
		_signatureAlgorithm = info.DigestEncryptionAlgorithm;
		_signature = info.EncryptedDigest.GetOctets();
		_unsignedAttributes = info.UnsignedAttrs;
	}

	void IAsn1Node.EndElement()
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		Bc.Cms.SignerIdentifier id;
		if (_identifier.Type == SubjectIdentifierType.SubjectKeyIdentifier)
			id = new Bc.Cms.SignerIdentifier(new Bc.DerOctetString(_identifier.KeyIdentifier));
		else
			id = new Bc.Cms.SignerIdentifier(Bc.Cms.IssuerAndSerialNumber.GetInstance(Bc.Asn1Object.FromByteArray(_identifier.IssuerAndSerialNumber)));
		Bc.X509.AlgorithmIdentifier digest = Bc.X509.AlgorithmIdentifier.GetInstance(Bc.Asn1Object.FromByteArray(Asn1Writer.Encode(_digestAlgorithm)));
		Bc.Cms.SignerInfo info = new Bc.Cms.SignerInfo(id, digest, _signedAttributes, _signatureAlgorithm,
			new Bc.DerOctetString(_signature), _unsignedAttributes);
		writer.WriteEncoded(info.GetEncoded(Bc.Asn1Encodable.Der));
	}
}

/// <summary>The signers of a SignedMessage.</summary>
internal class CmsSignerCollection : Asn1NodeCollection, IAsn1Node
{
	private readonly SignedMessage _owner;

	internal CmsSignerCollection(SignedMessage owner) : base(Asn1ElementTag.Set)
	{
		_owner = owner;
	}

	public new CmsSigner this[int index]
	{
		get { return (CmsSigner)base[index]; }
	}

	/// <summary>Adds a signer and binds it to the message.</summary>
	public void Add(CmsSigner signer)
	{
		if (signer == null)
			throw new ArgumentNullException("signer");
		base.Add(signer);
		signer.SetOwner(_owner);
		signer.ResolveCertificate(null, _owner.SignerIdentifierType);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		CmsSigner signer = new CmsSigner();
		base.Add(signer);
		return signer;
	}
}

/// <summary>
/// A key-transport recipient (KeyTransRecipientInfo): the content-encryption key encrypted
/// with the RSA key of the recipient's certificate (PKCS#1 v1.5). The element is read and
/// written through BouncyCastle's KeyTransRecipientInfo.
/// </summary>
internal class CmsKeyTransRecipient : CmsRecipient, IAsn1Node, IAsn1RawNode
{
	private const string RsaEncryption = "1.2.840.113549.1.1.1";
	private X509Certificate _certificate;
	private SubjectIdentifier _identifier;
	private AlgorithmIdentifier _algorithm;
	private byte[] _encryptedKey;

	internal CmsKeyTransRecipient()
	{
	}

	/// <summary>A recipient for the certificate, named by issuer and serial number.</summary>
	public CmsKeyTransRecipient(X509Certificate certificate)
	{
		if (certificate == null)
			throw new ArgumentNullException("certificate");
		_certificate = certificate;
		_identifier = new SubjectIdentifier(certificate, SubjectIdentifierType.IssuerAndSerialNumber);
		_algorithm = new AlgorithmIdentifier(new ObjectIdentifier(RsaEncryption), new Asn1Null().ToDer());
	}

	/// <summary>
	/// The recipient's certificate with its private key: the own one, or with the key store
	/// one of the current user's or the machine's personal store.
	/// </summary>
	private X509Certificate FindKeyCertificate(bool useKeyStore)
	{
		if (_certificate != null && _certificate.HasPrivateKey())
			return _certificate;
		if (!useKeyStore || _identifier == null)
			return null;
		foreach (StoreLocation location in new StoreLocation[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
		{
			using (X509Store store = new X509Store(StoreName.My, location))
			{
				try
				{
					store.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
				}
				catch (CryptographicException)
				{
					// a store that does not exist holds no key
					continue;
				}
				foreach (X509Certificate2 candidate in store.Certificates)
				{
					if (!candidate.HasPrivateKey)
						continue;
					X509Certificate certificate = new X509Certificate(candidate);
					if (_identifier.Matches(certificate))
						return certificate;
				}
			}
		}
		return null;
	}

	internal override bool CanDecryptKey(bool useKeyStore)
	{
		return FindKeyCertificate(useKeyStore) != null;
	}

	internal override CmsRecipient Clone()
	{
		CmsKeyTransRecipient copy = new CmsKeyTransRecipient();
		copy._certificate = _certificate;
		copy._identifier = _identifier;
		copy._algorithm = _algorithm;
		copy._encryptedKey = _encryptedKey == null ? null : (byte[])_encryptedKey.Clone();
		return copy;
	}

	internal override void ResolveCertificate(CmsCertificateLookup certificates, SubjectIdentifierKind settings)
	{
		if (_certificate == null && certificates != null && _identifier != null)
			_certificate = certificates.Find(_identifier);
	}

	/// <summary>The decrypted content-encryption key, or null without the private key.</summary>
	internal override byte[] GetContentEncryptionKey(bool useKeyStore)
	{
		X509Certificate certificate = FindKeyCertificate(useKeyStore);
		if (certificate == null || _encryptedKey == null)
			return null;
		return certificate.DecryptRawData(_encryptedKey, false);
	}

	public override X509Certificate Certificate
	{
		get { return _certificate; }
	}

	/// <summary>The engine the recipient certificate is checked with.</summary>
	public override CertificateChainEngine ChainEngine
	{
		get { return CertificateValidator.DefaultEngine; }
	}

	public override byte[] EncryptedKey
	{
		get { return _encryptedKey; }
	}

	internal override bool IsKeyAvailable
	{
		get { return FindKeyCertificate(false) != null; }
	}

	public override AlgorithmIdentifier KeyEncryptionAlgorithm
	{
		get { return _algorithm; }
	}

	public override SubjectIdentifier RecipientIdentifier
	{
		get { return _identifier; }
	}

	internal override int Version
	{
		get { return _identifier != null && _identifier.Type == SubjectIdentifierType.SubjectKeyIdentifier ? 2 : 0; }
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		return null;
	}

	void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
	{
		byte[] encoded = new byte[count];
		Array.Copy(buffer, offset, encoded, 0, count);
		Bc.Cms.KeyTransRecipientInfo info = Bc.Cms.KeyTransRecipientInfo.GetInstance(Bc.Asn1Object.FromByteArray(encoded));
		Bc.Asn1Encodable id = info.RecipientIdentifier.ID;
		if (info.RecipientIdentifier.IsTagged)
			_identifier = new SubjectIdentifier(new DerOctetString(Bc.Asn1OctetString.GetInstance(id).GetOctets()));
		else
		{
			_identifier = new SubjectIdentifier(SubjectIdentifierType.IssuerAndSerialNumber);
			Asn1Decoder.Decode(_identifier.GetIssuerAndSerialNumber(), id.GetDerEncoded());
		}
		_algorithm = AlgorithmIdentifier.FromStructure(info.KeyEncryptionAlgorithm);
		_encryptedKey = info.EncryptedKey.GetOctets();
	}

	void IAsn1Node.EndElement()
	{
	}

	/// <summary>Writes the entry; a new recipient encrypts the message's content key first.</summary>
	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		if (_encryptedKey == null)
		{
			EnvelopedMessage message = Owner as EnvelopedMessage;
			if (message == null)
				throw new CryptographicException("The recipient is not associated with a message.");
			_encryptedKey = _certificate.EncryptRawData(message.GetContentEncryptionKey());
		}
		Bc.Cms.RecipientIdentifier id;
		if (_identifier.Type == SubjectIdentifierType.SubjectKeyIdentifier)
			id = new Bc.Cms.RecipientIdentifier(new Bc.DerOctetString(_identifier.KeyIdentifier));
		else
			id = new Bc.Cms.RecipientIdentifier(Bc.Cms.IssuerAndSerialNumber.GetInstance(Bc.Asn1Object.FromByteArray(_identifier.IssuerAndSerialNumber)));
		Bc.Cms.KeyTransRecipientInfo info = new Bc.Cms.KeyTransRecipientInfo(id,
			Bc.X509.AlgorithmIdentifier.GetInstance(Bc.Asn1Object.FromByteArray(Asn1Writer.Encode(_algorithm))),
			new Bc.DerOctetString(_encryptedKey));
		writer.WriteEncoded(info.GetEncoded(Bc.Asn1Encodable.Der));
	}
}

/// <summary>
/// A key-agreement recipient ([1] KeyAgreeRecipientInfo). This build keeps it as read and writes
/// it back; it yields no key.
/// </summary>
internal class CmsKeyAgreeRecipient : CmsRecipient, IAsn1Node, IAsn1RawNode
{
	private byte[] _encoded;

	internal override bool CanDecryptKey(bool useKeyStore)
	{
		return false;
	}

	internal override CmsRecipient Clone()
	{
		CmsKeyAgreeRecipient copy = new CmsKeyAgreeRecipient();
		copy._encoded = _encoded;
		return copy;
	}

	internal override void ResolveCertificate(CmsCertificateLookup certificates, SubjectIdentifierKind settings)
	{
	}

	internal override byte[] GetContentEncryptionKey(bool useKeyStore)
	{
		return null;
	}

	public override X509Certificate Certificate
	{
		get { return null; }
	}

	public override CertificateChainEngine ChainEngine
	{
		get { return CertificateValidator.DefaultEngine; }
	}

	public override byte[] EncryptedKey
	{
		get { return null; }
	}

	internal override bool IsKeyAvailable
	{
		get { return false; }
	}

	public override AlgorithmIdentifier KeyEncryptionAlgorithm
	{
		get { return null; }
	}

	public override SubjectIdentifier RecipientIdentifier
	{
		get { return null; }
	}

	internal override int Version
	{
		get { return 3; }
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		return null;
	}

	void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
	{
		_encoded = new byte[count];
		Array.Copy(buffer, offset, _encoded, 0, count);
		// Kept with its SEQUENCE identifier; CmsRecipientCollection writes it under the [1] tag again.
		_encoded[0] = 0x30;
	}

	void IAsn1Node.EndElement()
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		writer.WriteEncoded(_encoded);
	}
}
