using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Cryptography.Pkcs;
using X509Certificate = ComponentPro.Security.Certificates.X509Certificate;

// The CMS structures SignedMessage and EnvelopedMessage are built of (RFC 5652), in this build's
// names. The signer and key-transport recipient entries keep their element and hand its content
// to BouncyCastle's CMS classes.

/// <summary>
/// The decoder as a stream: the bytes written to it are decoded into the node when it is closed.
/// </summary>
internal partial class Asn1Decoder
{
	private readonly IAsn1Node _node;
	private bool _decoded;

	public Asn1Decoder(IAsn1Node node)
	{
		_node = node;
	}

	/// <summary>
	/// True when the bytes hold exactly one DER element (identifier, length, contents).
	/// </summary>
	public static bool IsSingleElement(byte[] data, int offset, int count)
	{
		if (data == null || count < 2 || offset < 0 || offset + count > data.Length)
			return false;
		int length = data[offset + 1];
		int header = 2;
		if (length > 0x7f)
		{
			int octets = length & 0x7f;
			if (octets == 0 || octets > 4 || count < 2 + octets)
				return false;
			length = 0;
			for (int i = 0; i < octets; i++)
				length = (length << 8) | data[offset + 2 + i];
			header += octets;
		}
		return length >= 0 && header + length == count;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && !_decoded && _node != null)
		{
			_decoded = true;
			Decode(_node, ToArray());
		}
		base.Dispose(disposing);
	}
}

/// <summary>The encoder's output: a memory stream whose bytes GetBytes returns.</summary>
internal class Asn1OutputStream : MemoryStream
{
	public byte[] GetBytes()
	{
		return ToArray();
	}
}

/// <summary>The ASN.1 NULL value.</summary>
internal class Asn1Null
{
	/// <summary>The DER encoding of NULL.</summary>
	public byte[] ToDer()
	{
		return new byte[] { 0x05, 0x00 };
	}
}

/// <summary>
/// An EXPLICIT context-specific tag [n]: a constructed element holding one inner element.
/// </summary>
internal sealed class ExplicitTag : IAsn1Node
{
	private readonly IAsn1Node _inner;
	private readonly int _tagNumber;

	public ExplicitTag(IAsn1Node inner, int tagNumber)
	{
		_inner = inner;
		_tagNumber = tagNumber;
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		if ((int)tag != (0x80 | _tagNumber) || !constructed)
			throw new CryptographicException(string.Format("Expected the context-specific tag [{0}].", _tagNumber));
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		return index == 0 ? _inner : null;
	}

	void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
	{
	}

	void IAsn1Node.EndElement()
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		writer.WriteConstructed((Asn1ElementTag)(0x80 | _tagNumber), new IAsn1Node[] { _inner });
	}
}

/// <summary>Message content: its content type and bytes.</summary>
internal class CmsContent
{
	private readonly ObjectIdentifier _type;
	private readonly byte[] _data;

	/// <summary>Plain data content (id-data).</summary>
	public CmsContent(byte[] data) : this(new ObjectIdentifier("1.2.840.113549.1.7.1"), data)
	{
	}

	public CmsContent(ObjectIdentifier type, byte[] data)
	{
		if (type == null)
			throw new ArgumentNullException("type");
		_type = type;
		_data = data ?? new byte[0];
	}

	/// <summary>The content type.</summary>
	public ObjectIdentifier ContentType
	{
		get { return _type; }
	}

	/// <summary>The content bytes.</summary>
	public byte[] Bytes
	{
		get { return _data; }
	}
}

/// <summary>
/// ContentInfo: the content type and, tagged [0], the content of that type. Made with
/// typeOnly, it reads the type and skips the content.
/// </summary>
internal class CmsContentInfo : IAsn1Node
{
	private readonly IAsn1Node _content;
	private readonly bool _typeOnly;
	private Asn1Oid _type;

	public CmsContentInfo(IAsn1Node content, ObjectIdentifier type)
	{
		_content = content;
		_type = new Asn1Oid(type);
	}

	public CmsContentInfo(bool typeOnly)
	{
		_typeOnly = typeOnly;
	}

	public ObjectIdentifier ContentType
	{
		get { return _type == null ? null : _type.Value; }
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		switch (index)
		{
			case 0:
				_type = new Asn1Oid();
				return _type;
			case 65536:
				return _typeOnly ? null : new ExplicitTag(_content, 0);
			default:
				return null;
		}
	}

	void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
	{
	}

