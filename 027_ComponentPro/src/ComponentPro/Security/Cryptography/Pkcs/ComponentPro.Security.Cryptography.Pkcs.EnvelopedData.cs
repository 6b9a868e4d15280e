/*
 * Holds an enveloped message: its content, the recipient infos, the originator certificates and
 * CRLs, the unprotected attributes and one symmetric key. The public constructors generate a key
 * and IV and store the content still in plain form. Encrypt and Decrypt then transform the bytes
 * held in encryptedContentInfo in place and flip the encrypted flag. Encoding runs an Asn1Writer
 * over the PkcsMessage that wraps this object, which calls EncodeContent. Decoding writes bytes
 * into an Asn1Handler, which calls GetTagInfo, then GetItem for each field, then EndStructure.
 * SetFields resets all state and runs before every decode.
 */
using System;
using System.IO;
using System.Collections;
using System.Security.Cryptography;
using ComponentPro.Security.Certificates;
namespace ComponentPro.Security.Cryptography.Pkcs
{
	internal class EnvelopedData : PkcsBase, IAsn1Structure
	{
		private const string EnvelopedDataOid = "1.2.840.113549.1.7.3";
		private const string TripleDesOid = "1.2.840.113549.3.7";
		private const string Rc2Oid = "1.2.840.113549.3.2";

		[NonSerialized]
		private IntegerTag versionTag;
		[NonSerialized]
		private OriginatorInfo originatorInfo;
		[NonSerialized]
		private RecipientInfoCollection recipientInfos;
		[NonSerialized]
		private EncryptedContentInfo encryptedContentInfo;
		[NonSerialized]
		private AlgorithmIdentifier encryptionAlgorithm;
		[NonSerialized]
		private CryptographicAttributeObjectCollection unprotectedAttributes;
		/// <summary>
		/// Cached symmetric key bytes. The constructor sets them from the generated key,
		/// GetKeyBytes sets them from a recipient, and SetFields clears them.
		/// </summary>
		[NonSerialized]
		private byte [] encryptedKey;
		/// <summary>
		/// True when EncryptedContent holds ciphertext rather than the plain content bytes.
		/// </summary>
		[NonSerialized]
		private bool encrypted;
		/// <summary>
		/// Lazily rebuilt by the ContentInfo getter. It is cleared whenever the content bytes
		/// change.
		/// </summary>
		[NonSerialized]
		private ContentInfo decryptedContentInfo;
		[NonSerialized]
		private PkcsMessage message;
		[NonSerialized]
		private WrapperAlgorithmIdentifier digestOID;
		[NonSerialized]
		private bool detachedSignature;

