/*
 * Sends an email built from activity inputs and, for IMAP configurations, can upload a copy of the
 * sent message to a chosen mailbox. Design builds the required inputs, one numbered file input per
 * attachment chosen in Attachment Count, the optional fields and the outputs. Validation checks
 * the required fields, the address formats, the priority, and that each numbered attachment has a
 * path. Execution builds the message, sends it through the outgoing client in the send context,
 * uploads the copy through the incoming client if one is requested, and publishes the message.
 */
using System;
using System.Collections.Generic;
using Evmeto.Common.Extensions;
using Evmeto.Common.Integration.Exception;
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public class SendEmailCmd : ActivityCommand
    {
        /// <summary>
        /// Separates the paths in the Additional Attachments input, as in "a.txt;b.pdf".
        /// </summary>
        private const char AttachmentPathSeparator = ';';

        protected override void DoDesign(IDesignContext ctx)
        {
            // Required inputs are designed first, and DesignAttachments then reads the Attachment
            // Count value among them.
            DesignRequired(ctx);
            DesignAttachments(ctx);
            DesignOptional(ctx);
            DesignOutputs(ctx);
        }

        private static void DesignRequired(IDesignContext ctx)
        {
            ctx.DesignInput("From").AsString()
                .WithDefaultValue(ctx.Configuration.EmailAddress);
            ctx.DesignInput("To").AsString();
            ctx.DesignInput("Subject").AsString();
            ctx.DesignInput("Message Body").AsString();
            // The value, 0 to 10 from AttachmentCountList, sets how many "Attachment n" inputs
            // DesignAttachments adds; it is marked for redesign and defaults to "0".
            ctx.DesignInput("Attachment Count").AsString().WithListBrowser(AttachmentCountList).WithRedesign().WithDefaultValue("0");
        }

        private static void DesignAttachments(IDesignContext ctx)
        {
            int count = GetAttachmentCount(ctx);
            // A count of 3 adds "Attachment 1" to "Attachment 3", each with a file browser.
            for (int i = 0; i < count; i++)
            {
                ctx.DesignInput(AttachmentName(i)).AsString().WithFileBrowser();
            }
        }

        private static void DesignOptional(IDesignContext ctx)
        {
            if (ctx.ContainsInput("Cc"))
            {
                ctx.DesignInput("Cc").AsString();
            }

            ctx.DesignInput("Cc").AsString().NotRequired();

            if (ctx.ContainsInput("Bcc"))
            {
                ctx.DesignInput("Bcc").AsString();
            }

            ctx.DesignInput("Bcc").AsString().NotRequired();

            if (ctx.ContainsInput("Priority"))
            {
                ctx.DesignInput("Priority").AsString().WithListBrowser(Strings.Message.Display.PriorityOptions.List);
            }

            ctx.DesignInput("Priority").AsString().NotRequired().WithListBrowser(Strings.Message.Display.PriorityOptions.List).WithDefaultValue("Normal");

            if (ctx.ContainsInput("HTML"))
            {
                ctx.DesignInput("HTML").AsBool().WithBoolBrowser();
            }

            ctx.DesignInput("HTML").AsBool().WithBoolBrowser().WithDefaultValue(true).NotRequired();

            if (ctx.ContainsInput("Additional Attachments"))
            {
                ctx.DesignInput("Additional Attachments").AsString();
            }

            ctx.DesignInput("Additional Attachments").AsString().NotRequired();

            // Only configurations whose protocol is exactly "IMAP" get the Copy Sent Message To
            // input; other protocols return here.
            if (ctx.Configuration.Protocol != "IMAP")
            {
                return;
            }

            ICollection<string> mailboxNames = ctx.MailboxNames;

            if (ctx.ContainsInput("Copy Sent Message To"))
            {
                ctx.DesignInput("Copy Sent Message To").AsString()
                    .WithListBrowser(mailboxNames);
            }

            // The default is whichever sent folder Utils.GetDefaultSentFolder picks from the
            // server's mailbox list.
            string defaultSentFolder = Utils.GetDefaultSentFolder(mailboxNames);
            ctx.DesignInput("Copy Sent Message To").AsString()
                .WithListBrowser(mailboxNames)
                .WithDefaultValue(defaultSentFolder)
                .NotRequired();
        }

        private static void DesignOutputs(IDesignContext ctx)
        {
            ctx.DesignOutput("From").AsString();
            ctx.DesignOutput("To").AsString();
            ctx.DesignOutput("Cc").AsString();
            ctx.DesignOutput("Bcc").AsString();
            ctx.DesignOutput("Subject").AsString();
            ctx.DesignOutput("HTML").AsString();
            ctx.DesignOutput("Attachment Count").AsNumber();
            ctx.DesignOutput("Priority").AsString();
            ctx.DesignOutput("Message ID").AsString();
        }

        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            // Throws InvalidCastException unless the context is a SendExecuteContext, which
            // carries the configuration and the clients used below.
            var sendCtx = (SendExecuteContext)ctx;
            IEmailMessage message = BuildMessage(ctx, sendCtx.Configuration);
            IEmailClientOutgoing client = GetEmailClientOutgoing(sendCtx);
            // The message is sent before any copy is uploaded, so a failed send throws before a
            // copy is stored.
            client.SendMessage(message);

            string saveSentMessageTo = ctx["Copy Sent Message To"].AsString();
            // An empty or null target skips the upload; the copy goes through the incoming client,
            // not the client that sent the message.
            if (!saveSentMessageTo.IsNullOrEmpty())
            {
                sendCtx.EmailClientIncoming.UploadSentMessage(saveSentMessageTo, message);
            }

             return new EmailMessagePublisher(message);
        }

        private static IEmailMessage BuildMessage(IExecuteContext ctx, EmailClientConfiguration outgoingConfig)
        {
            IEmailMessage message = new EmailMessage();
            message.From = ctx["From"].AsString();
            message.To = ctx["To"].AsString();
            message.Cc = ctx["Cc"].AsString();
            message.Bcc = ctx["Bcc"].AsString();
            message.Subject = ctx["Subject"].AsString();
            message.Priority = ctx["Priority"].AsString();
            AddBody(ctx, message);

            AddAttachments(ctx, message);

            return message;
        }

        private static void AddBody(IInputContext ctx, IEmailMessage message)
        {
            // Exactly one body is set: with HTML true the input fills BodyHtml, otherwise it fills
            // BodyText.
            bool useHtml = ctx["HTML"].AsBoolean();
            if (useHtml)
            {
                message.BodyHtml = ctx["Message Body"].AsString();
            }
            else
            {
                message.BodyText = ctx["Message Body"].AsString();
            }
        }

        private static void AddAttachments(IInputContext ctx, IEmailMessage message)
        {
            int count = GetAttachmentCount(ctx);
            for (int i = 0; i < count; i++)
            {
                string attachmentPath = ctx[AttachmentName(i)].AsString();
                // Empty numbered slots add nothing.
                if (!string.IsNullOrEmpty(attachmentPath))
                {
                    message.AddAttachment(attachmentPath);
                }
            }

            // If the input or its string is null, splitting is skipped and only the numbered
            // attachments are kept.
            string[] additionalAttachments = ctx["Additional Attachments"]?.AsString()?.Split(AttachmentPathSeparator);
            if (additionalAttachments == null)
            {
                return;
            }

            foreach (string attachmentPath in additionalAttachments)
            {
                // Splitting "a.txt;;b.pdf" yields an empty middle entry, which is skipped. Paths
                // are not trimmed, so "a.txt; b.pdf" passes " b.pdf" with its leading space.
                if (!string.IsNullOrEmpty(attachmentPath))
                {
                    message.AddAttachment(attachmentPath);
                }
            }
        }

        protected override void Validate(IExecuteContext ctx)
        {
            ValidateRequiredInput("From", "Send Email", ctx);
            ValidateRequiredInput("To", "Send Email", ctx);
            // From, To, Cc and Bcc are all passed to EmailAddressValidator, including the optional
            // Cc and Bcc.
            ValidateAddresses(ctx);
            ValidatePriority(ctx);
            ValidateAttachments(ctx);            
        }

        private static void ValidateAddresses(IInputContext ctx)
        {
            EmailAddressValidator.Validate(ctx["From"].AsString(), "From");
            EmailAddressValidator.Validate(ctx["To"].AsString(), "To");
            EmailAddressValidator.Validate(ctx["Cc"].AsString(), "Cc");
            EmailAddressValidator.Validate(ctx["Bcc"].AsString(), "Bcc");
        }

        private static void ValidateAttachments(IInputContext ctx)
        {
            int count = GetAttachmentCount(ctx);
            for (int i = 0; i < count; i++)
            {
                string attachmentPath = AttachmentName(i);
                // Every slot up to the chosen count must hold a path, and the exception names the
                // slot, such as "Attachment 2".
                if (string.IsNullOrEmpty(ctx[attachmentPath].AsString()))
                {
                    throw ExceptionFactory.AttachmentPathNotSpecified(attachmentPath);
                }
            }
        }

        private static void ValidatePriority(IInputContext ctx)
        {
            string priority = ctx["Priority"].AsString();
            // The priority, which defaults to "Normal" at design time, must pass
            // EmailMessage.IsValidPriority.
            if (!EmailMessage.IsValidPriority(priority))
            {
                throw ExceptionFactory.InvalidPriorityValue(priority);
            }
        }

        private static IEmailClientOutgoing GetEmailClientOutgoing(IEmailContext ctx)
        {
            // The context's EmailClient must implement IEmailClientOutgoing; otherwise the run
            // fails with "Invalid Context".
            if (ctx.EmailClient is IEmailClientOutgoing)
            {
                return ctx.EmailClient as IEmailClientOutgoing;
            }

            throw new RunbookException("Invalid Context");
        }

        private static string AttachmentName(int i)
        {
            // Maps a zero-based index to a one-based name, so 0 gives "Attachment 1".
            return $"Attachment {i + 1}";
        }

        private static int GetAttachmentCount(IInputContext ctx)
        {
            // TryParse leaves count at 0 when the input is absent, null or not a number, so design
            // and execution then handle no numbered attachments.
            int.TryParse(ctx["Attachment Count"]?.AsString(), out int count);
            return count;
        }

        /// <summary>
        /// The drop-down's choices for Attachment Count, "0" through "10".
        /// </summary>
        private static readonly IEnumerable<string> AttachmentCountList = new List<string>
        {
            "0",  "1",  "2",  "3",  "4",  "5",  "6",  "7",  "8",  "9",  "10"
        };
    }
}
