using System;

namespace ComponentPro.HtmlToPdf
{
    /// <summary>
    /// Exceptions while running HTML to PDF conversions.
    /// </summary>
    public class PdfConverterException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PdfConverterException"/> class.
        /// </summary>
        public PdfConverterException() { }
    }


    /// <summary>
    /// Exception that is thrown when an error occurs when converting HTML to PDF.
    /// </summary>
    public class HtmlToPdfException : Exception
    {
        /// <summary>
        /// Internal, so only the library creates it, and always with a message.
        /// </summary>
        internal HtmlToPdfException(string message) : base(message) { }
    }
}
