/*
 * Produces identifiers from cryptographically random bytes, rendered by Hex.ToString behind a
 * leading underscore.
 */
using System.Security.Cryptography;


namespace ComponentPro.Saml
{
    public class RandomIdentifierGenerator : ISamlIdentifierGenerator
    {
        static readonly RandomNumberGenerator _random = RandomNumberGenerator.Create();

        public string Generate()
        {
            // The default is 16 bytes.
            return Generate(16);
        }
        
        public string Generate(int size)
        {
            byte[] randomBytes = new byte[size];

            _random.GetBytes(randomBytes);

            // The underscore makes the identifier begin with a non-digit, as XML ID values
            // require.
            return '_' + Hex.ToString(randomBytes);
        }
    }
}
