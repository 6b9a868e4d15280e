/*
 * Publishes message summaries and their count, optionally through response.WithFiltering(). If a
 * monitor context was given, it also reports the published count back to that context.
 */
using System.Collections.Generic;
using Microsoft.SystemCenter.Orchestrator.Integration;
using Evmeto.IntegrationPack.Email.Service;

namespace Evmeto.IntegrationPack.Email.Domain.Publish
{
    public class EmailMessageSummaryPublisher : IPublisher
    {
        private readonly ICollection<IEmailMessageSummary> _messageList;
        private readonly bool _postFilterRequired;
        private readonly MonitorExecuteContext _monitorContext;

        public EmailMessageSummaryPublisher(ICollection<IEmailMessageSummary> messageList, bool postFilterRequired, MonitorExecuteContext monitorContext = null)
        {
            _messageList = messageList;
            _postFilterRequired = postFilterRequired;
            _monitorContext = monitorContext;
        }

        public void Publish(IActivityResponse response)
        {
            int count = 0;
            // The branches differ only in the call to WithFiltering. Both take Message Count from
            // PublishRange's return value.
            if (_postFilterRequired)
            {
                count = response.WithFiltering().PublishRange(_messageList);
                response.Publish("Message Count", count);
            }
            else
            {
                count = response.PublishRange(_messageList);
                response.Publish("Message Count", count);
            }

            // The monitor context learns how many summaries were published, since that count is
            // only known after publishing.
            if (_monitorContext != null)
            {
                _monitorContext.PublishedCount = count;
            }
        }
    }
}
