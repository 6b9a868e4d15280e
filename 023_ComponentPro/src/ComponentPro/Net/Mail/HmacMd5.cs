namespace ComponentPro.Net.Mail {
    using System;
    using System.IO;
    using System.Net.Sockets;
    using System.Security;

    internal class HmacMd5 {
        private readonly byte[] key;

        public HmacMd5(byte[] keyBytes) {
            if (keyBytes == null) {
                throw new ArgumentNullException("key");
            }

            // If the key is too long, hash it to make it shorter.
            if (keyBytes.Length > 64) {
                // Keys over 64 bytes become their 16-byte digest, so key never outgrows the pads
                // and the XOR loop stays in bounds.
                System.Security.Cryptography.MD5 md5 = 
                 System.Security.Cryptography.MD5.Create();
                keyBytes = md5.ComputeHash(keyBytes);
            }
            key = keyBytes;
        }

        public byte[] ComputeHash(byte[] data) {
            System.Security.Cryptography.MD5 md5 = 
             System.Security.Cryptography.MD5.Create();
            byte[] innerPad = new byte[64 + data.Length];
            // 64 pad bytes plus room for the 16-byte inner digest (HashSize is 128 bits).
            byte[] outerPad = new byte[64 + md5.HashSize / 8];
            // Calculate the inner pad XOR quantities.
            for  (int i = 0; i < 64; i++) {
                innerPad[i] = (byte)0x36;
                outerPad[i] = (byte)0x5c;
            }
            // Pad bytes past key.Length keep 0x36 and 0x5c, which equals XOR with a zero-padded
            // key.
            for (int i = 0; i < key.Length; i++) {
                innerPad[i] ^= key[i];
                outerPad[i] ^= key[i];
            }

            // Do the md5(k XOR innerPad, text) part.
            data.CopyTo(innerPad, 64);
            data = md5.ComputeHash(innerPad);

            // Do the md5(k XOR outerPad, md5(k XOR innerPad, text)) part.
            data.CopyTo(outerPad, 64);
            return md5.ComputeHash(outerPad);
        }
    }
}
