/*
 * Converts a string to its UTF-8 bytes, which turns text passwords into key material.
 */
using System.Text;

namespace ComponentPro.Encryption
{
	static class Helpers
	{
		// converts a string to byte array
		public static byte[] GetBytes (string str)
		{
			return Encoding.UTF8.GetBytes (str);
		}
	}
}
