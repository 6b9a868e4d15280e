/*
 * Builds, signs, encodes, decodes and validates a signed message whose ASN.1 structure is handled
 * by the message itself through IAsnElement. Encoding walks Encode(Stream) into IAsnElement.Encode
 * via the root element that Reset creates around this object; decoding goes through
 * CreateDecoderStream, CreateChild and EndDecode. The digest algorithm list and the digest list
 * are parallel and must keep the same order and length. Reset replaces all collections, so it runs
 * in the constructor and before each Decode, while the content and the detached flag survive it.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;

using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography.Pkcs;

internal class SignedMessage : ComponentPro.Security.Cryptography.Pkcs.PkcsBase, IAsnElement
{
	internal ObjectIdentifier ContentType { get { return _encapsulatedContent.ContentType.Oid; } }
	public CertificateInclusionOption CertificateInclusion { set { _certificateInclusion = value; } get { return _certificateInclusion; } }

	public ICertificateFinder CertificateFinder
	{
		set
		{
			// Setting the same finder again skips re-resolving certificates.
			if ((object)_certificateFinder == (object)value) {
				return;
			}
			_certificateFinder = value;
			// Each signer's certificate is looked up again, first in the embedded certificates via
			// the lookup and then through the new finder.
			CertificateLookup lookup = new CertificateLookup((ICollection)_certificates);
			try
			{
				foreach (SignerEntry signer in _signerInfos)
				{
					signer.ResolveCertificate(lookup, _certificateFinder);
				}
			}
			finally
			{
				((IDisposable)lookup).Dispose();
			}
		}
		get { return _certificateFinder; }
	}

	public bool CustomFlag { set { _customFlag = value; } get { return _customFlag; } }

	public CertificateCollection Certificates
	{
		get { return _certificates; }
	}

	public CrlCollection Crls
	{
		get { return _crls; }
	}

	public SignerEntryCollection SignerInfos
	{
		get { return _signerInfos; }
	}

	public ContentInfo ContentInfo
	{
		set
		{
			// Changing the content would invalidate existing signatures, so it is refused once any
			// signer has signed.
			for (int i = 0; i < _signerInfos.Count; i++)
			{
				if (_signerInfos[i].IsSigned)
				{
					throw new System.Security.Cryptography.CryptographicException("Cannot change content of a message that was already signed.");
				}
			}
			_encapsulatedContent = new EncapsulatedContentInfo(value, _detached);
			_contentInfo = value;
			// Cached digests were computed over the old content and are dropped together with
			// their algorithms, keeping both lists aligned.
			_digestAlgorithms.InnerList.Clear();
			_digests.Clear();
		}
		get { return _contentInfo; }
	}

	public bool Detached
	{
		set { _detached = value; }
		get { return _detached; }
	}

	[NonSerialized]
	private CmsVersion _version;
	[NonSerialized]
	private AlgorithmIdCollection _digestAlgorithms;
	[NonSerialized]
	private ArrayList _digests;
	[NonSerialized]
	private EncapsulatedContentInfo _encapsulatedContent;
	[NonSerialized]
	private CertificateCollection _certificates;
	[NonSerialized]
	private CertificateInclusionOption _certificateInclusion;
	[NonSerialized]
	private CrlCollection _crls;
	[NonSerialized]
	private SignerEntryCollection _signerInfos;
	[NonSerialized]
	private ContentInfo _contentInfo;
	[NonSerialized]
	private bool _detached;
	[NonSerialized]
	private ContentInfoElement _rootElement;
	[NonSerialized]
	private ICertificateFinder _certificateFinder;
	[NonSerialized]
	private bool _customFlag;
	/// <summary>
	/// Returns the content digest for an algorithm, computing and caching it on first use. Cache
	/// hits match by OID string only, so parameters are ignored; for example, a second request for
	/// the same OID returns the stored array without hashing again.
	/// </summary>
	internal byte[] GetDigest(AlgorithmId algorithm)
	{
		for (int i = 0; i < _digestAlgorithms.Count; i++) {
			if (algorithm.Oid.Value == _digestAlgorithms[i].Oid.Value) {
				return (byte[]) _digests[i];
			}
		}
		// The stored algorithm is rebuilt with ASN.1 NULL parameters, whatever parameters the
		// caller passed.
		algorithm = new AlgorithmId(algorithm.Oid, new AsnNull().GetBytes());
		HashAlgorithmBase hash = algorithm.CreateHashAlgorithm();
		byte[] digest;
		if (hash != null) {
			byte[] content = _contentInfo.Content;
			digest = hash.ComputeHash(
				content,
				0,
				content.Length
			);
		}
		else {
			// An algorithm with no hash implementation still gets a cache entry, holding null.
			digest = null;
		}
		_digestAlgorithms.Add(algorithm);
		_digests.Add(digest);
		return digest;
	}

    public void Sign() {
		Sign(default(SigningOptions));
	}

	/// <summary>
	/// Only signers not yet signed are signed, so calling this again after adding a signer leaves
	/// earlier signatures alone.
	/// </summary>
	public void Sign(SigningOptions options)
	{
		for (int i = 0; i < _signerInfos.Count; i++)
		{
			if (!_signerInfos[i].IsSigned)
			{
				_signerInfos[i].Sign(options);
			}
		}
	}

	public SignatureValidationResult Validate()
	{
		return Validate(false, ChainValidationFlags.None, RevocationCheckers.Default);
	}

	public SignatureValidationResult Validate(bool verifySignatureOnly, ChainValidationFlags flags)
	{
		return Validate(verifySignatureOnly, flags, RevocationCheckers.Default);
	}

	public SignatureValidationResult Validate(bool verifySignatureOnly, ChainValidationFlags flags, IRevocationChecker revocationChecker)
	{
		// An empty signer list is an error rather than a trivially successful result.
		if (_signerInfos.Count == 0) {
			throw new System.Security.Cryptography.CryptographicException("The message is not signed by any signers.");
		}
		SignatureValidationResult result = new SignatureValidationResult();
		foreach (SignerEntry signer in _signerInfos)
		{
			SignatureValidationResult signerResult = signer.Validate(
				verifySignatureOnly,
				flags,
				revocationChecker
			);
			// Each signer is validated on its own and the results are merged into one.
			result.Merge(signerResult);
		}
		return result;
	}

	void IAsnElement.CheckTag(AsnTag tag, bool isConstructed, int index)
	{
		AsnDecoder.CheckTag(
			AsnTag.Sequence,
			tag,
			isConstructed
		);
	}

	/// <summary>
	/// Maps each decoded child to the field that receives it. Indexes 65536 and 65537 receive
	/// certificates and CRLs, decoded as implicitly tagged sets with tags 0 and 1. A fresh CRL
	/// collection and encapsulated content are created, while the version, algorithms, certificates
	/// and signers reuse the instances Reset made.
	/// </summary>
	IAsnElement IAsnElement.CreateChild(
		AsnTag tag,
		bool isConstructed,
		int index
	)
	{
		switch (index)
		{
		case 0:
			return _version;
		case 1:
			return _digestAlgorithms;
		case 2:
			_encapsulatedContent = new EncapsulatedContentInfo();
			return _encapsulatedContent;
		case 65536:
			return new TaggedCollection(
				_certificates,
				0,
				AsnTag.ImplicitSet
			);
		case 65537:
			_crls = new CrlCollection();
			return new TaggedCollection(
				_crls,
				1,
				AsnTag.ImplicitSet
			);
		case 3:
			return _signerInfos;
		}
		return null;
	}

	void IAsnElement.SetData(
		byte[] data,
		int offset,
		int count
	)
	{
	}

	void IAsnElement.EndDecode()
	{
		// With no encapsulated content, the message is detached and the content set before Decode
		// is used. Reset does not clear it, and an empty array stands in when none was set; its
		// type must match the encoded one.
		if (_encapsulatedContent.Content == null) {
			if (_contentInfo == null) {
				_contentInfo = new ContentInfo(new byte[0]);
			}
			if (_contentInfo.ContentType.Value != _encapsulatedContent.ContentType.Oid.Value) {
				throw new System.Security.Cryptography.CryptographicException("Detached content type does not correspond to encapsulated content type.");
			}
			_detached = true;
		}
		else {
			_detached = false;
			_contentInfo = new ContentInfo(_encapsulatedContent.ContentType.Oid, _encapsulatedContent.Content);
		}
		// Digests are recomputed in the order of the decoded algorithms, so index i of each list
		// refers to the same algorithm.
		for (int i = 0; i < _digestAlgorithms.Count; i++)
		{
			HashAlgorithmBase hash = _digestAlgorithms[i].CreateHashAlgorithm();
			byte[] digest;
			if (hash != null) {
				byte[] content = _contentInfo.Content;
				digest = hash.ComputeHash(
					content,
					0,
					content.Length
				);
			}
			else {
				digest = null;
			}
			_digests.Add(digest);
		}
		CertificateLookup lookup = new CertificateLookup((ICollection)_certificates);
		try
		{
			foreach (SignerEntry signer in _signerInfos)
			{
				// Signers are attached to this message before resolving, so they can reach its
				// digests and certificates.
				signer.SetOwner(this);
				signer.ResolveCertificate(lookup, _certificateFinder);
			}
		}
		finally
		{
			((IDisposable)lookup).Dispose();
		}
	}

	void IAsnElement.Encode(AsnWriter writer)
	{
		// The version is 3 when the content type differs from that one OID. Otherwise it is 1
		// unless any signer has version 3; for example, signers of versions 1 and 3 give 3, and no
		// signers give 1.
		int version;
		if (_encapsulatedContent.ContentType.Oid.Value != "1.2.840.113549.1.7.1")
		{
			version = 3;
		}
		else
		{
			version = 1;
			foreach (SignerEntry signer in _signerInfos)
			{
				if (signer.Version == 3)
				{
					version = 3;
					break;
				}
			}
		}
		_version = new CmsVersion(version);
		// Detached messages, or those without content, are written with no embedded content.
		if (_detached || _contentInfo == null)
		{
			_encapsulatedContent.Content = null;
		}
		else
		{
			_encapsulatedContent.Content = _contentInfo.Content;
		}
		ArrayList elements = new ArrayList();
		elements.Add(_version);
		elements.Add(_digestAlgorithms);
		elements.Add(_encapsulatedContent);
		// Empty certificate and CRL sets are omitted from the output rather than written empty.
		if (_certificates != null && _certificates.Count > 0)
		{
			elements.Add(new TaggedCollection(
				_certificates,
				0,
				AsnTag.ImplicitSet
			));
		}
		if (_crls != null && _crls.Count > 0)
		{
			elements.Add(new TaggedCollection(
				_crls,
				1,
				AsnTag.ImplicitSet
			));
		}
		elements.Add(_signerInfos);
		writer.WriteConstructed(
			AsnTag.Sequence,
			elements
		);
	}

	private Stream CreateDecoderStream()
	{
		// Decoding starts from a fresh state; bytes written to the returned stream are parsed into
		// the root element, which passes this message's children back through CreateChild.
		Reset(null);
		return new AsnDecoder(_rootElement);
	}

	public void Decode(byte[] encodedMessage)
	{
		if (encodedMessage == null) {
			throw new System.ArgumentNullException("encodedMessage");
		}
		Stream decoder = CreateDecoderStream();
		decoder.Write(
			encodedMessage,
			0,
			encodedMessage.Length
		);
		decoder.Close();
	}

	public byte[] Encode()
	{
		MemoryStream output = new MemoryStream();
		Encode(output);
		return output.ToArray();
	}

	/// <summary>
	/// Checks the encoding, then decodes only the outer wrapper and compares its content type with
	/// the one Reset gives the root element.
	/// </summary>
	public static bool IsSignedMessage(
		byte[] data,
		int offset,
		int count
	)
	{
		if (!AsnDecoder.IsValidEncoding(
			    data,
			    offset,
			    count
		    )) {
			return false;
		}
		ContentInfoElement element = new ContentInfoElement(true);
		AsnDecoder.Decode(
			(IAsnElement) element,
			data,
			offset,
			count
		);
		return element.ContentType.Value == "1.2.840.113549.1.7.2";
	}

	/// <summary>
	/// Both the decoder stream and the caller's input stream are closed when decoding finishes.
	/// </summary>
	public void Decode(Stream input)
	{
		if ((object)input == null) {
			throw new System.ArgumentNullException("input");
		}
		Stream decoder = CreateDecoderStream();
		CopyStream(
			input,
			decoder
		);
		decoder.Close();
		input.Close();
	}

	public void Encode(Stream output)
	{
		if ((object)output == null) {
			throw new System.ArgumentNullException("output");
		}
		// Every signer must already be signed, since encoding does not sign.
		for (int i = 0; i < _signerInfos.Count; i++)
		{
			if (!_signerInfos[i].IsSigned)
			{
				throw new System.Security.Cryptography.CryptographicException("Some of the signers don't have a signature. Please call the Sign method prior to encoding the data.");
			}
		}
		// With an inclusion option other than None and at least one signer, the embedded
		// certificates are rebuilt from the signers. Any certificates added by hand are lost.
		if (_certificateInclusion != CertificateInclusionOption.None && _signerInfos.Count > 0)
		{
			_certificates.Clear();
			if (_certificateInclusion != 0)
			{
				for (int i = 0; i < _signerInfos.Count; i++)
				{
					_signerInfos[i].AddCertificates(
						_certificates,
						_certificateInclusion
					);
				}
			}
		}
		// Algorithms that no signer uses are removed from both parallel lists; i-- revisits the
		// index that now holds the next entry.
		for (int i = 0; i < _digestAlgorithms.Count; i++)
		{
			AlgorithmId algorithm = _digestAlgorithms[i];
			bool used = false;
			for (int j = 0; j < _signerInfos.Count; j++)
			{
				if (_signerInfos[j].UsesDigestAlgorithm(algorithm))
				{
					used = true;
					break;
				}
			}
			if (!used)
			{
				_digestAlgorithms.RemoveAt(i);
				_digests.RemoveAt(i);
				i--;
			}
		}
		AsnWriter writer = new AsnWriter(output);
		// The root element wraps this object and reaches IAsnElement.Encode for the inner
		// structure.
		writer.WriteElement(_rootElement);
		writer.Flush();
	}

	/// <summary>
	/// Detaches existing signers and replaces every collection and the root element, leaving the
	/// content, the detached flag and the options untouched. A null root gets a new one that wraps
	/// this message.
	/// </summary>
	internal void Reset(ContentInfoElement rootElement)
	{
		if (rootElement == null) {
			rootElement = new ContentInfoElement(this, new ObjectIdentifier("1.2.840.113549.1.7.2"));
		}
		if (_signerInfos != null)
		{
			for (int i = 0; i < _signerInfos.Count; i++)
			{
				_signerInfos[i].SetOwner(null);
			}
		}
		_version = new CmsVersion(0);
		_signerInfos = new SignerEntryCollection(this);
		_digestAlgorithms = new AlgorithmIdCollection();
		_digests = new ArrayList();
		_crls = new CrlCollection();
		_certificates = new CertificateCollection();
		_rootElement = rootElement;
	}

	/// <summary>
	/// Certificates, algorithms and digest arrays are copied by reference into new lists. Signers
	/// are cloned with the copy as their owner, and detached content gets its own byte array.
	/// </summary>
	public SignedMessage Clone()
	{
		SignedMessage result = new SignedMessage();
		foreach (X509CertificateEntry certificate in _certificates)
		{
			result._certificates.Add(certificate);
		}
		result._certificateInclusion = _certificateInclusion;
		result._crls = _crls.Clone();
		result._encapsulatedContent = _encapsulatedContent.Clone();
		if (_contentInfo != null)
		{
			if (_encapsulatedContent.Content != null)
			{
				result._contentInfo = new ContentInfo(_contentInfo.ContentType, result._encapsulatedContent.Content);
			}
			else
			{
				result._contentInfo = new ContentInfo(_contentInfo.ContentType, (byte[]) _contentInfo.Content.Clone());
			}
		}
		foreach (SignerEntry signer in _signerInfos)
		{
			result._signerInfos.InnerList.Add(signer.Clone(result));
		}
		result._detached = _detached;
		result._certificateFinder = _certificateFinder;
		result._customFlag = _customFlag;
		foreach (AlgorithmId algorithm in _digestAlgorithms)
		{
			result._digestAlgorithms.Add(algorithm);
		}
		foreach (byte[] item in _digests)
		{
			result._digests.Add(item);
		}
		return result;
	}

	public SignedMessage()
		: this(null, false)
	{
	}

	public SignedMessage(ContentInfo contentInfo)
		: this(contentInfo, false)
	{
	}

	public SignedMessage(
		ContentInfo contentInfo,
		bool detached
	)
	{
		// These defaults are set before Reset, which does not touch them; content and the detached
		// flag are applied after it.
		_certificateInclusion = CertificateInclusionOption.WholeChain;
		_certificateFinder = CertificateFinders.Default;
		Reset(null);
		_contentInfo = contentInfo;
		_encapsulatedContent = new EncapsulatedContentInfo(
			_contentInfo,
			detached
		);
		_detached = detached;
	}
}
