using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;

using ComponentPro.Security.Cryptography.Pkcs;

/// <summary>
/// Encapsulates a PKCS #7 signed and enveloped data message.
/// </summary>
internal class c_YDE : PkcsBase, c_WUH
{
	#region Fields
	[NonSerialized] private c_DXH version; // CmsVersion.
	[NonSerialized] private c_X5J recipientInfos; // Recipient infos.
	[NonSerialized] private ArrayList encryptedContents; // Encrypted content per recipient.
	[NonSerialized] private c_L7J encryptedContentInfo; // EncryptedContentInfo.
	[NonSerialized] private c_N7H certificates; // Certificates.
	[NonSerialized] private c_SFK signatureType;
	[NonSerialized] private c_E8H crls;
	[NonSerialized] private c_MBH signers; // Signers.
	[NonSerialized] private c_HZE contentInfo;
	[NonSerialized] private bool detached;
	[NonSerialized] private c_V7J outEncoder; // Out encoder.
	[NonSerialized] private c_BAE certificatePolicy;
	/// <summary>
	/// The flag is kept and copied by the clone, but this class never reads it.
	/// </summary>
	[NonSerialized] private bool weakCapabilityList;
	internal c_QZE c_H1D {get{return encryptedContentInfo.c_H1D.c_KOE;}}
	#endregion

	#region PublicProperties
	/// <summary>
	/// Gets or sets the signature type.
	/// </summary>
	public c_SFK c_KGK
	{
		get {return signatureType;}
		set {signatureType = value;}
	}

	/// <summary>
	/// Gets or sets the certificate policy applied to all signers.
	/// </summary>
	public c_BAE c_DHE
	{
		get { return certificatePolicy; }
		set
		{
			// Skipping an identical policy avoids rebuilding the certificate list and re-checking
			// every signer.
			if (ReferenceEquals(certificatePolicy, value))
				return;

			certificatePolicy = value;

			// Every signer is re-bound to the current certificates under the new policy. A policy
			// set before decoding is applied to signers during decoding instead.
			using (c_C certificateList = new c_C(certificates))
				foreach (c_VZE signer in signers)
					signer.c_Z7J(certificateList, certificatePolicy);
		}
	}

	public bool c_CHE
	{
		get { return weakCapabilityList; }
		set { weakCapabilityList = value; }
	}

	/// <summary>
	/// Gets the collection of certificates of the message.
	/// </summary>
	public c_N7H c_O6H {get{return certificates;}}
	public c_E8H c_E8J {get{return crls;}}
	/// <summary>
	/// Gets the collection of signers of the message.
	/// </summary>
	public c_MBH c_SKE {get{return signers;}}

	/// <summary>
	/// Gets or sets the content for the message.
	/// </summary>
	/// <exception cref="CryptographicException">
	/// When the set operation is called on a message that had already been signed.
	/// </exception>
	public c_HZE c_O1E
	{
		get {return contentInfo;}
		set
		{
			// Any signed signer blocks the change, since its signature covers the old content.
			for (int i = 0; i < signers.Count; i++)
				if (signers[i].c_HGK)
					throw new CryptographicException("Cannot change content of a message that was already signed.");

			// New content makes every per-recipient ciphertext stale. Recipients and their cached
			// ciphertexts are dropped together, which keeps both lists index-aligned.
			encryptedContentInfo = new c_L7J(value, detached);
			contentInfo = value;
			recipientInfos.c_WE.Clear();
			encryptedContents.Clear();
		}
	}

	/// <summary>
	/// Gets or sets a Boolean value that indicates whether the content is detached.
	/// </summary>
	public bool c_EME {get {return detached;} set {detached = value;}}
	#endregion

	#region InternalClassMethods
	internal byte[] c_GGK(c_W7H recipient)
	{
		// See if there was an encoded encrypted content for this recipient info.
		int i;
		for (i = 0; i < recipientInfos.Count; i++)
		{
			if (recipient.c_KOE.c_XLE == recipientInfos[i].c_KOE.c_XLE)
				return (byte[])encryptedContents[i];
		}

		// No encrypted content was encoded. Encode it.
		recipient = new c_W7H(recipient.c_KOE, new c_JXH().c_EXH());
		c_E1 cipher = recipient.c_Y7H();

		byte[] encrypted;
		// A recipient without a cipher still takes a slot, holding null, so the indexes stay
		// aligned.
		if (cipher != null)
		{
			byte[] content = contentInfo.c_V8D;
			encrypted = cipher.c_T1(content, 0, content.Length);
		}
		else
			encrypted = null;
		recipientInfos.c_MW(recipient);

		encryptedContents.Add(encrypted);
		return encrypted;
	}
	#endregion

