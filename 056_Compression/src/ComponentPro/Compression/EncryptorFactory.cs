using System;
using c_x = ComponentPro.Compression.c_x;
using ZipException = ComponentPro.Compression.ZipException;
using ZipExceptionStatus = ComponentPro.Compression.ZipExceptionStatus;
namespace ComponentPro.Compression
{
    internal class EncryptorFactory
    {
        public static EntryCipher Create(EncryptionAlgorithm algorithm, c_et entry)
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

        public static EncryptionAlgorithm GetAlgorithm(c_et entry)
        {
            if (entry.c_dbfb1e48(0))
            {
                c_ex aesField = entry.ExtraFields.c_13e2749f(39169) as c_ex;
                if (aesField != null)
                {
                    switch (aesField.KeyLengthBits)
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

                if (entry.ExtraFields.c_13e2749f(23) != null)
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