		public EnvelopedData ()	: this (null, null)
		{
		}
		public EnvelopedData (ContentInfo content) : this (content, new ObjectIdentifier (TripleDesOid)) 
		{
		}
		public EnvelopedData (ContentInfo content, ObjectIdentifier encryptionAlgorithm)
			: this (content, encryptionAlgorithm, 0) 
		{
		}
		/// <summary>
		/// keyBits is applied only when the OID equals Rc2Oid and keyBits is positive; otherwise
		/// the wrapper keeps its own key size. The content is wrapped but not encrypted until
		/// Encrypt is called.
		/// </summary>
		public EnvelopedData (ContentInfo content, ObjectIdentifier encryptionAlgorithm, int keyBits)
		{
			detachedSignature = true;
			digestOID = DigestAlgorithms.Default;
			// Must run before the key and content assignments below, because SetFields nulls
			// encryptedKey, encryptedContentInfo and decryptedContentInfo.
			SetFields (null);
			if (content == null)
				content = new ContentInfo (new byte [0]);
			if (encryptionAlgorithm == null)
				encryptionAlgorithm = new ObjectIdentifier (TripleDesOid);
			string encryptionOId = encryptionAlgorithm.Value;
			using (WrapperSymmetricAlgorithm algorithm = new WrapperSymmetricAlgorithm (encryptionOId)) 
			{
				if (encryptionOId == Rc2Oid && keyBits > 0)
					algorithm.KeySize = keyBits;
				algorithm.GenerateKey ();
				algorithm.GenerateIV ();
				AlgorithmIdentifier identifier = new AlgorithmIdentifier (algorithm);
				encryptedKey = algorithm.GetKey ();
				decryptedContentInfo = content;
				encryptedContentInfo = new EncryptedContentInfo (decryptedContentInfo, identifier);
			}
		}
		/// <summary>
		/// Builds fresh collections and a new PkcsMessage that points at the copy. Certificates and
		/// CRLs are passed to Add as they are, while recipients and attributes go through Copy.
		/// decryptedContentInfo is not carried over, so the ContentInfo getter rebuilds it.
		/// </summary>
		private EnvelopedData (EnvelopedData ef)
		{
			versionTag = new IntegerTag (0);
			message = new PkcsMessage (this, new ObjectIdentifier (EnvelopedDataOid));
			originatorInfo = new OriginatorInfo ();
			foreach (Certificate cert in ef.originatorInfo.Certificates)
				originatorInfo.Certificates.Add (cert);
			foreach (Crl crl in ef.originatorInfo.Crls)
				originatorInfo.Crls.Add (crl);
			recipientInfos = new RecipientInfoCollection (this);
			foreach (RecipientInfo ri in ef.recipientInfos)
				recipientInfos.Add (ri.Copy ());
			if (ef.encryptedContentInfo != null)
				encryptedContentInfo = ef.encryptedContentInfo.Copy ();
			unprotectedAttributes = new CryptographicAttributeObjectCollection ();
			foreach (CryptographicAttributeObject attr in ef.unprotectedAttributes)
				unprotectedAttributes.Add (attr.Copy ());
			if (ef.encryptedKey != null)
				encryptedKey = (byte []) ef.encryptedKey.Clone ();
			encrypted = ef.encrypted;
			digestOID = ef.digestOID;
			detachedSignature = ef.detachedSignature;
		}
		public WrapperAlgorithmIdentifier DigestOID
		{
			get
			{
				return digestOID;
			}
			// An equal value returns early. Otherwise each recipient is updated with the new
			// digest, using a store built from the originator certificates.
			set
			{
				if (digestOID == value)
					return;
				digestOID = value;
				using (CertificateStore store = new CertificateStore (originatorInfo.Certificates))
				{
					foreach (RecipientInfo ri in recipientInfos)
						ri.Update (store, digestOID);
				}
			}
		}
		public bool DetachedSignature
		{
			get
			{
				return detachedSignature;
			}
			set
			{
				detachedSignature = value;
			}
		}
		public bool IsEncrypted
		{
			get
			{
				return encrypted;
			}
		}
		public CryptographicAttributeObjectCollection UnprotectedAttributes
		{
			get
			{
				return unprotectedAttributes;
			}
		}
		public CertificateCollection Certificates
		{
			get
			{
				return originatorInfo.Certificates;
			}
		}
		public CrlCollection Crls 
		{
			get 
			{
				return originatorInfo.Crls;
			}
		}
		public RecipientInfoCollection RecipientInfos 
		{
			get 
			{
				return recipientInfos;
			}
		}
		/// <summary>
		/// The getter builds a ContentInfo from the stored content type and bytes. While encrypted,
		/// those bytes are the ciphertext.
		/// </summary>
		public ContentInfo ContentInfo 
		{
			get 
			{
				if (encryptedContentInfo == null)
					return null;
				if (decryptedContentInfo == null)
					decryptedContentInfo = new ContentInfo (encryptedContentInfo.ContentType.Oid, encryptedContentInfo.EncryptedContent);
				return decryptedContentInfo;
			}
			// Rebuilds EncryptedContentInfo around the new content but keeps the current
			// content-encryption algorithm.
			set
			{
				if (encrypted)
					throw new CryptographicException ("Cannot change content of an encrypted message, derypt it first.");
				decryptedContentInfo = value;
				AlgorithmIdentifier algorithm = encryptedContentInfo.ContentEncryptionAlgorithm;
				encryptedContentInfo = new EncryptedContentInfo (decryptedContentInfo, algorithm);
			}
		}
		public AlgorithmIdentifier EncryptionAlgorithm
		{
			get 
			{
				if (encryptedContentInfo == null || encryptedContentInfo.ContentEncryptionAlgorithm == null)
					return null;
				// Returns a fresh copy on each call, so changes made by the caller do not reach
				// the stored algorithm.
				encryptionAlgorithm = encryptedContentInfo.ContentEncryptionAlgorithm.Copy ();
				return encryptionAlgorithm;
			}
		}
		public bool HasAttributes
		{
			get
			{
				foreach (RecipientInfo ri in recipientInfos)
				{
					if (ri.HasAttributes)
						return true;
				}
				return false;
			}
		
		}
		/// <summary>
		/// Returns the cached key if there is one. Otherwise it asks each recipient in order,
		/// passing detachedSignature, caches the first non-null key and returns it. With no key
		/// anywhere the result is null.
		/// </summary>
		public byte [] GetKeyBytes ()
		{
			if (encryptedKey != null)
				return encryptedKey;
			foreach (RecipientInfo ri in recipientInfos)
			{
				byte [] key = ri.GetKey (detachedSignature);
				if (key != null)
				{
					encryptedKey = key;
					return key;
				}
			}
			return null;
		}
		public SymmetricAlgorithm GetSymmetricAlgorithm () 
		{
			WrapperSymmetricAlgorithm algorithm = GetWrapper ();
			if (algorithm == null)
				return null;
			return algorithm.GetSymmetricAlgorithm ();
		}
		internal WrapperSymmetricAlgorithm GetWrapper ()
		{
			// A missing key yields null before the content check, so Encrypt and Decrypt report
			// the key problem rather than the missing message.
			byte [] key = GetKeyBytes ();
			if (key == null)
				return null;
			if (encryptedContentInfo == null)
				throw new CryptographicException ("No message has been loaded yet.");
			WrapperSymmetricAlgorithm wsa = encryptedContentInfo.CreateWrapper ();
			wsa.SetKey (key);
			return wsa;
		}
		public void Encrypt ()
		{
			if (encrypted)
				throw new CryptographicException ("The message is already encrypted.");
			using (WrapperSymmetricAlgorithm wsa = GetWrapper ())
			{
				if (wsa == null)
					throw new CryptographicException ("Cannot retrieve the symmetric key.");
				using (ICryptoTransform enc = wsa.CreateEncryptor ())
				{
					byte [] encryptedContent = encryptedContentInfo.EncryptedContent;
					// Transforms the whole content in one final block. Clearing
					// decryptedContentInfo makes the ContentInfo getter rebuild it from the new
					// bytes.
					encryptedContent = enc.TransformFinalBlock (encryptedContent, 0, encryptedContent.Length);
					encryptedContentInfo.EncryptedContent = encryptedContent;
					decryptedContentInfo = null;
					encrypted = true;
				}
			}
		}
		public void Decrypt ()
		{
			if (!encrypted)
				throw new CryptographicException ("The message is already decrypted.");
			byte [] decryptedContent;
			using (WrapperSymmetricAlgorithm wsa = GetWrapper ())
			{
				if (wsa == null)
					throw new CryptographicException ("Cannot retrieve the symmetric key.");
				using (ICryptoTransform dec = wsa.CreateDecryptor ())
				{
					decryptedContent = encryptedContentInfo.EncryptedContent;
					decryptedContent = dec.TransformFinalBlock (decryptedContent, 0, decryptedContent.Length);
				}
			}
			// The content bytes are replaced only after the transform has succeeded, so a failed
			// decryption leaves the message encrypted.
			encryptedContentInfo.EncryptedContent = decryptedContent;
			decryptedContentInfo = null;
			encrypted = false;
		}
		#region IAsn1Structure members
		
