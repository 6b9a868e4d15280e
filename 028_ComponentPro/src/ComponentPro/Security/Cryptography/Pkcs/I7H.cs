/*
 * Builds and reads PKCS content and certificate revocation list structures as trees of c_MUH
 * nodes. The nodes hand out child nodes from c_PUH by index, check their required parts in c_HV,
 * and write their children back through a c_RUH in c_GGD. PkcsBase.Load pushes a stream into a
 * c_NUH built over a ContentInfoParser, which picks a signed or enveloped data object by content
 * type when the content child is reached. RevocationListStructure keeps the raw tbsCertList and,
 * in c_HV, passes its bytes through c_NUH.c_CBE into a TbsRevocationList whose fields it exposes.
 * The typed collections create one entry for every child they are asked for.
 */
using System;
using System.Collections;

using ComponentPro.Security.Cryptography;
using ComponentPro.Security.Certificates;

using ComponentPro.Security.Cryptography.Pkcs;

#pragma warning disable 1591

/// <summary>
/// Pass-through accessors that return the issuer name, subject name and serial number straight from
/// the certificate, with no copying or null checks.
/// </summary>
internal static class CertificateNameHelper {
	public static DistinguishedName GetIssuerName(X509Certificate2 certificate) {
		return certificate.IssuerName;
	}
	public static DistinguishedName GetSubjectName(X509Certificate2 certificate) {
		return certificate.SubjectName;
	}
	public static byte[] GetSerialNumber(X509Certificate2 certificate) {
		return certificate.SerialNumber;
	}
}

internal class CertificateStructureCollection : CryptographicCollection, c_MUH {
	public CertificateStructureCollection() : base(c_LUH.c_FSA) {}

	/// <summary>
	/// Ignores type and index: every child creates a new c_UFE, adds it to the collection, and
	/// returns it so it can be filled in place.
	/// </summary>
	c_MUH c_MUH.c_PUH(c_LUH type, bool constructed, int index) {
		c_MUH certificate = new c_UFE();
		base.c_XV(certificate);
		return certificate;
	}

	public void Add(c_UFE certificate) {
		if (certificate == null) {
			throw new ArgumentNullException("certificate");
		}

		base.c_XV(certificate);
	}

	public void Remove(c_UFE certificate) {
		if (certificate == null) {
			throw new ArgumentNullException("certificate");
		}

		base.c_WZE(certificate);
	}

	public void Clear() {
		c_C7H();
	}

	public new c_UFE this[int index] {
		get {
			c_UFE certificate = (c_UFE)base[index];
			return certificate;
		}
	}

	/// <summary>
	/// Linear scan that takes c_RAH of the argument once and returns true at the first item where
	/// c_SWH.c_RM holds against that item's c_RAH; an empty collection returns false, and a null
	/// argument throws.
	/// </summary>
	internal bool Contains(c_UFE certificate) {
		if (certificate == null) {
			throw new ArgumentNullException("certificate");
		}

		byte[] data = certificate.c_RAH();
		for (int i = 0; i < this.Count; i++) {
			if (c_SWH.c_RM(data, this[i].c_RAH())) {
				return true;
			}
		}

		return false;
	}

	public void CopyItemsTo(c_UFE[] array, int index) {
		CopyTo(array, index);
	}
}

namespace ComponentPro.Security.Cryptography.Pkcs {
	public abstract class PkcsBase {
		/// <summary>
		/// Copies in chunks of up to 4096 bytes and stops only when Read returns 0; each write uses
		/// the count actually read, so a 10000-byte input whose reads fill the buffer gives writes
		/// of 4096, 4096 and 1808. Neither stream is closed here.
		/// </summary>
		internal static void CopyStream(System.IO.Stream input, System.IO.Stream output) {
			byte[] buffer = new byte[4096];

			while (true) {
				int read = input.Read(buffer, 0, buffer.Length);
				if (read == 0) {
					break;
				}

				output.Write(buffer, 0, read);
			}
		}

