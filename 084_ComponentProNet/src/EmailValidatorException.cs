#region

using System;
using System.Runtime.Serialization;
using System.Security;

#endregion

namespace ComponentPro.Net {
    /// <summary>
    ///     This class represents any error condition that might arise while validating email.
    /// </summary>
    [Serializable]
    public class EmailValidatorException : Exception, ISerializable {
        /// <summary>
        /// The failure category, kept apart from the message so callers can branch on it; it is
        /// serialized as an int under "Status".
        /// </summary>
        EmailValidatorExceptionStatus _status;
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the EmailValidatorException class.
        /// </summary>
        public EmailValidatorException()
            : this(EmailValidatorExceptionStatus.GeneralFailure) { }

        /// <summary>
        ///     Initializes a new instance of the EmailValidatorException class with the specified Status.
        /// </summary>
        /// <param name="status"> Status of the exception that is encapsulated by this object. </param>
        /// <param name="parameters"> Message parameter values. </param>
        public EmailValidatorException(EmailValidatorExceptionStatus status, params object[] parameters)
            : base(FormatMessage(status, parameters)) {
            // The message is built from the status when the exception is constructed; setting
            // Status later leaves Message unchanged.
            _status = status;
        }

        /// <summary>
        ///     Initializes a new instance of the EmailValidatorException class with the specified message.
        /// </summary>
        /// <param name="message"> Message of the exception that is encapsulated by this object. </param>
        public EmailValidatorException(String message)
            : base(message) { }

        /// <summary>
        /// Restores Status saved by GetObjectData; a stream without a "Status" entry makes GetInt32
        /// throw.
        /// </summary>
        protected EmailValidatorException(SerializationInfo info, StreamingContext context)
            : base(info, context) {
            if (info == null) {
                throw (new ArgumentNullException("info"));
            }
            _status = (EmailValidatorExceptionStatus)info.GetInt32("Status");
        }

        /// <summary>
        ///     Initializes a new instance of the EmailValidatorException class with the specified
        ///     message and the inner exception.
        /// </summary>
        /// <param name="message"> Message of the exception that is encapsulated by this object. </param>
        /// <param name="innerException"> The InnerException that generated this exception. </param>
        public EmailValidatorException(String message, Exception innerException)
            : base(message, innerException) { }

        /// <summary>
        ///     Initializes a new instance of the EmailValidatorException class with the specified
        ///     EmailValidatorExceptionStatus and the inner exception.
        /// </summary>
        /// <param name="innerException"> The InnerException that generated this exception. </param>
        /// <param name="status"> Status of the exception that is encapsulated by this object. </param>
        /// <param name="parameters"> Message parameter values. </param>
        public EmailValidatorException(Exception innerException, EmailValidatorExceptionStatus status,
                                                    params object[] parameters)
            : base(FormatMessage(status, parameters), innerException) {
            _status = status;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Settable, but changing it does not rebuild the message text.
        /// </summary>
        public EmailValidatorExceptionStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// The parameters fill the {0} placeholders. Templates without placeholders ignore them,
        /// and formats with a placeholder throw FormatException if none are given.
        /// </summary>
        private static String FormatMessage(EmailValidatorExceptionStatus value, params object[] parameters) {
            switch (value) {
            case EmailValidatorExceptionStatus.OperationAborted:
                return String.Format(null, "The operation was aborted.", parameters);
            case EmailValidatorExceptionStatus.OperationTimeout:
                return String.Format(null, "The operation has timed out.", parameters);
            case EmailValidatorExceptionStatus.BadDigestMd5Response:
                return String.Format(null, "Bad Digest-MD5 Response.", parameters);
            case EmailValidatorExceptionStatus.InvalidSmtpCode:
                return String.Format(null, "Invalid Smtp Code. Received response: {0}", parameters);
            case EmailValidatorExceptionStatus.InvalidSmtpResponse:
                return String.Format(null, "Invalid Smtp Response.", parameters);
            case EmailValidatorExceptionStatus.UnsupportedAuthenticationMethod:
                return String.Format(null, "Unsupported Smtp Authentication Method.", parameters);
            case EmailValidatorExceptionStatus.AnotherValidationProcessIsAlreadyStarted:
                return String.Format(null, "Another validation process is already started.", parameters);
            case EmailValidatorExceptionStatus.DataReaderFieldNotFound:
                return String.Format(null, "The given DataReader does not contains field '{0}'.", parameters);
            case EmailValidatorExceptionStatus.DataReaderNoFields:
                return String.Format(null, "The given IDataReader interface does not contain any field.", parameters);
            case EmailValidatorExceptionStatus.DataSetDataTableNotFound:
                return String.Format(null, "Unable to find DataTable '{0}' in the given DataSet object.", parameters);
            case EmailValidatorExceptionStatus.DataSetNoDataTable:
                return String.Format(null, "The given DataSet object does not contain any Table.", parameters);
            case EmailValidatorExceptionStatus.DataTableColumnNotFound:
                return String.Format(null, "Unable to find Column '{0}' in the given DataTable object.", parameters);
            case EmailValidatorExceptionStatus.DataTableNoDataColumn:
                return String.Format(null, "The given DataTable does not contain any Column.", parameters);
            case EmailValidatorExceptionStatus.InvalidEmailSyntax:
                return String.Format(null, "Invalid email address syntax '{0}'.", parameters);
            case EmailValidatorExceptionStatus.GeneralFailure:
                return String.Format(null, "General failure.", parameters);
            case EmailValidatorExceptionStatus.AsyncError:
                return String.Format(null, "Asynchronous call exception.", parameters);
            case EmailValidatorExceptionStatus.DnsMxRecordContainsInvalidPointer:
                return String.Format(null, "DNS MX record contains invalid pointer.", parameters);
            case EmailValidatorExceptionStatus.DnsMxRecordIsInvalid:
                return String.Format(null, "DNS MX record ends prematurely.", parameters);
            case EmailValidatorExceptionStatus.DnsMxTimeout:
                return String.Format(null, "DNS MX query timed out.", parameters);
            case EmailValidatorExceptionStatus.DnsInvalidAnswer:
                return String.Format(null, "Invalid answer for DNS MX query.", parameters);
            case EmailValidatorExceptionStatus.DnsUnableToDetermineDnsServers:
                return String.Format(null, "Unable to determine DNS servers.", parameters);
            default:
                // Unknown values report the numeric status, so new enum members need a case here
                // to get a readable message.
                return String.Format(null, "Unrecognized Exception Status ('{0}').", (int)value);
            }
        }
        #endregion
        #region General Methods

        [SecurityCritical]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null) {
                throw (new ArgumentNullException("info"));
            }
                base.GetObjectData(info, context);
            // Stored as an int so the deserializing constructor can read it back with GetInt32.
            info.AddValue("Status", (int)_status, typeof(int));
        }

        #endregion
        #region Explicit Interface Methods

        /// <summary>
        ///     Serializes the state of a EmailValidatorException object
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        [SecurityCritical]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context) {
            // Forwards to the public override so both serialization paths write the same data.
            GetObjectData(info, context);
        }
        #endregion
    }
}
