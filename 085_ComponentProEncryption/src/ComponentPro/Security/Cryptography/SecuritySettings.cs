using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography
{
	/// <summary>
	/// Process-wide cryptography choices.
	/// </summary>
	internal static class SecuritySettings
	{
		/// <summary>
		/// Creates the random number generator used for salts and keys.
		/// </summary>
		internal static RandomNumberGenerator CreateRandomNumberGenerator()
		{
			return RandomNumberGenerator.Create();
		}
	}
}
