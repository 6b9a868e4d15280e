/*
 * Creates a MailException from the given message and inner exception, with no other checks or
 * state.
 */
using System;

using ComponentPro.Globalization;






namespace ComponentPro.Net.Mail { 
    internal static class MailExceptionFactory {
        internal static MailException InstantiateFilePathAccessDeniedException(string message, Exception innerException) {
            return new MailException(message, innerException);
        }
    }

}
