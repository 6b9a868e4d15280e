using System;

namespace ComponentPro.Pdf
{
    /// <summary>
    /// The base of the exceptions of the PDF component.
    /// </summary>
    public class PdfException : Exception
    {
        public PdfException(string message)
            : base(message)
        {
        }

        public PdfException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
