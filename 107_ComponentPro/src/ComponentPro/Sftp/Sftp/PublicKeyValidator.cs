/*
 * Abstract check that returns whether a given SSH public key is acceptable.
 */
using ComponentPro.Net;

namespace ComponentPro.Sftp.Sftp
{
    internal abstract class PublicKeyValidator
    {
        public abstract bool Validate(SecureShellPublicKey key);
    }
}