		/// <summary>
		/// Result is read only after both the decoder and the caller's input have been closed, so
		/// the input can't be reused afterwards. It is null when the content type matches neither
		/// branch of CreateContent.
		/// </summary>
		internal static PkcsBase Load(System.IO.Stream input, global::c_Q9D context, bool flag) {
			if (input == null) {
				throw new ArgumentNullException("input");
			}

			ContentInfoParser parser = new ContentInfoParser(context, flag);

			System.IO.Stream decoder = new global::c_NUH(parser);
			CopyStream(input, decoder);
			decoder.Close();
			input.Close();
			return (parser.Result);
		}

		protected PkcsBase() {
		}

		private class ContentInfoParser : global::ContentInfoStructure {
			private readonly global::c_Q9D _context;
			private readonly bool _flag;
			private PkcsBase _result;

			public PkcsBase Result {
				get { return (_result); }
			}

			public ContentInfoParser(global::c_Q9D context, bool flag) : base(false) {
				_context = context;
				_flag = flag;
			}

			/// <summary>
			/// ContentType is read here, so this relies on the element handed out for index 0 being
			/// filled before the index 65536 child is reached. Storing the object in _result before
			/// returning is what lets Load hand it back.
			/// </summary>
			protected override global::c_MUH CreateContent() {
				switch (ContentType.c_LLE) {
				case "1.2.840.113549.1.7.2":
					global::c_NDE signedData = new global::c_NDE();
					signedData.c_SGE = _context;
					signedData.c_RGE = _flag;
					signedData.c_E2(this);
					_result = signedData;
					return (signedData);

				case "1.2.840.113549.1.7.3":
					global::c_PDE envelopedData = new global::c_PDE();
					envelopedData.c_SGE = _context;
					envelopedData.c_RGE = _flag;
					envelopedData.c_E2(this);
					_result = envelopedData;
					return (envelopedData);
				}

				return (null);
			}
		}
	}
}

/// <summary>
/// Reads or writes a two-part structure: a content type element at index 0 and an inner content at
/// index 65536 wrapped in c_TUH with 0. The skip constructor is for reading; the other one fixes
/// the inner content and the type it must have.
/// </summary>
internal class ContentInfoStructure : c_MUH {
	private c_E7H contentTypeElement;
	private c_MUH content;

	public c_EZE ContentType {
		get { return (contentTypeElement.c_YNE); }
	}

	private bool skipContent;
	private c_EZE expectedContentType;
	private bool contentFound;

	internal ContentInfoStructure(bool skip) {
		skipContent = skip;
		contentTypeElement = new c_E7H();
	}

	internal ContentInfoStructure(c_MUH innerContent, c_EZE contentType) {
		contentTypeElement = new c_E7H(contentType);
		expectedContentType = contentType;
		content = innerContent;
	}

	protected virtual c_MUH CreateContent() {
		return (null);
	}

	#region c_MUH Members

	void c_MUH.c_A5(c_LUH type, bool constructed, int index) {
		c_NUH.c_OUH(c_LUH.c_FVH, type, constructed);
	}

	/// <summary>
	/// For index 65536, with no expected type set, the content is either dropped (skip mode returns
	/// null) or produced by CreateContent. With an expected type, a different type read at index 0
	/// throws, and the preset content is reused.
	/// </summary>
	c_MUH c_MUH.c_PUH(c_LUH type, bool constructed, int index) {
		int tag = index;
		switch (tag) {
		case 0:
			return (contentTypeElement);

		case 65536:
			contentFound = true;
			if (expectedContentType == null) {
				if (skipContent) {
					return (null);
				} else {
					content = CreateContent();
				}
			} else if (expectedContentType.c_LLE != contentTypeElement.c_YNE.c_LLE) {
				throw new System.Security.Cryptography.CryptographicException("Unexpected content type.");
			}
			return (new c_TUH(content, 0));

		default:
			return (null);
		}
	}

	void c_MUH.c_QUH(byte[] buffer, int offset, int count) {
	}

	/// <summary>
	/// Throws unless a child at index 65536 was seen, even if that child was skipped.
	/// </summary>
	void c_MUH.c_HV() {
		if (!contentFound) {
			throw new System.Security.Cryptography.CryptographicException("Content was not found.");
		}
	}

	void c_MUH.c_GGD(c_RUH encoder) {
		c_RUH bem = encoder;
		bem.c_OWH(new c_MUH[] { contentTypeElement, new c_TUH(content, 0) });
	}

