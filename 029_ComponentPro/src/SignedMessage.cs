/*
 * Builds, signs, encodes, decodes and verifies a CMS signed-data message. Decoding runs through
 * the IAsn1Node callbacks: Reset clears the state, GetChild hands out the field for each child
 * index, and EndElement settles the content and detached flag, computes digests and resolves
 * signer certificates. Encoding first checks that every signer is signed, rebuilds the certificate
 * set, and prunes unused digest algorithms; writing contentInfo then calls back into WriteTo.
 * digestAlgorithms and digests are parallel lists, so an index in one always names the same entry
 * in the other. Callers add signers, call Sign, then Encode.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Cryptography.Pkcs;

internal class SignedMessage : PkcsCore, IAsn1Node
{
	[NonSerialized]
	private CmsCertificateSet certificates;
	[NonSerialized]
	private CmsContent content;
	[NonSerialized]
	private CmsCrlSet crls;
	[NonSerialized]
	private bool detached;
	[NonSerialized]
	private CmsDigestAlgorithmSet digestAlgorithms;
	[NonSerialized]
	private ArrayList digests;
	[NonSerialized]
	private CmsEncapsulatedContentInfo encapsulatedContent;
	[NonSerialized]
	private SubjectIdentifierKind signerIdentifierType;
	[NonSerialized]
	private CertIncludeOption includeOption;
	[NonSerialized]
	private CmsContentInfo contentInfo;
	[NonSerialized]
	private CmsSignerCollection signers;
	[NonSerialized]
	private bool extendedMode;
	[NonSerialized]
	private DerInteger version;

	public SignedMessage() : this(null, false)
	{
	}

	public SignedMessage(CmsContent messageContent) : this(messageContent, false)
	{
	}

	public SignedMessage(CmsContent messageContent, bool isDetached)
	{
		includeOption = CertIncludeOption.WholeChain;
		signerIdentifierType = SubjectIdentifierKinds.IssuerAndSerialNumber;
		// Reset runs before the content fields are set because it replaces every collection and
		// wraps this object in a fresh signed-data ContentInfo.
		Reset(null);
		content = messageContent;
		encapsulatedContent = new CmsEncapsulatedContentInfo(content, isDetached);
		detached = isDetached;
	}

	/// <summary>
	/// The copy starts empty and is filled field by field. Certificates and digest arrays are added
	/// as the same object references, while each signer is cloned with the copy as its owner.
	/// </summary>
	public SignedMessage Clone()
	{
		SignedMessage copy = new SignedMessage();
		foreach (X509Certificate certificate in certificates)
		{
			copy.certificates.Add(certificate);
		}
		copy.includeOption = includeOption;
		copy.crls = crls.Clone();
		copy.encapsulatedContent = encapsulatedContent.Clone();
		if (content != null)
		{
			// When encapsulated bytes exist, the copy's content reuses the bytes of the cloned
			// encapsulated info. Detached content, which has no encapsulated bytes, gets its own
			// cloned array instead.
			if (encapsulatedContent.Bytes != null)
			{
				copy.content = new CmsContent(content.ContentType, copy.encapsulatedContent.Bytes);
			}
			else
			{
				copy.content = new CmsContent(content.ContentType, (byte[])content.Bytes.Clone());
			}
		}
		foreach (CmsSigner signer in signers)
		{
			copy.signers.InnerList.Add(signer.Clone(copy));
		}
		copy.detached = detached;
		copy.signerIdentifierType = signerIdentifierType;
		copy.extendedMode = extendedMode;
		foreach (AlgorithmIdentifier value in digestAlgorithms)
		{
			copy.digestAlgorithms.Add(value);
		}
		foreach (byte[] value2 in digests)
		{
			copy.digests.Add(value2);
		}
		return copy;
	}

	/// <summary>
	/// Reset drops signers and collections from any earlier decode, so decoding the same object
	/// again does not mix old and new entries.
	/// </summary>
	private Stream CreateDecodingStream()
	{
		Reset(null);
		return new Asn1Decoder(contentInfo);
	}

	public void Decode(byte[] encodedMessage)
	{
		if (encodedMessage == null)
		{
			throw new ArgumentNullException("encodedMessage");
		}
		Stream stream = CreateDecodingStream();
		stream.Write(encodedMessage, 0, encodedMessage.Length);
		stream.Close();
	}

	public byte[] Encode()
	{
		Asn1OutputStream output = new Asn1OutputStream();
		Encode(output);
		return output.GetBytes();
	}

	/// <summary>
	/// Returns the cached digest when an algorithm with the same OID string is already listed.
	/// Otherwise it hashes the content, caches the result and returns it. For example, with [A]
	/// cached, a call for B appends B, giving [A, B]; the next call for B returns digests[1].
	/// </summary>
	internal byte[] GetContentDigest(AlgorithmIdentifier algorithm)
	{
		int i = 0;
		while (i < digestAlgorithms.Count)
		{
			if (algorithm.Oid.Value != digestAlgorithms[i].Oid.Value)
			{
				i++;
				continue;
			}
			return (byte[])digests[i];
		}
		// The stored identifier always carries an explicit NULL parameter, whatever parameters the
		// caller passed.
		algorithm = new AlgorithmIdentifier(algorithm.Oid, new Asn1Null().ToDer());
		HashAlgorithm hashAlgorithm = algorithm.CreateHashAlgorithm();
		byte[] result;
		if (hashAlgorithm != null)
		{
			byte[] data = content.Bytes;
			result = hashAlgorithm.ComputeHash(data, 0, data.Length);
		}
		else
		{
			// An algorithm with no hash implementation still gets a slot holding null, which keeps
			// both lists the same length.
			result = null;
		}
		digestAlgorithms.Add(algorithm);
		digests.Add(result);
		return result;
	}

	/// <summary>
	/// Existing signers are detached from this message before the signer collection is replaced.
	/// content, encapsulatedContent and detached are left untouched, so detached content set before
	/// Decode survives.
	/// </summary>
	internal void Reset(CmsContentInfo info)
	{
		if (info == null)
		{
			info = new CmsContentInfo(this, new ObjectIdentifier("1.2.840.113549.1.7.2"));
		}
		if (signers != null)
		{
			for (int i = 0; i < signers.Count; i++)
			{
				signers[i].SetOwner(null);
			}
		}
		version = new DerInteger(0);
		signers = new CmsSignerCollection(this);
		digestAlgorithms = new CmsDigestAlgorithmSet();
		digests = new ArrayList();
		crls = new CmsCrlSet();
		certificates = new CmsCertificateSet();
		contentInfo = info;
	}

	/// <summary>
	/// The single-element check runs first so that only one well-formed element is parsed. Only the
	/// outer ContentInfo type is compared with the signed-data identifier.
	/// </summary>
	public static bool IsSignedData(byte[] data, int offset, int count)
	{
		if (!Asn1Decoder.IsSingleElement(data, offset, count))
		{
			return false;
		}
		CmsContentInfo info = new CmsContentInfo(true);
		Asn1Decoder.Decode(info, data, offset, count);
		return info.ContentType.Value == "1.2.840.113549.1.7.2";
	}

	public void Decode(Stream input)
	{
		if (input == null)
		{
			throw new ArgumentNullException("input");
		}
		Stream stream = CreateDecodingStream();
		PkcsCore.CopyStream(input, stream);
		stream.Close();
		// The caller's input stream is closed as well.
		input.Close();
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		// Indices 0 to 3 are the fixed fields in order. encapsulatedContent is replaced so decoded
		// values never mix with the old ones.
		switch (index)
		{
		case 0:
			return version;
		case 1:
			return digestAlgorithms;
		case 2:
			return encapsulatedContent = new CmsEncapsulatedContentInfo();
		case 3:
			return signers;
		default:
			switch (index)
			{
			// These two indices map to the implicitly tagged certificate set (tag 0) and CRL set
			// (tag 1). Certificates fill the existing set, while CRLs get a new one.
			case 65536:
				return new Asn1ImplicitTag(certificates, 0, Asn1ElementTag.Set);
			case 65537:
				return new Asn1ImplicitTag(crls = new CmsCrlSet(), 1, Asn1ElementTag.Set);
			default:
				return null;
			}
		}
	}

	void IAsn1Node.EndElement()
	{
		// Missing encapsulated bytes mean the message is detached. The content must already have
		// been supplied, or it defaults to an empty one, and its type must match the encapsulated
		// type.
		if (encapsulatedContent.Bytes == null)
		{
			if (content == null)
			{
				content = new CmsContent(new byte[0]);
			}
			if (content.ContentType.Value != encapsulatedContent.ContentType.Value.Value)
			{
				throw new CryptographicException("Detached content type does not correspond to encapsulated content type.");
			}
			detached = true;
		}
		else
		{
			detached = false;
			content = new CmsContent(encapsulatedContent.ContentType.Value, encapsulatedContent.Bytes);
		}
		// Reset emptied digests, so appending one entry per algorithm keeps the two lists aligned.
		for (int i = 0; i < digestAlgorithms.Count; i++)
		{
			HashAlgorithm hashAlgorithm = digestAlgorithms[i].CreateHashAlgorithm();
			byte[] value;
			if (hashAlgorithm != null)
			{
				byte[] data = content.Bytes;
				value = hashAlgorithm.ComputeHash(data, 0, data.Length);
			}
			else
			{
				value = null;
			}
			digests.Add(value);
		}
		// Signers get their owner only after decoding, then look up their certificates among the
		// decoded ones using the current identifier kind.
		using (CmsCertificateLookup certificateStore = new CmsCertificateLookup(certificates))
		{
			foreach (CmsSigner signer in signers)
			{
				signer.SetOwner(this);
				signer.ResolveCertificate(certificateStore, signerIdentifierType);
			}
		}
	}

	void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		int versionNumber;
		// Any content type other than the one tested here forces version 3. Otherwise the version
		// is 1, unless some signer has version 3.
		if (encapsulatedContent.ContentType.Value.Value != "1.2.840.113549.1.7.1")
		{
			versionNumber = 3;
		}
		else
		{
			versionNumber = 1;
			IEnumerator enumerator = signers.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					if (((CmsSigner)enumerator.Current).Version == 3)
					{
						versionNumber = 3;
						break;
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
		}
		version = new DerInteger(versionNumber);
		// Detached messages, or messages with no content, write no encapsulated bytes, whatever
		// those bytes held before.
		if (!detached && content != null)
		{
			encapsulatedContent.Bytes = content.Bytes;
		}
		else
		{
			encapsulatedContent.Bytes = null;
		}
		ArrayList arrayList = new ArrayList();
		arrayList.Add(version);
		arrayList.Add(digestAlgorithms);
		arrayList.Add(encapsulatedContent);
		// Empty certificate and CRL sets are omitted. The order written is version, algorithms,
		// content, certificates, CRLs, signers.
		if (certificates != null && certificates.Count > 0)
		{
			arrayList.Add(new Asn1ImplicitTag(certificates, 0, Asn1ElementTag.Set));
		}
		if (crls != null && crls.Count > 0)
		{
			arrayList.Add(new Asn1ImplicitTag(crls, 1, Asn1ElementTag.Set));
		}
		arrayList.Add(signers);
		writer.WriteConstructed(Asn1ElementTag.Sequence, arrayList);
	}

	public void Encode(Stream output)
	{
		if (output == null)
		{
			throw new ArgumentNullException("output");
		}
		for (int i = 0; i < signers.Count; i++)
		{
			CmsSigner signer = signers[i];
			if (!signer.IsSigned)
			{
				throw new CryptographicException("Some of the signers don't have a signature. Please call the Sign method prior to encoding the data.");
			}
		}
		// LeaveExisting, or having no signers, keeps the current certificates. None empties the
		// set, and any other option rebuilds it from each signer.
		if (includeOption != CertIncludeOption.LeaveExisting && signers.Count > 0)
		{
			certificates.Clear();
			if (includeOption != CertIncludeOption.None)
			{
				for (int j = 0; j < signers.Count; j++)
				{
					signers[j].AddCertificate(certificates, includeOption);
				}
			}
		}
		// Removes algorithms that no signer digests with. k-- keeps the index on the element that
		// moved down: with [A, B, C] and B unused, B is removed and the next check lands on C at
		// index 1.
		for (int k = 0; k < digestAlgorithms.Count; k++)
		{
			AlgorithmIdentifier algorithm = digestAlgorithms[k];
			bool flag = false;
			for (int l = 0; l < signers.Count; l++)
			{
				if (signers[l].DigestsWith(algorithm))
				{
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				digestAlgorithms.RemoveAt(k);
				digests.RemoveAt(k);
				k--;
			}
		}
		Asn1Writer writer = new Asn1Writer(output);
		// Writing contentInfo calls back into WriteTo for the signed-data body.
		writer.Write(contentInfo);
		writer.Flush();
	}

	public void Sign() { Sign(SigningFlags.None); }
	/// <summary>
	/// Signers that are already signed are skipped, so calling Sign again only signs newly added
	/// signers.
	/// </summary>
	public void Sign(SigningFlags flags)
	{
		for (int i = 0; i < signers.Count; i++)
		{
			CmsSigner signer = signers[i];
			if (!signer.IsSigned)
			{
				signer.Sign(flags);
			}
		}
	}

	public SignatureValidationResult Verify()
	{
		return Verify(false, ChainPolicyFlags.None, CertificateValidator.DefaultEngine);
	}

	public SignatureValidationResult Verify(bool signatureOnly, ChainPolicyFlags flags)
	{
		return Verify(signatureOnly, flags, CertificateValidator.DefaultEngine);
	}

	/// <summary>
	/// Every signer is checked, and the results are merged into one; there is no early exit on
	/// failure.
	/// </summary>
	public SignatureValidationResult Verify(bool signatureOnly, ChainPolicyFlags flags, CertificateChainEngine chainEngine)
	{
		if (signers.Count == 0)
		{
			throw new CryptographicException("The message is not signed by any signers.");
		}
		SignatureValidationResult signatureValidationResult = new SignatureValidationResult();
		IEnumerator enumerator = signers.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				CmsSigner signer = (CmsSigner)enumerator.Current;
				SignatureValidationResult signatureValidationResult2 = signer.CheckSignature(signatureOnly, flags, chainEngine);
				signatureValidationResult.Merge(signatureValidationResult2);
			}
		}
		finally
		{
			IDisposable disposable = enumerator as IDisposable;
			if (disposable != null)
			{
				disposable.Dispose();
			}
		}
		return signatureValidationResult;
	}

	public SubjectIdentifierKind SignerIdentifierType
	{
		get { return signerIdentifierType; }
		set
		{
			// When the value is the same object as the current one, nothing happens. Otherwise
			// every signer re-resolves its certificate against the current certificate set.
			if ((object)signerIdentifierType == (object)value)
			{
				return;
			}
			signerIdentifierType = value;
			using (CmsCertificateLookup certificateStore = new CmsCertificateLookup(certificates))
			{
				foreach (CmsSigner signer in signers)
				{
					signer.ResolveCertificate(certificateStore, signerIdentifierType);
				}
			}
		}
	}

	public CmsCrlSet Crls
	{
		get { return crls; }
	}

	public CmsCertificateSet Certificates
	{
		get { return certificates; }
	}

	public CmsContent Content
	{
		get { return content; }
		set
		{
			// Changing content after any signature exists would invalidate it, so the setter
			// refuses. The digest caches are cleared because they were computed over the old
			// content.
			for (int i = 0; i < signers.Count; i++)
			{
				CmsSigner signer = signers[i];
				if (signer.IsSigned)
				{
					throw new CryptographicException("Cannot change content of a message that was already signed.");
				}
			}
			encapsulatedContent = new CmsEncapsulatedContentInfo(value, detached);
			content = value;
			digestAlgorithms.InnerList.Clear();
			digests.Clear();
		}
	}

	internal ObjectIdentifier ContentType
	{
		get { return encapsulatedContent.ContentType.Value; }
	}

	public bool Detached
	{
		get { return detached; }
		// Only the flag changes; WriteTo reads it when deciding whether to embed the content
		// bytes.
		set { detached = value; }
	}

	public CertIncludeOption CertificateIncludeOption
	{
		get { return includeOption; }
		set { includeOption = value; }
	}

	public CmsSignerCollection Signers
	{
		get { return signers; }
	}

	public bool ExtendedMode
	{
		get { return extendedMode; }
		set { extendedMode = value; }
	}
}
