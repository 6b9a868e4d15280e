using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Reflection;
using MailLicence = ComponentPro.Licensing.Mail.UltimateLicenseManager;
using BounceLicence = ComponentPro.Licensing.BounceInspector.UltimateLicenseManager;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ComponentPro.BounceInspector.Tests
{
    /// <summary>
    /// The tests' own licence state (set by reflection, behind the check), their hand-made messages in Data/, and the
    /// dovecot test host (tests/hosts/dovecot) with a user of their own, whose INBOX they fill through doveadm.
    /// </summary>
    static class BounceHost
    {
        public const string Host = "127.0.0.1";
        public const string Pop3Port = "15110";
        public const string ImapPort = "15143";
        public const string User = "bouncetest";
        public const string Password = "secret";

        public static void Licensed()
        {
            typeof(BounceLicence).GetField("licenseState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
            // The mailbox jobs run through the Mail unit, behind its own check.
            typeof(MailLicence).GetField("licenseState", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 1);
        }

        public static string Data(string name)
        {
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(BounceHost).Assembly.CodeBase).LocalPath), "Data", name);
        }

        /// <summary>Runs the example with the given arguments and returns its exit code and its output.</summary>
        public static string Run(out int code, params string[] args)
        {
            TextWriter saved = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                code = BounceInspectorExample.Program.Main(args);
            }
            finally
            {
                Console.SetOut(saved);
            }
            return output.ToString();
        }
    
        /// <summary>Empties the user's INBOX and stores the given Data/ messages in it.</summary>
        public static void Fill(params string[] names)
        {
            Doveadm("expunge -u " + User + " mailbox INBOX all", null);
            foreach (string name in names)
                Doveadm("save -u " + User, File.ReadAllText(Data(name)));
        }

        static void Doveadm(string arguments, string input)
        {
            ProcessStartInfo info = new ProcessStartInfo("doveadm", "-c /tmp/cp-dovecot/dovecot.conf " + arguments);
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
