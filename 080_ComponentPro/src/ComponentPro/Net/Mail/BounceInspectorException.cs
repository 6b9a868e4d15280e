using System;
using ComponentPro.Net.Mail;
using ComponentPro;
namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Carries a Status value alongside the message, so callers can tell asynchronous-call failures
	/// apart from general ones.
	/// </summary>
	public class BounceInspectorException : Exception
	{
		private readonly BounceInspectorExceptionStatus _status;
		/// <summary>
		/// The parameterless form always reports UnknownError with the fixed message "Unknown
		/// error".
		/// </summary>
		public BounceInspectorException() : this("Unknown error", null, BounceInspectorExceptionStatus.UnknownError)
		{
		} 

		public BounceInspectorException(string message) : this(message, null, BounceInspectorExceptionStatus.UnknownError)
		{
		}

		public BounceInspectorException(string message, BounceInspectorExceptionStatus status) : this(message, null, status)
		{
		}

		public BounceInspectorException(string message, Exception innerException) : this(message, innerException, BounceInspectorExceptionStatus.UnknownError)
		{
		}

		/// <summary>
		/// Every other constructor chains here; when no status is given it is UnknownError.
		/// </summary>
		public BounceInspectorException(string message, Exception innerException, BounceInspectorExceptionStatus status)
			: base(message, innerException)
		{
			_status = status;
		}

		/// <summary>
		/// Gets status of an exception.
		/// </summary>
		/// <value>Returns a value from <see cref="BounceInspectorExceptionStatus"/> enumeration.</value>
		public BounceInspectorExceptionStatus Status
		{
			get { return _status; }
		} // Status



	} // class BounceInspectorException

	/// <summary>
	/// Specifies BounceInspector exception status values.
	/// </summary>
	public enum BounceInspectorExceptionStatus
	{

		/// <summary>
		/// Generic error.
		/// </summary>
		UnknownError,

		/// <summary>
		/// Something went wrong while calling a method asynchronously.
		/// </summary>
		AsyncCallError

	} // enum BounceInspectorExceptionStatus

} // namespace ComponentPro.Net.Mail
