using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Security;

namespace ComponentPro.Net {
	/// <summary>
	/// Specifies the exceptions that can be thrown by the IcmpClient class
	/// </summary>
	public enum IcmpExceptionStatus {
		/// <summary>
		/// No failure
		/// </summary>
		Success = 0,

		/// <summary>
		/// Server Address is not specified.
		/// </summary>
		ServerAddressIsNotSpecified,

		/// <summary>
		/// Icmp message size is too small.
		/// </summary>
		IcmpMessageIsTooSmall,

		/// <summary>
		/// The message is not Echo Message.
		/// </summary>
		InvalidEchoMessage,

		/// <summary>
		/// Echo message size is too small.
		/// </summary>
		EchoMessageIsTooSmall,

		/// <summary>
		/// Invalid Echo Message Checksum.
		/// </summary>
		EchoMessageChecksumIsInvalid,

		/// <summary>
		/// The message is not Echo Reply Message.
		/// </summary>
		InvalidEchoReplyMessage,

		/// <summary>
		/// Echo Reply Message size is too small.
		/// </summary>
		EchoReplyMessageIsTooSmall,

		/// <summary>
		/// Echo Reply Message Checksum.
		/// </summary>
		EchoReplyMessageChecksumIsInvalid,

		/// <summary>
		/// The message is not Information Reply Message.
		/// </summary>
		InvalidInformationReplyMessage,

		/// <summary>
		/// Information Reply Message size is too small.
		/// </summary>
		InformationReplyMessageIsTooSmall,

		/// <summary>
		/// Invalid Information Reply Message Checksum.
		/// </summary>
		InformationReplyMessageChecksumIsInvalid,

		/// <summary>
		/// The message is not Parameter Problem Message.
		/// </summary>
		InvalidParameterProblemMessage,

		/// <summary>
		/// Parameter Problem message size is too small.
		/// </summary>
		ParameterProblemMessageIsTooSmall,

		/// <summary>
		/// Invalid Parameter Problem Message Checksum.
		/// </summary>
		ParameterProblemMessageChecksumIsInvalid,

		/// <summary>
		/// The message is not Redirect Message.
		/// </summary>
		InvalidRedirectMessage,

		/// <summary>
		/// Redirect message size is too small.
		/// </summary>
		RedirectMessageIsTooSmall,

		/// <summary>
		/// Invalid Redirect Message Checksum.
		/// </summary>
		RedirectMessageChecksumIsInvalid,

		/// <summary>
		/// The message is not Source Quench Message.
		/// </summary>
		InvalidSourceQuenchMessage,

		/// <summary>
		/// Source Quench message size is too small.
		/// </summary>
		SourceQuenchMessageIsTooSmall,

		/// <summary>
		/// Invalid Source Quench Message Checksum.
		/// </summary>
		SourceQuenchMessageChecksumIsInvalid,

		/// <summary>
		/// The message is not Time Exceeded Message.
		/// </summary>
		InvalidTimeExceededMessage,

		/// <summary>
		/// Time Exceeded message size is too small.
		/// </summary>
		TimeExceededMessageIsTooSmall,

		/// <summary>
		/// Invalid Time Exceeded Message Checksum.
		/// </summary>
		TimeExceededMessageChecksumIsInvalid,

		/// <summary>
		/// The message is not Timestamp Message.
		/// </summary>
		InvalidTimestampMessage,

		/// <summary>
		/// Timestamp message size is too small.
		/// </summary>
		TimestampMessageIsTooSmall,

		/// <summary>
		/// Invalid Timestamp Message Checksum.
		/// </summary>
		TimestampMessageChecksumIsInvalid,

		/// <summary>
		/// The message is not Timestamp Reply Message.
		/// </summary>
		InvalidTimestampReplyMessage,

		/// <summary>
		/// Timestamp Reply message size is too small.
		/// </summary>
		TimestampReplyMessageIsTooSmall,

		/// <summary>
		/// Invalid Timestamp Reply Message Checksum.
		/// </summary>
		TimestampReplyMessageChecksumIsInvalid,

		/// <summary>
		/// The message is not Destination Unreachable Message.
		/// </summary>
		InvalidDestinationUnreachableMessage,

