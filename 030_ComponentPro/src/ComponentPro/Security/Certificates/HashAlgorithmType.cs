/*
 * Lists the selectable hash algorithms; Unsupported is -1, so MD5 is 0 and each later member
 * counts up by one.
 */
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Security.Certificates
{
    ///<summary>Hash algorithm chosen by the user.</summary>
    public enum HashAlgorithmType
    {
        Unsupported = -1,
        MD5,
        SHA1,
        MD5SHA1,
        GOST_R3411_94,
        SHA256,
        SHA384,
        SHA512
    }
}
