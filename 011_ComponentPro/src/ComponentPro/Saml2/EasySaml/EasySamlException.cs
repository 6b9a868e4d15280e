/*
 * Defines the exception the SAML providers throw. Every constructor logs the message to SamlTrace
 * as the exception is created, and the status survives binary serialization as an integer.
 * Constructors without a status keep GeneralFailure. The status constructor chains to the message
 * constructor, so the log entry is written before the status is assigned.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.Runtime.Serialization;
    using ComponentPro.Saml.Diagnostics;

    /// <summary>
    /// The exception the EasySaml providers throw; it carries an <see cref="EasySamlExceptionStatus"/>.
    /// </summary>
    [Serializable]
    public class EasySamlException : Exception, ISerializable
    {
        /// <summary>
        /// Stays GeneralFailure unless the status constructor or deserialization sets it.
        /// </summary>
        private EasySamlExceptionStatus status = EasySamlExceptionStatus.GeneralFailure;

        public EasySamlException()
            : this("General failure.")
        {
        }

        public EasySamlException(string message)
            : base(message)
        {
            SamlTrace.Log(LogLevel.Error, message);
        }

        public EasySamlException(string message, Exception innerException)
            : base(message, innerException)
        {
            // Logs with the inner exception attached, not just the message at error level.
            SamlTrace.Log(innerException, message);
        }

        public EasySamlException(EasySamlExceptionStatus status, string message)
            : this(message)
        {
            this.status = status;
        }

        protected EasySamlException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Reads the "Status" integer written by GetObjectData; the key must match on both
            // sides or deserialization fails.
            this.status = (EasySamlExceptionStatus)info.GetInt32("Status");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // Stored as an int and cast back to the enum in the serialization constructor.
            info.AddValue("Status", (int)status);
        }

        /// <summary>
        /// Gets the reason of the failure.
        /// </summary>
        public EasySamlExceptionStatus Status
        {
            get { return status; }
        }
    }
}
