/*
 * Produces a 36-byte digest by feeding every input block to both MD5 and SHA-1 and concatenating
 * their results, MD5 first. When only FIPS algorithms are allowed, the MD5 half comes from a
 * managed digest core instead of the platform provider. The combined hash exposes its two inner
 * algorithms, which it owns and clears when disposed. A separate managed 128-bit hash wraps
 * another digest core in the same way.
 */
using System.Security.Cryptography;
using ComponentPro.Net.Secure.Internal.MS2622;
using ComponentPro.Security;

#pragma warning disable 1591

namespace ComponentPro.Net.Secure.Internal
{
    internal class Md5Sha1Hash : HashAlgorithm
    {
        private MD5 md5;
        private SHA1 sha1;

        /// <exception cref="CryptographicException"/>
        public Md5Sha1Hash()
        {
            // Only the MD5 implementation depends on the FIPS setting; SHA-1 uses the same
            // provider either way.
            if (SecuritySettings.FipsAlgorithmsOnly)
                md5 = new FipsMD5();
            else
                md5 = new MD5CryptoServiceProvider();
            sha1 = new SHA1CryptoServiceProvider();
            // 288 bits is 36 bytes: 16 from MD5 plus 20 from SHA-1.
            HashSizeValue = 288;
        }

        /// <exception cref="CryptographicException"/>
        public static Md5Sha1Hash Create()
        {
            return new Md5Sha1Hash();
        }
        public override void Initialize()
        {
            md5.Initialize();
            sha1.Initialize();
        }
        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            // The output buffer is the input array at the same offset, so TransformBlock copies
            // the bytes onto themselves and SHA-1 sees the same data as MD5.
            md5.TransformBlock(array, ibStart, cbSize, array, ibStart);
            sha1.TransformBlock(array, ibStart, cbSize, array, ibStart);
        }
        public MD5 MD5Hash { get { return md5; } }
        public SHA1 SHA1Hash { get { return sha1; } }
        protected override byte[] HashFinal()
        {
            var hashValue = new byte[36];
            // Zero-length final blocks close both hashes so that their Hash properties can be
            // read; nothing is read from hashValue here.
            md5.TransformFinalBlock(hashValue, 0, 0);
            sha1.TransformFinalBlock(hashValue, 0, 0);
            // Layout: bytes 0–15 hold MD5, bytes 16–35 hold SHA-1.
            System.Array.Copy(md5.Hash, 0, hashValue, 0, 16);
            System.Array.Copy(sha1.Hash, 0, hashValue, 16, 20);
            return hashValue;
        }

        /// <summary>
        /// Nulling the fields makes a repeated Dispose skip the clearing; MD5Hash and SHA1Hash
        /// return null afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (md5 != null)
                {
                    md5.Clear();
                    md5 = null;
                }
                if (sha1 != null)
                {
                    sha1.Clear();
                    sha1 = null;
                }
            }
            finally
            {
                base.Dispose(disposing);
            }

        }
    }

    // FIPS-compliant MD5 implementation
    internal class FipsMD5 : System.Security.Cryptography.MD5
    {
        private DigestCore core;

        public FipsMD5()
        {
            core = new MD5DigestCore();
        }

        public override void Initialize()
        {
            core.Initialize();
        }

        protected override void HashCore(byte[] input, int inputOffset, int inputCount)
        {
            core.Update(input, inputOffset, inputCount);
        }

        protected override byte[] HashFinal()
        {
            return HashValue = core.Finish();
        }

    }

    // Managed 128-bit hash implementation
    internal class ManagedHash128 : HashAlgorithm
    {
        private DigestCore core;

        /// <exception cref="CryptographicException"/>
        public ManagedHash128()
        {
            HashSizeValue = 128;
            core = new DigestCore128();
        }

        public override void Initialize()
        {
            core.Initialize();
        }

        protected override void HashCore(byte[] input, int inputOffset, int inputCount)
        {
            core.Update(input, inputOffset, inputCount);
        }

        protected override byte[] HashFinal()
        {
            return HashValue = core.Finish();
        }

    }

}
