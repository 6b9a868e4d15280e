/// <summary>
/// Chooses and builds the cipher for a zip entry. GetEncryptionAlgorithm derives the algorithm from
/// the entry's c_UBEA(0) flag and its extra fields. CreateCipher turns that algorithm into a c_YQEA
/// for PkzipClassic or a c_ZQEA carrying the AES key length, and IsAes groups the three AES sizes.
/// </summary>
internal class ZipEncryption {
    /// <summary>
    /// Each AES variant passes its key length in bits, the constant 2 and entry.c_KFEA. Any other
    /// algorithm, including None and Unknown, throws ZipException.
    /// </summary>
    public static c_NDEA CreateCipher(ComponentPro.Compression.EncryptionAlgorithm algorithm, c_RBEA entry) {
        switch (algorithm) {
        case ComponentPro.Compression.EncryptionAlgorithm.PkzipClassic:
            return new c_YQEA();
        case ComponentPro.Compression.EncryptionAlgorithm.Aes128:
            return new c_ZQEA(128, 2, entry.c_KFEA);
        case ComponentPro.Compression.EncryptionAlgorithm.Aes192:
            return new c_ZQEA(192, 2, entry.c_KFEA);
        case ComponentPro.Compression.EncryptionAlgorithm.Aes256:
            return new c_ZQEA(256, 2, entry.c_KFEA);
        default:
            throw new ComponentPro.Compression.ZipException("Unknown encryption method.", ComponentPro.Compression.ZipExceptionStatus.FileError);
        }
    }

    /// <summary>
    /// When c_UBEA(0) is false the result is None, whatever the extra fields hold. Otherwise extra
    /// field 39169 decides through its c_PREA value: 192 gives Aes192, and anything other than 128,
    /// 192 or 256 throws. Without that field, field 23 gives Unknown, and with neither field the
    /// result is PkzipClassic.
    /// </summary>
    public static ComponentPro.Compression.EncryptionAlgorithm GetEncryptionAlgorithm(c_RBEA entry) {
        if (entry.c_UBEA(0)) {
            c_XLEA aesField = entry.c_BDEA.c_EJEA(39169) as c_XLEA;
            if (aesField != null) {
                switch (aesField.c_PREA) {
                case 128:
                    return ComponentPro.Compression.EncryptionAlgorithm.Aes128;
                case 192:
                    return ComponentPro.Compression.EncryptionAlgorithm.Aes192;
                case 256:
                    return ComponentPro.Compression.EncryptionAlgorithm.Aes256;
                default:
                    throw new System.Exception("AES encryption strength specified in extra field is incorrect");
                }
            }
            if (entry.c_BDEA.c_EJEA(23) != null) {
                return ComponentPro.Compression.EncryptionAlgorithm.Unknown;
            }
            return ComponentPro.Compression.EncryptionAlgorithm.PkzipClassic;
        }
        return ComponentPro.Compression.EncryptionAlgorithm.None;
    }

    public static bool IsAes(ComponentPro.Compression.EncryptionAlgorithm algorithm) {
        return algorithm == ComponentPro.Compression.EncryptionAlgorithm.Aes128 || algorithm == ComponentPro.Compression.EncryptionAlgorithm.Aes192 || algorithm == ComponentPro.Compression.EncryptionAlgorithm.Aes256;
    }

    public ZipEncryption() {
    }
}
