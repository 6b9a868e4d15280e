/*
 * Sends outgoing mail over SMTP with MailKit, connecting and authenticating whenever the Client
 * property is read. Connect first opens the socket if needed, then picks OAuth2 with a token from
 * TokenService or LOGIN with user name and password. If neither fits, it throws
 * EmailClientException listing the server's mechanisms. Reset and Dispose share DisposeClient,
 * which tries a clean disconnect and then disposes the client; Reset then builds a fresh one.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using Evmeto.Common.Extensions;
using Evmeto.Common.Integration.Activity.Log;
using MimeKit;
using System;
using System.Globalization;

namespace Evmeto.IntegrationPack.Email.Service
{
    public class EmailClientSmtp : EmailClientBase, IEmailClientOutgoing
    {
        private bool _isDisposed;
        private SmtpClient _client;

        public EmailClientSmtp(EmailClientConfiguration config, IActivityLogger logger) :
            base(config, logger)
        {
            // TimeoutSeconds is converted to the milliseconds MailKit expects, so 30 becomes
            // 30000.
            _client = new SmtpClient { Timeout = Config.TimeoutSeconds * 1000 };
        }

        protected override void Connect()
        {
            ConnectClient();
            AuthenticateClient();       
        }

        private void ConnectClient()
        {
            if (_client.IsConnected)
            {
                return;
            }

            _client.Connect(Config.Server, Config.Port, SecureSocketOptions.Auto);
        }

        private void AuthenticateClient()
        {
            if (_client.IsAuthenticated)
            {
                return;
            }


            // XOAUTH2 is chosen only when the server offers it and tenant, client and user names
            // are all set; a client secret takes precedence over a password for getting the token.
            if (_client.AuthenticationMechanisms.Contains("XOAUTH2") &&
               !Config.TenantId.IsNullOrEmpty() && !Config.ClientId.IsNullOrEmpty() &&
               !Config.UserName.IsNullOrEmpty())
            {

                string token = null;

                if (!Config.ClientSecret.IsNullOrEmpty())
                {
                    token = TokenService.GetToken(Config.TenantId, Config.ClientId, Config.ClientSecret);
                }
                else if (!Config.Password.IsNullOrEmpty())
                {
                    token = TokenService.GetToken(Config.TenantId, Config.ClientId, Config.UserName, Config.Password);
                }

                // Stops before authenticating when neither secret nor password was set or the
                // token came back empty.
                EnsureThat.StringParam _ = EnsureThat.Ensure.That(token);
                EnsureThat.EnsureThatStringExtensions.IsNotNullOrEmpty(ref _);

                _client.Authenticate(new SaslMechanismOAuth2(Config.UserName, token));
            }
            else if (_client.AuthenticationMechanisms.Contains("LOGIN") &&
                !Config.UserName.IsNullOrEmpty() && !Config.Password.IsNull())
            {
                _client.Authenticate(Config.UserName, Config.Password);
            }
            else
            {
                string mechanisms = string.Join(",", _client.AuthenticationMechanisms);
                throw new EmailClientException($"Failed to authenticate. The server supports the following authentication mechanisms: {mechanisms}");
            }
        }

        /// <summary>
        /// _isDisposed makes a second call a no-op; with disposing false only the flag is set and
        /// the client is left alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                DisposeClient();
            }

            _isDisposed = true;
        }

        private void DisposeClient()
        {
            if (_client == null)
            {
                return;
            }

            // A failed disconnect is logged, not rethrown, so the client is still disposed below.
            try
            {
                if (_client.IsConnected)
                {
                    _client.Disconnect(true);
                }
            }
            catch (Exception e)
            {
                Logger.LogError(string.Format(CultureInfo.InvariantCulture, "[{0}. {1} - {2}\n{3}]",
                    "Disconnect failure", e.GetType().FullName, e.Message, e.StackTrace));
            }
            
            _client.Dispose();
        }

        protected override void Reset()
        {
            DisposeClient();
            _client = new SmtpClient { Timeout = Config.TimeoutSeconds * 1000 };
        }

        private SmtpClient Client
        {
            get
            {
                // Every read goes through the base Initialize first; the guards in ConnectClient
                // and AuthenticateClient make repeated connect steps no-ops once done.
                Initialize();
                return _client;
            }
        }

        #region IEmailClientOutgoing members

        public void SendMessage(IEmailMessage message)
        {
            // The IEmailMessage is cast to EmailMessage, so any other implementation fails with
            // InvalidCastException.
            Repeater.Call(() => Client.Send((EmailMessage)message), "SendMessage failure");
        }

        #endregion
    }
}
