using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace ComponentPro.Mail.Tests
{
    /// <summary>Programs 059 (Pop3Downloader) and 076 (ImapDownloader), driven through their forms.</summary>
    public class ProgramTests
    {
        public ProgramTests()
        {
            MailHost.Licensed();
        }

        static string[] RunPop3Downloader(int port, int security, bool cancel, int socksPort = 0)
        {
            string folder = Path.Combine(Path.GetTempPath(), "cp-mails-" + Guid.NewGuid().ToString("N"));
            string[] lines = null;
            FormDriver.RunSta(() =>
            {
                using (Pop3Downloader.Pop3Form form = new Pop3Downloader.Pop3Form())
                {
                    form.Show();
                    FormDriver.SetField(form, "_mailsDir", folder);
                    Directory.CreateDirectory(folder);
                    FormDriver.Field<TextBox>(form, "txtServer").Text = MailHost.Host;
                    FormDriver.Field<TextBox>(form, "txtPort").Text = port.ToString();
                    FormDriver.Field<ComboBox>(form, "cbxSecurity").SelectedIndex = security;
                    FormDriver.Field<TextBox>(form, "txtUserName").Text = MailHost.User;
                    FormDriver.Field<TextBox>(form, "txtPassword").Text = MailHost.Password;
                    ComponentPro.Net.Mail.Pop3 client = FormDriver.Field<ComponentPro.Net.Mail.Pop3>(form, "pop3");
                    // The test server's certificate is self-signed: accepted as its user would accept it.
                    client.CertificateReceived += (sender, e) => e.Accept = true;
                    if (socksPort != 0)
                    {
                        // What the Proxy button sets from its dialog.
                        client.Proxy.ProxyType = ComponentPro.Net.ProxyType.Socks5;
                        client.Proxy.Server = MailHost.Host;
                        client.Proxy.Port = socksPort;
                    }
                    ListBox result = FormDriver.Field<ListBox>(form, "lsbResult");
                    FormDriver.Click(form, "btnDownload_Click");
                    if (cancel)
                        FormDriver.Click(form, "btnDownload_Click");
                    bool done = FormDriver.PumpUntil(() => result.Items.Contains("Disconnected."), 30000);
                    lines = new string[result.Items.Count];
                    result.Items.CopyTo(lines, 0);
                    Assert.True(done, string.Join(" | ", lines));
                }
            }, 60000);
            // The form joins its folder and file names with a backslash: with MONO_IOMAP=all they are separate,
            // without it the backslash stays in the file name.
            string[] files = Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(folder) + "\\*.eml");
            if (files.Length == 0)
                files = Directory.GetFiles(folder, "*.eml");
            Assert.DoesNotContain(lines, line => line.StartsWith("An error"));
            return files;
        }

        [Fact]
        public void Pop3DownloaderSavesEveryMessage()
        {
            MailHost.Fill(MailHost.Message("one", "first\r\n"), MailHost.Message("two", "second\r\n"));
            string[] files = RunPop3Downloader(MailHost.Pop3Port, 0, false);
            Assert.Equal(2, files.Length);
            Assert.Contains(files, file => File.ReadAllText(file).EndsWith("second\r\n"));
            // Over TLS (implicit) it saves the same messages, and through the SOCKS5 proxy (tests/hosts/dante) with STLS.
            Assert.Equal(2, RunPop3Downloader(MailHost.Pop3sPort, 2, false).Length);
            Assert.Equal(2, RunPop3Downloader(MailHost.Pop3Port, 1, false, 11080).Length);
        }

        static string[] RunImapDownloader(int port, int security, int socksPort = 0)
        {
            string folder = Path.Combine(Path.GetTempPath(), "cp-imap-" + Guid.NewGuid().ToString("N"));
            string[] lines = null;
            FormDriver.RunSta(() =>
            {
                using (ImapDownloader.Imap form = new ImapDownloader.Imap())
                {
                    form.Show();
                    FormDriver.SetField(form, "_mailsDir", folder);
                    Directory.CreateDirectory(folder);
                    FormDriver.Field<TextBox>(form, "txtServer").Text = MailHost.Host;
                    FormDriver.Field<TextBox>(form, "txtPort").Text = port.ToString();
                    FormDriver.Field<ComboBox>(form, "cbxSecurity").SelectedIndex = security;
                    FormDriver.Field<TextBox>(form, "txtUserName").Text = MailHost.User;
                    FormDriver.Field<TextBox>(form, "txtPassword").Text = MailHost.Password;
                    FormDriver.Field<TextBox>(form, "txtFolder").Text = "INBOX";
                    ComponentPro.Net.Mail.Imap client = FormDriver.Field<ComponentPro.Net.Mail.Imap>(form, "imapClient");
                    // The test server's certificate is self-signed: accepted as its user would accept it.
                    client.CertificateReceived += (sender, e) => e.Accept = true;
                    if (socksPort != 0)
                    {
                        // What the Proxy button sets from its dialog.
                        client.Proxy.ProxyType = ComponentPro.Net.ProxyType.Socks5;
                        client.Proxy.Server = MailHost.Host;
                        client.Proxy.Port = socksPort;
                    }
                    ListBox result = FormDriver.Field<ListBox>(form, "lsbResult");
                    FormDriver.Click(form, "btnDownload_Click");
                    bool done = FormDriver.PumpUntil(() => result.Items.Contains("Disconnected."), 30000);
                    lines = new string[result.Items.Count];
                    result.Items.CopyTo(lines, 0);
                    Assert.True(done, string.Join(" | ", lines));
                }
            }, 60000);
            string[] files = Directory.GetFiles(Path.GetTempPath(), Path.GetFileName(folder) + "\\*.eml");
            if (files.Length == 0)
                files = Directory.GetFiles(folder, "*.eml");
            Assert.DoesNotContain(lines, line => line.StartsWith("An error"));
            return files;
        }

        [Fact]
        public void ImapDownloaderSavesTheFolder()
        {
            MailHost.Fill(MailHost.Message("one", "first\r\n"), MailHost.Message("two", "second\r\n"));
            string[] files = RunImapDownloader(MailHost.ImapPort, 0);
            Assert.Equal(2, files.Length);
            Assert.Contains(files, file => File.ReadAllText(file).Contains("second\r\n"));
            // Over implicit TLS, and with STARTTLS through the SOCKS5 proxy (tests/hosts/dante).
            Assert.Equal(2, RunImapDownloader(MailHost.ImapsPort, 2).Length);
            Assert.Equal(2, RunImapDownloader(MailHost.ImapPort, 1, 11080).Length);
        }

        [Fact]
        public void Pop3DownloaderCancels()
        {
            MailHost.Fill(MailHost.Message("one", "first\r\n"));
            Assert.Empty(RunPop3Downloader(MailHost.Pop3Port, 1, true));
        }
    }
}