	#region PublicClassMethods
	/// <summary>
	/// Signs the message with all signers that have no signature yet.
	/// </summary>
	public void c_NGE()
	{
		// The default constraints value is used.
		c_NGE(default(c_A0E));
	}

	/// <summary>
	/// Signs the message with all signers that have no signature yet, using the specified
	/// constraints value.
	/// </summary>
	public void c_NGE(c_A0E constraints)
	{
		for (int i = 0; i < signers.Count; i++)
		{
			// Signers that already have a signature are left untouched, so calling this again only
			// signs new signers.
			if (!signers[i].c_HGK)
			{
				signers[i].c_NGE(constraints);
			}
		}
	}

	/// <summary>
	/// Check all signers' signatures for validity.
	/// </summary>
	/// <returns>
	/// A SignatureValidationResult instance
	/// </returns>
	public SignatureValidationResult c_R2A()
	{
		return c_R2A(false, c_QGE.c_N1, c_OGE.c_AOE);
	}

	/// <summary>
	/// Check all signers' signature for validity.
	/// </summary>
	/// <returns>
	/// A SignatureValidationResult instance
	/// </returns>
	public SignatureValidationResult c_R2A(bool fullChain, c_QGE revocationFlag)
	{
		return c_R2A(fullChain, revocationFlag, c_OGE.c_AOE);
	}

	/// <summary>
	/// Check all signers' signature for validity.
	/// </summary>
	/// <returns>
	/// A SignatureValidationResult instance
	/// </returns>
	public SignatureValidationResult c_R2A(
		bool fullChain, c_QGE revocationFlag, c_RGE verificationFlags)
	{
		// An empty signer list is an error rather than a vacuous success.
		if (signers.Count == 0)
			throw new CryptographicException("The message is not signed by any signers.");

		SignatureValidationResult result = new SignatureValidationResult();
		foreach (c_VZE signer in signers)
		{
			SignatureValidationResult signerResult = signer.c_R2A(fullChain, revocationFlag, verificationFlags);
			// The per-signer results are merged into a single result.
			result.c_UFK(signerResult);
		}

		return result;
	}
	#endregion

	#region IAsn1Decoder Members
	void c_WUH.c_N5(c_XUH tag, bool constructed, int index)
	{
		c_YUH.c_ZUH(c_XUH.c_RVH, tag, constructed);
	}

	c_WUH c_WUH.c_AVH(c_XUH tag, bool constructed, int index)
	{
		switch (index)
		{
		case 0: // CmsVersion.
			return version;
		case 1: // RecipientInfos.
			return recipientInfos;
		case 2: // EncryptedContentInfo.
			encryptedContentInfo = new c_L7J();
			return encryptedContentInfo;
		// Indexes 65536 and 65537 are context tags 0 and 1: certificates and CRLs.
		case 65536: // Certificates.
			return new c_VUH(certificates, 0, c_XUH.c_SSA);
		case 65537:
			crls = new c_E8H();
			return new c_VUH(crls, 1, c_XUH.c_SSA);
		case 3: // Signers ::= SET OF SignerInfo
			return signers; // Signers.
		default:
			return null;
		}
	}

	void c_WUH.c_BVH(byte[] data, int offset, int count)
	{}