		void IAsn1Structure.GetTagInfo (Asn1Type type, bool explicitTagging, int tagId)
		{
			Asn1Handler.CheckStructure (Asn1Type.Sequence, type, explicitTagging);
		}
		
		/// <summary>
		/// Maps each tag id to the field the handler fills. Case 2 creates a new
		/// EncryptedContentInfo, so its absence can be detected in EndStructure.
		/// </summary>
		IAsn1Structure IAsn1Structure.GetItem (Asn1Type type, bool explicitTagging, int tagId)
		{
			switch (tagId)
			{
			case 0: return versionTag;
			case 65536: return originatorInfo;
			case 1: return recipientInfos;
			case 2: 
				encryptedContentInfo = new EncryptedContentInfo ();
				return encryptedContentInfo;
			case 65537: return new Asn1Wrapper (unprotectedAttributes, 1, Asn1Type.Set);
			}
			return null;
		}
		
		/// <summary>
		/// Nothing is stored here, since every field is reached through GetItem.
		/// </summary>
		void IAsn1Structure.SetItem (byte [] buffer, int offset, int length)
		{
		}

		void IAsn1Structure.EndStructure () 
		{
			if (encryptedContentInfo == null)
				throw new CryptographicException ("Enveloped data does not contain an encrypted content info.");
			// A negative version marks plain content and is mapped back to the real version: -3
			// gives -1 - (-3) = 2, and -1 gives 0.
			int intV = versionTag.GetInt32 ();
			if (intV < 0)
			{
				intV = -1 - intV;
				versionTag = new IntegerTag (intV);
				encrypted = false;
			}
			else
				encrypted = true;
			using (CertificateStore store = new CertificateStore (originatorInfo.Certificates)) {
				foreach (RecipientInfo ri in recipientInfos) {
					// Links each decoded recipient back to this message before updating it with
					// the originator store and the digest.
					ri.SetFields (this);
					ri.Update (store, digestOID);
				}
			}
		}
		