	#endregion
}

/// <summary>
/// The tbs field is set only in c_HV, so Issuer, the update times, Extensions, RevokedCertificates
/// and Seal throw a NullReferenceException on an instance whose c_HV has not run.
/// </summary>
internal class RevocationListStructure : PkcsBase, c_MUH {
	[NonSerialized]
	private c_VUH tbsCertList;

	[NonSerialized]
	private c_M7H signatureAlgorithm;

	[NonSerialized]
	private c_AXH signature;

	[NonSerialized]
	private TbsRevocationList tbs;

	internal RevocationListStructure() {
	}

	public RevocationListStructure(byte[] data) {
		c_NUH.c_CBE(this, data);
	}

	public byte[] GetEncoded() {
		return (c_RUH.c_LPE(this));
	}

	public DistinguishedName Issuer {
		get { return (tbs.Issuer); }
	}

	public DateTime ThisUpdate {
		get { return (tbs.ThisUpdate); }
	}

	public DateTime NextUpdate {
		get { return (tbs.NextUpdate); }
	}

	public CertificateExtensionCollection Extensions {
		get { return (tbs.Extensions); }
	}

	public RevokedEntryCollection RevokedCertificates {
		get { return (tbs.RevokedCertificates); }
	}

	public c_FZE SignatureAlgorithm {
		get { return (signatureAlgorithm.c_P7H()); }
	}

	public HashAlgorithmType HashAlgorithm {
		get { return (signatureAlgorithm.c_MZE()); }
	}

	/// <summary>
	/// Applies the c_S0 from the signature algorithm's c_N7H to the raw tbsCertList bytes, not to
	/// the re-encoded TbsRevocationList; a null c_S0 throws instead.
	/// </summary>
	public byte[] ComputeHash() {
		c_S0 hashAlgorithm = signatureAlgorithm.c_N7H();
		if (hashAlgorithm == null) {
			throw new System.Security.Cryptography.CryptographicException("Unsupported hash algorithm.");
		}
		return (hashAlgorithm.c_G1(tbsCertList.c_LLE));
	}

	/// <summary>
	/// Returns a copy, so a caller changing the array doesn't change the stored signature.
	/// </summary>
	public byte[] GetSignature() {
		return ((byte[])signature.c_LLE.Clone());
	}

	#region c_MUH Members

	void c_MUH.c_A5(c_LUH type, bool constructed, int index) {
		c_NUH.c_OUH(c_LUH.c_FVH, type, constructed);
	}

	/// <summary>
	/// Children map by index: 0 is tbsCertList, 1 the signature algorithm, 2 the signature; any
	/// other index is ignored.
	/// </summary>
	c_MUH c_MUH.c_PUH(c_LUH type, bool constructed, int index) {
		int tag = index;
		switch (tag) {
		case 0:
			tbsCertList = new c_VUH();
			return (tbsCertList);

		case 1:
			signatureAlgorithm = new c_M7H();
			return (signatureAlgorithm);

		case 2:
			signature = new c_AXH();
			return (signature);

		default:
			return (null);
		}
	}

	void c_MUH.c_QUH(byte[] buffer, int offset, int count) {
	}

	/// <summary>
	/// After the three presence checks, the encoding of the outer signature algorithm must equal
	/// the encoding of the one inside tbsCertList, or the list is rejected.
	/// </summary>
	void c_MUH.c_HV() {
		if (tbsCertList == null) {
			throw new System.Security.Cryptography.CryptographicException("TBSCertList not found in certificate.");
		}

		if (signatureAlgorithm == null) {
			throw new System.Security.Cryptography.CryptographicException("Signature algorithm not found in certificate.");
		}

		if (signature == null) {
			throw new System.Security.Cryptography.CryptographicException("Signature not found in certificate.");
		}

		tbs = new TbsRevocationList();
		c_NUH.c_CBE(tbs, tbsCertList.c_LLE);

		tbs.Extensions.c_CZD();
		tbs.RevokedCertificates.c_CZD();

		byte[] algID1 = c_RUH.c_LPE(signatureAlgorithm);
		byte[] algID2 = c_RUH.c_LPE(tbs.SignatureAlgorithmIdentifier);

		if (!c_SWH.c_RM(algID1, algID2)) {
			throw new System.Security.Cryptography.CryptographicException("Signature algorithms do not match.");
		}
	}

