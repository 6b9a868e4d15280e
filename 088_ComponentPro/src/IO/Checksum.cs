/*
 * Represents a checksum tagged with its algorithm, holding either the raw hash bytes or a
 * caller-supplied text value. Both constructors reject any algorithm outside the seven supported
 * kinds before storing anything. Ordering compares the algorithm first. It then compares the bytes
 * when both sides have them, and otherwise compares case-insensitive text, turning a byte-based
 * side into lowercase hex through ToString, which caches that hex. Equals, == and != all rest on
 * CompareTo, and the implicit string conversion and Value both return ToString.
 */
using System;

namespace ComponentPro.IO {
    public class Checksum : IComparable {
        private readonly FileChecksumType algorithmType;
        /// <summary>
        /// Null when the instance was built from text. GetBytes then throws, and every other member
        /// falls back to checksumText.
        /// </summary>
        private readonly byte[] checksumBytes;
        /// <summary>
        /// Either the text given to the constructor or, for a byte-based instance, the hex string
        /// that ToString fills in on first use. That is why it is not readonly.
        /// </summary>
        private string checksumText;
        /// <summary>
        /// Writes two lowercase hex digits per byte with the invariant culture, so {0x0F, 0xA0}
        /// becomes "0fa0" and an empty array gives an empty string.
        /// </summary>
        internal static string ToHexString(byte[] data) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < data.Length; i++) {
                builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "{0:x2}", data[i]);
            }
            return builder.ToString();
        }
        /// <summary>
        /// Maps each supported algorithm to a lowercase name. Crc maps to "crc32", and any other
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        internal static string GetAlgorithmName(FileChecksumType algorithm) {
            switch (algorithm) {
            case FileChecksumType.SHA1:
                return "sha1";
            case FileChecksumType.SHA224:
                return "sha224";
            case FileChecksumType.SHA256:
                return "sha256";
            case FileChecksumType.SHA384:
                return "sha384";
            case FileChecksumType.SHA512:
                return "sha512";
            case FileChecksumType.MD5:
                return "md5";
            case FileChecksumType.Crc:
                return "crc32";
            default:
                throw new ArgumentOutOfRangeException("algorithm", "Argument is out of range of valid values.");
            }
        }
        /// <summary>
        /// Returns only for the seven listed values. Any other value, such as an out-of-range
        /// integer cast to the enum, throws.
        /// </summary>
        internal static void ValidateAlgorithm(FileChecksumType algorithm, string paramName) {
            switch (algorithm) {
            default:
                throw new ArgumentOutOfRangeException("algorithm", "Argument is out of range of valid values.");
            case FileChecksumType.Crc:
            case FileChecksumType.MD5:
            case FileChecksumType.SHA1:
            case FileChecksumType.SHA224:
            case FileChecksumType.SHA256:
            case FileChecksumType.SHA384:
            case FileChecksumType.SHA512:
                return;
            }
        }
        public Checksum(FileChecksumType algorithm, string value) {
            ValidateAlgorithm(algorithm, "algorithm");
            algorithmType = algorithm;
            checksumText = value;
        }
        public Checksum(FileChecksumType algorithm, byte[] checksum) {
            ValidateAlgorithm(algorithm, "algorithm");
            algorithmType = algorithm;
            checksumBytes = checksum;
            checksumText = null;
        }
        /// <summary>
        /// Orders a null argument before this instance, then orders by the algorithm enum value,
        /// and only compares the checksum content when the algorithms match.
        /// </summary>
        public int CompareTo(Checksum obj) {
            if (obj == null) {
                return 1;
            }
            Checksum other = obj;
            int result = algorithmType.CompareTo(other.algorithmType);
            if (result != 0) {
                return result;
            }
            // When either side has no bytes, both sides are compared as text.
            if (checksumBytes == null || other.checksumBytes == null) {
                // A byte side is rendered as lowercase hex, so bytes {0xAB, 0x01} compare equal to
                // the text "AB01".
                return string.Compare(checksumBytes == null ? checksumText : ToString(), other.checksumBytes == null ? other.checksumText : other.ToString(), StringComparison.OrdinalIgnoreCase);
            }
            byte[] otherBytes = other.checksumBytes;
            // A shorter byte array sorts first whatever its content; equal lengths fall through to
            // a byte-by-byte comparison.
            result = checksumBytes.Length.CompareTo(otherBytes.Length);
            if (result != 0) {
                return result;
            }
            for (int i = 0; i < checksumBytes.Length; i++) {
                result = checksumBytes[i].CompareTo(otherBytes[i]);
                if (result != 0) {
                    return result;
                }
            }
            // Reaching here means equal lengths and no differing byte, so result is 0, including
            // for two empty arrays.
            return result;
        }
        /// <summary>
        /// Any argument that is null or not a Checksum sorts before this instance.
        /// </summary>
        public int CompareTo(object obj) {
            Checksum other = obj as Checksum;
            if (other == null) {
                return 1;
            }
            return CompareTo(other);
        }
        public override bool Equals(object obj) {
            return CompareTo(obj) == 0;
        }
        public byte[] GetBytes() {
            if (checksumBytes == null) {
                throw new InvalidOperationException("This checksum object does not contain the checksum in a byte array. Use ToString() method instead.");
            }
            // Returns a copy, so the caller cannot change the stored bytes through the returned
            // array.
            return (byte[])checksumBytes.Clone();
        }
        /// <summary>
        /// Text is lowercased before hashing so that values differing only in letter case hash
        /// alike, matching the case-insensitive comparison.
        /// </summary>
        public override int GetHashCode() {
            if (checksumBytes == null) {
                return checksumText == null ? 0 : checksumText.ToLower(System.Globalization.CultureInfo.InvariantCulture).GetHashCode();
            }
            uint hash = 0u;
            for (int i = 0; i < checksumBytes.Length; i++) {
                // Rotates the hash left by one bit and XORs in the next byte. For bytes {1, 2}: 0
                // becomes 1, then rotating 1 gives 2, and 2 XOR 2 gives 0.
                hash = checksumBytes[i] ^ (hash << 1 | hash >> 31);
            }
            return (int)hash;
        }
        /// <summary>
        /// Lets a Checksum be used where a string is expected: null maps to null, and otherwise the
        /// result is the text or hex form.
        /// </summary>
        public static implicit operator string(Checksum checksum) {
            if (checksum == null) {
                return null;
            }
            return checksum.ToString();
        }
        public static bool operator ==(Checksum x, Checksum y) {
            if (object.ReferenceEquals(x, y)) {
                return true;
            }
            // Exactly one side is null here, because the same reference, including two nulls, was
            // already handled.
            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null)) {
                return false;
            }
            return x.CompareTo(y) == 0;
        }
        public static bool operator !=(Checksum x, Checksum y) {
            if (object.ReferenceEquals(x, y)) {
                return false;
            }
            if (object.ReferenceEquals(x, null)) {
                // With x non-null, a null y reaches CompareTo, which returns 1, so the result is
                // true.
                return !object.ReferenceEquals(y, null);
            }
            return !(x.CompareTo(y) == 0);
        }
        public override string ToString() {
            string text = checksumText;
            if (text == null) {
                text = ToHexString(checksumBytes);
                // Caches the hex form so later calls and comparisons do not rebuild it.
                checksumText = text;
            }
            return text;
        }
        public FileChecksumType Algorithm {
            get {
                return algorithmType;
            }
        }
        public string Value {
            get {
                return ToString();
            }
        }
    }
}
