using System;
using System.IO;
using System.Linq;
using System.Text;
using ComponentPro.Net;
using ComponentPro.Net.Mail;
using Xunit;

namespace ComponentPro.Mail.Tests
{
    /// <summary>The IMAP client against the dovecot host: folders, select, list, search, download, flags, copy and
    /// move, upload, delete and expunge, TLS, a wrong password.</summary>
    public class ImapTests
    {
        public ImapTests()
        {
            MailHost.Licensed();
        }

        static Imap Connect(int port = MailHost.ImapPort, SecurityMode security = SecurityMode.None)
        {
            Imap client = new Imap();
            client.CertificateReceived += (sender, e) => e.Accept = true;
            client.Connect(MailHost.Host, port, security);
            client.Authenticate(MailHost.User, MailHost.Password);
            return client;
        }

        static void DeleteIfThere(Imap client, params string[] folders)
        {
            foreach (string folder in folders)
            {
                if (client.ListFolders().Cast<Folder>().Any(f => f.Name == folder))
                    client.DeleteFolder(folder);
            }
        }

        [Fact]
        public void FoldersAreCreatedListedRenamedAndDeleted()
        {
            using (Imap client = Connect())
            {
                DeleteIfThere(client, "Archive", "Archiv 2026");
                client.CreateFolder("Archive");
                Assert.Contains(client.ListFolders().Cast<Folder>(), f => f.Name == "Archive");
                client.RenameFolder("Archive", "Archiv 2026");
                string[] names = client.ListFolders().Cast<Folder>().Select(f => f.Name).ToArray();
                Assert.Contains("Archiv 2026", names);
                Assert.DoesNotContain("Archive", names);
                client.DeleteFolder("Archiv 2026");
                Assert.DoesNotContain(client.ListFolders().Cast<Folder>(), f => f.Name == "Archiv 2026");
                client.Disconnect();
            }
        }

        [Fact]
        public void MessagesAreListedSearchedDownloadedFlaggedCopiedAndDeleted()
        {
            MailHost.Fill(MailHost.Message("first", "one\r\n"), MailHost.Message("=?utf-8?Q?Gr=C3=BC=C3=9Fe?= second", "two\r\n"));
            using (Imap client = Connect())
            {
                DeleteIfThere(client, "Kept");
                client.CreateFolder("Kept");
                client.Select("INBOX");
                Assert.Equal(2, client.WorkingFolder.TotalMessages);

                ImapMessageCollection list = client.ListMessages(ImapEnvelopeParts.Envelope);
                Assert.Equal(2, list.Count);
                Assert.Equal("first", list[0].Subject);
                Assert.Equal("alice@example.com", list[0].From[0].Address);
                Assert.False(string.IsNullOrEmpty(list[1].UniqueId));

                ImapMessageCollection found = client.ListMessages(ImapEnvelopeParts.UniqueId, ImapCriterion.SubjectHas("second"));
                Assert.Single(found);
                Assert.Equal(list[1].UniqueId, found[0].UniqueId);
                Assert.Equal(2, client.ListMessages(ImapEnvelopeParts.UniqueId, (ImapCriterion)null).Count);

                MemoryStream raw = new MemoryStream();
                client.DownloadMessage(1, raw);
                Assert.Contains("Subject: first", Encoding.UTF8.GetString(raw.ToArray()));
                MailMessage message = client.DownloadMailMessage(list[1].UniqueId);
                Assert.Equal("Grüße second", message.Subject);
                Assert.Equal("two\r\n", message.BodyText);

                client.Flag(1, ImapFlagModifier.Add, ImapMessageFlags.Flagged | ImapMessageFlags.Seen);
                Assert.Equal(ImapMessageFlags.Flagged | ImapMessageFlags.Seen, client.ListMessages(ImapEnvelopeParts.Flags)[0].Flags & (ImapMessageFlags.Flagged | ImapMessageFlags.Seen));
                client.Flag(1, ImapFlagModifier.Remove, ImapMessageFlags.Flagged);
                Assert.Equal(ImapMessageFlags.Seen, client.ListMessages(ImapEnvelopeParts.Flags)[0].Flags & (ImapMessageFlags.Flagged | ImapMessageFlags.Seen));

                client.CopyMessage(1, "Kept");
                // A move copies and marks the source deleted; the expunge (Purge) removes it.
                client.MoveMessage(list[1].UniqueId, "Kept");
                Assert.Equal(ImapMessageFlags.Deleted, client.ListMessages(ImapEnvelopeParts.Flags)[1].Flags & ImapMessageFlags.Deleted);

                client.DeleteMessage(1);
                client.Purge();
                Assert.Equal(0, client.WorkingFolder.TotalMessages);
                client.Select("INBOX");
                Assert.Equal(0, client.WorkingFolder.TotalMessages);

                client.Select("Kept");
                Assert.Equal(new[] { "first", "Grüße second" }, client.ListMessages(ImapEnvelopeParts.Envelope).Cast<ImapMessage>().Select(m => m.Subject));
                client.Select("INBOX");
                client.DeleteFolder("Kept");
                client.Disconnect();
            }
        }

