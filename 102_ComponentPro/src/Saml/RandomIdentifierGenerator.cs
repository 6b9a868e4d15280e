using System.Security.Cryptography;

namespace ComponentPro.Saml
{
	/// <summary>
	/// Provides a SAML identifier generator which uses a cryptographic random number generator.
	/// </summary>
	public class RandomIdentifierGenerator : ISamlIdentifierGenerator
	{
		/// <summary>
		/// One generator is shared by every instance and thread, so identifiers are drawn from a
		/// single cryptographic source.
		/// </summary>
		private static readonly RandomNumberGenerator random = new RNGCryptoServiceProvider();

		/// <see cref="ISamlIdentifierGenerator.Generate" />
		public string Generate()
		{
			// The default is 16 random bytes (128 bits) per identifier.
			return Generate(16);
		}

		/// <see cref="ISamlIdentifierGenerator.Generate(int)" />
		public string Generate(int size)
		{
			byte[] bytes = new byte[size];
			random.GetBytes(bytes);

			// The leading underscore keeps the identifier a valid XML ID, because an ID may not
			// start with a digit and the encoded bytes may.
			return "_" + Hex.ToString(bytes);
		}
	}
}