	void IAsn1Node.EndElement()
	{
		if (_type == null)
			throw new CryptographicException("Content info without a content type.");
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		writer.WriteSequence(new IAsn1Node[] { _type, new ExplicitTag(_content, 0) });
	}
}

/// <summary>
/// EncapsulatedContentInfo: the content type and, unless detached, the content as an OCTET
/// STRING tagged [0].
/// </summary>
internal class CmsEncapsulatedContentInfo : IAsn1Node
{
	private Asn1Oid _type;
	private byte[] _data;

	public CmsEncapsulatedContentInfo()
	{
	}

	public CmsEncapsulatedContentInfo(CmsContent content, bool detached)
	{
		_type = new Asn1Oid(content == null ? new ObjectIdentifier("1.2.840.113549.1.7.1") : content.ContentType);
		_data = content == null || detached ? null : content.Bytes;
	}

	public Asn1Oid ContentType
	{
		get { return _type; }
	}

	/// <summary>The encapsulated bytes; null when detached.</summary>
	public byte[] Bytes
	{
		get { return _data; }
		set { _data = value; }
	}

	public CmsEncapsulatedContentInfo Clone()
	{
		CmsEncapsulatedContentInfo copy = new CmsEncapsulatedContentInfo();
		copy._type = _type;
		copy._data = _data == null ? null : (byte[])_data.Clone();
		return copy;
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		switch (index)
		{
			case 0:
				_type = new Asn1Oid();
				return _type;
			case 65536:
				return new ExplicitTag(new OctetStringTarget(this), 0);
			default:
				return null;
		}
	}

	void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
	{
	}

	void IAsn1Node.EndElement()
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		if (_data == null)
			writer.WriteSequence(new IAsn1Node[] { _type });
		else
			writer.WriteSequence(new IAsn1Node[] { _type, new ExplicitTag(new DerOctetString(_data), 0) });
	}

	/// <summary>Takes the OCTET STRING content into Bytes (a constructed string is joined).</summary>
	private sealed class OctetStringTarget : IAsn1Node
	{
		private readonly CmsEncapsulatedContentInfo _owner;
		private readonly MemoryStream _bytes = new MemoryStream();

		public OctetStringTarget(CmsEncapsulatedContentInfo owner)
		{
			_owner = owner;
		}

		void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
		{
			Asn1Decoder.CheckTag(Asn1ElementTag.OctetString, tag, false);
		}

		IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
		{
			return this;
		}

		void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
		{
			_bytes.Write(buffer, offset, count);
		}

		void IAsn1Node.EndElement()
		{
			_owner._data = _bytes.ToArray();
		}

		void IAsn1Node.WriteTo(Asn1Writer writer)
		{
			writer.WritePrimitive(Asn1ElementTag.OctetString, _bytes.ToArray());
		}
	}
}

/// <summary>
/// EncryptedContentInfo: content type, content-encryption algorithm and, tagged [0], the
/// (encrypted) content.
/// </summary>
internal class CmsEncryptedContentInfo : IAsn1Node
{
	private Asn1Oid _type;
	private AlgorithmIdentifier _algorithm;
	private byte[] _data;

	public CmsEncryptedContentInfo()
	{
	}

	public CmsEncryptedContentInfo(CmsContent content, AlgorithmIdentifier algorithm)
	{
		_type = new Asn1Oid(content.ContentType);
		_data = content.Bytes;
		_algorithm = algorithm;
	}

	public Asn1Oid ContentType
	{
		get { return _type; }
	}

	public AlgorithmIdentifier ContentEncryptionAlgorithm
	{
		get { return _algorithm; }
	}

	public byte[] Bytes
	{
		get { return _data; }
		set { _data = value; }
	}

	/// <summary>The cipher of the content-encryption algorithm, its IV taken from the parameters.</summary>
	public CmsContentCipher CreateCipher()
	{
		return CmsContentCipher.FromAlgorithm(_algorithm);
	}

	public CmsEncryptedContentInfo Clone()
	{
		CmsEncryptedContentInfo copy = new CmsEncryptedContentInfo();
		copy._type = _type;
		copy._algorithm = _algorithm == null ? null : _algorithm.Clone();
		copy._data = _data == null ? null : (byte[])_data.Clone();
		return copy;
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1Decoder.CheckTag(Asn1ElementTag.Sequence, tag, constructed);
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		switch (index)
		{
			case 0:
				_type = new Asn1Oid();
				return _type;
			case 1:
				_algorithm = new AlgorithmIdentifier();
				return _algorithm;
			case 65536:
				return new EncryptedContent(this);
			default:
				return null;
		}
	}