        [Fact]
        public void UploadedMessageIsStored()
        {
            MailHost.Fill();
            MailMessage message = new MailMessage();
            message.From = "Bob <bob@example.com>";
            message.To = "tester@localhost";
            message.Subject = "uploaded";
            message.BodyText = "stored by APPEND";
            message.Attachments.Add(new Attachment(new MemoryStream(new byte[] { 1, 2, 3 }), "a.bin"));
            using (Imap client = Connect(MailHost.ImapsPort, SecurityMode.Implicit))
            {
                client.UploadMessage("INBOX", message, ImapMessageFlags.Seen);
                client.Select("INBOX");
                ImapMessageCollection list = client.ListMessages(ImapEnvelopeParts.Envelope | ImapEnvelopeParts.Flags);
                Assert.Equal("uploaded", list[0].Subject);
                Assert.Equal(ImapMessageFlags.Seen, list[0].Flags & ImapMessageFlags.Seen);
                MailMessage stored = client.DownloadMailMessage(1);
                Assert.Equal("a.bin", stored.Attachments[0].FileName);
                client.Disconnect();
            }
        }

        [Fact]
        public void AsyncFolderCheckAndMove()
        {
            MailHost.Fill(MailHost.Message("moved", "body\r\n"));
            using (Imap client = Connect())
            {
                DeleteIfThere(client, "Moved");
                client.CreateFolder("Moved");
                Assert.True(client.FolderExistsAsync("Moved").Result);
                Assert.False(client.FolderExistsAsync("Nowhere").Result);
                client.Select("INBOX");
                client.MoveMessageAsync(new ImapMessageSet(1), "Moved").Wait();
                Assert.Equal(ImapMessageFlags.Deleted, client.ListMessages(ImapEnvelopeParts.Flags)[0].Flags & ImapMessageFlags.Deleted);
                client.Select("Moved");
                Assert.Equal(1, client.WorkingFolder.TotalMessages);
                client.Select("INBOX");
                client.DeleteFolder("Moved");
                client.Disconnect();
            }
        }

        [Fact]
        public void ExplicitTlsAndWrongPassword()
        {
            using (Imap client = new Imap())
            {
                client.CertificateReceived += (sender, e) => e.Accept = true;
                client.Connect(MailHost.Host, MailHost.ImapPort, SecurityMode.Explicit);
                ImapException error = Assert.Throws<ImapException>(() => client.Authenticate(MailHost.User, "wrong"));
                Assert.Contains("AUTHENTICATIONFAILED", error.Message.ToUpperInvariant() + " " + (error.Response == null ? "" : error.Response.RawResponse.ToUpperInvariant()));
            }
        }
    }
}
