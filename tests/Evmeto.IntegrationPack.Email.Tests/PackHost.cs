/*
 * Prepares the packtest mailbox for the activity tests and runs activities in process. The static
 * constructor runs once before any member is used: it stores a licence entry for the pack's
 * product key and accepts any server certificate, so the local TLS connections go through. Fill,
 * Folder and Deliver change the mailbox through doveadm. Run builds a fully configured activity
 * aimed at the local IMAP and SMTP ports and executes it into a fresh response. Ids uses Run
 * itself, so it sees the mailbox exactly as the activities do.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using Evmeto.IntegrationPack.Email.Activities;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Tests
{
    /// <summary>
    /// The host's part for the tests: the dovecot host's user packtest (its own, as the Mail tests empty tester's
    /// mailbox), filled with doveadm, and activities run as the Orchestrator runtime would. The tests begin behind
    /// the pack's licence check: they set LicenseValidator's state themselves, by reflection.
    /// </summary>
    static class PackHost
    {
        public const string User = "packtest";
        /// <summary>
        /// Every doveadm call gets this config, so it acts on the test server's dovecot instance.
        /// </summary>
        const string Config = "/tmp/cp-dovecot/dovecot.conf";

        static PackHost()
        {
            // ProductKey is a const, so its value is read with GetRawConstantValue rather than
            // GetValue.
            var key = (string)typeof(ActivityBase).GetField("ProductKey", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
            var licenses = (IDictionary)typeof(Evmeto.Management.LicenseValidator)
                .GetField("licenses", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            // Stores DateTime.MaxValue under the product key while holding a lock on the
            // dictionary itself.
            lock (licenses) licenses[key] = DateTime.MaxValue;
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
        }

        public static string Message(string subject, string body)
        {
            // CRLF line endings and a blank line before the body follow the RFC 5322 layout. A new
            // Message-ID on each call keeps messages distinct even when their subjects match.
            return "From: Alice <alice@example.com>\r\nTo: packtest@localhost\r\nSubject: " + subject +
                "\r\nDate: Mon, 14 Dec 2026 10:00:00 +0100\r\nMessage-ID: <" + Guid.NewGuid().ToString("N") + "@example.com>\r\n\r\n" + body;
        }

        /// <summary>Empties packtest's INBOX and stores the given messages in it.</summary>
        public static void Fill(params string[] messages)
        {
            // Expunges everything first, so the INBOX afterwards holds exactly the given messages.
            Doveadm("expunge -u " + User + " mailbox INBOX all", null);
            foreach (string message in messages)
                Doveadm("save -u " + User, message);
        }

        /// <summary>Makes the folder if packtest has none of that name, and empties it.</summary>
        public static void Folder(string name)
        {
            // Creating an existing folder makes doveadm exit nonzero, which Doveadm throws as
            // InvalidOperationException, so the exception is ignored and the expunge still runs.
            try { Doveadm("mailbox create -u " + User + " " + name, null); } catch (InvalidOperationException) { }
            Doveadm("expunge -u " + User + " mailbox " + name + " all", null);
        }

        public static void Deliver(string message) => Doveadm("save -u " + User, message);

        public static string Attached(string subject, string fileName, string content)
        {
            // The boundary is "b". The first part's "See attached" is the message body, and the
            // second part carries both name and filename so the saved attachment keeps fileName.
            return "From: alice@example.com\r\nTo: packtest@localhost\r\nSubject: " + subject + "\r\nMIME-Version: 1.0\r\n" +
                "Content-Type: multipart/mixed; boundary=b\r\n\r\n--b\r\nContent-Type: text/plain\r\n\r\nSee attached\r\n" +
                "--b\r\nContent-Type: text/plain; name=" + fileName + "\r\nContent-Disposition: attachment; filename=" + fileName +
                "\r\n\r\n" + content + "\r\n--b--\r\n";
        }

        /// <summary>The unique ids of packtest's INBOX, through Get Email List.</summary>
        public static string[] Ids()
        {
            var request = new ActivityRequest();
            request.Inputs.Add("Mailbox Name", "INBOX");
            return Run<GetEmailListActivity>("secret", request).Rows.Select(r => (string)r["Unique ID"]).ToArray();
        }

        public static ActivityResponse Run<T>(string password, ActivityRequest request) where T : ActivityBase, new()
        {
            // The new() constraint lets Run construct the activity, and each call gets a fresh
            // configuration, so no settings carry over between runs.
            var activity = new T { Config = new EmailConfiguration() };
            activity.Config.EmailAddress = "packtest@localhost";
            activity.Config.IncomingEmailServer = "127.0.0.1";
            activity.Config.IncomingEmailServerPort = 15143;
            activity.Config.IncomingUserName = User;
            activity.Config.IncomingUserPassword = password;
            // Retry counts of 0 make a refused connection or wrong password fail at once.
            activity.Config.IncomingMaxRetryCount = 0;
            activity.Config.OutgoingEmailServer = "127.0.0.1";
            activity.Config.OutgoingEmailServerPort = 15025;
            // SMTP logs in as tester while IMAP uses packtest and the given password, so passing a
            // wrong password affects only IMAP.
            activity.Config.DifferentOutgoingCredentials = true;
            activity.Config.OutgoingUserName = "tester";
            activity.Config.OutgoingUserPassword = "secret";
            activity.Config.OutgoingMaxRetryCount = 0;
            var response = new ActivityResponse(request);
            // Execute fills the response in place; failures reach the caller as exceptions such as
            // CommandFailureException.
            activity.Execute(request, response);
            return response;
        }

        static void Doveadm(string arguments, string input)
        {
            // Arguments are concatenated unquoted, so user and mailbox names must contain no
            // spaces.
            var info = new ProcessStartInfo("doveadm", "-c " + Config + " " + arguments)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardError = true
            };
            using (var process = Process.Start(info))
            {
                if (input != null)
                {
                    // The bytes are written to the base stream, bypassing the StreamWriter, so its
                    // encoding cannot alter them.
                    byte[] bytes = Encoding.UTF8.GetBytes(input);
                    process.StandardInput.BaseStream.Write(bytes, 0, bytes.Length);
                }
                // Standard input is closed even when there is no input, so doveadm save sees end
                // of input instead of waiting.
                process.StandardInput.Close();
                // Stderr is read before WaitForExit so a full pipe cannot block the exit. It is
                // the text carried by the thrown exception.
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException("doveadm " + arguments + ": " + error);
            }
        }
    }
}
