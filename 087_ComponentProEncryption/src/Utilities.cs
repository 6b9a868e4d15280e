/*
 * Converts strings to UTF-8 bytes, which is how text passwords become key material.
 */
using System.Text;

namespace ComponentPro.Encryption
{
    internal class Utilities
    {
        public Utilities()
        {
        }

        /// <summary>
        /// Converts a string to an array of bytes.
        /// </summary>
        /// <param name="s">The string to convert.</param>
        /// <returns>The array of bytes that represents the supplied string.</returns>
        internal static byte[] GetBytes(string s)
        {
            // Non-ASCII characters take several bytes each, so 'é' gives 2 bytes. A null string
            // throws.
            return UTF8Encoding.UTF8.GetBytes(s);
        }
    }
}
