/*
 * Unsupported is -1, and the list skips 3, so SHA256 is 4, SHA384 5 and SHA512 6.
 */
namespace ComponentPro.Security.Certificates
{
    public enum HashAlgorithmType
    {
        Unsupported = -1,
        MD5,
        SHA1,
        MD5SHA1,
        SHA256 = 4,
        SHA384,
        SHA512
    }
}
