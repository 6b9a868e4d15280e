namespace ComponentPro.Security.Cryptography
{
	/// <summary>
	/// Hash algorithms; SHA-1 is the one the password key derivation uses.
	/// </summary>
	internal enum HashType
	{
		Sha1
	}
}
