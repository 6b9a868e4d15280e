/*
 * Supplies a single shared IEmailMessage that carries no data. Get-only properties keep their
 * defaults (null strings and headers, zero numbers, DateTime.MinValue, TimeSpan.Zero, false), and
 * the attachment methods do nothing. Setters still store values, and because every user shares
 * Instance, a value set by one caller is seen by all others.
 */
using System;
using System.Collections.Generic;

namespace Evmeto.IntegrationPack.Email.Service
{
    public class NullEmailMessage : IEmailMessage
    {
        /// <summary>
        /// Set once by the static constructor; the private constructor prevents any other instance.
        /// </summary>
        public static readonly NullEmailMessage Instance;

        static NullEmailMessage()
        {
            Instance = new NullEmailMessage();
        }

        private NullEmailMessage()
        {
        }

        public string MessageId { get; }

        public string UniqueId { get; }

        public int SequenceNumber { get; }

        public long Size { get; }

        public string From { get; set; }

        public string To { get; set; }

        public string Cc { get; set; }

        public string Bcc { get; set; }

        public string Subject { get; set; }

        public string MessageBody { get; }

        public bool PublishPlainText { get; set; }

        public bool Html { get; }

        public string BodyText { get; set; }

        public string BodyHtml { get; set; }

        public string Priority { get; set; }

        public DateTime DateSentOriginal { get; }

        public DateTime DateSentUtc { get; }

        public DateTime DateSentLocal { get; }

        public TimeSpan DateSentTimeZone { get; }

        public DateTime DateReceivedOriginal { get; }

        public DateTime DateReceivedUtc { get; }

        public DateTime DateReceivedLocal { get; }

        public TimeSpan DateReceivedTimeZone { get; }

        public bool IsEncrypted { get; }

        public bool IsSigned { get; }

        public bool IsReadOnly { get; }

        public int AttachmentCount { get; }

        public string SavedAttachments { get; }

        /// <summary>
        /// Ignores the path; AttachmentCount stays 0.
        /// </summary>
        public void AddAttachment(string path)
        {
        }

        public void SaveAttachments(string folderPath, string saveOption)
        {
            
        }

        public IEnumerable<string> Headers { get; }
    }
}
