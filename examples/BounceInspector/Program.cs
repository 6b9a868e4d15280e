/*
 * Dispatches on the first argument to classify one message, scan a folder or a mailbox, or run the
 * asynchronous variants, all through BounceInspector. Single results go to Print. Multi-message
 * jobs go through Scan, which wires console event handlers before running the job and then hands
 * the collection to Summary. Licence failures exit with 3, other exceptions with 1, usage errors
 * with 2, and completed jobs with 0.
 */
using System;
using System.IO;
using ComponentPro.Licensing.BounceInspector;
using ComponentPro.Net;
using ComponentPro.Net.Mail;

namespace BounceInspectorExample
{
    /// <summary>
    /// Runs the BounceInspector unit's jobs from the command line:
    ///   classify FILE | classify-stream FILE | scan DIR | async DIR|FILE
    ///   pop3 HOST PORT USER PASSWORD [delete] | imap HOST PORT USER PASSWORD FOLDER [delete]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            try
            {
                // Each job is matched on its name and an exact or minimum argument count. Anything
                // that matches no job falls through to the usage text.
                if (args.Length == 2 && args[0] == "classify")
                    return Print(new BounceInspector().Process(args[1]));
                if (args.Length == 2 && args[0] == "classify-stream")
                    using (FileStream stream = File.OpenRead(args[1]))
                    {
                        // The message is loaded from the open stream rather than from a path, so
                        // Row's fallback to UniqueId, or to an empty name, is what names it.
                        MailMessage message = new MailMessage();
                        message.Load(stream);
                        return Print(new BounceInspector().Process(message));
                    }
                if (args.Length == 2 && args[0] == "scan")
                    return Scan(inspector => inspector.ProcessMessages(args[1]));
                if (args.Length == 2 && args[0] == "async")
                    return AsyncScan(args[1]);
                if (args.Length >= 5 && args[0] == "pop3")
                    using (Pop3 client = new Pop3())
                    {
                        // Connection and login happen before Scan, so the lambda receives a client
                        // that is already authenticated.
                        client.Connect(args[1], int.Parse(args[2]), SecurityMode.None);
                        client.Authenticate(args[3], args[4]);
                        // AllowInboxDelete is set inside the lambda, right before ProcessMessages,
                        // and only when the sixth argument is literally "delete".
                        int code = Scan(inspector => { inspector.AllowInboxDelete = args.Length > 5 && args[5] == "delete"; return inspector.ProcessMessages(client); });
                        // Disconnect runs only on the normal path. When an exception is thrown,
                        // the using block still disposes the client.
                        client.Disconnect();
                        return code;
                    }
                if (args.Length >= 6 && args[0] == "imap")
                    using (Imap client = new Imap())
                    {
                        client.Connect(args[1], int.Parse(args[2]), SecurityMode.None);
                        client.Authenticate(args[3], args[4]);
                        int code = Scan(inspector => { inspector.AllowInboxDelete = args.Length > 6 && args[6] == "delete"; return inspector.ProcessMessages(client, args[5]); });
                        client.Disconnect();
                        return code;
                    }
                Console.Error.WriteLine("usage: BounceInspectorExample classify FILE | classify-stream FILE | scan DIR | async DIR|FILE");
                Console.Error.WriteLine("       BounceInspectorExample pop3 HOST PORT USER PASSWORD [delete] | imap HOST PORT USER PASSWORD FOLDER [delete]");
                return 2;
            }
            catch (UltimateLicenseException ex)
            {
                // This catch comes before the general one; in the reverse order the licence case
                // would be unreachable and would get exit code 1.
                Console.Error.WriteLine("Licence: " + ex.Message);
                return 3;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex.GetType().Name + ": " + ex.Message);
                return 1;
            }
        }

        static int Print(BounceResult result)
        {
            // A message that is not a bounce still returns 0, so the exit code reports whether the
            // job ran, not whether a bounce was found.
            if (!result.Identified)
            {
                Console.WriteLine("not a bounce: " + result.MailMessage.Subject);
                return 0;
            }
            Console.WriteLine("bounce: " + Row(result));
            return 0;
        }

        // The columns of program 134's list: file, subject, address, category, type, DSN action, diagnostic code.
        static string Row(BounceResult result)
        {
            // The file name comes from FilePath, then UniqueId, then an empty string. Only the
            // first of the result's addresses is printed.
            return string.Join(" | ", Path.GetFileName(result.FilePath ?? result.UniqueId ?? ""), result.MailMessage.Subject,
                result.Addresses[0], result.BounceCategory.Name, result.BounceType.Name, result.Dsn.Action.ToString(), result.Dsn.DiagnosticCode);
        }

        // As program 134's Scan button: a row for each identified bounce from the Progress event, then the summary.
        static int Scan(Func<BounceInspector, BounceResultCollection> run)
        {
            BounceInspector inspector = new BounceInspector();
            // The handlers are attached before run is called, so every message processed by the
            // job is reported.
            inspector.Progress += (sender, e) =>
            {
                // Rows are printed only for results that carry a message and were identified as
                // bounces.
                if (e.Result.MailMessage != null && e.Result.Identified)
                    Console.WriteLine(Row(e.Result) + (e.Result.InboxDeleted ? " (deleted)" : ""));
            };
            inspector.ProcessingAttachment += (sender, e) => Console.WriteLine("attachment: " + e.Attachment.ContentType.MediaType + (e.IsDsnReport ? " (report)" : ""));
            return Summary(run(inspector));
        }

        static int Summary(BounceResultCollection results)
        {
            // For example, 3 bounces out of 10 messages gives "3/10 bounced e-mails found.".
            string summary = string.Format("{0}/{1} bounced e-mails found.", results.BounceCount, results.Count);
            if (results.HasErrors)
                summary += " Completed with errors.";
            // A CancelledIndex of -1 means no cancellation; any other value adds the cancellation
            // prefix.
            Console.WriteLine(results.CancelledIndex != -1 ? "Operation has been cancelled by user. " + summary : summary);
            return 0;
        }

        static int AsyncScan(string folder)
        {
            BounceInspector inspector = new BounceInspector();
            // An existing file path selects the single-message ProcessAsync; any other path is
            // treated as a folder for ProcessMessagesAsync.
            if (File.Exists(folder))
            {
                inspector.Processing += (sender, e) => Console.WriteLine("processing: " + Path.GetFileName(e.Filename));
                BounceResult result = null;
                using (System.Threading.ManualResetEventSlim done = new System.Threading.ManualResetEventSlim())
                {
                    // The completion handler is attached before ProcessAsync starts, so the Set
                    // cannot be missed. Wait then blocks Main until the result has been stored.
                    inspector.ProcessCompleted += (sender, e) =>
                    {
                        result = e.Result;
                        done.Set();
                    };
                    inspector.ProcessAsync(folder);
                    done.Wait();
                }
                return Print(result);
            }
            inspector.Processing += (sender, e) => Console.WriteLine("processing: " + Path.GetFileName(e.Filename));
            inspector.Processed += (sender, e) => Console.WriteLine("processed: " + Path.GetFileName(e.Result.FilePath) + (e.Result.Identified ? " bounce" : ""));
            BounceResultCollection results = null;
            using (System.Threading.ManualResetEventSlim completed = new System.Threading.ManualResetEventSlim())
            {
                inspector.ProcessMessagesCompleted += (sender, e) =>
                {
                    Console.WriteLine("completed" + (e.Error != null ? ": " + e.Error.Message : ""));
                    results = e.Result;
                    completed.Set();
                };
                inspector.ProcessMessagesAsync(folder);
                completed.Wait();
            }
            // A null result collection after completion gives exit code 1 instead of a summary.
            return results == null ? 1 : Summary(results);
        }
    }
}
