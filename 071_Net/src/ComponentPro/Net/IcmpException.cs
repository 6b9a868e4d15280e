using System;
using System.Runtime.Serialization;
using System.Security;

namespace ComponentPro.Net
{
    /// <summary>
    /// The exception that is thrown when a network error occurs.
    /// </summary>                
    [Serializable]
    public class IcmpException : Exception, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the IcmpException class.
        /// </summary>
        public IcmpException() : this(IcmpExceptionStatus.GeneralFailure)
        {
        }

        /// <summary>
        /// Initializes a new instance of the IcmpException class with the
        /// specified error code.
        /// </summary>
        /// <param name="status">
        /// The error code that identifies the error that is reported.
        /// </param>
        public IcmpException(IcmpExceptionStatus status, params Object[] parameters)
            : base(ErrorCodeToMessage(status, parameters))
        {
            // Every constructor sets status so that Status and serialization always report a
            // value.
            this.status = status;
        }

        /// <summary>
        /// Initializes a new instance of the IcmpException class with the
        /// specified error message.
        /// </summary>
        /// <param name="message">A String that describes the error. </param>
        public IcmpException(String message)
            : base(message)
        {
            // A constructor that takes a free-text message has no specific code, so it falls back
            // to GeneralFailure.
            this.status = IcmpExceptionStatus.GeneralFailure;
        }

        /// <summary>
        /// Initializes a new instance of the IcmpException class with
        /// serialized data.
        /// </summary>
        /// <param name="info">
        /// The SerializationInfo that holds the serialized object data about
        /// the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The StreamingContext that contains contextual information about the
        /// source or destination
        /// </param>
        protected IcmpException(
                SerializationInfo info,
                StreamingContext context)
            : base(info, context)
        {
            // The explicit null check gives a clear ArgumentNullException before "Status" is read.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Reads back the integer that GetObjectData stored under "Status". Both sides must use
            // the same key.
            this.status = (IcmpExceptionStatus)info.GetInt32("Status");
        }

        /// <summary>
        /// Initializes a new instance of the IcmpException class with a specified
        /// error message and a reference to the inner exception that is the cause
        /// of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        public IcmpException(String message, Exception innerException)
            : base(message, innerException)
        {
            // A message with an inner cause carries no specific code, so GeneralFailure is used.
            this.status = IcmpExceptionStatus.GeneralFailure;
        }

