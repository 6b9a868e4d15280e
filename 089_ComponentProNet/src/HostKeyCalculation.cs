/*
 * Derives an 8-byte value from a domain and a password by hashing them repeatedly and folding each
 * hash down to 8 bytes. The result is returned as 16 lowercase hex characters.
 */
using System;
using System.Text;

namespace ComponentPro.Net
{
	internal class HostKeyCalculation
	{
		public static string GetDHKSTOSig(CryptographyParameters cryptoParameters, int iterations, string domain,
			string password)
		{
			// domain and password must not be null, since ToLower and GetBytes throw on null.
			byte[] domainBytes = StringEncodingUtilities.DefaultAnsiEncoding.GetBytes(domain.ToLower(System.Globalization.CultureInfo.InvariantCulture));

			// the lowercased domain goes first, then the password as given
			byte[] passwordBytes = StringEncodingUtilities.DefaultAnsiEncoding.GetBytes(password);

			byte[] saltBuffer = new byte[passwordBytes.Length + domainBytes.Length];
			domainBytes.CopyTo(saltBuffer, 0);
			passwordBytes.CopyTo(saltBuffer, domainBytes.Length);
			passwordBytes = saltBuffer;

			// The loop runs iterations + 1 times, so iterations 0 still hashes once. Each round
			// rehashes the previous 8-byte result, and each hash must be at least 16 bytes long
			// for the fold.
			for (int i = 0; i <= iterations; i++)
			{
				byte[] hashBuffer = cryptoParameters.ComputeHash(passwordBytes);

				// fold in half
				passwordBytes = new byte[8];
				for (int j = 0; j < 8; j++)
				{
					passwordBytes[j] = (byte)(hashBuffer[j] ^ hashBuffer[j + 8]);
				}
			}

			// convert bytes to hex string
			return BitConverter.ToString(passwordBytes).Replace("-", "").ToLower(System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
