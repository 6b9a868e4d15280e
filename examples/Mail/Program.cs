using System;
using System.IO;
using ComponentPro.Licensing.Mail;
using ComponentPro.Net;
using ComponentPro.Net.Mail;

namespace MailExample
{
    /// <summary>
    /// Runs the Mail unit's jobs from the command line:
    ///   pop3 HOST PORT none|explicit|implicit USER PASSWORD (stat | list | headers N | download N FILE | delete N | all DIR)
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                if (args.Length >= 6 && args[0] == "pop3")
                    return Pop3Job(args);
                Console.Error.WriteLine("usage: MailExample pop3 HOST PORT none|explicit|implicit USER PASSWORD (stat | list | headers N | download N FILE | delete N | all DIR)");
                return 2;
            }
            catch (UltimateLicenseException ex)
            {
                Console.Error.WriteLine("Licence: " + ex.Message);
                return 3;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
                return 1;
            }
        }

        static SecurityMode ParseSecurity(string text)
        {
            switch (text)
            {
                case "explicit": return SecurityMode.Explicit;
                case "implicit": return SecurityMode.Implicit;
                default: return SecurityMode.None;
            }
        }

        static int Pop3Job(string[] args)
        {
            using (Pop3 client = new Pop3())
            {
                client.Connect(args[1], int.Parse(args[2]), ParseSecurity(args[3]));
                client.Authenticate(args[4], args[5]);
                string job = args.Length > 6 ? args[6] : "stat";
                switch (job)
                {
                    case "stat":
                        Pop3MailboxStat stat = client.GetMailboxStat();
                        Console.WriteLine("{0} messages, {1} bytes", stat.MessageCount, stat.Size);
                        break;
                    case "list":
                        foreach (Pop3Message message in client.ListMessages(Pop3EnvelopeParts.MessageInboxIndex | Pop3EnvelopeParts.UniqueId | Pop3EnvelopeParts.Size))
                            Console.WriteLine("{0} {1} {2}", message.MessageInboxIndex, message.UniqueId, message.Size);
                        break;
                    case "headers":
                        Pop3Message envelope = client.DownloadPop3Message(int.Parse(args[7]), Pop3EnvelopeParts.SimpleParts | Pop3EnvelopeParts.FullHeaders);
                        Console.WriteLine("From: {0}", envelope.From);
                        Console.WriteLine("To: {0}", envelope.To);
                        Console.WriteLine("Subject: {0}", envelope.Subject);
                        Console.WriteLine("Date: {0:u}", envelope.Date == null ? (DateTime?)null : envelope.Date.UniversalTime);
                        Console.WriteLine("Message-ID: {0}", envelope.MessageIdentifier);
                        break;
                    case "download":
                        Console.WriteLine("{0} bytes", client.DownloadMessage(int.Parse(args[7]), args[8]));
                        break;
                    case "delete":
                        client.Delete(int.Parse(args[7]));
                        Console.WriteLine("deleted {0}", args[7]);
                        break;
                    case "all":
                        Directory.CreateDirectory(args[7]);
                        foreach (Pop3Message message in client.ListMessages(Pop3EnvelopeParts.MessageInboxIndex | Pop3EnvelopeParts.UniqueId))
                        {
                            string file = Path.Combine(args[7], message.UniqueId + ".eml");
                            client.DownloadMessage(message.MessageInboxIndex, file);
                            Console.WriteLine(file);
                        }
                        break;
                    default:
                        Console.Error.WriteLine("unknown job " + job);
                        return 2;
                }
                client.Disconnect();
            }
            return 0;
        }
    }
}
