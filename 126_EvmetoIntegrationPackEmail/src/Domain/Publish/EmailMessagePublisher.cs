/*
 * Publishes full email messages to the activity response, followed by their count and the
 * attachment download folder. The three constructors cover a single message, a list, and a list
 * with a folder.
 */
using System.Collections.Generic;
using Microsoft.SystemCenter.Orchestrator.Integration;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Publish
{
    public class EmailMessagePublisher : IPublisher
    {
        private readonly ICollection<IEmailMessage> _messageList;
        private readonly string _attachmentFolder;

        public EmailMessagePublisher(IEmailMessage message)
        {
            // Wraps the single message in a list so Publish handles both cases the same way.
            _messageList = new List<IEmailMessage>{message};
        }

        public EmailMessagePublisher(ICollection<IEmailMessage> messageList)
        {
            _messageList = messageList;
        }

        public EmailMessagePublisher(ICollection<IEmailMessage> messageList, string attachmentFolder)
        {
            _messageList = messageList;
            _attachmentFolder = attachmentFolder;
        }

        public void Publish(IActivityResponse response)
        {
            // Message Count is the value PublishRange returns, not the list size.
            int count = response.PublishRange(_messageList);
            response.Publish("Message Count", count);
            // Published even when no folder was given, in which case the value is null.
            response.Publish("Attachment Download Folder", _attachmentFolder);
        }
    }
}
