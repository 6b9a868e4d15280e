/*
 * Builds the incoming or outgoing email client after validating the configuration for that
 * direction, and picks the implementation from the protocol string.
 */
using Evmeto.Common.Integration.Activity.Log;
using Evmeto.IntegrationPack.Email.Domain;
using Evmeto.Common.IO;
using Ensure = Evmeto.Common.Ensure;

namespace Evmeto.IntegrationPack.Email.Service
{
    public static class EmailClientFactory
    {
        public static IEmailClientIncoming CreateEmailClientIncoming(EmailClientConfiguration config, IActivityLogger logger)
        {
            EmailClientConfiguration.ValidateIncomingConfig(config);

            // The protocol is matched exactly and case-sensitively, and only IMAP is accepted for
            // incoming, so any other value, including lower-case, throws after validation has
            // passed.
            if (config.Protocol == "IMAP")
            {
                return new EmailClientImap(config, logger);
            }
            else
            {
                throw ExceptionFactory.InvalidEmailClientTypeException(config.Protocol);
            }
        }

        public static IEmailClientOutgoing CreateEmailClientOutgoing(EmailClientConfiguration config, IActivityLogger logger)
        {
            EmailClientConfiguration.ValidateOutgoingConfig(config);

            // Outgoing works the same with SMTP; validation runs first, so a missing field is
            // reported before an unsupported protocol.
            if (config.Protocol == "SMTP")
            {
                return new EmailClientSmtp(config, logger);
            }
            else
            {
                throw ExceptionFactory.InvalidEmailClientTypeException(config.Protocol);
            }
        }
    }
}
