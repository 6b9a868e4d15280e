using System;
using System.Runtime.Serialization;
using System.Security;

namespace ComponentPro.Net
{
    /// <summary>
    /// This has the same design as IcmpException, but its status enum has only GeneralFailure and
    /// AsyncError.
    /// </summary>
    [Serializable]
    public class TraceRouteException : Exception, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the TraceRouteException class.
        /// </summary>
        public TraceRouteException() : this(TraceRouteExceptionStatus.GeneralFailure)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TraceRouteException class with the
        /// specified error code.
        /// </summary>
        /// <param name="status">
        /// The error code that identifies the error that is reported.
        /// </param>
        public TraceRouteException(TraceRouteExceptionStatus status, params Object[] parameters)
            : base(ErrorCodeToMessage(status, parameters))
        {
            // Keeps the code so that Status and serialization can report it.
            this.status = status;
        }

        /// <summary>
        /// Initializes a new instance of the TraceRouteException class with the
        /// specified error message.
        /// </summary>
        /// <param name="message">A String that describes the error. </param>
        public TraceRouteException(String message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the TraceRouteException class with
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
        protected TraceRouteException(
                SerializationInfo info,
                StreamingContext context)
            : base(info, context)
        {
            // Checks for null info before reading the "Status" value.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            // Must use the same "Status" key that GetObjectData writes.
            this.status = (TraceRouteExceptionStatus)info.GetInt32("Status");
        }

        /// <summary>
        /// Initializes a new instance of the TraceRouteException class with a specified
        /// error message and a reference to the inner exception that is the cause
        /// of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        public TraceRouteException(String message, Exception innerException)
            : base(message, innerException)
        {
        }
        /// <summary>
        /// Initializes a new instance of the TraceRouteException class with a specified
        /// error code and a reference to the inner exception that is the cause
        /// of this exception.
        /// </summary>
        /// <param name="innerException">The exception that is the cause of the current exception, or a null reference if no inner exception is specified.</param>
        public TraceRouteException(Exception innerException,
                            TraceRouteExceptionStatus status, params Object[] parameters)
            : base(ErrorCodeToMessage(status, parameters), innerException)
        {
            // The message text comes from the status, and the inner exception is kept as the
            // cause.
            this.status = status;
        }

        /// <summary>
        /// Only GeneralFailure has its own text. Success and AsyncError fall to the default branch,
        /// which shows their numeric value.
        /// </summary>
        private static String ErrorCodeToMessage(TraceRouteExceptionStatus status, params Object[] parameters)
        {
            switch (status)
            {
                case TraceRouteExceptionStatus.GeneralFailure:
                    return String.Format("General failure.", parameters);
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
            // Rejects a null info before base serialization runs.
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }
            base.GetObjectData(info, context);
            // Written as Int32 under "Status" so the protected constructor can restore it.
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
            // Forwards to the public override so that both entry points serialize in the same way.
            this.GetObjectData(info, context);
        }


        #endregion

        /// <summary>
        /// Settable after the exception is constructed.
        /// </summary>
        public TraceRouteExceptionStatus Status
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

        private TraceRouteExceptionStatus status;
    }
}