	void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
	{
	}

	void IAsn1Node.EndElement()
	{
		if (_data == null)
			_data = new byte[0];
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		writer.WriteSequence(new IAsn1Node[] { _type, _algorithm, new Asn1ImplicitTag(new DerOctetString(_data), 0, Asn1ElementTag.OctetString) });
	}

	/// <summary>The [0] IMPLICIT OCTET STRING (primitive or constructed) of the encrypted content.</summary>
	private sealed class EncryptedContent : IAsn1Node
	{
		private readonly CmsEncryptedContentInfo _owner;
		private readonly MemoryStream _bytes = new MemoryStream();

		public EncryptedContent(CmsEncryptedContentInfo owner)
		{
			_owner = owner;
		}

		void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
		{
		}

		IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
		{
			return this;
		}

		void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
		{
			_bytes.Write(buffer, offset, count);
		}

		void IAsn1Node.EndElement()
		{
			_owner._data = _bytes.ToArray();
		}

		void IAsn1Node.WriteTo(Asn1Writer writer)
		{
		}
	}
}

/// <summary>
/// A content-encryption cipher named by its OID: DES-EDE3-CBC or AES-CBC (128, 192, 256).
/// </summary>
internal class CmsContentCipher : IDisposable
{
	private readonly string _oid;
	private readonly SymmetricAlgorithm _algorithm;
	private int _keyLength;

	public CmsContentCipher(string oid)
	{
		_oid = oid;
		switch (oid)
		{
			case "1.2.840.113549.3.7":
				_algorithm = TripleDES.Create();
				_keyLength = 192;
				break;
			case "2.16.840.1.101.3.4.1.2":
				_algorithm = Aes.Create();
				_keyLength = 128;
				break;
			case "2.16.840.1.101.3.4.1.22":
				_algorithm = Aes.Create();
				_keyLength = 192;
				break;
			case "2.16.840.1.101.3.4.1.42":
				_algorithm = Aes.Create();
				_keyLength = 256;
				break;
			default:
				throw new CryptographicException("Unsupported content encryption algorithm: " + oid);
		}
		_algorithm.Mode = System.Security.Cryptography.CipherMode.CBC;
		_algorithm.Padding = PaddingMode.PKCS7;
	}

	internal static CmsContentCipher FromAlgorithm(AlgorithmIdentifier algorithm)
	{
		CmsContentCipher cipher = new CmsContentCipher(algorithm.Oid.Value);
		byte[] parameters = algorithm.Parameters;
		if (parameters.Length == 0)
			throw new CryptographicException("The content encryption algorithm has no IV.");
		cipher._algorithm.IV = DerOctetString.Decode(parameters).Value;
		return cipher;
	}

	public string Oid
	{
		get { return _oid; }
	}

	/// <summary>The key length in bits.</summary>
	public int KeyLength
	{
		get { return _keyLength; }
		set { _keyLength = value; }
	}

	/// <summary>Makes a random key of the key length.</summary>
	public void GenerateKey()
	{
		_algorithm.KeySize = _keyLength;
		_algorithm.GenerateKey();
	}

	/// <summary>Makes a random IV.</summary>
	public void GenerateIV()
	{
		_algorithm.GenerateIV();
	}

	public byte[] GetKey()
	{
		return _algorithm.Key;
	}

	public void SetKey(byte[] key)
	{
		_algorithm.Key = key;
	}

	/// <summary>The DER of the algorithm parameters: the IV as an OCTET STRING.</summary>
	public byte[] GetParameters()
	{
		return Asn1Writer.Encode(new DerOctetString(_algorithm.IV));
	}

	public ICryptoTransform CreateDecryptor()
	{
		return _algorithm.CreateDecryptor();
	}

	public ICryptoTransform CreateEncryptor()
	{
		return _algorithm.CreateEncryptor();
	}

	public SymmetricAlgorithm GetAlgorithm()
	{
		return _algorithm;
	}

	public void Dispose()
	{
	}
}

/// <summary>
/// The list base of this build's SET OF and SEQUENCE OF structures, in its member names.
/// </summary>
internal abstract class Asn1NodeCollection : CryptographicCollection
{
	protected Asn1NodeCollection(Asn1ElementTag tag) : base(tag)
	{
	}

	/// <summary>Adds an item.</summary>
	public void Add(object item)
	{
		AddItem(item);
	}

	/// <summary>The items as a list.</summary>
	public IList InnerList
	{
		get { return Items; }
	}

