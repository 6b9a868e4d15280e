using System;

namespace ComponentPro.Compression
{
	/// <summary>
	/// Signals that a BZip2 error has occurred.
	/// </summary>
    /// <exclude/>
	public class BZip2Exception : ZipException
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public BZip2Exception()
		{
		}

		/// <summary>
		/// Constructor for a message.
		/// </summary>
		/// <param name="message"></param>
		public BZip2Exception(string message) : base(message)
		{
		}

		/// <summary>
		/// Constructor for a message and inner exception
		/// </summary>
		/// <param name="message"></param>
		/// <param name="exception"></param>
		public BZip2Exception(string message, Exception exception) : base(message, ZipExceptionStatus.UnknownError, exception)
		{
		}
	
	} // end of public class BZip2Exception : ZipException

} // end of namespace ComponentPro.Compression
