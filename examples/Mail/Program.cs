using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using ComponentPro.Licensing.Mail;
using ComponentPro.Net;
using ComponentPro.Net.Mail;

namespace MailExample
{
    /// <summary>
    /// Runs the Mail unit's jobs from the command line:
    ///   pop3 HOST PORT none|explicit|implicit USER PASSWORD (stat | list | headers N | download N FILE | delete N | all DIR)
    ///   smtp HOST PORT none|explicit|implicit USER PASSWORD auto|plain|login|cram-md5 (text FROM TO SUBJECT BODY | eml FILE)
    ///   eml-build FILE FROM TO SUBJECT TEXT HTML [ATTACHMENT]
    ///   eml-read FILE
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            try
            {
                if (args.Length >= 6 && args[0] == "pop3")
                    return Pop3Job(args);
                if (args.Length >= 7 && args[0] == "imap")
                    return ImapJob(args);
                if (args.Length >= 9 && args[0] == "smtp")
                    return SmtpJob(args);
                if (args.Length >= 7 && args[0] == "eml-build")
                    return BuildJob(args);
                if (args.Length == 2 && args[0] == "eml-read")
                    return ReadJob(args[1]);
                if (args.Length >= 7 && args[0] == "mail-build")
                    return MailBuildJob(args);
                if (args.Length == 6 && (args[0] == "smime-sign" || args[0] == "smime-encrypt"))
                    return SmimeJob(args);
                if (args.Length == 2 && args[0] == "mail-read")
                    return MailReadJob(new MailMessage(args[1]));
                Console.Error.WriteLine("usage: MailExample pop3 HOST PORT none|explicit|implicit USER PASSWORD (stat | list | headers N | download N FILE | delete N | all DIR | message N)");
                Console.Error.WriteLine("       MailExample smtp HOST PORT none|explicit|implicit USER PASSWORD auto|plain|login|cram-md5 (text FROM TO SUBJECT BODY | eml FILE | mail FILE)");
                Console.Error.WriteLine("       MailExample eml-build FILE FROM TO SUBJECT TEXT HTML [ATTACHMENT] | eml-read FILE");
                Console.Error.WriteLine("       MailExample imap HOST PORT none|explicit|implicit USER PASSWORD (folders | create F | rename F NEW | delete F | list F | search F TEXT | download F N FILE | flag F N +|-FLAG | copy F N DEST | move F N DEST | upload F FILE | expunge F N)");
                Console.Error.WriteLine("       MailExample smime-sign IN.eml OUT.eml PFX PASSWORD detached|enveloped | smime-encrypt IN.eml OUT.eml CERT aes128|aes256|3des -");
                Console.Error.WriteLine("       MailExample mail-build FILE FROM TO SUBJECT TEXT HTML [ATTACHMENT...] | mail-read FILE");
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

        static int SmtpJob(string[] args)
        {
            SmtpAuthenticationMethod method;
            switch (args[6])
            {
                case "plain": method = SmtpAuthenticationMethod.SaslPlain; break;
                case "login": method = SmtpAuthenticationMethod.SaslLogin; break;
                case "cram-md5": method = SmtpAuthenticationMethod.SaslCramMd5; break;
                default: method = SmtpAuthenticationMethod.Auto; break;
            }
            using (Smtp client = new Smtp())
            {
                // The example accepts the server's certificate as it is (test servers use self-signed ones).
                client.CertificateReceived += (sender, e) => e.Accept = true;
                client.Connect(args[1], int.Parse(args[2]), ParseSecurity(args[3]));
                client.Authenticate(args[4], args[5], method);
                if (args[7] == "eml")
                    client.Send(args[8]);
                else if (args[7] == "mail")
                    client.Send(new MailMessage(args[8]));
                else
                    client.Send(args[8], args[9], args[10], args[11]);
                client.Disconnect();
            }
            Console.WriteLine("sent");
            return 0;
        }

        /// <summary>Builds a multipart/mixed message: the text and HTML bodies as alternatives, and an attachment.</summary>
        static int BuildJob(string[] args)
        {
            MimeMessage message = new MimeMessage();
            message.Headers.Add(new Header("From", new MailAddressCollection(args[2])));
            message.Headers.Add(new Header("To", new MailAddressCollection(args[3])));
            message.Subject = args[4];
            message.Date = new MailDateTime(DateTime.Now);
            message.MessageId = new ComponentPro.Net.Mail.Headers.MessageIdentifier();
            message.ContentType = new ContentType("multipart/mixed");
            MimeEntity alternative = new MimeEntity();
            alternative.ContentType = new ContentType("multipart/alternative");
            MimeEntity text = new MimeEntity();
            text.SetBodyText(args[5]);
            MimeEntity html = new MimeEntity();
            html.SetContent(System.Text.Encoding.UTF8.GetBytes(args[6]), "text/html", "utf-8");
            alternative.Parts.Add(text);
            alternative.Parts.Add(html);
            message.Parts.Add(alternative);
            if (args.Length > 7)
            {
                MimeEntity attachment = new MimeEntity();
                attachment.SetContent(File.ReadAllBytes(args[7]), "application/octet-stream", null);
                attachment.Headers.Add(new Header("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(args[7]) + "\""));
                message.Parts.Add(attachment);
            }
            using (FileStream stream = File.Create(args[1]))
                message.Save(stream);
            Console.WriteLine(args[1]);
            return 0;
        }

        /// <summary>Builds a MailMessage with text and HTML views and file attachments, and saves it as .eml.</summary>
        static int MailBuildJob(string[] args)
        {
            MailMessage message = new MailMessage();
            message.From = args[2];
            message.To = args[3];
            message.Subject = args[4];
            message.BodyText = args[5];
            message.BodyHtml = args[6];
            for (int i = 7; i < args.Length; i++)
                message.Attachments.Add(args[i]);
            message.Save(args[1]);
            Console.WriteLine(args[1]);
            return 0;
        }

        /// <summary>Signs a message with a PFX's certificate and key, or encrypts it for a certificate (S/MIME).</summary>
        static int SmimeJob(string[] args)
        {
            MailMessage message = new MailMessage(args[1]);
            if (args[0] == "smime-sign")
            {
                X509Certificate2 signer = new X509Certificate2(args[3], args[4], X509KeyStorageFlags.Exportable);
                message.Sign(ComponentPro.Security.Certificates.HashAlgorithmType.SHA256, args[5] == "enveloped" ? MailSignatureStyle.Enveloped : MailSignatureStyle.Detached, signer);
            }
            else
            {
                MessageEncryptionAlgorithm algorithm = args[4] == "aes128" ? MessageEncryptionAlgorithm.AES128 : args[4] == "3des" ? MessageEncryptionAlgorithm.TripleDES : MessageEncryptionAlgorithm.AES256;
                message.Encrypt(algorithm, new X509Certificate2(args[3]));
            }
            message.Save(args[2]);
            Console.WriteLine(args[2]);
            return 0;
        }

        /// <summary>Prints a MailMessage: its envelope, its body views and its attachments.</summary>
        static int MailReadJob(MailMessage message)
        {
            Console.WriteLine("From: {0}", message.From);
            Console.WriteLine("To: {0}", message.To);
            Console.WriteLine("Subject: {0}", message.Subject);
            Console.WriteLine("Date: {0:u}", message.Date == null ? (DateTime?)null : message.Date.UniversalTime);
            foreach (AlternateView view in message.AlternateViews)
                Console.WriteLine("{0}: {1}", view.MediaType, view.ContentString.Trim());
            foreach (Attachment attachment in message.Attachments)
                Console.WriteLine("attachment {0} ({1})", attachment.FileName, attachment.MediaType);
            foreach (LinkedResource resource in message.LinkedResources)
                Console.WriteLine("resource {0} ({1})", resource.ContentIdentifier, resource.MediaType);
            return 0;
        }

        static int ReadJob(string file)
        {
            MimeMessage message = new MimeMessage();
            message.Options = MimeOptions.LoadFull;
            message.Load(file);
            Console.WriteLine("From: {0}", message.From);
            Console.WriteLine("To: {0}", message.To);
            Console.WriteLine("Subject: {0}", message.Subject);
            Console.WriteLine("Date: {0:u}", message.Date == null ? (DateTime?)null : message.Date.UniversalTime);
            PrintPart(message, "");
            return 0;
        }

        static void PrintPart(MimeEntity entity, string indent)
        {
            Console.WriteLine("{0}{1} ({2}, {3} bytes)", indent, entity.ContentType.MediaType, entity.TransferEncoding, entity.GetContent().Length);
            if (entity.ContentType.MediaType.StartsWith("text/"))
                Console.WriteLine("{0}  {1}", indent, entity.GetText().Trim());
            foreach (MimeEntity part in entity.Parts)
                PrintPart(part, indent + "  ");
            if (entity.EmbeddedMessage != null)
                PrintPart(entity.EmbeddedMessage, indent + "  ");
        }

        /// <summary>The IMAP jobs: folders, messages with envelopes, search, download, flags, copy, move, upload, delete.</summary>
        static int ImapJob(string[] args)
        {
            using (Imap client = new Imap())
            {
                client.CertificateReceived += (sender, e) => e.Accept = true;
                client.Connect(args[1], int.Parse(args[2]), ParseSecurity(args[3]));
                client.Authenticate(args[4], args[5]);
                string job = args[6];
                if (job != "folders" && job != "create" && job != "rename" && job != "delete" && job != "upload")
                    client.Select(args[7]);
                switch (job)
                {
                    case "folders":
                        foreach (Folder folder in client.ListFolders())
                            Console.WriteLine(folder.Name);
                        break;
                    case "create": client.CreateFolder(args[7]); break;
                    case "rename": client.RenameFolder(args[7], args[8]); break;
                    case "delete": client.DeleteFolder(args[7]); break;
                    case "list":
                    case "search":
                        ImapMessageCollection list = job == "list"
                            ? client.ListMessages(ImapEnvelopeParts.Envelope)
                            : client.ListMessages(ImapEnvelopeParts.Envelope, ImapCriterion.FullText(args[8]));
                        foreach (ImapMessage message in list)
                            Console.WriteLine("{0} {1} {2} {3} {4}", message.MessageInboxIndex, message.UniqueId, message.Size, message.From, message.Subject);
                        break;
                    case "download":
                        using (FileStream file = File.Create(args[9]))
                            Console.WriteLine("{0} bytes", client.DownloadMessage(int.Parse(args[8]), file));
                        break;
                    case "flag":
                        ImapMessageFlags flag = (ImapMessageFlags)Enum.Parse(typeof(ImapMessageFlags), args[9].Substring(1), true);
                        client.Flag(int.Parse(args[8]), args[9][0] == '+' ? ImapFlagModifier.Add : ImapFlagModifier.Remove, flag);
                        break;
                    case "copy": client.CopyMessage(int.Parse(args[8]), args[9]); break;
                    case "move": client.MoveMessage(int.Parse(args[8]), args[9]); break;
                    case "upload":
                        using (FileStream file = File.OpenRead(args[8]))
                            Console.WriteLine("uploaded {0}", client.UploadMessage(args[7], file));
                        break;
                    case "expunge":
                        client.DeleteMessage(int.Parse(args[8]));
                        client.Purge();
                        break;
                    default:
                        Console.Error.WriteLine("unknown job " + job);
                        return 2;
                }
                client.Disconnect();
            }
            return 0;
        }

        static int Pop3Job(string[] args)
        {
            using (Pop3 client = new Pop3())
            {
                client.CertificateReceived += (sender, e) => e.Accept = true;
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
                    case "message":
                        MailReadJob(client.DownloadMailMessage(int.Parse(args[7])));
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