	/// <summary>Removes the item at an index.</summary>
	public void RemoveAt(int index)
	{
		RemoveItemAt(index);
	}

	/// <summary>Removes all items.</summary>
	public void Clear()
	{
		ClearItems();
	}
}

/// <summary>The certificate set of a message.</summary>
internal class CmsCertificateSet : Asn1NodeCollection, IAsn1Node
{
	public CmsCertificateSet() : base(Asn1ElementTag.Set)
	{
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		if (tag != Asn1ElementTag.Sequence)
			return null;
		X509Certificate certificate = new X509Certificate();
		Add(certificate);
		return certificate;
	}
}

/// <summary>The CRL set of a message; the CRLs are kept as their encodings.</summary>
internal class CmsCrlSet : Asn1NodeCollection, IAsn1Node
{
	public CmsCrlSet() : base(Asn1ElementTag.Set)
	{
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1RawElement crl = new Asn1RawElement();
		Add(crl);
		return crl;
	}

	public CmsCrlSet Clone()
	{
		CmsCrlSet copy = new CmsCrlSet();
		foreach (Asn1RawElement crl in this)
			copy.Add(crl.Clone());
		return copy;
	}
}

/// <summary>The digest algorithm set of a signed message.</summary>
internal class CmsDigestAlgorithmSet : Asn1NodeCollection, IAsn1Node
{
	public CmsDigestAlgorithmSet() : base(Asn1ElementTag.Set)
	{
	}

	public new AlgorithmIdentifier this[int index]
	{
		get { return (AlgorithmIdentifier)base[index]; }
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		AlgorithmIdentifier algorithm = new AlgorithmIdentifier();
		Add(algorithm);
		return algorithm;
	}
}

/// <summary>An attribute set (kept as the attributes' encodings).</summary>
internal class CmsAttributeSet : Asn1NodeCollection, IAsn1Node
{
	public CmsAttributeSet() : base(Asn1ElementTag.Set)
	{
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		Asn1RawElement attribute = new Asn1RawElement();
		Add(attribute);
		return attribute;
	}
}

/// <summary>OriginatorInfo: certificates [0] and CRLs [1] of an enveloped message.</summary>
internal class CmsOriginatorInfo : IAsn1Node
{
	private readonly CmsCertificateSet _certificates = new CmsCertificateSet();
	private readonly CmsCrlSet _crls = new CmsCrlSet();

	public CmsCertificateSet Certificates
	{
		get { return _certificates; }
	}

	public CmsCrlSet Crls
	{
		get { return _crls; }
	}

	/// <summary>True when there is neither a certificate nor a CRL.</summary>
	public bool IsEmpty
	{
		get { return _certificates.Count == 0 && _crls.Count == 0; }
	}

	void IAsn1Node.BeginElement(Asn1ElementTag tag, bool constructed, int index)
	{
	}

	IAsn1Node IAsn1Node.GetChild(Asn1ElementTag tag, bool constructed, int index)
	{
		switch (index)
		{
			case 65536: return new Asn1ImplicitTag(_certificates, 0, Asn1ElementTag.Set);
			case 65537: return new Asn1ImplicitTag(_crls, 1, Asn1ElementTag.Set);
			default: return null;
		}
	}

	void IAsn1Node.SetContent(byte[] buffer, int offset, int count)
	{
	}

	void IAsn1Node.EndElement()
	{
	}

	void IAsn1Node.WriteTo(Asn1Writer writer)
	{
		ArrayList members = new ArrayList();
		if (_certificates.Count > 0)
			members.Add(new Asn1ImplicitTag(_certificates, 0, Asn1ElementTag.Set));
		if (_crls.Count > 0)
			members.Add(new Asn1ImplicitTag(_crls, 1, Asn1ElementTag.Set));
		writer.WriteConstructed(Asn1ElementTag.Sequence, members);
	}
}

/// <summary>How a signer or recipient names its certificate.</summary>
internal sealed class SubjectIdentifierKind
{
	private readonly SubjectIdentifierType _type;

	internal SubjectIdentifierKind(SubjectIdentifierType type)
	{
		_type = type;
	}

	public SubjectIdentifierType Type
	{
		get { return _type; }
	}
}

internal static class SubjectIdentifierKinds
{
	/// <summary>By issuer and serial number.</summary>
	internal static readonly SubjectIdentifierKind IssuerAndSerialNumber = new SubjectIdentifierKind(SubjectIdentifierType.IssuerAndSerialNumber);

