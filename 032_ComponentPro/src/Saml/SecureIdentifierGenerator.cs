/*
 * Creates identifiers by filling a buffer with random bytes, hashing it with the configured
 * algorithm, signing that hash with RSA PKCS#1 and returning an underscore followed by the hex
 * form of the signature. All instances share one random source, and each instance owns its own
 * signer.
 */
using System.Security.Cryptography;

namespace ComponentPro.Saml
{
    public class SecureIdentifierGenerator : ISamlIdentifierGenerator
    {
        private readonly RSAPKCS1SignatureFormatter sign;
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();
        private readonly string hashName;

        public SecureIdentifierGenerator(string algorithm)
        {
            sign = new RSAPKCS1SignatureFormatter(new RSACryptoServiceProvider());
            sign.SetHashAlgorithm(algorithm);
            hashName = algorithm;
        }

        public SecureIdentifierGenerator()
            :this("MD5")
        {
            
        }
        
        public string Generate()
        {
            return Generate(16);
        }

        public string Generate(int size)
        {
            var data = new byte[size];

            random.GetBytes(data);
            
            using (var hash = HashAlgorithm.Create(hashName))
            {
                // The output length follows the RSA key size, not size.
                data = sign.CreateSignature(hash.ComputeHash(data));
            }

            return "_" + Hex.ToString(data);
        }
    }
}
