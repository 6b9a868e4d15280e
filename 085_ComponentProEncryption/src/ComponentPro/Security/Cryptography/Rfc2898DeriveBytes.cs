namespace ComponentPro.Security.Cryptography
{
	/// <summary>
	/// A source of key bytes derived from a password; successive calls continue one sequence.
	/// </summary>
	internal abstract class DeriveBytes
	{
		public abstract byte[] GetBytes(int cb);
	}

	/// <summary>
	/// PBKDF2 with HMAC-SHA1 (RFC 2898), computed by the framework's implementation.
	/// </summary>
	internal sealed class Rfc2898DeriveBytes : DeriveBytes
	{
		private readonly System.Security.Cryptography.Rfc2898DeriveBytes pbkdf2;

		public Rfc2898DeriveBytes(byte[] password, byte[] salt, int iterations)
		{
			pbkdf2 = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, iterations);
		}

		public override byte[] GetBytes(int cb)
		{
			return pbkdf2.GetBytes(cb);
		}
	}
}
