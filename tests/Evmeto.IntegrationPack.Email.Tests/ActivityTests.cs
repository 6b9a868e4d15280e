/*
 * Drives the email pack's activities end to end against a local IMAP and SMTP server through
 * PackHost, seeding the packtest mailbox with doveadm and reading back the rows each activity
 * publishes. The tests share that one mailbox, so each first refills or empties what it will
 * count. Ids fetches unique IDs through Get Email List before Move, Delete or Get Email can
 * address a message. One test instead runs the built example program in its own process, where the
 * licence state PackHost sets is absent, so the activity is refused.
 */
using System.Linq;
using Evmeto.IntegrationPack.Email.Activities;
using Evmeto.IntegrationPack.Email.Domain;
using Microsoft.SystemCenter.Orchestrator.Integration;
using Xunit;

namespace Evmeto.IntegrationPack.Email.Tests
{
    public class ActivityTests
    {
        [Fact]
        public void ExampleAsShippedReportsTheRefusedLicence()
        {
            // Climbs five levels from the test output folder to reach the example's Debug build,
            // so it resolves only when both projects are built in that layout.
            string exe = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,
                "../../../../../examples/EmailPack/bin/Debug/net48/EmailPackExample.exe"));
            // Server, port and user match what PackHost uses, so the expected failure comes from
            // the licence check rather than the connection.
            var start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\" \"Get Email List\" \"config:Incoming Server=127.0.0.1\" " +
                "\"config:Incoming Server Port=15143\" \"config:Incoming User Name=" + PackHost.User + "\" \"config:Incoming User Password=secret\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            using (var example = System.Diagnostics.Process.Start(start))
            {
                string output = example.StandardOutput.ReadToEnd();
                example.WaitForExit();
                Assert.Equal(1, example.ExitCode);
                // Compared exactly, including the trailing \n, so a CRLF line ending would fail
                // the assertion.
                Assert.Equal("Error: LicenseException: No license is installed for product 29DC61CC-0344-4752-B17A-8BBE1AECBBD5.\n", output);
            }
        }

        [Fact]
        public void GetEmailListPublishesTheMessagesTheFiltersLetThrough()
        {
            // Three messages, of which two subjects start with "Report", so a count of 2 shows the
            // StartsWith filter was applied.
            PackHost.Fill(PackHost.Message("Report 1", "one"), PackHost.Message("Report 2", "two"), PackHost.Message("Other 2", "three"));
            var request = new ActivityRequest();
            request.Inputs.Add("Mailbox Name", "INBOX");
            request.Filters.Add(new FilterCriteria("Subject", Relation.StartsWith, "Report"));

            var response = PackHost.Run<GetEmailListActivity>("secret", request);

            Assert.Equal(2, response.Common["Message Count"]);
            // Subjects are sorted before comparing because the order of the published rows is not
            // part of the check.
            Assert.Equal(new[] { "Report 1", "Report 2" }, response.Rows.Select(r => (string)r["Subject"]).OrderBy(s => s));
            Assert.All(response.Rows, r => Assert.Equal("Alice <alice@example.com>", r["From"]));
        }

        [Fact]
        public void GetEmailSavesTheAttachmentsToTheFolder()
        {
            PackHost.Fill(PackHost.Attached("With file", "notes.txt", "attached words"));
            string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "packtest-" + System.Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            var request = new ActivityRequest();
            request.Inputs.Add("Mailbox Name", "INBOX");
            // Single also checks that Fill left exactly one message, so a leftover from an earlier
            // test fails here.
            request.Inputs.Add("Unique ID", PackHost.Ids().Single());
            request.Inputs.Add("Attachment Download Folder", folder);

            var row = PackHost.Run<GetEmailActivity>("secret", request).Rows.Single();

            Assert.Equal("With file", row["Subject"]);
            // Trimmed because the text part keeps the CRLF that precedes the MIME boundary.
            Assert.Equal("See attached", ((string)row["Message Body"]).Trim());
            Assert.Equal(1, row["Attachment Count"]);
            Assert.Equal("notes.txt", row["Saved Attachments"]);
            // The attachment is written under its own file name in the given folder, and Saved
            // Attachments lists just that name.
            Assert.Equal("attached words", System.IO.File.ReadAllText(System.IO.Path.Combine(folder, "notes.txt")).Trim());
        }

        /// <summary>
        /// Counts come through Get Mailbox Info, so they reflect the pack's own IMAP view rather
        /// than doveadm's.
        /// </summary>
        static int Count(string mailbox)
        {
            var request = new ActivityRequest();
            request.Inputs.Add("Mailbox Name", mailbox);
            return (int)PackHost.Run<GetMailboxInfoActivity>("secret", request).Rows.Single()["Message Count"];
        }

        [Fact]
        public void MoveAndDeleteEmailTakeMessagesOutOfTheMailbox()
        {
            // Folder both creates Archive and empties it, so the count of 1 afterwards can only be
            // this test's moved message.
            PackHost.Folder("Archive");
            PackHost.Fill(PackHost.Message("Keep", "1"), PackHost.Message("Drop", "2"));
            string[] ids = PackHost.Ids();
            var move = new ActivityRequest();
            move.Inputs.Add("Mailbox Name", "INBOX");
            move.Inputs.Add("Unique ID", ids[0]);
            move.Inputs.Add("Move To", "Archive");
            var delete = new ActivityRequest();
            delete.Inputs.Add("Mailbox Name", "INBOX");
            delete.Inputs.Add("Unique ID", ids[1]);
            // Inputs are passed as text, so the boolean is given as the string "true".
            delete.Inputs.Add("Permanent Remove", "true");

            var moved = PackHost.Run<MoveEmailActivity>("secret", move).Rows.Single();
            PackHost.Run<DeleteEmailActivity>("secret", delete);

            // The move publishes the ID the message had in INBOX, since IMAP gives a moved message
            // a new UID in the target folder.
            Assert.Equal(ids[0], moved["Old Unique ID"]);
            Assert.Equal(0, Count("INBOX"));
            Assert.Equal(1, Count("Archive"));
            var names = PackHost.Run<GetMailboxListActivity>("secret", new ActivityRequest()).Rows.Select(r => (string)r["Mailbox Name"]);
            Assert.Contains("Archive", names);
        }

        [Fact]
        public void EmptyMailboxRemovesEveryMessageOfTheFolder()
        {
            PackHost.Folder("Scratch");
            PackHost.Fill(PackHost.Message("One", "1"), PackHost.Message("Two", "2"));
            var move = new ActivityRequest();
            move.Inputs.Add("Mailbox Name", "INBOX");
            // Several unique IDs joined by ';' move in a single call, so both messages reach
            // Scratch together.
            move.Inputs.Add("Unique ID", string.Join(";", PackHost.Ids()));
            move.Inputs.Add("Move To", "Scratch");
            PackHost.Run<MoveEmailActivity>("secret", move);
            Assert.Equal(2, Count("Scratch"));
            var empty = new ActivityRequest();
            empty.Inputs.Add("Mailbox Name", "Scratch");

            PackHost.Run<EmptyMailboxActivity>("secret", empty);

            Assert.Equal(0, Count("Scratch"));
        }

        [Fact]
        public void MonitorEmailPublishesAMessageThatArrives()
        {
            PackHost.Fill(PackHost.Message("Old", "1"));
            var request = new ActivityRequest();
            request.Inputs.Add("Mailbox Name", "INBOX");
            // The delivery comes after 3 seconds, well inside one 15-second interval, and Single
            // shows that only the newly arrived message is published, not the Old one already
            // present.
            request.Inputs.Add("Monitor Interval (Seconds)", "15");
            // Delivered from another thread because Run blocks until the monitor publishes a
            // message.
            var later = new System.Threading.Thread(() => { System.Threading.Thread.Sleep(3000); PackHost.Deliver(PackHost.Message("Arrived", "2")); });
            later.Start();

            var response = PackHost.Run<MonitorEmailActivity>("secret", request);

            // Joined so the doveadm save has finished before asserting and before a later test
            // refills INBOX.
            later.Join();
            Assert.Equal("Arrived", response.Rows.Single()["Subject"]);
        }

        [Fact]
        public void SendEmailSendsThroughTheSmtpHost()
        {
            string subject = "Pack " + System.Guid.NewGuid().ToString("N");
            var request = new ActivityRequest();
            request.Inputs.Add("From", "packtest@localhost");
            // The recipients are separated by "; " and each becomes its own To mailbox, with the
            // surrounding spaces dropped.
            request.Inputs.Add("To", "bob@example.com; carol@example.com");
            request.Inputs.Add("Subject", subject);
            request.Inputs.Add("Message Body", "Hello");

            var response = PackHost.Run<SendEmailActivity>("secret", request);

            Assert.Equal(1, response.Common["Message Count"]);
            // The test SMTP server stores each mail as an .eml file in this folder, and files from
            // earlier runs may remain, so the random subject picks out this message.
            var sent = System.IO.Directory.GetFiles("/tmp/cp-smtp/mail", "*.eml")
                .Select(f => MimeKit.MimeMessage.Load(f)).Single(m => m.Subject == subject);
            Assert.Equal(new[] { "bob@example.com", "carol@example.com" }, sent.To.Mailboxes.Select(m => m.Address));
            Assert.Equal("Hello", sent.TextBody.Trim());
        }

        [Fact]
        public void SendEmailRefusesAnAddressWithoutItsDomain()
        {
            var request = new ActivityRequest();
            request.Inputs.Add("From", "packtest@localhost");
            // The first address is valid; the error names only the second, incomplete one and the
            // input it came from.
            request.Inputs.Add("To", "bob@example.com;bob@");
            request.Inputs.Add("Subject", "never sent");
            request.Inputs.Add("Message Body", "Hello");

            var error = Assert.Throws<CommandFailureException>(() => PackHost.Run<SendEmailActivity>("secret", request));

            Assert.Equal("Send Email (SMTP) failure. 'bob@' in property 'To' is not a valid email address.", error.Message);
        }

        [Fact]
        public void AWrongPasswordIsReportedAsTheCommandsFailure()
        {
            var request = new ActivityRequest();
            request.Inputs.Add("Mailbox Name", "INBOX");

            // Only the password differs from every other run, so the failure comes from IMAP
            // authentication and surfaces as a CommandFailureException that names the activity and
            // protocol.
            var error = Assert.Throws<CommandFailureException>(() => PackHost.Run<GetMailboxInfoActivity>("wrong", request));

            Assert.Equal("Get Mailbox Info (IMAP) failure. Connect failure.  Authentication failed..", error.Message);
        }
    }
}
