using System.Text;

namespace ComponentPro.Encryption
{
	/// <summary>
	/// Contains string conversion utility functions.
	/// </summary>
	internal class StringHelper
	{
		/// <summary>
		/// Passwords are encoded as UTF-8 before key derivation, so the same text gives the same
		/// key on any platform.
		/// </summary>
		internal static byte[] GetBytesFromString(string inputString)
		{
			return UTF8Encoding.UTF8.GetBytes(inputString);
		}
	}
}
