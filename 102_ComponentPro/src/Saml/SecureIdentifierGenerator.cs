using System.Security.Cryptography;

namespace ComponentPro.Saml
{
    /// <summary>
    /// A SAML identifier generator which uses a strong random number generator.
    /// </summary>
    public class SecureIdentifierGenerator : ISamlIdentifierGenerator
    {
        /// <summary>
        /// One random source is shared by all instances; only the signing key below is per
        /// instance.
        /// </summary>
        private static readonly RandomNumberGenerator random = new RNGCryptoServiceProvider();

        private readonly RSAPKCS1SignatureFormatter signer;

        private readonly string hashName;

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureIdentifierGenerator"/> class.
        /// </summary>
        /// <param name="algorithm">Name of the hash algorithm.</param>
        public SecureIdentifierGenerator(string algorithm)
        {
            // Each instance gets a fresh RSA key that is never exported. Identifiers are therefore
            // signatures under a throwaway key, and two instances produce unrelated output.
            signer = new RSAPKCS1SignatureFormatter(new RSACryptoServiceProvider());
            // The algorithm name is resolved here, so an unknown name fails in the constructor
            // rather than on the first Generate call.
            signer.SetHashAlgorithm(algorithm);
            hashName = algorithm;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SecureIdentifierGenerator"/> class.
        /// </summary>
        public SecureIdentifierGenerator() : this("MD5")
        {}

        /// <see cref="ISamlIdentifierGenerator.Generate" />
        public string Generate()
        {
            return Generate(16);
        }

        /// <see cref="ISamlIdentifierGenerator.Generate(int)" />
        public string Generate(int size)
        {
            byte[] bytes = new byte[size];
            random.GetBytes(bytes);
            // The random bytes are replaced by the RSA signature of their digest, so the identifier
            // length follows the key size, not size. For example, a 1024-bit key gives 128 bytes
            // whether size is 16 or 32.
            using (HashAlgorithm hash = HashAlgorithm.Create(hashName))
            {
                bytes = signer.CreateSignature(hash.ComputeHash(bytes));
            }

            return "_" + Hex.ToString(bytes);
        }
    }
}
