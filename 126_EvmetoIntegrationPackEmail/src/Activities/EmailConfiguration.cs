/*
 * Holds the connection settings as two EmailClientConfiguration objects, one for incoming and one
 * for outgoing mail, and exposes them as flat activity inputs and outputs. Most properties simply
 * forward to one of the two objects. EmailAddress and TrashFolders write to both. The outgoing
 * credential properties depend on DifferentOutgoingCredentials: when it is false they read the
 * incoming values, and on write they store the incoming value instead of the one given.
 */
using Evmeto.IntegrationPack.Email.Service;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Activities
{
    [ActivityData("Email Configuration")]
    public class EmailConfiguration
    {
        public const int DefaultTimeout = 30;
        const int DefaultMaxRetryCount = 4;
        const int DefaultRetryWaitSeconds = 5;

        /// <summary>
        /// Only the protocol and timeout are set here, so the other settings keep their
        /// EmailClientConfiguration defaults until the inputs are assigned.
        /// </summary>
        public EmailConfiguration()
        {
            IncomingConfig = new EmailClientConfiguration
            {
                Protocol = "IMAP",
                TimeoutSeconds = DefaultTimeout
            };

            OutgoingConfig = new EmailClientConfiguration
            {
                Protocol = "SMTP",
                TimeoutSeconds = DefaultTimeout
            };
        }

        /// <summary>
        /// The private setter keeps both objects fixed for the lifetime of this configuration, so
        /// references captured by clients and contexts stay valid.
        /// </summary>
        public EmailClientConfiguration IncomingConfig { get; private set; }

        public EmailClientConfiguration OutgoingConfig { get; private set; }

        [ActivityInput("Email Address")]
        [ActivityOutput("Email Address")]
        public string EmailAddress
        {
            // The getter reads the outgoing copy, but the setter keeps both copies the same, so
            // they match when set only through this property.
            get => OutgoingConfig.EmailAddress;
            set
            {
                OutgoingConfig.EmailAddress = value;
                IncomingConfig.EmailAddress = value;
            }
        }

        /// <summary>
        /// Unlike EmailAddress, the getter reads the incoming copy and there is no output
        /// attribute.
        /// </summary>
        [ActivityInput("Trash Folders", Default = "Deleted, Deleted Items, Junk, Junk E-Mail, Trash")]
        public string TrashFolders
        {
            get => IncomingConfig.TrashFolders;
            set
            {
                OutgoingConfig.TrashFolders = value;
                IncomingConfig.TrashFolders = value;
            }
        }

        #region Incoming Configuration

        [ActivityInput("Incoming Protocol", Options = "IMAP", Default = "IMAP")]
        [ActivityOutput("Incoming Protocol")]
        public string IncomingEmailProtocol
        {
            get => IncomingConfig.Protocol;
            set => IncomingConfig.Protocol = value;
        }

        [ActivityInput("Incoming Server", Default = "outlook.office365.com")]
        [ActivityOutput("Incoming Server")]
        public string IncomingEmailServer
        {
            get => IncomingConfig.Server;
            set => IncomingConfig.Server = value;
        }

        /// <summary>
        /// Options lists both the POP3 and the IMAP ports, although the protocol option offers only
        /// IMAP.
        /// </summary>
        [ActivityInput("Incoming Server Port", Options = "110, 143, 993, 995", Default = 993)]
        public int IncomingEmailServerPort
        {
            get => IncomingConfig.Port;
            set => IncomingConfig.Port = value;
        }

        #region OAuth Authentication

        [ActivityInput("Incoming Tenant ID")]
        public string IncomingTenantId
        {
            get => IncomingConfig.TenantId;
            set => IncomingConfig.TenantId = value;
        }

        [ActivityInput("Incoming Client ID")]
        public string IncomingClientId
        {
            get => IncomingConfig.ClientId;
            set => IncomingConfig.ClientId = value;
        }

        [ActivityInput("Incoming Client Secret", PasswordProtected = true)]
        public string IncomingClientSecret
        {
            get => IncomingConfig.ClientSecret;
            set => IncomingConfig.ClientSecret = value;
        }

        #endregion

        #region Basic Authentication

        [ActivityInput("Incoming User Name")]
        public string IncomingUserName
        {
            get => IncomingConfig.UserName;
            set => IncomingConfig.UserName = value;
        }

        [ActivityInput("Incoming User Password", PasswordProtected = true)]
        public string IncomingUserPassword
        {
            get => IncomingConfig.Password;
            set => IncomingConfig.Password = value;
        }

        #endregion

        /// <summary>
        /// The same default is applied in the constructor, so the value is 30 even before this
        /// input is assigned.
        /// </summary>
        [ActivityInput("Incoming Timeout (Seconds)", Default = DefaultTimeout)]
        public int IncomingTimeout
        {
            get => IncomingConfig.TimeoutSeconds;
            set => IncomingConfig.TimeoutSeconds = value;
        }

        /// <summary>
        /// The base class Design and the monitor overwrite this with zero on the shared object.
        /// </summary>
        [ActivityInput("Incoming Retries", Default = DefaultMaxRetryCount)]
        public int IncomingMaxRetryCount
        {
            get => IncomingConfig.MaxRetryCount;
            set => IncomingConfig.MaxRetryCount = value;
        }

        [ActivityInput("Incoming Retry Delay (Seconds)", Default = DefaultRetryWaitSeconds)]
        public int IncomingRetryWaitSeconds
        {
            get => IncomingConfig.RetryWaitSeconds;
            set => IncomingConfig.RetryWaitSeconds = value;
        }


        #endregion

        #region Outgoing Configuration

        [ActivityInput("Outgoing Server (SMTP)", Default = "smtp.office365.com")]
        [ActivityOutput("Outgoing Server (SMTP)")]
        public string OutgoingEmailServer
        {
            get => OutgoingConfig.Server;
            set => OutgoingConfig.Server = value;
        }

        [ActivityInput("Outgoing Server Port", Options = "25, 587, 465", Default = 587)]
        public int OutgoingEmailServerPort
        {
            get => OutgoingConfig.Port;
            set => OutgoingConfig.Port = value;
        }

        /// <summary>
        /// The outgoing credential properties read this flag at the moment they are accessed, so
        /// their result depends on whether it was set first.
        /// </summary>
        [ActivityInput("Outgoing Uses Different Credentials", Default = false)]
        public bool DifferentOutgoingCredentials { get; set; }

        #region OAuth Authentication

        [ActivityInput("Outgoing Tenant ID")]
        public string OutgoingTenantId
        {
            get => DifferentOutgoingCredentials ? OutgoingConfig.TenantId : IncomingConfig.TenantId;
            // If the flag is false, the incoming value current at this moment is stored: with an
            // incoming tenant "A" and a set of "B", OutgoingConfig holds "A", and a later change
            // of the incoming tenant is not copied.
            set => OutgoingConfig.TenantId = DifferentOutgoingCredentials ? value : IncomingConfig.TenantId;
        }

        [ActivityInput("Outgoing Client ID")]
        public string OutgoingClientId
        {
            get => DifferentOutgoingCredentials ? OutgoingConfig.ClientId : IncomingConfig.ClientId;
            // Follows the same rule as OutgoingTenantId: what is stored depends on the flag and on
            // the incoming value at the time of the set.
            set => OutgoingConfig.ClientId = DifferentOutgoingCredentials ? value : IncomingConfig.ClientId;
        }

        /// <summary>
        /// Without different credentials it returns the incoming secret.
        /// </summary>
        [ActivityInput("Outgoing Client Secret", PasswordProtected = true)]
        public string OutgoingClientSecret
        {
            get => DifferentOutgoingCredentials ? OutgoingConfig.ClientSecret : IncomingConfig.ClientSecret;
            // With the flag false, the value given is dropped and the current incoming secret is
            // stored instead.
            set => OutgoingConfig.ClientSecret = DifferentOutgoingCredentials ? value : IncomingConfig.ClientSecret;
        }

        #endregion

        #region Basic Authentication

        [ActivityInput("Outgoing User Name")]
        public string OutgoingUserName
        {
            get => DifferentOutgoingCredentials ? OutgoingConfig.UserName : IncomingConfig.UserName;
            // With the flag false, the getter returns the incoming user name, and the setter
            // stores it in OutgoingConfig.
            set => OutgoingConfig.UserName = DifferentOutgoingCredentials ? value : IncomingConfig.UserName;
        }

        [ActivityInput("Outgoing User Password", PasswordProtected = true)]
        public string OutgoingUserPassword
        {
            get => DifferentOutgoingCredentials ? OutgoingConfig.Password : IncomingConfig.Password;
            // Follows the same rule as the user name, so without separate credentials the outgoing
            // password always matches the incoming one at the time of the set.
            set => OutgoingConfig.Password = DifferentOutgoingCredentials ? value : IncomingConfig.Password;
        }

        #endregion

        [ActivityInput("Outgoing Timeout (Seconds)", Default = DefaultTimeout)]
        public int OutgoingTimeout
        {
            get => OutgoingConfig.TimeoutSeconds;
            set => OutgoingConfig.TimeoutSeconds = value;
        }

        /// <summary>
        /// The send path reads OutgoingConfig as given, because no shown code zeroes this value
        /// outside design time.
        /// </summary>
        [ActivityInput("Outgoing Retries", Default = DefaultMaxRetryCount)]
        public int OutgoingMaxRetryCount
        {
            get => OutgoingConfig.MaxRetryCount;
            set => OutgoingConfig.MaxRetryCount = value;
        }

        [ActivityInput("Outgoing Retry Delay (Seconds)", Default = DefaultRetryWaitSeconds)]
        public int OutgoingRetryWaitSeconds
        {
            get => OutgoingConfig.RetryWaitSeconds;
            set => OutgoingConfig.RetryWaitSeconds = value;
        }

        #endregion
    }
}
