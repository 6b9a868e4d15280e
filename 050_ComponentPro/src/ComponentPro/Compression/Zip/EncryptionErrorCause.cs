using ComponentPro.Compression;

namespace ComponentPro.Compression.Zip
{
    /// <summary>
    /// Describes the cause of a non-fatal encryption engine error.
    /// </summary>
    internal enum EncryptionErrorCause
    {

        /// <summary>
        /// Indicates that the encryption password is not set.
        /// </summary>
        PasswordNotSet,

        /// <summary>
        /// Indicates that the encryption ole is not loaded.
        /// </summary>
        OleNotLoaded
    }
} // namespace ComponentPro.Compression.Zip
