using System;
using System.IO;
using Xunit;

namespace ComponentPro.BounceInspector.Tests
{
    /// <summary>
    /// The unit's jobs through its example: classify a file or a stream, scan a folder as program 134 does, the async
    /// form with its events, and the licence check in force.
    /// </summary>
    public class JobTests
    {
        const string DsnRow = "dsn.eml | Undelivered Mail Returned to Sender | nobody@example.org | Mailbox Unknown | Hard | Failed | 550 5.1.1 <nobody@example.org>: recipient address rejected: user unknown";

        [Fact]
        public void ClassifiesOneFile()
        {
            BounceHost.Licensed();
            int code;
            Assert.Equal("bounce: " + DsnRow + Environment.NewLine, BounceHost.Run(out code, "classify", BounceHost.Data("dsn.eml")));
            Assert.Equal(0, code);
        }

        [Fact]
        public void ReportsAMessageFromAStreamThatIsNoBounce()
        {
            BounceHost.Licensed();
            int code;
            Assert.Equal("not a bounce: Lunch on Friday" + Environment.NewLine, BounceHost.Run(out code, "classify-stream", BounceHost.Data("ordinary.eml")));
        }

        [Fact]
        public void ScansAFolderAndListsEachBounce()
        {
            BounceHost.Licensed();
            int code;
            string output = BounceHost.Run(out code, "scan", BounceHost.Data(""));
            Assert.Contains(DsnRow, output);
            Assert.Contains("plain.eml | failure notice | ghost@example.net | Mailbox Unknown | Hard | Unknown | ", output);
            Assert.Contains("soft.eml | Delivery Status Notification (Delay) | full@example.com | Full | Soft | Delayed | 452 4.2.2 mailbox full", output);
            Assert.DoesNotContain("Lunch", output);
            Assert.EndsWith("3/4 bounced e-mails found." + Environment.NewLine, output);
        }

        [Fact]
        public void ScansAFolderAsynchronouslyWithItsEvents()
        {
            BounceHost.Licensed();
            int code;
            string output = BounceHost.Run(out code, "async", BounceHost.Data(""));
            Assert.Contains("processing: ordinary.eml" + Environment.NewLine + "processed: ordinary.eml" + Environment.NewLine, output);
            Assert.Contains("processed: dsn.eml bounce", output);
            Assert.EndsWith("completed" + Environment.NewLine + "3/4 bounced e-mails found." + Environment.NewLine, output);
            output = BounceHost.Run(out code, "async", BounceHost.Data("soft.eml"));
            Assert.StartsWith("processing: soft.eml" + Environment.NewLine, output);
            Assert.Contains("bounce: soft.eml | Delivery Status Notification (Delay) | full@example.com | Full | Soft | Delayed |", output);
        }

        [Fact]
        public void ClassifiesArraysOfFilesAndMessagesAsynchronously()
        {
            BounceHost.Licensed();
            string[] files = { BounceHost.Data("dsn.eml"), BounceHost.Data("ordinary.eml") };
            ComponentPro.Net.Mail.MailMessage[] messages = Array.ConvertAll(files, file =>
            {
                ComponentPro.Net.Mail.MailMessage message = new ComponentPro.Net.Mail.MailMessage();
                using (Stream stream = File.OpenRead(file))
                    message.Load(stream);
                return message;
            });
            ComponentPro.Net.Mail.BounceInspector inspector = new ComponentPro.Net.Mail.BounceInspector();

            Assert.Equal(1, inspector.ProcessMessagesAsync(files, null).Result.BounceCount);
            Assert.Equal(1, inspector.ProcessMessagesAsync(messages, null).Result.BounceCount);
        }

        [Fact]
        public void AnAsynchronousScanOfAMissingFolderReportsItsErrorAlone()
        {
            BounceHost.Licensed();
            int code;
            TextWriter saved = Console.Error;
            StringWriter error = new StringWriter();
            Console.SetError(error);
            string output;
            try
            {
                output = BounceHost.Run(out code, "async", BounceHost.Data("missing"));
            }
            finally
            {
                Console.SetError(saved);
            }
            Assert.StartsWith("completed: ", output);
            Assert.Equal("", error.ToString());
            Assert.Equal(1, code);
        }

        [Fact]
        public void TheLicenceCheckRefusesBeforeAnyWork()
        {
            typeof(ComponentPro.Licensing.BounceInspector.UltimateLicenseManager).GetField("licenseState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, -1);
            int code;
            Assert.Equal("", BounceHost.Run(out code, "classify", BounceHost.Data("dsn.eml")));
            Assert.Equal(3, code);
        }
    }
}
