/*
 * Represents a full message. The addresses, subject, priority and PublishPlainText are read-write.
 * For the body, BodyText and BodyHtml can only be set, while MessageBody and the Html flag can
 * only be read. Sent and received times each come in four forms: original, UTC, local and a
 * time-zone offset. Attachments are added one path at a time, or saved to a folder according to a
 * save option string.
 */
using System;
using System.Collections.Generic;

namespace Evmeto.IntegrationPack.Email.Service
{
    public interface IEmailMessage
    {
        //properties
        string MessageId { get; }

        string UniqueId { get; }

        int SequenceNumber { get; }

        long Size { get; }

        string From { get; set; }

        string To { get; set; }

        string Cc { get; set; }

        string Bcc { get; set; }

        string Subject { get; set; }

        string MessageBody { get; }

        bool PublishPlainText { get; set; }

        bool Html { get; }

        string BodyText { set; }

        string BodyHtml { set; }

        string Priority { get; set; }

        DateTime DateSentOriginal { get; }

        DateTime DateSentUtc { get; }

        DateTime DateSentLocal { get; }

        TimeSpan DateSentTimeZone { get; }

        DateTime DateReceivedOriginal { get; }

        DateTime DateReceivedUtc { get; }

        DateTime DateReceivedLocal { get; }

        TimeSpan DateReceivedTimeZone { get; }

        bool IsEncrypted { get; }

        bool IsSigned { get; }

        bool IsReadOnly { get; }

        int AttachmentCount { get; }

        string SavedAttachments { get; }

        void AddAttachment(string path);

        void SaveAttachments(string folderPath, string saveOption);

        IEnumerable<string> Headers { get; }
    }
}
