using System.Security.Cryptography;

namespace ComponentPro.Saml
{
    public class SecureIdentifierGenerator : ISamlIdentifierGenerator
    {
        private readonly RSAPKCS1SignatureFormatter sign;
        private static readonly RandomNumberGenerator random = RandomNumberGenerator.Create();

        public SecureIdentifierGenerator(string algorithm)
        {
            sign = new RSAPKCS1SignatureFormatter(new RSACryptoServiceProvider());
            sign.SetHashAlgorithm(algorithm);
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
            
            data = sign.CreateSignature(data);

            return "_" + Hex.ToString(data);
        }
    }
}
