/*
 * Default Office 365 endpoints. IMAP on 993 and POP3 on 995 use TLS from the start; SMTP on 587
 * upgrades through STARTTLS.
 */
namespace Evmeto.IntegrationPack.Email.Service
{
    public static class Office365Defaults
    {
        public const string ImapServer = "outlook.office365.com";
        public const int ImapPort = 993;

        public const string PopServer = "outlook.office365.com";
        public const int PopPort = 995;

        public const string SmtpServer = "smtp.office365.com";
        public const int SmtpPort = 587;
    }
}
