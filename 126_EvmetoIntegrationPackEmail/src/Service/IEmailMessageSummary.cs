/*
 * A read-only, lighter view of a message for listings: identifiers, addresses, subject, dates,
 * size and the deleted, draft and read flags, with no body or attachments.
 */
using System;

namespace Evmeto.IntegrationPack.Email.Service
{
    public interface IEmailMessageSummary
    {
        int SequenceNumber { get; }

        string UniqueId { get; }

        string MessageId { get; }

        string From { get; }

        string To { get; }

        string Cc { get; }

        string Bcc { get; }

        string Subject { get; }

        DateTime DateSentLocal { get; }

        DateTime DateSentUtc { get; }

        /// <summary>
        /// This is a uint here, while IEmailMessage.Size is a long.
        /// </summary>
        uint Size { get; }

        bool IsDeleted { get; }

        bool IsDraft { get; }

        bool IsRead { get; }

        DateTime DateReceivedLocal { get; }

        DateTime DateReceivedUtc { get; }


    }
}