	void c_WUH.c_VV()
	{
		// Create content info.
		if (encryptedContentInfo.c_V8D == null)
		{
			if (contentInfo == null)
				contentInfo = new c_HZE(new byte[0]);
			if (contentInfo.c_H1D.c_XLE != encryptedContentInfo.c_H1D.c_KOE.c_XLE)
				throw new CryptographicException("Detached content type does not correspond to encapsulated content type.");

			detached = true;
		}
		else
		{
			detached = false;
			contentInfo = new c_HZE(encryptedContentInfo.c_H1D.c_KOE, encryptedContentInfo.c_V8D);
		}

		// Encrypt the content for each recipient.
		for (int i = 0; i < recipientInfos.Count; i++)
		{
			c_E1 cipher = recipientInfos[i].c_Y7H();

			byte[] encrypted;
			if (cipher != null)
			{
				byte[] content = contentInfo.c_V8D;
				encrypted = cipher.c_T1(content, 0, content.Length);
			}
			else
				encrypted = null;

			encryptedContents.Add(encrypted);
		}

		// Initialize signers.
		using (c_C certificateList = new c_C(certificates))
			foreach (c_VZE signer in signers)
			{
				// Signers are attached to this message before their certificates are resolved.
				signer.c_A1E(this);
				signer.c_Z7J(certificateList, certificatePolicy);
			}
	}

	void c_WUH.c_SGD(c_CVH encoder)
	{
		// Compute version.
		int cmsVersion;
		// Example: content of type 1.2.840.113549.1.7.1 with all signers at version 1 gives
		// version 1. Any other content type, or any signer at version 3, gives 3.
		if (encryptedContentInfo.c_H1D.c_KOE.c_XLE != "1.2.840.113549.1.7.1")
			cmsVersion = 3;
		else
		{
			// If the content type is data and no signer has version 3 then
			// the version is 1.
			cmsVersion = 1;
			foreach (c_VZE signer in signers)
				if (signer.c_SB == 3)
				{
					cmsVersion = 3;
					break;
				}
		}
		version = new c_DXH(cmsVersion);

		// Detached or absent content is left out of the encoding.
		if (detached || contentInfo == null)
			encryptedContentInfo.c_V8D = null;
		else
			encryptedContentInfo.c_V8D = contentInfo.c_V8D;

		ArrayList items = new ArrayList();
		items.Add(version);													// CmsVersion.
		items.Add(recipientInfos);											// RecipientInfos.
		items.Add(encryptedContentInfo);									// EncryptedContentInfo.
		if ((certificates != null) && (certificates.Count > 0))
			items.Add(new c_VUH(certificates, 0, c_XUH.c_SSA)); // Certificates.
		if ((crls != null) && (crls.Count > 0))
			items.Add(new c_VUH(crls, 1, c_XUH.c_SSA));
		items.Add(signers);													// Signers.
		encoder.c_SWH(c_XUH.c_RVH, items);
	}

	private Stream CreateDecodeStream()
	{
		// Decoding starts from cleared state: signers, recipients, certificates and CRLs are all
		// reset.
		c_R2(null);

		return new c_YUH(outEncoder);
	}
	#endregion

	#region c_WUH Members
	public void c_OBE(byte[] encodedMessage)
	{
		if (encodedMessage == null)
			throw new ArgumentNullException("encodedMessage");

		Stream stream = CreateDecodeStream();
		stream.Write(encodedMessage, 0, encodedMessage.Length);
		stream.Close();
	}

	public byte[] c_XPE()
	{
		MemoryStream output = new MemoryStream();
		c_SGD(output);

		return output.ToArray();
	}

	public static bool c_ZDE(byte[] data, int offset, int count)
	{
		const string SignedDataOid = "1.2.840.113549.1.7.2";

		// The data is checked as well-formed first, so malformed input returns false rather than
		// failing to parse.
		if (!c_YUH.c_AFE(data, offset, count))
			return false;

		c_V7J decoder = new c_V7J(true);
		c_YUH.c_OBE(decoder, data, offset, count);

		// Only the outer content type is compared here.
		return decoder.c_H1D.c_XLE == SignedDataOid;
	}

	public void c_VHD(Stream input)
	{
		if (input == null)
			throw new ArgumentNullException("input");

		Stream stream = CreateDecodeStream();
		PkcsBase.c_XFB(input, stream);
		stream.Close();
		input.Close();
	}