        /// <summary>
        /// Initializes a new instance of the IcmpException class with a specified
        /// error code and a reference to the inner exception that is the cause
        /// of this exception.
        /// </summary>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        public IcmpException(Exception innerException,
                             IcmpExceptionStatus status, params Object[] parameters)
            : base(ErrorCodeToMessage(status, parameters), innerException)
        {
            // The message text comes from the status, and the inner exception is kept as the
            // cause.
            this.status = status;
        }

        /// <summary>
        /// Maps each status to its message text. Only UnexpectedReplyMessage and UnknowIcmpType use
        /// the {0} parameter; the other formats have no placeholders, so their parameters are
        /// ignored.
        /// </summary>
        private static String ErrorCodeToMessage(IcmpExceptionStatus status, params Object[] parameters)
        {
            switch (status)
            {
                case IcmpExceptionStatus.ServerAddressIsNotSpecified:
                    return String.Format("Server Address is not specified.", parameters);
                case IcmpExceptionStatus.IcmpMessageIsTooSmall:
                    return String.Format("Icmp message size is too small.", parameters);
                case IcmpExceptionStatus.InvalidEchoMessage:
                    return String.Format("The message is not Echo Message.", parameters);
                case IcmpExceptionStatus.EchoMessageIsTooSmall:
                    return String.Format("Echo message size is too small.", parameters);
                case IcmpExceptionStatus.EchoMessageChecksumIsInvalid:
                    return String.Format("Invalid Echo Message Checksum.", parameters);
                case IcmpExceptionStatus.InvalidEchoReplyMessage:
                    return String.Format("The message is not Echo Reply Message.", parameters);
                case IcmpExceptionStatus.EchoReplyMessageIsTooSmall:
                    return String.Format("Echo Reply Message size is too small.", parameters);
                case IcmpExceptionStatus.EchoReplyMessageChecksumIsInvalid:
                    return String.Format("Echo Reply Message Checksum.", parameters);
                case IcmpExceptionStatus.InvalidInformationReplyMessage:
                    return String.Format("The message is not Information Reply Message.", parameters);
                case IcmpExceptionStatus.InformationReplyMessageIsTooSmall:
                    return String.Format("Information Reply Message size is too small.", parameters);
                case IcmpExceptionStatus.InformationReplyMessageChecksumIsInvalid:
                    return String.Format("Invalid Information Reply Message Checksum.", parameters);
                case IcmpExceptionStatus.InvalidParameterProblemMessage:
                    return String.Format("The message is not Parameter Problem Message.", parameters);
                case IcmpExceptionStatus.ParameterProblemMessageIsTooSmall:
                    return String.Format("Parameter Problem message size is too small.", parameters);
                case IcmpExceptionStatus.ParameterProblemMessageChecksumIsInvalid:
                    return String.Format("Invalid Parameter Problem Message Checksum.", parameters);
                case IcmpExceptionStatus.InvalidRedirectMessage:
                    return String.Format("The message is not Redirect Message.", parameters);
                case IcmpExceptionStatus.RedirectMessageIsTooSmall:
                    return String.Format("Redirect message size is too small.", parameters);
                case IcmpExceptionStatus.RedirectMessageChecksumIsInvalid:
                    return String.Format("Invalid Redirect Message Checksum.", parameters);
                case IcmpExceptionStatus.InvalidSourceQuenchMessage:
                    return String.Format("The message is not Source Quench Message.", parameters);
                case IcmpExceptionStatus.SourceQuenchMessageIsTooSmall:
                    return String.Format("Source Quench message size is too small.", parameters);
                case IcmpExceptionStatus.SourceQuenchMessageChecksumIsInvalid:
                    return String.Format("Invalid Source Quench Message Checksum.", parameters);
                case IcmpExceptionStatus.InvalidTimeExceededMessage:
                    return String.Format("The message is not Time Exceeded Message.", parameters);
                case IcmpExceptionStatus.TimeExceededMessageIsTooSmall:
                    return String.Format("Time Exceeded message size is too small.", parameters);
                case IcmpExceptionStatus.TimeExceededMessageChecksumIsInvalid:
                    return String.Format("Invalid Time Exceeded Message Checksum.", parameters);
                case IcmpExceptionStatus.InvalidTimestampMessage:
                    return String.Format("The message is not Timestamp Message.", parameters);
                case IcmpExceptionStatus.TimestampMessageIsTooSmall:
                    return String.Format("Timestamp message size is too small.", parameters);
                case IcmpExceptionStatus.TimestampMessageChecksumIsInvalid:
                    return String.Format("Invalid Timestamp Message Checksum.", parameters);
                case IcmpExceptionStatus.InvalidTimestampReplyMessage:
                    return String.Format("The message is not Timestamp Reply Message.", parameters);
                case IcmpExceptionStatus.TimestampReplyMessageIsTooSmall:
                    return String.Format("Timestamp Reply message size is too small.", parameters);
                case IcmpExceptionStatus.TimestampReplyMessageChecksumIsInvalid:
                    return String.Format("Invalid Timestamp Reply Message Checksum.", parameters);
                case IcmpExceptionStatus.InvalidDestinationUnreachableMessage:
                    return String.Format("The message is not Destination Unreachable Message.", parameters);
                case IcmpExceptionStatus.DestinationUnreachableMessageIsTooSmall:
                    return String.Format("Destination Unreachable message size is too small.", parameters);
                case IcmpExceptionStatus.DestinationUnreachableMessageChecksumIsInvalid:
                    return String.Format("Invalid Destination Unreachable Message Checksum.", parameters);
                case IcmpExceptionStatus.InvalidInformationRequestMessage:
                    return String.Format("The message is not Information Request Message.", parameters);
                case IcmpExceptionStatus.InformationRequestMessageIsTooSmall:
                    return String.Format("Information Request message size is too small.", parameters);
                case IcmpExceptionStatus.InformationRequestMessageChecksumIsInvalid:
                    return String.Format("Invalid Information Request Message Checksum.", parameters);
                case IcmpExceptionStatus.EchoReplyTimedOut:
                    return String.Format("Echo Reply timed out.", parameters);
                case IcmpExceptionStatus.UnexpectedReplyMessage:
                    // The first parameter names the reply that was not expected. If parameters is
                    // empty, String.Format throws a FormatException.
                    return String.Format("Reply Message '{0}' is not expected.", parameters);
                case IcmpExceptionStatus.UnknowIcmpType:
                    // The first parameter is the unknown type value.
                    return String.Format("Unknown ICMP message type '{0}'.", parameters);
                case IcmpExceptionStatus.MessageIsTooSmallForIpHeader:
                    return String.Format("The message is too small to have an IP header.", parameters);
                case IcmpExceptionStatus.GeneralFailure:
                    return String.Format("General failure.", parameters);
                // Success and AsyncError have no case here and fall through to this branch, which
                // prints the numeric value, for example "('0')".
                default:
                    return String.Format("Unrecognized Exception Status ('{0}').", (int)status);
            }
        }

        /// <summary>
        /// Provides System.Runtime.Serialization.ISerializable interface implementation. Stores
        /// additional exception parameters into supplied info structure.
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context">
        /// The StreamingContext that contains contextual information about the
        /// source or destination
        /// </param>
        [SecurityCritical]
        public override void GetObjectData(
                SerializationInfo info,
                StreamingContext context)
        {
            // Fails early on a null info before the base class writes into it.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            base.GetObjectData(info, context);
            // Stored as Int32 under "Status", which is the form the serialization constructor
            // reads.
            info.AddValue("Status", (Int32)this.status, typeof(Int32));
        }

        #region System.Runtime.Serialization.ISerializable Members

        /// <summary>
        /// Provides System.Runtime.Serialization.ISerializable interface implementation. Stores
        /// additional exception parameters into supplied info structure.
        /// </summary>
        /// <param name="info">
        /// The SerializationInfo that holds the serialized object data about
        /// the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The StreamingContext that contains contextual information about the
        /// source or destination
        /// </param>
        [SecurityCritical]
        void ISerializable.GetObjectData(
                SerializationInfo info,
                StreamingContext context)
        {
            // The explicit interface member forwards to the public override so that both paths
            // write the same data.
            this.GetObjectData(info, context);
        }

        #endregion

        /// <summary>
        /// Settable, so a handler can change the code after the exception is constructed.
        /// </summary>
        public IcmpExceptionStatus Status
        {
            set 
            {
                this.status = value;
            }
            get
            {
                return this.status;
            }
        }

        private IcmpExceptionStatus status;
    }
}