		void IAsn1Structure.EncodeContent (Asn1Writer aw)
		{
			int version;
			// Version 3 if the recipients report OriTags. Otherwise version 2 if originator info
			// or unprotected attributes are present, or if any recipient has a non-zero version.
			// Otherwise version 0.
			if (recipientInfos.OriTags)
				version = 3;
			else if (!(originatorInfo.IsEmpty && unprotectedAttributes.Count == 0))
				version = 2;
			else
			{
				version = 0;
				foreach (RecipientInfo ri in recipientInfos)
				{
					if (ri.VersionValue != 0)
					{
						version = 2;
						break;
					}
				}
			}
			// Marks plain content by storing -1 - version. Version 2 becomes -3, which
			// EndStructure reverses.
			if (!encrypted)
				version = -1 - version;
			versionTag = new IntegerTag (version);
			ArrayList a = new ArrayList ();
			a.Add (versionTag);
			// Originator info and unprotected attributes are written only when non-empty, so they
			// stay optional in the output.
			if (!originatorInfo.IsEmpty)
				a.Add (new Asn1Wrapper (originatorInfo, 0, Asn1Type.Sequence));
			
			a.Add (recipientInfos);
			a.Add (encryptedContentInfo);
			if (unprotectedAttributes.Count > 0)
				a.Add (new Asn1Wrapper (unprotectedAttributes, 1, Asn1Type.Set));
			aw.EncodeStructure (Asn1Type.Sequence, a);
		}
		#endregion
		#region Encoding Methods
		private Stream StartDecoding ()
		{
			// Resets all state and makes a new PkcsMessage around this object, so a second decode
			// does not mix with earlier data. Bytes written to the returned handler are parsed,
			// and Close completes the structure.
			SetFields (null);
			return new Asn1Handler (message);
		}
		public void Decode (byte [] encodedMessage)
		{
			if (encodedMessage == null)
				throw new ArgumentNullException ("encodedMessage");
			Stream input = StartDecoding ();
			input.Write (encodedMessage, 0, encodedMessage.Length);
			input.Close ();
		}
		public byte [] Encode ()
		{
			MemoryStream mem = new MemoryStream ();
			Encode (mem);
			return mem.ToArray ();
		}
		/// <summary>
		/// Checks the bytes are valid for the handler, decodes them into a standalone message and
		/// reports whether its content type equals EnvelopedDataOid.
		/// </summary>
		public static bool EnvelopedDataDecode (byte [] encodedData, int offset, int length)
		{
			if (!Asn1Handler.IsValid (encodedData, offset, length))
				return false;
			PkcsMessage ef = new PkcsMessage (true);
			Asn1Handler.Decode (ef, encodedData, offset, length);
			return ef.ContentType.Value == EnvelopedDataOid;
		}
		public void Decode (Stream input)
		{
			if (input == null) 
				throw new ArgumentNullException ("input");
			Stream output = StartDecoding ();
			CopyStream (input, output);
			output.Close ();
			// The caller's stream is closed too, as well as the handler.
			input.Close ();
		}
		public void Encode (Stream output)
		{
			if (output == null) 
				throw new ArgumentNullException ("output");
			// Refuses plain content, so this path writes only the encrypted form.
			if (!encrypted)
				throw new CryptographicException ("The message is not encrypted. Call the Encrypt method first.");
			Asn1Writer w = new Asn1Writer (output);
			w.Encode (message);
			w.Close ();
		}

		internal void SetFields (PkcsMessage ef)
		{
			if (ef == null)
				ef = new PkcsMessage (this, new ObjectIdentifier (EnvelopedDataOid));
			// Detaches the old recipients from this message before their collection is replaced.
			if (recipientInfos != null)
			{
				for (int i = 0; i < recipientInfos.Count; i++)
					recipientInfos [i].SetFields (null);
			}
			versionTag = new IntegerTag (0);
			originatorInfo = new OriginatorInfo ();
			recipientInfos = new RecipientInfoCollection (this);
			encryptedContentInfo = null;
			encryptionAlgorithm = null;
			unprotectedAttributes = new CryptographicAttributeObjectCollection ();
			encryptedKey = null;
			encrypted = false;
			decryptedContentInfo = null;
			message = ef;
		}

		#endregion
		#region Crypto 
		/// <summary>
		/// Goes through the private constructor, so the copy gets its own collections, key array
		/// and PkcsMessage.
		/// </summary>
		public EnvelopedData Copy ()
		{
			return new EnvelopedData (this);
		}
		#endregion
	}
}