		/// <summary>
		/// Destination Unreachable message size is too small.
		/// </summary>
		DestinationUnreachableMessageIsTooSmall,

		/// <summary>
		/// Invalid Destination Unreachable Message Checksum.
		/// </summary>
		DestinationUnreachableMessageChecksumIsInvalid,

		/// <summary>
		/// The message is not Information Request Message.
		/// </summary>
		InvalidInformationRequestMessage,

		/// <summary>
		/// Information Request message size is too small.
		/// </summary>
		InformationRequestMessageIsTooSmall,

		/// <summary>
		/// Invalid Information Request Message Checksum.
		/// </summary>
		InformationRequestMessageChecksumIsInvalid,

		/// <summary>
		/// Echo Reply timed out.
		/// </summary>
		EchoReplyTimedOut,

		/// <summary>
		/// Reply Message is not expected.
		/// </summary>
		UnexpectedReplyMessage,

		/// <summary>
		/// Unknown ICMP message type.
		/// </summary>
		UnknowIcmpType,

		/// <summary>
		/// The message is too small to have an IP header.
		/// </summary>
		MessageIsTooSmallForIpHeader,


		/// <summary>
		/// Asynchronous Error
		/// </summary>
		AsyncError,

		/// <summary>
		/// General failure
		/// </summary>
		GeneralFailure = -1
	}

	/// <summary>
	/// The exception that is thrown when using ComponentPro.Net.IcmpClient class.
	/// </summary>
	[Serializable]
	public class IcmpException : Exception, ISerializable {

		/// <summary>
		/// Gets or sets the status code that describes the error encountered
		/// while processing the ICMP message or attempting to send or receive an Echo packet.
		/// </summary>
		public IcmpExceptionStatus Status { get; set; }

		/// <summary>
		/// Initializes a new instance of the System.Exception class.
		/// </summary>
		public IcmpException () : this (IcmpExceptionStatus.GeneralFailure) {
		}

		/// <summary>
		/// Initializes a new instance of the ComponentPro.Net.IcmpException class to the specified status.
		/// </summary>
		/// <param name="status">The status code that describes the error encountered
		/// while processing the ICMP message or attempting to send or receive an Echo packet.</param>
		/// <param name="parameters">The parameters used to format the error message corresponding to the given status.
		/// These parameters are used with a call to System.String.Format.</param>
		public IcmpException ( IcmpExceptionStatus status, params object[] parameters ) : base ( ResourceMessage( status, parameters ) ) {
			// Set after the base constructor has formatted the message for this status.
			Status = status;
		}

		/// <summary>
		/// Initializes a new instance of the System.Exception class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public IcmpException ( string message ) : base ( message ) {
			// A free-text message has no specific status, so GeneralFailure is recorded.
			Status = IcmpExceptionStatus.GeneralFailure;
		}

		/// <summary>
		/// Initializes an instance of the System.Exception class with serialized data.
		/// </summary>
		/// <param name="info">The System.Runtime.Serialization.SerializationInfo that
		/// holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The System.Runtime.Serialization.StreamingContext that
		/// contains contextual information about the source or destination.</param>
		protected IcmpException ( SerializationInfo info, StreamingContext context ) : base ( info, context ) {

			// The base constructor has already run with info by this point, so this check runs
			// only after it.
			if ( info == null )
				throw new ArgumentNullException ( "info" );

			// Reads the status stored under "Status" by GetObjectData. The key names must stay the
			// same in both places.
			Status = (IcmpExceptionStatus) info.GetInt32 ( "Status" );
		}

		/// <summary>
		/// Initializes a new instance of the System.Exception class
		/// with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.
		/// If the innerException parameter is not null, the current exception is raised in a catch block that
		/// handles the inner exception.</param>
		public IcmpException ( string message, Exception innerException )
			: base ( message, innerException ) {
			// The wrapped error carries no status of its own, so GeneralFailure is used.
			Status = IcmpExceptionStatus.GeneralFailure;
		}