	/// <summary>By subject key identifier.</summary>
	internal static readonly SubjectIdentifierKind SubjectKeyIdentifier = new SubjectIdentifierKind(SubjectIdentifierType.SubjectKeyIdentifier);
}

/// <summary>The certificates of a message, searched by subject identifier.</summary>
internal class CmsCertificateLookup : IDisposable
{
	private readonly ArrayList _certificates = new ArrayList();

	public CmsCertificateLookup(CmsCertificateSet certificates)
	{
		foreach (X509Certificate certificate in certificates)
			_certificates.Add(certificate);
	}

	public X509Certificate Find(SubjectIdentifier identifier)
	{
		foreach (X509Certificate certificate in _certificates)
			if (identifier.Matches(certificate))
				return certificate;
		return null;
	}

	public void Dispose()
	{
		_certificates.Clear();
	}
}

/// <summary>Which certificates a signer adds to the message.</summary>
internal enum CertIncludeOption
{
	None,
	ExcludeRoot,
	EndCertOnly,
	WholeChain,
	/// <summary>The certificate set is left as it is.</summary>
	LeaveExisting
}

[Flags]
internal enum SigningFlags
{
	None = 0
}

namespace ComponentPro.Security.Cryptography.Pkcs
{
	internal enum SubjectIdentifierType
	{
		IssuerAndSerialNumber,
		SubjectKeyIdentifier
	}

	/// <summary>
	/// Names a certificate: by issuer and serial number (kept as its encoding) or by subject key
	/// identifier.
	/// </summary>
	internal sealed class SubjectIdentifier
	{
		private readonly SubjectIdentifierType _type;
		private Asn1RawElement _issuerAndSerialNumber;
		private readonly byte[] _keyIdentifier;

		public SubjectIdentifier(SubjectIdentifierType type)
		{
			_type = type;
		}

		public SubjectIdentifier(DerOctetString keyIdentifier)
		{
			_type = SubjectIdentifierType.SubjectKeyIdentifier;
			_keyIdentifier = keyIdentifier.Value;
		}

		/// <summary>The identifier of a certificate.</summary>
		public SubjectIdentifier(X509Certificate certificate, SubjectIdentifierType type)
		{
			_type = type;
			if (type == SubjectIdentifierType.SubjectKeyIdentifier)
			{
				_keyIdentifier = certificate.GetSubjectKeyIdentifier();
				if (_keyIdentifier == null)
					throw new CryptographicException("The certificate has no subject key identifier.");
			}
			else
			{
				Org.BouncyCastle.Asn1.X509.X509CertificateStructure structure = Parse(certificate);
				_issuerAndSerialNumber = new Asn1RawElement(new Org.BouncyCastle.Asn1.Cms.IssuerAndSerialNumber(structure.Issuer, structure.SerialNumber.Value).GetDerEncoded());
			}
		}

		public SubjectIdentifierType Type
		{
			get { return _type; }
		}

		public byte[] KeyIdentifier
		{
			get { return _keyIdentifier; }
		}

		/// <summary>The IssuerAndSerialNumber element, to read or to write.</summary>
		public IAsn1Node GetIssuerAndSerialNumber()
		{
			if (_issuerAndSerialNumber == null)
				_issuerAndSerialNumber = new Asn1RawElement();
			return _issuerAndSerialNumber;
		}

		internal byte[] IssuerAndSerialNumber
		{
			get { return _issuerAndSerialNumber == null ? null : _issuerAndSerialNumber.Encoded; }
		}

		private static Org.BouncyCastle.Asn1.X509.X509CertificateStructure Parse(X509Certificate certificate)
		{
			return Org.BouncyCastle.Asn1.X509.X509CertificateStructure.GetInstance(
				Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(certificate.GetRawCertData()));
		}

		public bool Matches(X509Certificate certificate)
		{
			if (_type == SubjectIdentifierType.SubjectKeyIdentifier)
				return DerInteger.ArrayEquals(_keyIdentifier, certificate.GetSubjectKeyIdentifier());
			Org.BouncyCastle.Asn1.Cms.IssuerAndSerialNumber own = Org.BouncyCastle.Asn1.Cms.IssuerAndSerialNumber.GetInstance(
				Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(IssuerAndSerialNumber));
			Org.BouncyCastle.Asn1.X509.X509CertificateStructure structure = Parse(certificate);
			return own.SerialNumber.Value.Equals(structure.SerialNumber.Value) && own.Name.Equivalent(structure.Issuer);
		}
	}
}
