/// <summary>
/// Abstract base for one message recipient. Subclasses supply key decryption, certificate
/// resolution, the encrypted key and the identifiers, while the base tracks which PkcsCore owns the
/// recipient. CmsRecipientCollection reads Owner to refuse recipients that already belong to a
/// message, and calls SetOwner when it adds or removes them.
/// </summary>
internal abstract class CmsRecipient
{
	internal abstract bool CanDecryptKey(bool flag);

	internal abstract CmsRecipient Clone();

	/// <summary>
	/// A non-null owner can be set only once, and a second one throws. Passing null clears the
	/// current owner.
	/// </summary>
	internal virtual void SetOwner(ComponentPro.Security.Cryptography.Pkcs.PkcsCore owner)
	{
		if (owner != null)
		{
			if (_owner != null)
			{
				throw new System.Security.Cryptography.CryptographicException(
					"The recipient was already associated with another message.");
			}
			
			_owner = owner;
		}
		else
		{
			_owner = null;
		}
	}

	/// <summary>
	/// Null until SetOwner receives a non-null owner, and null again after SetOwner(null).
	/// </summary>
	internal ComponentPro.Security.Cryptography.Pkcs.PkcsCore Owner
	{
		get
		{
			return _owner;
		}
	}

	internal abstract void ResolveCertificate(CmsCertificateLookup input, SubjectIdentifierKind settings);

	internal abstract byte[] GetContentEncryptionKey(bool flag);

	public abstract ComponentPro.Security.Certificates.X509Certificate Certificate { get; }

	public abstract ComponentPro.Security.Certificates.CertificateChainEngine ChainEngine { get; }

	public abstract byte[] EncryptedKey { get; }

	internal abstract bool IsKeyAvailable { get; }

	public abstract ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier KeyEncryptionAlgorithm { get; }

	public abstract ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier RecipientIdentifier { get; }

	internal abstract int Version { get; }

	private ComponentPro.Security.Cryptography.Pkcs.PkcsCore _owner;
}