	void c_MUH.c_GGD(c_RUH encoder) {
		c_RUH bem = encoder;
		bem.c_OWH(new c_MUH[] { tbsCertList, signatureAlgorithm, signature });
	}

	#endregion

	/// <summary>
	/// Repeats the c_CZD calls that c_HV makes on both collections; RevocationListCollection.c_HV
	/// calls this on every list it holds.
	/// </summary>
	internal void Seal() {
		tbs.Extensions.c_CZD();
		tbs.RevokedCertificates.c_CZD();
	}
}

internal class TbsRevocationList : c_MUH {
	private c_SWH version;
	private c_M7H signatureAlgorithm;
	private c_Q7H issuer;
	private c_VWH thisUpdate;
	private c_VWH nextUpdate;
	private RevokedEntryCollection revokedCertificates = new RevokedEntryCollection();
	private CertificateExtensionCollection extensions = new CertificateExtensionCollection();
	/// <summary>
	/// Shift between the child index and the fixed field slot; it grows as the optional version and
	/// nextUpdate fields are found and is reset in c_A5.
	/// </summary>
	private int indexOffset;

	/// <summary>
	/// Used to build a new list: version is set to c_SWH(1) and the issuer is taken from c_VYH of
	/// the issuer certificate.
	/// </summary>
	internal TbsRevocationList(c_UFE issuerCertificate, c_M7H algorithm, DateTime thisUpdateTime, DateTime nextUpdateTime) {
		version = new c_SWH(1);
		signatureAlgorithm = algorithm;
		issuer = new c_Q7H(issuerCertificate.c_VYH());
		thisUpdate = new c_VWH(thisUpdateTime);
		nextUpdate = new c_VWH(nextUpdateTime);
	}

	internal TbsRevocationList() {
	}

	public c_M7H SignatureAlgorithmIdentifier {
		get { return (signatureAlgorithm); }
	}

	public DistinguishedName Issuer {
		get { return (issuer.c_LLE); }
	}

	public DateTime ThisUpdate {
		get { return (thisUpdate.c_MBC()); }
	}

	/// <summary>
	/// An absent nextUpdate falls back to thisUpdate plus one day, so a thisUpdate at noon gives
	/// noon the next day.
	/// </summary>
	public DateTime NextUpdate {
		get {
			if (nextUpdate == null)
				return (thisUpdate.c_MBC().AddDays(1));
			return (nextUpdate.c_MBC());
		}
	}

	public RevokedEntryCollection RevokedCertificates {
		get { return (revokedCertificates); }
	}

	public CertificateExtensionCollection Extensions {
		get { return (extensions); }
	}


	#region c_MUH Members

	void c_MUH.c_A5(c_LUH type, bool constructed, int index) {
		c_NUH.c_OUH(c_LUH.c_FVH, type, constructed);
		indexOffset = 0;
	}

	/// <summary>
	/// Index 65536 yields the extensions in c_TUH with 0; other large indexes fall through to
	/// default and are dropped. With version present, indexes map as 0 version, 1 algorithm
	/// (1-1=0), 2 issuer, 3 thisUpdate, 4 nextUpdate (4-1=3, type c_KVH or c_MVH, offset becomes 2)
	/// and 5 revoked list (5-2=3, type c_FVH).
	/// </summary>
	c_MUH c_MUH.c_PUH(c_LUH type, bool constructed, int index) {
		if (index >= 65536) {
			int tag = index;
			if (tag == 65536) {
				return (new c_TUH(extensions, 0));
			}
		}

		switch (index - indexOffset) {
		case 0:
			if (indexOffset == 0 && type == c_LUH.c_BVH) {
				version = new c_SWH();
				indexOffset = 1;
				return (version);
			}
			signatureAlgorithm = new c_M7H();
			return (signatureAlgorithm);

		case 1:
			issuer = new c_Q7H();
			return (issuer);

		case 2:
			thisUpdate = new c_VWH();
			return (thisUpdate);

		case 3:
			if (type == c_LUH.c_KVH || type == c_LUH.c_MVH) {
				if (nextUpdate == null) {
					nextUpdate = new c_VWH();
					indexOffset++;
					return (nextUpdate);
				}
			}
			if (type == c_LUH.c_FVH) {
				revokedCertificates = new RevokedEntryCollection();
				return (revokedCertificates);
			}
			return (null);

		default:
			return (null);
		}
	}

