/*
 * Wraps one ComponentPro Pop3Message as an IEmailMessageSummary and exposes its header fields to
 * Orchestrator through ActivityOutput and ActivityFilter attributes. Each attributed property
 * becomes a published value and a filter that supports the listed relations. Values are read from
 * the wrapped message on each access rather than copied. The deleted, draft, read and signed flags
 * and the received dates throw NotSupportedException.
 */
using System;
using Evmeto.IntegrationPack.Common.Data;
using ComponentPro.Net.Mail;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Service
{
    [ActivityData]
    public class EmailMessageSummaryPop3 : IEmailMessageSummary
    {
        private readonly Pop3Message _innerMessage;

        public EmailMessageSummaryPop3(Pop3Message innerMessage)
        {
            _innerMessage = innerMessage;
        }

        [ActivityOutput("Sequence Number")]
        [ActivityFilter("Sequence Number", Relations = Relation.Default)]
        public int SequenceNumber => _innerMessage.MessageInboxIndex;

        [ActivityOutput("Unique ID")]
        [ActivityFilter("Unique ID", Relations = Relation.EqualTo | Relation.NotEqualTo)]
        public string UniqueId => _innerMessage.UniqueId;

        [ActivityOutput("Message ID")]
        [ActivityFilter("Message ID", Relations = Relation.TextOperations)]
        public string MessageId => _innerMessage.MessageIdentifier != null
                                       ? _innerMessage.MessageIdentifier.ToString()
                                       : string.Empty;

        [ActivityOutput("From")]
        [ActivityFilter("From", Relations = Relation.TextOperations)]
        public string From => Utils.MailAdressListToString(_innerMessage.From);

        [ActivityOutput("To")]
        [ActivityFilter("To", Relations = Relation.TextOperations)]
        public string To => Utils.MailAdressListToString(_innerMessage.To);

        [ActivityOutput("Cc")]
        [ActivityFilter("Cc", Relations = Relation.TextOperations)]
        public string Cc => Utils.MailAdressListToString(_innerMessage.CC);

        [ActivityOutput("Bcc")]
        [ActivityFilter("Bcc", Relations = Relation.TextOperations)]
        public string Bcc => null;

        [ActivityOutput("Subject")]
        [ActivityFilter("Subject", Relations = Relation.TextOperations)]
        public string Subject => _innerMessage.Subject;

        [ActivityOutput("Date Sent")]
        [ActivityFilter("Date Sent", Relations = Relation.Default)]
        public DateTime DateSentLocal
        {
            get
            {
                // When Date is null the property returns default(DateTime), which is 00:00 on 1
                // January 0001, instead of throwing. The three other date properties below follow
                // the same rule, and the time zone falls back to a zero TimeSpan.
                if (_innerMessage.Date == null)
                {
                    return new DateTime();
                }

                return _innerMessage.Date.LocalTime;
            }
        }

        [ActivityOutput("Date Sent in UTC")]
        [ActivityFilter("Date Sent in UTC", Relations = Relation.Default)]
        public DateTime DateSentUtc
        {
            get
            {
                if (_innerMessage.Date == null)
                {
                    return new DateTime();
                }

                return _innerMessage.Date.UniversalTime;
            }
        }

        /// <summary>
        /// Carries no ActivityOutput attribute, so unlike the local and UTC dates it is available
        /// only to code and is not published as an activity output.
        /// </summary>
        public DateTime DateSentOriginal
        {
            get
            {
                if (_innerMessage.Date == null)
                {
                    return new DateTime();
                }

                return _innerMessage.Date.OriginalTime;
            }
        }

        /// <summary>
        /// Like DateSentOriginal, this is not published, and an absent date gives a zero offset.
        /// </summary>
        public TimeSpan DateSentTimeZone
        {
            get
            {
                if (_innerMessage.Date == null)
                {
                    return new TimeSpan();
                }

                return _innerMessage.Date.TimeZone;
            }
        }

        [ActivityOutput("Size (Bytes)")]
        [ActivityFilter("Size (Bytes)", Relations = Relation.Default)]
        public long Size => _innerMessage.Size;

        // not supported by Pop3
        public bool IsDeleted => throw new NotSupportedException();
        public bool IsDraft => throw new NotSupportedException();
        public bool IsRead => throw new NotSupportedException();
        public bool IsSignedOrEncrypted => throw new NotSupportedException();

        /// <summary>
        /// Received dates throw as well, so code that works with any IEmailMessageSummary must
        /// avoid these members for POP3 summaries.
        /// </summary>
        public DateTime DateReceivedLocal => throw new NotSupportedException();
        public DateTime DateReceivedUtc => throw new NotSupportedException();
    }
}
