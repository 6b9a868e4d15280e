/// <summary>
/// Base for recipient entries tied to at most one message.
/// </summary>
internal abstract class c_NJD
{
	internal abstract bool c_OJD(bool flag);

	internal abstract c_NJD c_L7C();

	/// <summary>
	/// A non-null owner can be set only once, and a second one throws. Passing null leaves the
	/// current owner unchanged.
	/// </summary>
	internal virtual void c_SVB(c_JJD owner)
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
	}

	internal c_JJD c_YRD
	{
		get
		{
			return _owner;
		}
	}

	internal abstract void c_XJD(c_NXB input, c_LBD settings);

	internal abstract byte[] c_CZB(bool flag);

	public abstract c_HXB c_OLD { get; }

	public abstract c_S1B c_BLD { get; }

	public abstract byte[] c_QLD { get; }

	internal abstract bool c_W0B { get; }

	public abstract ComponentPro.Security.Cryptography.Pkcs.AlgorithmIdentifier c_RLD { get; }

	public abstract ComponentPro.Security.Cryptography.Pkcs.SubjectIdentifier c_NLD { get; }

	internal abstract int c_TA { get; }

	private c_JJD _owner;
}
