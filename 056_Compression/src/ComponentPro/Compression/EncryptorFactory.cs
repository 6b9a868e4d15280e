/*
 * Connects EncryptionAlgorithm values to concrete EntryCipher instances and detects which
 * algorithm an entry uses. Create builds either a PkzipClassicCipher or an AesCipher with version
 * 2 and the entry's actual compression method. GetAlgorithm reads the entry's flag bit 0 and its
 * extra fields, and IsAes groups the three AES key sizes.
 */
using System;
using ZipException = ComponentPro.Compression.ZipException;
using ZipExceptionStatus = ComponentPro.Compression.ZipExceptionStatus;
using ComponentPro.Zip;
namespace ComponentPro.Compression
{
    internal class EncryptorFactory
    {
        /// <summary>
        /// AES ciphers are always built with version 2, so their IsCorrupted never reports a CRC
        /// mismatch and they expect a 10-byte trailer. None and Unknown reach the default branch
        /// and throw ZipException.
        /// </summary>
        public static EntryCipher Create(EncryptionAlgorithm algorithm, ZipEntry entry)
        {
            switch (algorithm)
            {
            case ComponentPro.Compression.EncryptionAlgorithm.PkzipClassic:
            {
                return new PkzipClassicCipher();
            }

            case ComponentPro.Compression.EncryptionAlgorithm.Aes128:
            {
                return new AesCipher(128, (ushort)2, entry.ActualCompressionMethod);
            }

            case ComponentPro.Compression.EncryptionAlgorithm.Aes192:
            {
                return new AesCipher(192, (ushort)2, entry.ActualCompressionMethod);
            }

            case ComponentPro.Compression.EncryptionAlgorithm.Aes256:
            {
                return new AesCipher(256, (ushort)2, entry.ActualCompressionMethod);
            }

            default:
            {
                throw new ZipException("Unknown encryption method.", ZipExceptionStatus.FileError);
            }
            }
        }

        public static EncryptionAlgorithm GetAlgorithm(ZipEntry entry)
        {
            // Bit 0 of the general-purpose flags marks the entry as encrypted; without it the
            // result is None, whatever extra fields are present.
            if (entry.DecodeBit(0))
            {
                // An extra field with id 39169 that reads as ZipExtraFieldAes takes priority, and
                // its KeyLength must be 128, 192 or 256 or an exception is thrown.
                ZipExtraFieldAes aesField = entry.ExtraFields.GetExtraField(39169) as ZipExtraFieldAes;
                if (aesField != null)
                {
                    switch (aesField.KeyLength)
                    {
                    case 128:
                        return EncryptionAlgorithm.Aes128;

                    case 192:
                        return EncryptionAlgorithm.Aes192;

                    case 256:
                        return EncryptionAlgorithm.Aes256;

                    default:
                        throw new Exception("AES encryption strength specified in extra field is incorrect");
                    }
                }

                // An encrypted entry without that field but with an extra field of id 23 is
                // reported as Unknown, which Create rejects; otherwise classic encryption is
                // assumed.
                if (entry.ExtraFields.GetExtraField(23) != null)
                {
                    return EncryptionAlgorithm.Unknown;
                }

                return EncryptionAlgorithm.PkzipClassic;
            }

            return EncryptionAlgorithm.None;
        }

        public static bool IsAes(EncryptionAlgorithm algorithm)
        {
            return algorithm == EncryptionAlgorithm.Aes128 || algorithm == EncryptionAlgorithm.Aes192 || algorithm == EncryptionAlgorithm.Aes256;
        }
    }
}
