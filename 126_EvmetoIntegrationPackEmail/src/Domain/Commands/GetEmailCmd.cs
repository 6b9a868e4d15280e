/*
 * Shared run-time step for the email-fetching activities. It reads the mailbox, the ID list, the
 * attachment folder, the attachment option and the plain-text flag. It downloads each listed
 * message, saves their attachments to disk if a folder is given, and publishes the messages
 * together with that folder. Subclasses supply design and validation; this base supplies only
 * execution.
 */
using Evmeto.IntegrationPack.Email.Domain.Publish;
using Evmeto.IntegrationPack.Email.Service;
using System.Collections.Generic;
using System.IO;

namespace Evmeto.IntegrationPack.Email.Domain.Commands
{
    public abstract class GetEmailCmd : ActivityCommand
    {
        protected override IPublisher DoExecute(IExecuteContext ctx)
        {
            string mailboxName = ctx["Mailbox Name"].AsString();
            string uniqueId = ctx["Unique ID"].AsString();
            string attachmentFolder = ctx["Attachment Download Folder"].AsString();
            string attachmentOption = ctx["If Attachment Exists"].AsString();
            bool publishPlainText = ctx["As Plain Text"].AsBoolean();

            IEmailClientIncoming client = Utils.GetEmailClientIncoming(ctx);
            var messages = DownloadMessages(client, mailboxName, uniqueId, attachmentFolder, attachmentOption, publishPlainText);
            return new EmailMessagePublisher(messages, attachmentFolder);
        }

        private static ICollection<IEmailMessage> DownloadMessages(
            IEmailClientIncoming client, 
            string mailboxName, 
            string uniqueId,
            string attachmentFolder, 
            string saveAttachmentOption,
            bool asPlainText)
        {
            // Utils.Split turns the single "Unique ID" input into separate IDs, and the message
            // list is pre-sized to that count.
            var uniqueIds = Utils.Split(uniqueId);
            var messages = new List<IEmailMessage>(uniqueIds.Count);

            foreach (string id in uniqueIds)
            {
                // Every message is downloaded before any attachment is saved, so a failed download
                // ends the run with nothing written to the folder.
                var message = client.DownloadMessage(mailboxName, id);
                message.PublishPlainText = asPlainText;
                messages.Add(message);
            }

            // An empty or null folder skips saving entirely, but the folder value is still passed
            // to the publisher.
            if (!string.IsNullOrEmpty(attachmentFolder))
            {
                foreach (IEmailMessage message in messages)
                {
                    SaveAttachments(attachmentFolder, saveAttachmentOption, message);
                }
            }

            return messages;
        }

        private static void SaveAttachments(string attachmentFolder, string saveAttachmentOption, IEmailMessage message)
        {
            // Creates the folder, including absent parent directories, on first use; the existence
            // check repeats for each message.
            if (!Directory.Exists(attachmentFolder))
            {
                Directory.CreateDirectory(attachmentFolder);
            }
            message.SaveAttachments(attachmentFolder, saveAttachmentOption);
        }
    }
}
