using System;
using System.IO;

namespace ComponentPro
{
    /// <summary>
    /// Contains extension methods.
    /// </summary>
    static class Extensions
    {
        /// <summary>
        /// Checks if the string is null or empty. If so, throws an exception.
        /// </summary>
        /// <param name="aStr">String to be checked.</param>
        /// <param name="anArgumentName">Argument name used for exception.</param>
        public static void CheckNotNullOrEmpty(this string aStr, string anArgumentName)
        {
            // Null is tested before Length so the length check never dereferences null, and
            // callers get ArgumentNullException rather than ArgumentException for it.
            if (aStr == null)
            {
                throw new ArgumentNullException(anArgumentName);
            }

            // Whitespace-only text has a nonzero length and passes.
            if (aStr.Length == 0)
            {
                throw new ArgumentException("Argument cannot be empty.", anArgumentName);
            }

        }

        /// <summary>
        /// Checks the valid range. If not, throws an exception.
        /// </summary>
        /// <param name="value">Value to be checked.</param>
        /// <param name="valueName">Value name used for exception.</param>
        /// <param name="upperLimit">Upper limit.</param>
        /// <param name="upperLimitName">Upper limit name used for exception.</param>
        public static void CheckValidRange(this long value, string valueName, long upperLimit, string upperLimitName)
        {
            // Zero is a valid value; only negatives are rejected.
            if (value < 0)
            {
                throw new ArgumentOutOfRangeException(valueName, "Argument is out of range of valid values.");
            }

            // Any limit of -1 or above passes, so -1 is accepted here alongside zero and positive
            // limits, and value is never compared against upperLimit.
            if (upperLimit < -1)
            {
                throw new ArgumentOutOfRangeException(upperLimitName, "Argument is out of range of valid values.");
            }

        }

        /// <summary>
        /// Checks the valid range. If not, throws an exception.
        /// </summary>
        /// <param name="origin">Origin of the seek.</param>
        /// <param name="offset">Offset to be checked.</param>
        /// <param name="offsetName">Offset name.</param>
        public static void CheckValidRange(this SeekOrigin origin, long offset, string offsetName)
        {
            // Only Begin and Current reject a negative offset; End and any other origin fall
            // through unchecked, so a negative offset from the end is allowed.
            switch (origin)
            {
                case SeekOrigin.Begin:
                case SeekOrigin.Current:
                    if (offset < 0)
                    {
                        throw new ArgumentOutOfRangeException("offset", "Argument is out of range of valid values.");
                    }

                    break;
            }
        }       

    }
}
