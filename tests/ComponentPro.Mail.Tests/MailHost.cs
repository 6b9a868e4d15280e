using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using ComponentPro.Licensing.Mail;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.Mail.Tests
{
    /// <summary>
    /// The dovecot test host (tests/hosts/dovecot): its ports, its user, and its mailbox filled and emptied through
    /// doveadm. The tests begin behind the mail licence check: they set its state themselves.
    /// </summary>
    static class MailHost
    {
        public const string Host = "127.0.0.1";
        public const int Pop3Port = 15110;
        public const int Pop3sPort = 15995;
        public const int ImapPort = 15143;
        public const int ImapsPort = 15993;
        public const string User = "tester";
        public const string Password = "secret";
        const string Config = "/tmp/cp-dovecot/dovecot.conf";

        public static void Licensed()
        {
            SetLicenceState(1);
        }

        public static void SetLicenceState(int state)
        {
            typeof(UltimateLicenseManager).GetField("licenseState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, state);
        }

        public static string Message(string subject, string body)
        {
            return "From: Alice <alice@example.com>\r\nTo: tester@localhost\r\nSubject: " + subject +
                "\r\nDate: Mon, 14 Dec 2026 10:00:00 +0100\r\nMessage-ID: <" + Guid.NewGuid().ToString("N") + "@example.com>\r\n\r\n" + body;
        }

        /// <summary>Empties the user's INBOX and stores the given messages in it.</summary>
        public static void Fill(params string[] messages)
        {
            Doveadm("expunge -u " + User + " mailbox INBOX all", null);
            foreach (string message in messages)
                Doveadm("save -u " + User, message);
        }

        static void Doveadm(string arguments, string input)
        {
            ProcessStartInfo info = new ProcessStartInfo("doveadm", "-c " + Config + " " + arguments);
            info.UseShellExecute = false;
            info.RedirectStandardInput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                if (input != null)
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(input);
                    process.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                }
                process.StandardInput.Close();
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("doveadm " + arguments + ": " + error);
            }
        }
    }
}
