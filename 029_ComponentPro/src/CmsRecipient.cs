/// <summary>
/// Base for recipient entries tied to at most one message.
/// </summary>
internal abstract class CmsRecipient
{
	internal abstract bool c_OJD(bool flag);

	internal abstract CmsRecipient c_L7C();

	/// <summary>
	/// A non-null owner can be set only once, and a second one throws. Passing null clears the
	/// current owner.
	/// </summary>
	internal virtual void c_SVB(ComponentPro.Security.Cryptography.Pkcs.PkcsCore owner)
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

	internal ComponentPro.Security.Cryptography.Pkcs.PkcsCore c_YRD
	{
		get
		{
			return _owner;
		}
	}

	internal abstract void c_XJD(CmsCertificateLookup input, SubjectIdentifierKind settings);

	internal abstract byte[] c_CZB(bool flag);

	public abstract ComponentPro.Security.Certificates.X509Certificate c_OLD { get; }

	public abstract ComponentPro.Security.Certificates.CertificateChainEngine c_BLD { get; }

	public abstract byte[] c_QLD { get; }

	internal abstract bool c_W0B { get; }

	public abstract ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier c_RLD { get; }

	public abstract ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier c_NLD { get; }

	internal abstract int c_TA { get; }

	private ComponentPro.Security.Cryptography.Pkcs.PkcsCore _owner;
}
