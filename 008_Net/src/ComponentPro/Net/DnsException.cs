/*
 * Exception raised by the DNS code that carries a DnsExceptionStatus alongside its message. The
 * constructors that take a status build the message through GetMessage, which maps each known
 * status to a fixed text. The string-based constructors pass the message straight to Exception and
 * do not assign a status. The parameterless constructor reports GeneralFailure.
 */
using System;
using System.Globalization;

namespace ComponentPro.Net
{
    /// <summary>
    /// Represents dns exceptions.
    /// </summary>
    public class DnsException : Exception
    {
        /// <summary>
        /// Set by the status-based constructors and writable through Status afterwards; changing it
        /// later does not change Message.
        /// </summary>
        private DnsExceptionStatus status;

        /// <summary>
        /// Constructor for DnsException.
        /// </summary>
        public DnsException()
            : this(DnsExceptionStatus.GeneralFailure) { }

        /// <summary>
        /// Constructor for DnsException.
        /// </summary>
        public DnsException(DnsExceptionStatus status, params object[] parameters)
            : base(GetMessage(status, parameters))
        {
            this.status = status;
        }

		/// <summary>
		/// Constructs and initializes a new instance of the DnsException class.
		/// </summary>
		/// <param name="message">String containing information about the exception.</param>
		public DnsException(string message)
			: base(message) { }

		/// <summary>
		/// Constructs and initializes a new instance of the DnsException class with a specified error message and 
		/// a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">String containing information about the exception.</param>
		/// <param name="innerException">An Exception reference of the inner exception that is the cause of this exception.</param>
		public DnsException(string message, Exception innerException)
			: base(message, innerException) { }

		/// <summary>
		/// Constructor for DnsException.
		/// </summary>
		public DnsException(Exception innerException, DnsExceptionStatus status, params object[] parameters)
			: base(GetMessage(status, parameters), innerException)
		{
			this.status = status;
		}

		/// <summary>
		/// Gets the error status. 
		/// </summary>
		public DnsExceptionStatus Status
		{
			get { return status; }
			set { status = value; }
		}

		/// <summary>
		/// None of the known texts contains a placeholder, so the supplied parameters do not appear
		/// in the resulting message.
		/// </summary>
		private static string GetMessage(DnsExceptionStatus status, params object[] parameters)
		{
			switch (status)
			{
				case DnsExceptionStatus.MsgBufferError:
					return string.Format(CultureInfo.CurrentCulture,
					                     "Unexpected violent reading message buffer.",
					                     parameters);
				case DnsExceptionStatus.NoAvailableDnsServers:
					return string.Format(CultureInfo.CurrentCulture,
					                     "No available Dns servers or no internet connection.",
					                     parameters);
				case DnsExceptionStatus.GeneralFailure:
					return string.Format(CultureInfo.CurrentCulture, "General failure.", parameters);
				case DnsExceptionStatus.AsyncError:
					return string.Format(CultureInfo.CurrentCulture, "An asynchronous error occurred.",
					                     parameters);
				default:
					// A status outside the handled cases is shown by its numeric value; a status
					// of 7, for example, gives "Unrecognized Exception Status ('7')."
					return
						string.Format(CultureInfo.CurrentCulture,
						              "Unrecognized Exception Status ('{0}').",
						              (int) status);
			}
		}
	}
}
