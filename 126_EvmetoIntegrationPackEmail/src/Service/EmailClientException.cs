/*
 * Exception type for email client failures, offering the standard constructors: empty, message,
 * message with inner exception, and the protected one used for serialization.
 */
using System;
using System.Runtime.Serialization;

namespace Evmeto.IntegrationPack.Email.Service
{
    public class EmailClientException : Exception
    {
        public EmailClientException()
        {
        }

        public EmailClientException(string message) : base(message)
        {
        }

        public EmailClientException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected EmailClientException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
