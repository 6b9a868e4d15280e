/*
 * Derives pseudo-random key, IV or MAC bytes from a password and salt by repeated hashing. The
 * constructors pick the hash and call Initialize, which stores the password and builds the working
 * input block through InitializeState. GetBytes first serves leftover bytes from the buffer, then
 * calls ComputeBlock. ComputeBlock hashes the diversifier plus the input block, then adds the
 * digest into the input block so the next call yields a new digest. Reset rebuilds that state, so
 * the same byte sequence starts over.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using ComponentPro;
using ComponentPro.Security.Cryptography;

namespace ComponentPro.Net.Codec
{
    internal class Pkcs12DeriveBytes : ComponentPro.Security.Cryptography.DeriveBytes
    {
        /// <summary>
        /// The purpose id fills every byte of the diversifier, so each id gives a different byte
        /// stream from the same password and salt.
        /// </summary>
        public const int KeyMaterialId = 1;
        public const int IvMaterialId = 2;
        public const int MacMaterialId = 3;

        private c_U0		hash;
        private byte[]		salt;
        private int			iterations;
        private byte[]		password;
        private int			blockSize;
        private byte[]		diversifier;
        /// <summary>
        /// Expanded salt followed by expanded password; ComputeBlock changes it after each block it
        /// produces.
        /// </summary>
        private byte[]		inputBlock;
        private					byte			id;
        /// <summary>
        /// Unread bytes of the last digest lie in buffer from bufferStart up to bufferEnd; both are
        /// zero when nothing is held.
        /// </summary>
        private int			bufferStart;
        private int			bufferEnd;
        private byte[]		buffer;

        public Pkcs12DeriveBytes(Type hashAlgorithmType, string password, byte[] salt, int iterations, int id)
        {
            if (hashAlgorithmType == null)
                throw new ArgumentNullException("alg");

            if (!hashAlgorithmType.IsSubclassOf(typeof(System.Security.Cryptography.HashAlgorithm)))
                throw new CryptographicException(
                    "The specified type is not a HashAlgorithm.");

            if (password == null)
                throw new ArgumentNullException("password");

            if (salt == null)
                throw new ArgumentNullException("salt");

            // Activator.CreateInstance needs a public parameterless constructor on the type and
            // throws otherwise.
            hash=c_S0.c_E1((HashAlgorithm)Activator.CreateInstance(hashAlgorithmType));

            Initialize(password, salt, iterations, id);
        }

        internal Pkcs12DeriveBytes(c_V0 hashType, string password, byte[] salt, int iterations, int id)
        {
            hash=new c_S0(hashType).c_H1();

            if (password == null)
                throw new ArgumentNullException("password");

            if (salt == null)
                throw new ArgumentNullException("salt");
            
            Initialize(password, salt, iterations, id);
        }

        private void Initialize(string password, byte[] salt, int iterations, int id)
        {
            // Fixed 64-byte block size for the diversifier, the expansion of salt and password,
            // and the carry addition.
            blockSize=64;
            this.id=(byte)id;
            // The trailing NUL adds two zero bytes, so even an empty password encodes to two
            // bytes, and "ab" gives 6 bytes.
            this.password=Encoding.BigEndianUnicode.GetBytes(password+"\0");
            this.salt=salt;
            this.iterations=iterations;

            InitializeState();
        }

        private void InitializeState()
        {
            diversifier=new byte[blockSize];
            for (int i=0; i<diversifier.Length; ++i)
            {
                diversifier[i]=id;
            }

            byte[] initConstant=Expand(salt);
            byte[] encodedPassword=Expand(password);
            inputBlock=new byte[initConstant.Length+encodedPassword.Length];
            initConstant.CopyTo(inputBlock, 0);
            encodedPassword.CopyTo(inputBlock, initConstant.Length);

            // Old leftover bytes are wiped before the buffer is replaced, so a Reset drops them.
            if (buffer!=null)
            {
                Array.Clear(buffer, 0 , buffer.Length);
            }

            buffer=new byte[diversifier.Length+inputBlock.Length];

            bufferStart=0;
            bufferEnd=0;
        }

        private byte[] Expand(byte[] data)
        {
            if ((data==null)||(data.Length==0))
                return new byte[0];

            // Rounds the length up to a multiple of blockSize: 8 bytes give 64, and 70 bytes give
            // 128.
            byte[] SourceArray=new byte[blockSize+(blockSize*((data.Length-1)/blockSize))];

            for (int j=0; j<SourceArray.Length; j+=data.Length)
            {
                // Copies data back to back and cuts the last copy short, so 6 bytes fill 64 as ten
                // copies plus 4 bytes.
                Array.Copy(data, 0, SourceArray, j, Math.Min(data.Length, SourceArray.Length-j));
            }

            return SourceArray;
        }

        /// <summary>
        /// Adds value plus one into the big-endian block at offset, carrying from the last byte
        /// towards the first; the carry out of the first byte is dropped. For example, 0xFF added
        /// onto 0x00 plus one gives 0x00 with a carry of 1 into the previous byte.
        /// </summary>
        private void AddBlock(byte[] target, int offset, byte[] value)
        {
            int k = value.Length - 1;
            int Num2 = (value[k] + target[offset+k])+1;
            target[offset+k] = (byte)(Num2 & 0xff);

            while (k>0)
            {
                --k;
                Num2 >>= 8;
                Num2 += (value[k] + target[offset+k]);
                target[offset+k] = (byte)(Num2 & 0xff);
            }
        }

        private byte[] ComputeBlock()
        {            
            byte[] Source = new byte[diversifier.Length + inputBlock.Length];
            diversifier.CopyTo(Source, 0);
            inputBlock.CopyTo(Source, diversifier.Length);

            // The first pass hashes diversifier plus input block; each later pass hashes the
            // previous digest.
            for (int i=0; i<iterations; ++i)
            {
                hash.c_J1(Source, 0, Source.Length);
                Source=hash.c_K1();
                hash.c_N1();
            }

            // The digest is expanded to 64 bytes and added to every 64-byte block of inputBlock,
            // so the next ComputeBlock call hashes different input.
            byte[] OImageArray=Expand(Source);

            int j=0;
            while (j < inputBlock.Length)
            {
                AddBlock(inputBlock, j, OImageArray);
                j += blockSize;
            }

            return Source;
        }

        public override void Reset()
        {
            InitializeState();
        }

        public override byte[] GetBytes(int cb)
        {
            if (cb<=0)
                throw new ArgumentOutOfRangeException("cb");

            byte[] OArray=new byte[cb];

            int num1 = bufferEnd - bufferStart;
            int num=0;

            if (num1>0)
            {
                // Strictly fewer than buffered is served from the buffer alone, leaving the rest
                // for later; an exact match falls through and empties the buffer.
                if (cb<num1)
                {
                    Array.Copy(buffer, bufferStart, OArray, 0, cb);
                    bufferStart+=cb;
                    return OArray;
                }

                Array.Copy(buffer, bufferStart , OArray, 0, num1);
                num+=num1;

                bufferStart=0;
                bufferEnd=0;
            }

            // With a 20-byte digest and cb of 24, the first block fills 20 bytes, and the second
            // gives 4 and leaves 16 buffered.
            while (num < cb)
            {
                byte[] oImageArray=ComputeBlock();
                num1=cb-num;

                // Each hash block yields one digest of output; the unused tail of the last block is
                // kept for the next call.
                if (num1<=oImageArray.Length)
                {
                    Array.Copy(oImageArray, 0 , OArray, num, num1);
                    num+=num1;
                    // bufferStart is zero here, since the buffer was emptied above or held
                    // nothing.
                    Array.Copy(oImageArray, num1, buffer, bufferStart, oImageArray.Length-num1);
                    bufferEnd=bufferEnd+oImageArray.Length-num1;
                    return OArray;
                }

                Array.Copy(oImageArray, 0 , OArray, num, oImageArray.Length);

                num+=oImageArray.Length;
            }

            return OArray;
        }
    }
}
