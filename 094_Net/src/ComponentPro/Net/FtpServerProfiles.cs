using ComponentPro.Security.Cryptography;
using System;
using System.Collections.Generic;
using System.Text;

namespace ComponentPro.Net
{
    partial class Ftp
    {
        /// <summary>
        /// Password helpers for server-specific login rules.
        /// </summary>
        class ServerRuleHelper
        {
            /// <summary>
            /// Hashes lowercase salt followed by passphrase iterationCount + 1 times. After each
            /// round the 16-byte digest is folded into 8 bytes by XORing its two halves, and the
            /// result is returned as 16 lowercase hex characters.
            /// </summary>
            public static string CreateVsFtpdPassword(HashAlgorithm md5,
                                                      int iterationCount,
                                                      string passphrase,
                                                      string salt)
            {   
                // NOTE: The passphrase contains only visible ASCII characters per the
                // VSFTP implementation.
                byte[] passphraseBytes = AsciiEncoding.Default.GetBytes(passphrase);
                // NOTE: VsFtpd uses username or salt as salt for password calculation.
                byte[] saltBytes = AsciiEncoding.Default.GetBytes(salt.ToLowerInvariant());

                // Salt comes first: for example, salt "Ab" and passphrase "pw" hash the bytes of
                // "abpw".
                byte[] digest = new byte[saltBytes.Length + passphraseBytes.Length];
                saltBytes.CopyTo(digest, 0);
                passphraseBytes.CopyTo(digest, saltBytes.Length);

                // NOTE: An iteration count of m results in (m + 1)
                // encryptions of a block of memory.
                for (int i = 0; i <= iterationCount; i++)
                {
                    byte[] tmpDigest = md5.ComputeHash(digest);

                    // MD5 digest should be 16 bytes -- according to our knowledge.
                    digest = new byte[8];
                    // Needs a digest of at least 16 bytes; a shorter hash would go out of range at
                    // j + 8.
                    for (int j = 0; j < 8; j++)
                        digest[j] = (byte)(tmpDigest[j] ^ tmpDigest[j + 8]);
                }

                // For example, bytes 0x0A, 0xFF give "0aff".
                return BitConverter.ToString(digest).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