	public void c_SGD(Stream output)
	{
		if (output == null)
			throw new ArgumentNullException("output");

		foreach (c_VZE signer in signers)
		{
			// Every signer must be signed before anything is written.
			if (!signer.c_HGK)
				throw new CryptographicException("Some of the signers don't have a signature. " +
					"Please call the Sign method prior to encoding the data.");
		}

		// When there are signers and the type is not c_VFK, the certificate set is cleared. Unless
		// the type is the default, each signer then adds its own certificates according to the
		// type.
		if ((signatureType != c_SFK.c_VFK) && (signers.Count > 0))
		{
			certificates.c_QNB();

			if (signatureType != default(c_SFK))
			{
				for (int i = 0; i < signers.Count; i++)
					signers[i].c_WFK(certificates, signatureType);
			}
		}

		// Remove all recipients which are not referenced by any signers.
		for (int i = 0; i < recipientInfos.Count; i++)
		{
			c_W7H recipient = recipientInfos[i];
			bool referenced = false;
			for (int j = 0; j < signers.Count; j++)
			{
				if (signers[j].c_XFK(recipient))
				{
					referenced = true;
					break;
				}
			}
			if (!referenced)
			{
				recipientInfos.c_BUE(i);
				encryptedContents.RemoveAt(i);
				i--;
			}
		}

		c_CVH encoder = new c_CVH(output);
		encoder.c_YRA(outEncoder);
		encoder.c_E6();
	}

	internal void c_R2(c_V7J encoder)
	{
		// Create out-encoder if not provided
		if (encoder == null)
			encoder = new c_V7J(this, new c_QZE("1.2.840.113549.1.7.2"));

		// Un-initialize signers.
		if (signers != null)
		{
			for (int i = 0; i < signers.Count; i++)
			{
				signers[i].c_A1E(null);
			}
		}

		// Reset globals.
		version = new c_DXH(0);
		signers = new c_MBH(this);
		recipientInfos = new c_X5J();
		encryptedContents = new ArrayList();
		crls = new c_E8H();
		certificates = new c_N7H();

		outEncoder = encoder;
	}

	/// <summary>
	/// Certificates, recipients and cached ciphertexts are copied as references into new
	/// collections. CRLs, the encrypted content info and the signers go through c_PDA, and each
	/// signer is bound to the clone.
	/// </summary>
	public c_YDE c_PDA()
	{
		c_YDE clone = new c_YDE();

		foreach (c_FGE cert in certificates)
			clone.certificates.c_MW(cert);
		clone.signatureType = signatureType;
		clone.crls = crls.c_PDA();
		clone.encryptedContentInfo = encryptedContentInfo.c_PDA();
		if (contentInfo != null)
		{
			// When the content is encapsulated, the clone shares the clone's content bytes.
			// Detached content is copied into a new array.
			if (encryptedContentInfo.c_V8D != null)
				clone.contentInfo = new c_HZE(contentInfo.c_H1D, clone.encryptedContentInfo.c_V8D);
			else
				clone.contentInfo = new c_HZE(contentInfo.c_H1D, (byte[])contentInfo.c_V8D.Clone());
		}

		foreach (c_VZE signer in signers)
			clone.signers.c_WE.Add(signer.c_PDA(clone));

		clone.detached = detached;
		clone.certificatePolicy = certificatePolicy;
		clone.weakCapabilityList = weakCapabilityList;

		foreach (c_W7H recipient in recipientInfos)
			clone.recipientInfos.c_MW(recipient);

		foreach (byte[] each in encryptedContents)
			clone.encryptedContents.Add(each);

		return clone;
	}
	#endregion

	#region PublicConstructors
	/// <summary>
	/// Initializes a new instance of the c_YDE class without 
	/// specifying content information.
	/// </summary>
	public c_YDE() : this((c_HZE) null, false) {}

	/// <summary>
	/// Initializes a new instance of the c_YDE class with the specified
	/// content information.
	/// </summary>
	/// <param name="contentInfo">Content info.</param>
	public c_YDE(c_HZE contentInfo) : this(contentInfo, false) {}

	/// <summary>
	/// Initializes a new instance of the c_YDE
	/// class with the specified content information and detached flag.
	/// </summary>
	/// <param name="contentInfo">Content info.</param>
	/// <param name="detached">Whether the content is detached.</param>
	public c_YDE(c_HZE contentInfo, bool detached)
	{
		// Initialize fields.
		signatureType = c_SFK.c_TFK;
		// c_R2 runs after the policy is set, then the content overrides the empty state it leaves.
		certificatePolicy = c_P9D.c_H0;

		// Initialize globals.
		c_R2(null);

		this.contentInfo = contentInfo;
		encryptedContentInfo = new c_L7J(this.contentInfo, detached);
		this.detached = detached;
	}
	#endregion
}
