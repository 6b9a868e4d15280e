/*
 * Builds the exceptions used across the email pack and keeps their message texts in one place.
 * Each method returns its exception rather than throwing it, so callers write throw
 * ExceptionFactory.X(...). Most methods produce RunbookException. Invalid mailbox property,
 * unsupported command and invalid delete option produce ArgumentException. The two client failures
 * produce EmailClientException. Validity extraction and same-folder moves produce
 * CommandFailureException. Code that catches by type depends on these choices.
 */
using System;
using System.Globalization;
using Evmeto.Common.Integration.Exception;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain
{
    public static class ExceptionFactory
    {
        /// <summary>
        /// The invariant culture keeps messages independent of the machine's regional settings.
        /// </summary>
        private static string FormatMessage(string format, params object[] parameters)
        {
            return string.Format(CultureInfo.InvariantCulture, format, parameters);
        }

        public static Exception InvalidEmailClientTypeException(string type)
        {
            return new RunbookException(FormatMessage("Invalid email client type specified {0}.", type));
        }

        public static Exception InvalidSecurityModeException(string securityMode)
        {
            return new RunbookException(FormatMessage("Invalid security mode specified: {0}.", securityMode));
        }

        public static Exception InvalidMailboxPropertyException(string propertyName)
        {
            return new ArgumentException(FormatMessage("Invalid mailbox property specified: {0}.", propertyName));
        }

        /// <summary>
        /// Argument order is command, then input. Example: ("Delete Email", "Unique ID") gives
        /// "Command 'Delete Email' requires 'Unique ID' to be specified."
        /// </summary>
        public static Exception MissingRequiredInputException(string commandName, string inputName)
        {
            return new RunbookException(FormatMessage("Command '{0}' requires '{1}' to be specified.", commandName, inputName));
        }

        public static Exception MissingRequiredConfigProperty(string propertyName)
        {
            return new RunbookException(FormatMessage("Configuration requires '{0}' to be specified.", propertyName));
        }

        public static Exception MissingOneRequiredConfigProperty(string propertyName1, string propertyName2)
        {
            return new RunbookException(FormatMessage("Configuration requires either '{0}' or '{1}' to be specified.", propertyName1, propertyName2));
        }

        public static Exception CommandNotSupportedException(string commandName)
        {
            return new ArgumentException(FormatMessage("Command '{0}' is not supported.", commandName));
        }

        public static Exception MailboxNameNotSpecified()
        {
            return new RunbookException("Mailbox name must be specified.");
        }

        /// <summary>
        /// The two expected options are listed after the given one, e.g. "Invalid delete by option:
        /// x.  Expected a or b."
        /// </summary>
        public static Exception InvalidDeleteByOption(string option, string expected1, string expected2)
        {
            return new ArgumentException(FormatMessage("Invalid delete by option: {0}.  Expected {1} or {2}.", option, expected1, expected2));
        }

        /// <summary>
        /// The number is inserted as given: 30 yields "Please specify a monitor interval greater
        /// than 30 seconds."
        /// </summary>
        public static Exception InvalidMonitorInterval(int minMonitorInterval)
        {
            return new RunbookException(FormatMessage("Please specify a monitor interval greater than {0} seconds.", minMonitorInterval));
        }

        public static Exception FailedToRetrieveSequenceNumberFromUniqueId(string uniqueId)
        {
            return new EmailClientException(FormatMessage("Error retrieving Sequence Number from Unique ID {0}.", uniqueId));
        }

        /// <summary>
        /// Keeps ex as the inner exception and appends its message after the caller's text.
        /// Example: ("Login failed", an exception with message "Timeout") gives "Login failed.
        /// Timeout.".
        /// </summary>
        public static Exception EmailClientFailure(Exception ex, string failureInfo)
        {
            return new EmailClientException(FormatMessage("{0}.  {1}.", failureInfo, ex.Message), ex);
        }

        public static Exception InvalidPriorityValue(string value)
        {
            return new RunbookException(FormatMessage("Specified value '{0}' is not a valid email message priority.", value));
        }

        public static Exception AttachmentPathNotSpecified(string attachmentName)
        {
            return new RunbookException(FormatMessage("{0} path must be specified.", attachmentName));
        }

        public static Exception InvalidEmailAddress(string address, string fieldName)
        {
            var message = FormatMessage("'{0}' in property '{1}' is not a valid email address.", address, fieldName);
            return new RunbookException(message);
        }

        public static Exception FailedToExtractValidity(string uniqueId)
        {
            return new CommandFailureException(FormatMessage("Failed to extract validity from unique ID {0}.", uniqueId));
        }

        /// <summary>
        /// Thrown by DeleteImapEmailCmd.Validate when Move To equals Mailbox Name.
        /// </summary>
        public static Exception SourceAndTargetFolderMustBeDifferent()
        {
            return new CommandFailureException("Move message error.  Target folder must be different than source folder.");
        }
    }
}
