using System;
using System.Drawing;
using System.Security.Cryptography;
using System.Runtime;
using System.Runtime.Serialization;

using ComponentPro.IO;

namespace ComponentPro.Pdf.Graphics.Barcode
{
	/// <summary>
	/// Exception class that use for Barcode related error.
	/// </summary>
	public class PdfBarcodeException : System.ApplicationException
	{
		/// <summary>
		/// Constructor for PdfBarcodeException class. 
		/// Initializes a new instance of the PdfBarcodeException class.
		/// </summary>
		public PdfBarcodeException() : base()
		{
		}

		/// <summary>
		/// Constructor for PdfBarcodeException class. 
		/// </summary>
		/// <param name="message">
		/// Error message that the instance will be created with.
		/// </param>
		public PdfBarcodeException(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor for PdfBarcodeException class. 
		/// </summary>
		/// <param name="message">
		/// Error message that the instance will be created with.
		/// </param>
		/// <param name="innerException">
		/// The exception that is the cause of the current exception.
		/// </param>
		public PdfBarcodeException(string message, System.Exception innerException) : base(message, innerException)
		{
		}

		/// <summary>
		/// Constructor. Initializes a new instance of this exception class 
		/// with serialized data.
		/// </summary>
		/// <param name="info">
		/// The object that holds the serialized object data.
		/// </param>
		/// <param name="context">
		/// The contextual information about the source or destination
		/// of the exception. 
		/// </param>
		protected PdfBarcodeException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

	}
}