	void c_MUH.c_QUH(byte[] buffer, int offset, int count) {
	}

	/// <summary>
	/// Version, nextUpdate, revoked entries and extensions may all be missing; only these three
	/// fields are required.
	/// </summary>
	void c_MUH.c_HV() {
		if (signatureAlgorithm == null) {
			throw new System.Security.Cryptography.CryptographicException("Signature not found in certificate.");
		}

		if (issuer == null) {
			throw new System.Security.Cryptography.CryptographicException("Issuer algorithm not found in certificate.");
		}

		if (thisUpdate == null) {
			throw new System.Security.Cryptography.CryptographicException("Update time not found in certificate.");
		}
	}

	/// <summary>
	/// Writes fields in read order, leaving out a null version or nextUpdate and empty collections,
	/// so a list with no revoked entries writes no revoked list at all.
	/// </summary>
	void c_MUH.c_GGD(c_RUH encoder) {
		ArrayList items = new ArrayList();

		if (version != null)
			items.Add(version);

		items.Add(signatureAlgorithm);
		items.Add(issuer);
		items.Add(thisUpdate);
		if (nextUpdate != null) {
			items.Add(nextUpdate);
		}

		if (revokedCertificates.Count > 0) {
			items.Add(revokedCertificates);
		}

		if (extensions.Count > 0) {
			items.Add(new c_TUH(extensions, 0));
		}

		encoder.c_GWH(c_LUH.c_FVH, items);
	}

	#endregion
}

internal class RevokedEntryCollection : CryptographicCollection, c_MUH {
	public RevokedEntryCollection() : base(c_LUH.c_FVH) {}

	#region c_MUH Members

	/// <summary>
	/// As in the certificate collection, every child becomes a new c_R7H that is added and returned
	/// to be filled.
	/// </summary>
	c_MUH c_MUH.c_PUH(c_LUH type, bool constructed, int index) {
		c_MUH entry = new c_R7H();
		base.c_XV(entry);
		return (entry);
	}

	public void Add(c_R7H certificate) {
		if (certificate == null) {
			throw new ArgumentNullException("certificate");
		}

		base.c_XV(certificate);
	}

	public void Remove(c_R7H certificate) {
		if (certificate == null) {
			throw new ArgumentNullException("certificate");
		}

		base.c_WZE(certificate);
	}

	public void Clear() {
		c_C7H();
	}

	new public c_R7H this[int index] {
		get {
			c_R7H certificate = (c_R7H)base[index];
			return (certificate);
		}
	}

	public void CopyItemsTo(c_R7H[] array, int index) {
		CopyTo(array, index);
	}

	#endregion
}

internal class RevocationListCollection : CryptographicCollection, c_MUH {
	internal RevocationListCollection() : base(c_LUH.c_FSA) {}

	#region c_MUH Members
	c_MUH c_MUH.c_PUH(c_LUH type, bool constructed, int index) {
		c_MUH crl = new RevocationListStructure();
		c_XV(crl);
		return (crl);
	}

	new public RevocationListStructure this[int index] {
		get {
			return ((RevocationListStructure)base[index]);
		}
	}

	/// <summary>
	/// The new collection holds the same RevocationListStructure objects, not copies of them.
	/// </summary>
	internal RevocationListCollection CreateCopy() {
		RevocationListCollection copy = new RevocationListCollection();

		for (int i = 0; i < this.Count; i++) {
			RevocationListStructure crl = (RevocationListStructure)this[i];
			copy.c_XV(crl);
		}

		return (copy);
	}

	void c_MUH.c_HV() {
		for (int i = 0; i < this.Count; i++) {
			RevocationListStructure crl = this[i];
			crl.Seal();
		}
	}
	#endregion
}
