/*
 * Exception type for DNS failures that carries a DnsExceptionStatus beside the message.
 * Constructors that take a status build the message from a fixed text per status through
 * FormatMessage. Those that take a string use it unchanged and leave the status at the enum's
 * default value. The Status property can be changed later without touching the message.
 */
using System;
using System.Globalization;

namespace ComponentPro.Net
{
    /// <summary>
    /// An exception that occurs in querying DNS.
    /// </summary>
    public class DnsException : Exception
    {
        /// <summary>
        /// This field is set only by the status-taking constructors and by the Status setter.
        /// </summary>
        private DnsExceptionStatus status;

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsException"/> class.
        /// </summary>
        public DnsException()
            : this(DnsExceptionStatus.GeneralFailure)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsException"/> class.
        /// </summary>
        /// <param name="status"><see cref="DnsExceptionStatus"/></param>
        /// <param name="parameters">The parameters.</param>
        public DnsException(DnsExceptionStatus status, params object[] parameters)
            : base(FormatMessage(status, parameters))
        {
            // The status is stored after the base constructor has already fixed the message from
            // it.
            this.status = status;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsException"/> class.
        /// </summary>
        /// <param name="message">Error message.</param>
        public DnsException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsException"/> class.
        /// </summary>
        /// <param name="message">Error message.</param>
        /// <param name="innerException">The detail exception.</param>
        public DnsException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DnsException"/> class.
        /// </summary>
        /// <param name="innerException">The detail exception.</param>
        /// <param name="status"><see cref="DnsExceptionStatus"/></param>
        /// <param name="parameters">The parameters.</param>
        public DnsException(Exception innerException, DnsExceptionStatus status, params object[] parameters)
            : base(FormatMessage(status, parameters), innerException)
        {
            this.status = status;
        }

        /// <summary>
        /// Maps a status to its message text. The four known statuses use texts with no
        /// placeholders, so parameters does not change their result.
        /// </summary>
        private static string FormatMessage(DnsExceptionStatus status, params object[] parameters)
        {
            switch (status)
            {
                case DnsExceptionStatus.MsgBufferError:
                    return string.Format(CultureInfo.InvariantCulture, "Unexpected violent reading message buffer.", parameters);

                case DnsExceptionStatus.NoAvailableDnsServers:
                    return string.Format(CultureInfo.InvariantCulture, "No available Dns servers or no internet connection.", parameters);

                case DnsExceptionStatus.GeneralFailure:
                    return string.Format(CultureInfo.InvariantCulture, "General failure.", parameters);

                case DnsExceptionStatus.AsyncError:
                    return string.Format(CultureInfo.InvariantCulture, "An asynchronous error occurred.", parameters);

                // Any other status value gets a generic text holding its numeric value; for
                // example, a status of 42 gives "Unrecognized Exception Status ('42').".
                default:
                    return string.Format(CultureInfo.InvariantCulture, "Unrecognized Exception Status ('{0}').", (int)status);
            }
        }

        /// <summary>
        /// Gets or sets the sets Exception status.
        /// </summary>
        public DnsExceptionStatus Status
        {
            get
            {
                return status;
            }
            // Setting Status does not rebuild Message, which still reflects the status given at
            // construction.
            set
            {
                status = value;
            }
        }
    }
}
