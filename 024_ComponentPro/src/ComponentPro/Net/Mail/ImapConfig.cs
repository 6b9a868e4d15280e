namespace ComponentPro.Net.Mail
{
    using System.Security;
    using System.Security.Permissions;
    using System.ComponentModel;
    using System.Security.Cryptography;


    /// <summary>
    /// Allows you to change configuration for IMAP client.
    /// </summary>
    public class ImapConfig : SslConfig
    {
        /// <summary>
        /// Initializes a new instance of IMAP configuration with default parameters.
        /// 
        /// - Default value of <see cref="AcceptInvalidHeaders"/>, indicator of whether
        /// to accept invalid/unparsable headers, is false.
        /// - Default value of <see cref="AcceptInvalidMime"/>, indicator of whether to
        /// accept invalid/unparsable S/MIME messages signature entities, is false.
        /// </summary>
        public ImapConfig()
            : base()
        {
        }

        /// <summary>
        /// Retrieves a memberwise copy of the config.
        /// </summary>
        /// <returns>Copy of the config.</returns>
        public ImapConfig Clone()
        {
            // MemberwiseClone copies all fields, including those of SslConfig; reference-type
            // fields in the base class would be shared with the copy.
            ImapConfig c = (ImapConfig)this.MemberwiseClone();
            return c;
        }

        /// <summary>
        /// Indicates wherher to accept invalid/unparsable headers when parsing mail message.
        /// </summary>
        [DescriptionAttribute("Indicates wherher to accept invalid/unparsable headers when parsing mail message.")]
        [CategoryAttribute("Behavior")]
        [DefaultValue(false)]
        public bool AcceptInvalidHeaders
        {
            get
            {
                return m_acceptInvalidHeaders;
            }
            set
            {
                m_acceptInvalidHeaders = value;
            }
        }

        /// <summary>
        /// Indicates wherher to accept invalid/unparsable S/MIME messages signature entities when parsing mail message.
        /// </summary>
        [DescriptionAttribute("Indicates wherher to accept invalid/unparsable S/MIME messages signature entities when parsing mail message.")]
        [CategoryAttribute("Behavior")]
        [DefaultValue(false)]
        public bool AcceptInvalidMime
        {
            get
            {
                return m_acceptInvalidMime;
            }
            set
            {
                m_acceptInvalidMime = value;
            }
        }

        /// <summary>
        /// Indicates whether to use BODY.PEEK instead of BODY when downloading
        /// messages with DownloadMailMessage or DownloadMessage method. The Seen flag
        /// will not be set when downloading messages if this property is set to true.
        /// </summary>
        [DescriptionAttribute("Indicates whether to use BODY.PEEK instead of BODY when downloading messages with DownloadMailMessage or DownloadMessage method. The Seen flag will not be set when downloading messages if this property is set to true.")]
        [CategoryAttribute("Behavior")]
        [DefaultValue(false)]
        public bool DontSetSeenFlagAfterDownload
        {
            get
            {
                // The field is named for BODY.PEEK: true asks for the message body without setting
                // the Seen flag on the server.
                return m_setBodyPeek;
            }
            set
            {
                m_setBodyPeek = value;
            }
        }


        private bool m_acceptInvalidHeaders;

        private bool m_acceptInvalidMime;

        private bool m_setBodyPeek;

        /// <summary>Gets or sets whether the inbox is named "Inbox" whatever case the server writes it in.</summary>
        public bool NormalizeInboxName { get; set; }
    };
}
