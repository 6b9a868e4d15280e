/*
 * Defines the exception for DNS query failures, carrying a DnsExceptionStatus alongside the
 * message. Constructors that take a status build the message through GetMessage and store the
 * status. The message-only constructors leave it at the enum's default value, and the
 * parameterless one uses GeneralFailure. Status can be reassigned later without changing Message.
 */
using System;

namespace ComponentPro.Net.Dns {
	/// <summary>
	/// This is the type thrown when an exception is encountered during the
	/// DNS query.
	/// </summary>
	public class DnsException : Exception {
        /// <summary>
        /// Assigned only by the status constructors and the Status setter.
        /// </summary>
        private DnsExceptionStatus _status;
        /// <summary>
		/// Create a new <see cref="DnsException"/> instance.
		/// </summary>
		public DnsException() : this(DnsExceptionStatus.GeneralFailure) {}

		/// <summary>
		/// Create a new <see cref="DnsException"/> with the status and the
		/// additional exception descriptive parameters.
		/// </summary>
		/// <param name="status">The <see cref="DnsExceptionStatus"/>
		/// </param>
		/// <param name="parameters">The exception descriptive parameters.</param>
		public DnsException(DnsExceptionStatus status, params object[] parameters) : base(GetMessage(status, parameters)) {
			// Stored after the base constructor has already built the message from the same
			// status.
			this._status = status;
		}

		/// <summary>
		/// Create a new <see cref="DnsException"/> with a specific error message.
		/// </summary>
		/// <param name="message">The specific error message.</param>
		public DnsException(string message) : base(message) {}

		/// <summary>
		/// Create a new <see cref="DnsException"/> with an inner <see cref="Exception"/>.
		/// </summary>
		/// <param name="message">The specific error message.</param>
		/// <param name="innerException">The inner <see cref="Exception"/>.</param>
		public DnsException(string message, Exception innerException) : base(message, innerException) {}

		/// <summary>
		/// Create a new <see cref="DnsException"/> with an inner <see cref="Exception"/>,
		/// a <see cref="DnsExceptionStatus"/> and the additional 
		/// exception descriptive parameters.
		/// </summary>
		/// <param name="innerException">The inner <see cref="Exception"/>.</param>
		/// <param name="status">The <see cref="DnsExceptionStatus"/>
		/// </param>
		/// <param name="parameters">The exception descriptive parameters.</param>
		public DnsException(Exception innerException,
			DnsExceptionStatus status, params object[] parameters) : base(GetMessage(status, parameters), innerException) {
			this._status = status;
		}

		/// <summary>
		/// Returns an exception descriptive message from the status and the
		/// exception descriptive parameters.
		/// </summary>
		/// <param name="status">The specified <see cref="DnsExceptionStatus"/></param>
		/// <param name="parameters">The exception descriptive parameters.</param>
		/// <returns>An exception descriptive message.
		/// </returns>
		private static string GetMessage(DnsExceptionStatus status, params object[] parameters) {
			// The three known messages have no format placeholders, so parameters never appear in
			// them; only the fallback inserts the status as an integer, e.g. a status of 7 gives
			// "Unrecognized Exception Status ('7')."
			switch (status) {
				case DnsExceptionStatus.NoAvailableDnsServers: return String.Format(null, "No DNS servers available.", parameters);
				case DnsExceptionStatus.UnableToConnectToDnsServers: return String.Format(null, "Unable to connect to all the DNS servers.", parameters);
				case DnsExceptionStatus.GeneralFailure: return String.Format(null, "GeneralFailure", parameters);
				default: return String.Format(null, "Unrecognized Exception Status ('{0}').", (int)status);
			}
		}

        /// <summary>
        /// Setting this changes only the stored value, because Message was fixed when the base
        /// constructor ran.
        /// </summary>
        public DnsExceptionStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                _status = value;
            }
        }
    }
}
