/*
 * Wraps a MailKit IMessageSummary fetched from an IMAP folder and exposes its envelope, flags,
 * size and dates as Orchestrator outputs that can also be filtered on. Each property reads the
 * summary on demand, so nothing is cached and the values depend on which items were fetched.
 * EmailMessage reads its unique ID, size and date outputs through IEmailMessageSummary. The
 * address properties reuse EmailMessage.FormatInternetAddressList, so both types publish addresses
 * in the same format.
 */
using System;
using EnsureThat;
using MailKit;
using Microsoft.SystemCenter.Orchestrator.Integration;

namespace Evmeto.IntegrationPack.Email.Service
{
    [ActivityData]
    public class EmailMessageSummaryImap : IEmailMessageSummary
    {
        private readonly IMessageSummary _messageSummary;

        public EmailMessageSummaryImap(IMessageSummary messageSummary)
        {
            // Throws at construction on null, so every property can dereference the summary
            // without a check.
            Ensure.That(messageSummary).IsNotNull();
            _messageSummary = messageSummary;
        }

        [ActivityOutput("Sequence Number")]
        [ActivityFilter("Sequence Number", Relations = Relation.And | Relation.StringLikeOperator | Relation.IntegerEqOperator | Relation.IntegerGteOperator | Relation.IntegerLteOperator)]
        public int SequenceNumber => _messageSummary.Index;

        [ActivityOutput("Unique ID")]
        [ActivityFilter("Unique ID", Relations = Relation.And | Relation.StringEqOperator)]
        public string UniqueId => $"{_messageSummary.UniqueId.Validity}_{_messageSummary.UniqueId.Id}";

        [ActivityOutput("Message ID")]
        [ActivityFilter("Message ID", Relations = Relation.And | Relation.StringEqOperator | Relation.StringLikeOperator | Relation.StringDoesNotEqualOperator | Relation.StringNotLikeOperator)]
        public string MessageId => _messageSummary.Envelope.MessageId;

        [ActivityOutput("From")]
        [ActivityFilter("From", Relations = Relation.And | Relation.StringEqOperator | Relation.StringLikeOperator | Relation.StringDoesNotEqualOperator | Relation.StringNotLikeOperator)]
        public string From => EmailMessage.FormatInternetAddressList(_messageSummary.Envelope.From);

        [ActivityOutput("To")]
        [ActivityFilter("To", Relations = Relation.And | Relation.StringEqOperator | Relation.StringLikeOperator | Relation.StringDoesNotEqualOperator | Relation.StringNotLikeOperator)]
        public string To => EmailMessage.FormatInternetAddressList(_messageSummary.Envelope.To);

        [ActivityOutput("Cc")]
        [ActivityFilter("Cc", Relations = Relation.And | Relation.StringEqOperator | Relation.StringLikeOperator | Relation.StringDoesNotEqualOperator | Relation.StringNotLikeOperator)]
        public string Cc => EmailMessage.FormatInternetAddressList(_messageSummary.Envelope.Cc);

        [ActivityOutput("Bcc")]
        [ActivityFilter("Bcc", Relations = Relation.And | Relation.StringEqOperator | Relation.StringLikeOperator | Relation.StringDoesNotEqualOperator | Relation.StringNotLikeOperator)]
        public string Bcc => EmailMessage.FormatInternetAddressList(_messageSummary.Envelope.Bcc);

        [ActivityOutput("Subject")]
        [ActivityFilter("Subject", Relations = Relation.And | Relation.StringEqOperator | Relation.StringLikeOperator | Relation.StringDoesNotEqualOperator | Relation.StringNotLikeOperator)]
        public string Subject => _messageSummary.Envelope.Subject;

        [ActivityOutput("Date Sent")]
        [ActivityFilter("Date Sent", Relations = Relation.And | Relation.DateOlderThanOperator | Relation.DateOnOrOlderThanOperator | Relation.DateNewerThanOperator | Relation.DateOnOrNewerThanOperator | Relation.DateWithinLastOperator)]
        public DateTime DateSentLocal => _messageSummary.Date.ToLocalTime().DateTime;

        [ActivityOutput("Date Sent in UTC")]
        [ActivityFilter("Date Sent in UTC", Relations = Relation.And | Relation.DateOlderThanOperator | Relation.DateOnOrOlderThanOperator | Relation.DateNewerThanOperator | Relation.DateOnOrNewerThanOperator | Relation.DateWithinLastOperator)]
        public DateTime DateSentUtc => _messageSummary.Date.ToUniversalTime().DateTime;

        [ActivityOutput("Size (Bytes)")]
        [ActivityFilter("Size (Bytes)", Relations = Relation.And | Relation.IntegerEqOperator | Relation.IntegerGteOperator | Relation.IntegerLteOperator)]
        public uint Size => _messageSummary.Size ?? default(uint);

        [ActivityOutput("Is Deleted")]
        [ActivityFilter("Is Deleted", Relations = Relation.And | Relation.StringEqOperator)]
        public bool IsDeleted => ((_messageSummary.Flags & MessageFlags.Deleted) != 0);

        [ActivityOutput("Is Draft")]
        [ActivityFilter("Is Draft", Relations = Relation.And | Relation.StringEqOperator)]
        public bool IsDraft => ((_messageSummary.Flags & MessageFlags.Draft) != 0);

        [ActivityOutput("Is Read")]
        [ActivityFilter("Is Read", Relations = Relation.And | Relation.StringEqOperator)]
        public bool IsRead => ((_messageSummary.Flags & MessageFlags.Seen) != 0);

        [ActivityOutput("Date Received")]
        [ActivityFilter("Date Received", Relations = Relation.And | Relation.DateOlderThanOperator | Relation.DateOnOrOlderThanOperator | Relation.DateNewerThanOperator | Relation.DateOnOrNewerThanOperator | Relation.DateWithinLastOperator)]
        public DateTime DateReceivedLocal => _messageSummary.InternalDate?.ToLocalTime().DateTime ?? DateTime.MinValue;

        [ActivityOutput("Date Received in UTC")]
        [ActivityFilter("Date Received in UTC", Relations = Relation.And | Relation.DateOlderThanOperator | Relation.DateOnOrOlderThanOperator | Relation.DateNewerThanOperator | Relation.DateOnOrNewerThanOperator | Relation.DateWithinLastOperator)]
        public DateTime DateReceivedUtc => _messageSummary.InternalDate?.ToUniversalTime().DateTime ?? DateTime.MinValue;
    }
}
