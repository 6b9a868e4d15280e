using System;

namespace ComponentPro.Pdf.Tables
{
	/// <summary>
	/// Represents exceptions occured while table drawing and formatting.
	/// </summary>
	/// <remarks>
	/// Use <see cref="Exception.Message">Message</see> property to get the description of the exception.
	/// </remarks>
	public class PdfSimpleTableException : PdfException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfSimpleTableException"/> class.
		/// </summary>
		/// <param name="description">
		/// The description of the exception.
		/// </param>
		internal PdfSimpleTableException(string description) : base(description)
		{
		}
	}
}
