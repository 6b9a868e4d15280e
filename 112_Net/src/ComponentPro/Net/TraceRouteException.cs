using System;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;

namespace ComponentPro.Net {
	/// <summary>
	/// Specifies the exceptions that can be thrown by the TraceRouteClient class
	/// </summary>
	public enum TraceRouteExceptionStatus {
		/// <summary>
		/// No failure
		/// </summary>
		Success = 0,

		/// <summary>
		/// General failure
		/// </summary>
		GeneralFailure = -1,

		/// <summary>
		/// Asynchronous Error
		/// </summary>
		AsyncError = 1,

	}

	/// <summary>
	/// The exception that is thrown when using ComponentPro.Net.TraceRouteClient class.
	/// </summary>
	[Serializable]
	public class TraceRouteException : Exception, ISerializable {

		/// <summary>
		/// Gets or sets the status code that describes the error encountered
		/// while processing the ICMP message or attempting to send or receive an Echo packet.
		/// </summary>
		public TraceRouteExceptionStatus Status { get; set; }

		/// <summary>
		/// Initializes a new instance of the System.Exception class.
		/// </summary>
		public TraceRouteException () : this ( TraceRouteExceptionStatus.GeneralFailure ) {
		}

		/// <summary>
		/// Initializes a new instance of the ComponentPro.Net.TraceRouteException class to the specified status.
		/// </summary>
		/// <param name="status">The status code that describes the error encountered
		/// while processing the ICMP message or attempting to send or receive an Echo packet.</param>
		/// <param name="parameters">The parameters used to format the error message corresponding to the given status.
		/// These parameters are used with a call to System.String.Format.</param>
		public TraceRouteException ( TraceRouteExceptionStatus status, params object[] parameters ) : base ( ResourceMessage ( status, parameters ) ) {
			// The message has already been built by ResourceMessage. Only GeneralFailure has its
			// own text.
			Status = status;
		}

		/// <summary>
		/// Initializes a new instance of the System.Exception class with a specified error message.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public TraceRouteException ( string message ) : base ( message ) {
		}

		/// <summary>
		/// Initializes an instance of the System.Exception class with serialized data.
		/// </summary>
		/// <param name="info">The System.Runtime.Serialization.SerializationInfo that
		/// holds the serialized object data about the exception being thrown.</param>
		/// <param name="context">The System.Runtime.Serialization.StreamingContext that
		/// contains contextual information about the source or destination.</param>
		protected TraceRouteException ( SerializationInfo info, StreamingContext context ) : base ( info, context ) {

			// Runs after the base constructor has already used info.
			if ( info == null )
				throw new ArgumentNullException ( "info" );

			// Reads the int stored under "Status" by GetObjectData. Renaming the key on either
			// side breaks deserialization.
			Status = (TraceRouteExceptionStatus) info.GetInt32 ( "Status" );
		}

		/// <summary>
		/// Initializes a new instance of the System.Exception class
		/// with a specified error message and a reference to the inner exception that is the cause of this exception.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		/// <param name="innerException">The exception that is the cause of the current exception.
		/// If the innerException parameter is not null, the current exception is raised in a catch block that
		/// handles the inner exception.</param>
		public TraceRouteException ( string message, Exception innerException )
				: base(message, innerException) {
		}

		/// <summary>
		/// Initializes a new instance of the ComponentPro.Net.TraceRouteException class to the specified status.
		/// </summary>
		/// <param name="innerException">The exception that is the cause of the current exception.
		/// If the innerException parameter is not null, the current exception is raised in a catch block that
		/// handles the inner exception.</param>
		/// <param name="status">The status code that describes the error encountered
		/// while processing the ICMP message or attempting to send or receive an Echo packet.</param>
		/// <param name="parameters">The parameters used to format the error message corresponding to the given status.
		/// These parameters are used with a call to System.String.Format.</param>
		public TraceRouteException ( Exception innerException, TraceRouteExceptionStatus status, params object[] parameters )
				: base(ResourceMessage(status, parameters), innerException) {
			Status = status;
		}

		/// <summary>
		/// Success and AsyncError fall to the default branch and show their number, for example
		/// "Unrecognized Exception Status ('1')." The parameters are only used for GeneralFailure,
		/// whose text has no placeholder.
		/// </summary>
		private static string ResourceMessage ( TraceRouteExceptionStatus status, params object[] parameters ) {
			switch ( status ) {
				case TraceRouteExceptionStatus.GeneralFailure:
					return string.Format ( null, "General failure.", parameters );

				default:
					return string.Format ( null, "Unrecognized Exception Status ('{0}').", (int) status );
			}
		}


		/// <summary>
		/// Writes the base exception data, then Status as an int, which the protected constructor
		/// reads back.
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
		/// Forwards to the public override, so both serialization paths write the same keys.
		/// </summary>
		[SecurityCritical]
		void ISerializable.GetObjectData ( SerializationInfo info, StreamingContext context ) {
			GetObjectData ( info, context );
		}

		#endregion
	}
}
