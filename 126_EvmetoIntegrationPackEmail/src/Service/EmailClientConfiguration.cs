/*
 * Holds the connection, credential and retry settings shared by incoming and outgoing clients, and
 * checks that the fields each direction needs are present. Both validators apply the same rules
 * with direction-specific labels. Address, server, port and protocol are always required. Without
 * a tenant id, a user name and password are needed; with one, a client id, a user name and either
 * a client secret or a password are needed.
 */
using Evmeto.Common.Extensions;
using Evmeto.IntegrationPack.Email.Domain;
using Ensure = Evmeto.Common.Ensure;

namespace Evmeto.IntegrationPack.Email.Service
{
    /// <summary>
    /// Configuration for incoming and/or outgoing email client
    /// </summary>
    public class EmailClientConfiguration
    {
        public string Protocol { get; set; }
        public string Server { get; set; }
        public int Port { get; set; }
        public string EmailAddress { get; set; }
        public string TenantId { get; set; }
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public int TimeoutSeconds { get; set; }
        /// <summary>
        /// MaxRetryCount and RetryWaitSeconds are passed on to CallRepeater; neither is checked
        /// here, and neither are TimeoutSeconds or TrashFolders.
        /// </summary>
        public int MaxRetryCount { get; set; }
        public int RetryWaitSeconds { get; set; }

        public string TrashFolders { get; set; }

        public static void ValidateIncomingConfig(EmailClientConfiguration config)
        {
            ValidateRequired("Email Address", config.EmailAddress);
            ValidateRequired("Incoming Server", config.Server);
            ValidateRequired("Incoming Server Port", config.Port);
            ValidateRequired("Incoming Protocol", config.Protocol);

            // Example: with TenantId set, an empty ClientSecret and a filled Password pass; both
            // empty throw the one-of-two error naming both fields.
            if (config.TenantId.IsNullOrEmpty())
            {
                ValidateRequired("Incoming User Name", config.UserName);
                ValidateRequired("Incoming User Password", config.Password);
            }
            else
            {
                ValidateRequired("Incoming Client ID", config.ClientId);
                ValidateRequired("Incoming User Name", config.UserName);

                if (config.ClientSecret.IsNullOrEmpty() && config.Password.IsNullOrEmpty())
                {
                    throw ExceptionFactory.MissingOneRequiredConfigProperty("Incoming Client Secret", "Incoming User Password");
                }
            }
        }

        public static void ValidateOutgoingConfig(EmailClientConfiguration config)
        {
            ValidateRequired("Email Address", config.EmailAddress);
            ValidateRequired("Outgoing Server (SMTP)", config.Server);
            ValidateRequired("Outgoing Server Port", config.Port);
            ValidateRequired("Outgoing Protocol", config.Protocol);

            if (config.TenantId.IsNullOrEmpty())
            {
                ValidateRequired("Outgoing User Name", config.UserName);
                ValidateRequired("Outgoing User Password", config.Password);
            }
            else
            {
                // The outgoing rules match the incoming ones; only the labels shown in errors
                // differ.
                ValidateRequired("Outgoing Client ID", config.ClientId);
                ValidateRequired("Outgoing User Name", config.UserName);

                if (config.ClientSecret.IsNullOrEmpty() && config.Password.IsNullOrEmpty())
                {
                    throw ExceptionFactory.MissingOneRequiredConfigProperty("Outgoing Client Secret", "Outgoing User Password");
                }
            }
        }

        /// <summary>
        /// The name is only the label reported in the missing-property error.
        /// </summary>
        private static void ValidateRequired(string name, string value)
        {
            if (value.IsNullOrEmpty())
            {
                throw ExceptionFactory.MissingRequiredConfigProperty(name);
            }
        }

        private static void ValidateRequired(string name, int value)
        {
            // Port 0 counts as missing; any other value, including a negative one, passes.
            if (value.Equals(0))
            {
                throw ExceptionFactory.MissingRequiredConfigProperty(name);
            }
        }
    }
}
