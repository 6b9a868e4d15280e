/*
 * Derives a one-time password: the lowercased seed bytes followed by the passphrase bytes go
 * through hash.c_T1, and the result is folded to 8 bytes by XORing bytes 0-7 with 8-15. The final
 * 8 bytes come back as 16 lowercase hex characters.
 */
namespace ComponentPro.Net {
    using System;
    using System.Net.Sockets;
    using System.Text;
    using System.Globalization;
    using ComponentPro;
    using ComponentPro.IO;

    #region OneTimePassword
    internal class OneTimePassword {
        public static string Compute(c_E1 hash, int sequence, string passphrase, string seed) {
            byte[] passphraseBytes = c_UZ.c_H0.GetBytes(passphrase);
            byte[] data = c_UZ.c_H0.GetBytes(seed.ToLower(CultureInfo.InvariantCulture));
            byte[] d2 = new byte[data.Length + passphraseBytes.Length];
            data.CopyTo(d2, 0);
            passphraseBytes.CopyTo(d2, data.Length);
            data = d2;

            // Runs sequence + 1 rounds, so sequence 0 still hashes once. Each result of c_T1 must
            // hold at least 16 bytes.
            for (int i = 0; i <= sequence; i++) {
                byte[] v1 = hash.c_T1(data);
                data = new byte[8];
                for (int j = 0; j < 8; j++)
                    data[j] = (byte)(v1[j] ^ v1[j + 8]);
            }
            return BitConverter.ToString(data).Replace("-", "").ToLower(CultureInfo.InvariantCulture);
        }
    }
    #endregion
}