		/// <summary>
		/// Initializes a new instance of the ComponentPro.Net.IcmpException class to the specified status.
		/// </summary>
		/// <param name="innerException">The exception that is the cause of the current exception.
		/// If the innerException parameter is not null, the current exception is raised in a catch block that
		/// handles the inner exception.</param>
		/// <param name="status">The status code that describes the error encountered
		/// while processing the ICMP message or attempting to send or receive an Echo packet.</param>
		/// <param name="parameters">The parameters used to format the error message corresponding to the given status.
		/// These parameters are used with a call to System.String.Format.</param>
		public IcmpException ( Exception innerException, IcmpExceptionStatus status, params object[] parameters )
			: base ( ResourceMessage ( status, parameters ), innerException ) {
			// The status decides the message text, while the inner exception keeps the cause.
			Status = status;
		}

		/// <summary>
		/// Maps each status to its message, formatted with the invariant format provider null. Only
		/// UnexpectedReplyMessage and UnknowIcmpType use a {0} placeholder; other texts ignore the
		/// parameters. If a placeholder status gets no parameters, string.Format throws a
		/// FormatException while the exception is being built.
		/// </summary>
		private static string ResourceMessage ( IcmpExceptionStatus status, params object[] parameters) {
			switch ( status ) {
				case IcmpExceptionStatus.ServerAddressIsNotSpecified:
					return string.Format ( null, "Server Address is not specified.", parameters );

				case IcmpExceptionStatus.IcmpMessageIsTooSmall:
					return string.Format ( null, "Icmp message size is too small.", parameters );

				case IcmpExceptionStatus.InvalidEchoMessage:
					return string.Format ( null, "The message is not Echo Message.", parameters );

				case IcmpExceptionStatus.EchoMessageIsTooSmall:
					return string.Format ( null, "Echo message size is too small.", parameters );

				case IcmpExceptionStatus.EchoMessageChecksumIsInvalid:
					return string.Format ( null, "Invalid Echo Message Checksum.", parameters );

				case IcmpExceptionStatus.InvalidEchoReplyMessage:
					return string.Format ( null, "The message is not Echo Reply Message.", parameters );

				case IcmpExceptionStatus.EchoReplyMessageIsTooSmall:
					return string.Format ( null, "Echo Reply Message size is too small.", parameters );

				case IcmpExceptionStatus.EchoReplyMessageChecksumIsInvalid:
					return string.Format ( null, "Echo Reply Message Checksum.", parameters );

				case IcmpExceptionStatus.InvalidInformationReplyMessage:
					return string.Format ( null, "The message is not Information Reply Message.", parameters );

				case IcmpExceptionStatus.InformationReplyMessageIsTooSmall:
					return string.Format ( null, "Information Reply Message size is too small.", parameters );

				case IcmpExceptionStatus.InformationReplyMessageChecksumIsInvalid:
					return string.Format ( null, "Invalid Information Reply Message Checksum.", parameters );

				case IcmpExceptionStatus.InvalidParameterProblemMessage:
					return string.Format ( null, "The message is not Parameter Problem Message.", parameters );

				case IcmpExceptionStatus.ParameterProblemMessageIsTooSmall:
					return string.Format ( null, "Parameter Problem message size is too small.", parameters );

				case IcmpExceptionStatus.ParameterProblemMessageChecksumIsInvalid:
					return string.Format ( null, "Invalid Parameter Problem Message Checksum.", parameters );

				case IcmpExceptionStatus.InvalidRedirectMessage:
					return string.Format ( null, "The message is not Redirect Message.", parameters );

				case IcmpExceptionStatus.RedirectMessageIsTooSmall:
					return string.Format ( null, "Redirect message size is too small.", parameters );

				case IcmpExceptionStatus.RedirectMessageChecksumIsInvalid:
					return string.Format ( null, "Invalid Redirect Message Checksum.", parameters );

				case IcmpExceptionStatus.InvalidSourceQuenchMessage:
					return string.Format ( null, "The message is not Source Quench Message.", parameters );

				case IcmpExceptionStatus.SourceQuenchMessageIsTooSmall:
					return string.Format ( null, "Source Quench message size is too small.", parameters );

				case IcmpExceptionStatus.SourceQuenchMessageChecksumIsInvalid:
					return string.Format ( null, "Invalid Source Quench Message Checksum.", parameters );

				case IcmpExceptionStatus.InvalidTimeExceededMessage:
					return string.Format ( null, "The message is not Time Exceeded Message.", parameters );

				case IcmpExceptionStatus.TimeExceededMessageIsTooSmall:
					return string.Format ( null, "Time Exceeded message size is too small.", parameters );

				case IcmpExceptionStatus.TimeExceededMessageChecksumIsInvalid:
					return string.Format ( null, "Invalid Time Exceeded Message Checksum.", parameters );

				case IcmpExceptionStatus.InvalidTimestampMessage:
					return string.Format ( null, "The message is not Timestamp Message.", parameters );

				case IcmpExceptionStatus.TimestampMessageIsTooSmall:
					return string.Format ( null, "Timestamp message size is too small.", parameters );

				case IcmpExceptionStatus.TimestampMessageChecksumIsInvalid:
					return string.Format ( null, "Invalid Timestamp Message Checksum.", parameters );

				case IcmpExceptionStatus.InvalidTimestampReplyMessage:
					return string.Format ( null, "The message is not Timestamp Reply Message.", parameters );

				case IcmpExceptionStatus.TimestampReplyMessageIsTooSmall:
					return string.Format ( null, "Timestamp Reply message size is too small.", parameters );

				case IcmpExceptionStatus.TimestampReplyMessageChecksumIsInvalid:
					return string.Format ( null, "Invalid Timestamp Reply Message Checksum.", parameters );

				case IcmpExceptionStatus.InvalidDestinationUnreachableMessage:
					return string.Format ( null, "The message is not Destination Unreachable Message.", parameters );

				case IcmpExceptionStatus.DestinationUnreachableMessageIsTooSmall:
					return string.Format ( null, "Destination Unreachable message size is too small.", parameters );

				case IcmpExceptionStatus.DestinationUnreachableMessageChecksumIsInvalid:
					return string.Format ( null, "Invalid Destination Unreachable Message Checksum.", parameters );

				case IcmpExceptionStatus.InvalidInformationRequestMessage:
					return string.Format ( null, "The message is not Information Request Message.", parameters );

				case IcmpExceptionStatus.InformationRequestMessageIsTooSmall:
					return string.Format ( null, "Information Request message size is too small.", parameters );

				case IcmpExceptionStatus.InformationRequestMessageChecksumIsInvalid:
					return string.Format ( null, "Invalid Information Request Message Checksum.", parameters );

				case IcmpExceptionStatus.EchoReplyTimedOut:
					return string.Format ( null, "Echo Reply timed out.", parameters );

				case IcmpExceptionStatus.UnexpectedReplyMessage:
					// Needs at least one parameter, which fills {0}.
					return string.Format ( null, "Reply Message '{0}' is not expected.", parameters );

				case IcmpExceptionStatus.UnknowIcmpType:
					// Needs at least one parameter, which fills {0}.
					return string.Format ( null, "Unknown ICMP message type '{0}'.", parameters );

				case IcmpExceptionStatus.MessageIsTooSmallForIpHeader:
					return string.Format ( null, "The message is too small to have an IP header.", parameters );

				case IcmpExceptionStatus.GeneralFailure:
					return string.Format ( null, "General failure.", parameters );

				// Used for Success, AsyncError and any value outside the enum, and shows the
				// numeric status. For example, AsyncError gives "Unrecognized Exception Status
				// ('40')."
				default:
					return string.Format ( null, "Unrecognized Exception Status ('{0}').", (int) status );
			}
		}


		/// <summary>
		/// Base data is written first, then "Status" as an int so that the serialization
		/// constructor can read it back with GetInt32.
		/// </summary>
		[SecurityCritical]
		public override void GetObjectData ( SerializationInfo info, StreamingContext context ) {
			if ( info == null )
				throw new ArgumentNullException ( "info" );

			base.GetObjectData ( info, context );

			info.AddValue ( "Status", (int) Status, typeof ( int ) );
		}
		#region ISerializable Members

		/// <summary>
		/// The explicit interface member forwards to the public override, so both paths store the
		/// same data.
		/// </summary>
		[SecurityCritical]
		void ISerializable.GetObjectData ( SerializationInfo info, StreamingContext context ) {
			GetObjectData ( info, context );
		}

		#endregion

	}
}
