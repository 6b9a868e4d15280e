/*
 * Exception for EasySaml configuration errors that carries a status code along with its message.
 * The status constructors turn the code into text through CreateMessageFromStatus and then chain
 * to the message constructors. Those write the message to SamlTrace, so every constructor except
 * the deserializing one logs exactly once.
 */
namespace ComponentPro.Saml2.EasySaml
{
    using System;
    using System.Runtime.Serialization;

    using ComponentPro.Saml.Diagnostics;

    [Serializable]
    public class EasySamlConfigurationException : EasySamlException, ISerializable
    {
        /// <summary>
        /// Set only by the status-taking constructors; the message-only constructors leave it at
        /// the enum's default value.
        /// </summary>
        private EasySamlConfigurationExceptionStatus status;

        public EasySamlConfigurationException()
            : this(EasySamlConfigurationExceptionStatus.GeneralFailure)
        {
        }

        /// <summary>
        /// The chained constructor builds and logs the message before this body runs, so status is
        /// assigned after logging.
        /// </summary>
        public EasySamlConfigurationException(EasySamlConfigurationExceptionStatus status, params object[] parameters)
            : this(CreateMessageFromStatus(status, parameters))
        {
            this.status = status;
        }

        public EasySamlConfigurationException(string message)
            : base(message)
        {
            SamlTrace.Log(LogLevel.Error, message);
        }

        protected EasySamlConfigurationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            if (info == null)
            {
                throw new ArgumentNullException("info");
            }

            // Reads "Status" back as an int, as EasySamlException.GetObjectData writes it.
            this.status = (EasySamlConfigurationExceptionStatus)info.GetInt32("Status");
        }

        public EasySamlConfigurationException(string message, Exception innerException) 
            : base(message, innerException)
        {
            // Logs through the overload that takes the inner exception, so the cause reaches the
            // trace along with the message.
            SamlTrace.Log(innerException, message);
        }

        public EasySamlConfigurationException(Exception innerException, EasySamlConfigurationExceptionStatus status, params object[] parameters)
            : this(CreateMessageFromStatus(status, parameters), innerException)
        {
            this.status = status;
        }

        internal static string CreateMessageFromStatus(EasySamlConfigurationExceptionStatus status, params object[] parameters)
        {
            // Only GeneralFailure has fixed text, and its format string has no placeholders, so
            // the parameters do not appear in it. Any other value yields its number; for example,
            // a status of 7 becomes "Unrecognized Exception Status ('7')."
            switch (status)
            {
                case EasySamlConfigurationExceptionStatus.GeneralFailure:
                    return string.Format(null, "General failure.", parameters);

                default:
                    return string.Format(null, "Unrecognized Exception Status ('{0}').", (int)status);
            }
        }
    }
}
