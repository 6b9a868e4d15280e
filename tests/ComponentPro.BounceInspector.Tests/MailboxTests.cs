using System;
using Xunit;

namespace ComponentPro.BounceInspector.Tests
{
    /// <summary>
    /// Scanning a POP3 mailbox and an IMAP folder of the dovecot test host through the Mail unit, bounces deleted when
    /// asked.
    /// </summary>
    public class MailboxTests
    {
        [Fact]
        public void ScansAPop3MailboxAndDeletesItsBounces()
        {
            BounceHost.Licensed();
            BounceHost.Fill("dsn.eml", "ordinary.eml", "plain.eml");
            int code;
            string output = BounceHost.Run(out code, "pop3", BounceHost.Host, BounceHost.Pop3Port, BounceHost.User, BounceHost.Password, "delete");
            Assert.Contains("| Undelivered Mail Returned to Sender | nobody@example.org | Mailbox Unknown | Hard | Failed | 550 5.1.1 <nobody@example.org>: recipient address rejected: user unknown (deleted)", output);
            Assert.Contains("| failure notice | ghost@example.net | Mailbox Unknown | Hard | Unknown |  (deleted)", output);
            Assert.EndsWith("2/3 bounced e-mails found." + Environment.NewLine, output);
            // Only the ordinary message is left.
            output = BounceHost.Run(out code, "pop3", BounceHost.Host, BounceHost.Pop3Port, BounceHost.User, BounceHost.Password);
            Assert.Equal("0/1 bounced e-mails found." + Environment.NewLine, output);
        }

        [Fact]
        public void ScansAnImapFolderAndDeletesItsBounces()
        {
            BounceHost.Licensed();
            BounceHost.Fill("dsn.eml", "ordinary.eml", "soft.eml");
            int code;
            string output = BounceHost.Run(out code, "imap", BounceHost.Host, BounceHost.ImapPort, BounceHost.User, BounceHost.Password, "INBOX", "delete");
            Assert.Contains("| Undelivered Mail Returned to Sender | nobody@example.org | Mailbox Unknown | Hard | Failed | 550 5.1.1 <nobody@example.org>: recipient address rejected: user unknown (deleted)", output);
            Assert.EndsWith("2/3 bounced e-mails found." + Environment.NewLine, output);
            // The hard bounce is purged; the soft bounce (its signature does not delete) and the ordinary message stay.
            output = BounceHost.Run(out code, "imap", BounceHost.Host, BounceHost.ImapPort, BounceHost.User, BounceHost.Password, "INBOX");
            Assert.Contains("| Delivery Status Notification (Delay) | full@example.com | Full | Soft | Delayed | 452 4.2.2 mailbox full" + Environment.NewLine, output);
            Assert.EndsWith("1/2 bounced e-mails found." + Environment.NewLine, output);
        }
    }
}
