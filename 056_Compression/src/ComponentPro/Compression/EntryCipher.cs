/*
 * Defines the contract every per-entry cipher follows: password handling, transforms over byte
 * ranges, and the header, trailer and extra field around encrypted entry data. Initialize records
 * the direction in transformMode, and subclasses consult it later through TransformMode, so it
 * must be called before any work that depends on the mode.
 */
using System.IO;
using ComponentPro.Zip;
namespace ComponentPro.Compression
{
    internal abstract class EntryCipher
    {
        private EncryptMode transformMode;

        /// <summary>
        /// Key and Password only forward to the abstract getters, so whether a copy is returned or
        /// null before setup depends on the subclass.
        /// </summary>
        public byte[] Key
        {
            get
            {
                return this.GetKey();
            }
        }

        public string Password
        {
            get
            {
                return this.GetPassword();
            }
        }

        public abstract void SetPassword(string password);

        public abstract bool CheckPassword(string password, ZipEntry entry);

        public abstract byte[] GetKey();

        public abstract string GetPassword();

        /// <summary>
        /// Overrides must call this base version, or TransformMode keeps its default value.
        /// </summary>
        public virtual void Initialize(EncryptMode mode, ZipEntry entry)
        {
            transformMode = mode;
        }

        public EncryptMode TransformMode
        {
            get
            {
                return transformMode;
            }
        }

        public abstract void Reset();

        public abstract int Encrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

        public abstract int Decrypt(byte[] input, int inputOffset, int count, byte[] output, int outputOffset);

        public abstract byte[] GetHeader();

        public abstract void ReadHeader(Stream stream, long position);

        public abstract int GetHeaderSize();

        public abstract byte[] GetTrailer();

        public abstract void ReadTrailer(Stream stream, long position);

        public abstract int GetTrailerSize();

        public abstract bool IsCorrupted(ZipEntry entry, uint crc);

        public abstract ExtraField CreateExtraField();
    }
}
