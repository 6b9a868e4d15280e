using System;
using System.Collections.Generic;
using ComponentPro.Licensing.EmailValidator;
using ComponentPro.Net;
using ComponentPro.Net.Mail;

namespace EmailValidatorExample
{
    /// <summary>
    /// Runs the validator's jobs from the command line:
    ///   [options] validate ADDRESS [LEVEL]     validates one address up to LEVEL (Syntax, Lists, MailExchangeRecords,
    ///                                          SmtpConnection, Mailbox; default Mailbox) and prints the result and why
    ///   [options] file PATH THREADS [LEVEL]    validates the addresses of a text file with THREADS threads, printing
    ///                                          progress and each address's result
    ///   [options] mx DOMAIN...                 looks up the mail exchangers of each domain (through the MX cache)
    /// Options: --dns SERVER[:PORT] (repeatable; default the system's servers), --smtp-port N, --black PATTERN,
    /// --white PATTERN (repeatable wildcard patterns), --proxy Socks4|Socks4A|Socks5|HttpConnect HOST PORT, --log.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                return Run(new List<string>(args));
            }
            catch (UltimateLicenseException ex)
            {
                Console.Error.WriteLine("Licence: " + ex.Message);
                return 3;
            }
        }

        static int Usage()
        {
            Console.Error.WriteLine("usage: EmailValidatorExample [--dns SERVER[:PORT]]... [--smtp-port N] [--black PATTERN]... [--white PATTERN]...");
            Console.Error.WriteLine("         [--proxy TYPE HOST PORT] [--log] (validate ADDRESS [LEVEL] | file PATH THREADS [LEVEL] | mx DOMAIN...)");
            return 2;
        }

        static int Run(List<string> args)
        {
            EmailValidator validator = new EmailValidator();
            bool log = false;
            bool dnsSet = false;
            while (args.Count > 0 && args[0].StartsWith("--"))
            {
                string option = args[0];
                args.RemoveAt(0);
                switch (option)
                {
                    case "--dns":
                        // The first server given replaces the system's servers.
                        if (!dnsSet)
                            validator.DnsServers.Clear();
                        dnsSet = true;
                        validator.DnsServers.Add(args[0]);
                        break;
                    case "--smtp-port": validator.SmtpPort = int.Parse(args[0]); break;
                    case "--black": validator.BlackList.Add(args[0]); break;
                    case "--white": validator.WhiteList.Add(args[0]); break;
                    case "--proxy":
                        validator.ProxyType = (ProxyType)Enum.Parse(typeof(ProxyType), args[0], true);
                        validator.ProxyHost = args[1];
                        validator.ProxyPort = int.Parse(args[2]);
                        args.RemoveRange(0, 2);
                        break;
                    case "--log": log = true; continue;
                    default: return Usage();
                }
                args.RemoveAt(0);
            }
            if (args.Count < 2)
                return Usage();

            if (log)
                validator.MessageLogging += (sender, e) => Console.Write("  log: " + e.Message + Environment.NewLine);

            switch (args[0])
            {
                case "validate":
                    {
                        validator.ValidationLevel = args.Count > 2 ? ParseLevel(args[2]) : ValidationLevel.Mailbox;
                        validator.EmailValidated += (sender, e) => PrintResult(e);
                        ValidationLevel result = validator.Validate(args[1]);
                        return result == ValidationLevel.Success ? 0 : 1;
                    }
                case "file":
                    {
                        if (args.Count < 3)
                            return Usage();
                        validator.ValidationLevel = args.Count > 3 ? ParseLevel(args[3]) : ValidationLevel.Mailbox;
                        validator.Progress += (sender, e) =>
                        {
                            if (e.EmailAddress != null)
                                Console.WriteLine("progress {0}%: {1} {2} {3}", e.ProgressPercentage, e.EmailAddress, e.Level, e.Passed ? "passed" : "failed");
                        };
                        validator.EmailValidated += (sender, e) => PrintResult(e);
                        int passed = -1;
                        validator.ThreadsCompleted += (sender, e) =>
                        {
                            passed = e.EmailsPassed;
                            Console.WriteLine("done: {0} validated, {1} passed", e.EmailsProcessed, e.EmailsPassed);
                        };
                        validator.MultiThreadsValidateTextFile(args[1], int.Parse(args[2]), false);
                        return passed >= 0 ? 0 : 1;
                    }
                case "mx":
                    foreach (string domain in args.GetRange(1, args.Count - 1))
                    {
                        foreach (MailExchangeRecord record in validator.GetMailExchangeRecords(domain))
                            Console.WriteLine("{0} MX {1} {2}", domain, record.Preference, record.ExchangeName);
                    }
                    return 0;
            }
            return Usage();
        }

        static ValidationLevel ParseLevel(string text)
        {
            return (ValidationLevel)Enum.Parse(typeof(ValidationLevel), text, true);
        }

        static void PrintResult(EmailValidatedEventArgs e)
        {
            // ValidatedLevel is Success, or the level at which the address failed; Error tells why when a step threw.
            if (e.ValidatedLevel == ValidationLevel.Success)
                Console.WriteLine("{0}: valid", e.EmailAddress);
            else
                Console.WriteLine("{0}: failed at {1}{2}", e.EmailAddress, e.ValidatedLevel, e.Error == null ? "" : " (" + e.Error.Message + ")");
        }
    }
}
