using System.Security.Cryptography;

namespace ComponentPro.Security.Cryptography
{
	/// <summary>
	/// The server's source of random bytes (key exchange cookies, padding, keys).
	/// </summary>
	internal static class SecuritySettings
	{
		internal static byte[] GetRandomBytes(int count)
		{
			byte[] data = new byte[count];
			using (RandomNumberGenerator generator = RandomNumberGenerator.Create())
				generator.GetBytes(data);
			return data;
		}
	}
}
