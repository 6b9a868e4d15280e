/*
 * Computes a keyed MAC over MD5 or SHA1 in two hash passes. The inner hash covers the key, the
 * inner pad and the data; the outer hash covers the key, the outer pad and the inner digest.
 * HashCore creates the inner hash lazily on the first data block, HashFinal passes it to
 * FinishMac, and Initialize drops it so the next message starts fresh. The mode only decides
 * whether the key and inner pad go before the data (HMAC) or after it, in FinishMac.
 */
using System;
using System.Security.Cryptography;

    /// <summary>
    /// The Ssl3Mac is the keyed hash algorithm
    /// used to generate message authentication codes (MAC) with
    /// MD5 or SHA1.
    /// </summary>
    internal class Ssl3Mac : KeyedHashAlgorithm
    {
      private HashAlgorithm innerHash;
      private string algorithmName;
      private byte[] innerPad;
      private byte[] outerPad;
      private MacMode mode;

      public Ssl3Mac(string hashName, MacMode macMode)
        : this(hashName, null, macMode) { }

      public Ssl3Mac(string hashName, byte[] key, MacMode macMode)
      {
            algorithmName = hashName;
            byte[] ipad, opad;
            RandomNumberGenerator rnd;

            // Only the pad length and output size depend on the hash: 48 pad bytes for MD5 and 40
            // for SHA1. The ToUpper comparison accepts any casing, such as "sha1".
            switch (algorithmName.ToUpper())
            {
              case "MD5":
                ipad = new byte[48];
                opad = new byte[48];
                HashSizeValue = 128; // The output is a 128 bit MAC.
                break;
              case "SHA1":
                ipad = new byte[40];
                opad = new byte[40];
                HashSizeValue = 160; // The output is a 160 bit MAC.
                break;
              default:
                throw new ArgumentException("Unsupported algorithm.");
            }

            // The ipad and opad arrays only supply the lengths; the pads themselves are filled
            // with 0x36 and 0x5C.
            innerPad = new byte[ipad.Length];
            outerPad = new byte[opad.Length];

            for (int i = 0; i < ipad.Length; i++)
            {
              innerPad[i] = 0x36;
              outerPad[i] = 0x5C;
            }

            mode = macMode;

            // Generate a random key when none is given.
            if (key == null)
            {
                // Without a key, 64 random bytes are used, so the MAC can be reproduced only if
                // the caller reads Key back.
                rnd = System.Security.Cryptography.RandomNumberGenerator.Create();
                KeyValue = new byte[64];
                rnd.GetBytes(KeyValue);
            }
            else // Store the key as given
                KeyValue = (byte[])key.Clone();
            }


        /// <summary>
        /// Initializes the <see cref="Ssl3Mac"/>.
        /// </summary>
        public override void Initialize()
        {
            // Dropping the hash makes the next HashCore call start a new message.
            innerHash = null;
        }

        /// <summary>
        /// Computes the next step in the MAC.
        /// </summary>
        protected override void HashCore(byte[] array, int offset, int count)
        {
            // Creating the hash here rather than in Initialize means the key and pad are fed once
            // per message, before its first block.
            if (innerHash == null)
            {
                innerHash = System.Security.Cryptography.HashAlgorithm.Create(algorithmName);
                if (mode == MacMode.HMAC)
                {
                    innerHash.TransformBlock(KeyValue, 0, KeyValue.Length, KeyValue, 0);
                    innerHash.TransformBlock(innerPad, 0, innerPad.Length, innerPad, 0);
                }
            }
            innerHash.TransformBlock(array, offset, count, array, offset);
        }

        /// <summary>
        /// Returns the finished MAC.
        /// </summary>
        protected override byte[] HashFinal()
        {
            return FinishMac(innerHash);
        }

        /// <summary>
        /// Public so that a caller can finish a hash it fed itself. In any mode other than HMAC,
        /// that hash gets the key and inner pad appended here.
        /// </summary>
        public byte[] FinishMac(HashAlgorithm hash)
        {
            if (mode != MacMode.HMAC)
            {
              hash.TransformBlock(KeyValue, 0, KeyValue.Length, KeyValue, 0);
              hash.TransformBlock(innerPad, 0, innerPad.Length, innerPad, 0);
            }

            // Finishing with an empty block closes the inner hash so that its Hash can be read.
            hash.TransformFinalBlock(new byte[0], 0, 0);
            // A new outer hash is made on each call and cleared after its result has been taken.
            HashAlgorithm outer = HashAlgorithm.Create(algorithmName);
            outer.TransformBlock(KeyValue, 0, KeyValue.Length, KeyValue, 0);
            outer.TransformBlock(outerPad, 0, outerPad.Length, outerPad, 0);
            outer.TransformFinalBlock(hash.Hash, 0, hash.Hash.Length);

            byte[] result = outer.Hash;
            outer.Clear();

            return result;
        }

        /// <summary>
        /// Clears the inner hash before the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (innerHash != null)
            {
                innerHash.Clear();
                innerHash = null;
            }
            base.Dispose(true);
        }

        ~Ssl3Mac()
        {
            this.Clear();
        }

    }
