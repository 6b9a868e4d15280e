using System.IO;

namespace ComponentPro.Net.Mail {
    /// <summary>
    /// Represents an email message header.
    /// </summary>
    public interface IHeader {
        /// <summary>
        /// Writes the encoded header to the specified writer.
        /// </summary>
        /// <param name="writer">The writer to write the header to.</param>
        void Encode(TextWriter writer);
        /// <summary>
        /// Creates a copy of this header.
        /// </summary>
        /// <returns>The copy of the header.</returns>
        IHeader Clone();
    }
}
