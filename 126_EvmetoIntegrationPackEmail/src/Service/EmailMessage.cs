/*
 * Wraps a MimeKit MimeMessage so Orchestrator activities can build outgoing mail and also publish
 * fields of fetched mail. Address, subject and priority setters write straight into the wrapped
 * message. Body text, HTML and attachment paths are kept in fields, and the whole MIME body is
 * rebuilt from them after each change. Unique ID, size and dates come from an optional summary
 * object, and fall back to empty, zero or minimum-date values when it is absent. SaveAttachments
 * writes decoded attachment parts to disk and records the saved names for the Saved Attachments
 * output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Evmeto.Common.Extensions;
using Microsoft.SystemCenter.Orchestrator.Integration;
using MimeKit;

namespace Evmeto.IntegrationPack.Email.Service
{
    [ActivityData]
    public class EmailMessage : IEmailMessage
    {
        /// <summary>
        /// Null when the parameterless constructor is used, which is why each summary-based output
        /// has a null-conditional fallback.
        /// </summary>
        private readonly IEmailMessageSummary _messageSummary;

        /// <summary>
        /// Kept apart from the message because BuildMessageBody recreates the body from scratch and
        /// needs the current text, HTML and attachments every time.
        /// </summary>
        private string _bodyText;
        private string _bodyHtml;

        /// <summary>
        /// The two-argument constructor replaces this with the caller's message, so this initial
        /// instance only serves messages composed from scratch.
        /// </summary>
        private readonly MimeMessage _message = new MimeMessage();
        private readonly List<string> _attachments = new List<string>();

        public EmailMessage()
        {
        }

        public EmailMessage(MimeMessage message, IEmailMessageSummary messageSummary)
        {
            _message = message;
            _messageSummary = messageSummary;
        }

        [ActivityOutput("Message ID")]
        public string MessageId => _message.MessageId;

        [ActivityOutput("Unique ID")]
        public string UniqueId => _messageSummary == null ? string.Empty : _messageSummary.UniqueId;

        [ActivityOutput("Sequence Number")]
        public int SequenceNumber => _messageSummary?.SequenceNumber ?? 0;

        [ActivityOutput("Size (Bytes)")]
        public long Size => (uint)(_messageSummary?.Size ?? 0);

        [ActivityOutput("From")]
        public string From
        {
            get { return FormatInternetAddressList(_message.From); }
            // The setters append rather than replace, so assigning From twice leaves both sets of
            // addresses in the header.
            set { _message.From.AddRange(ParseAddressList(value)); }
        }

        [ActivityOutput("To")]
        public string To
        {
            get { return FormatInternetAddressList(_message.To); }
            set { _message.To.AddRange(ParseAddressList(value)); }
        }

        [ActivityOutput("Cc")]
        public string Cc
        {
            get { return FormatInternetAddressList(_message.Cc); }
            set { _message.Cc.AddRange(ParseAddressList(value)); }
        }

        [ActivityOutput("Bcc")]
        public string Bcc
        {
            get { return FormatInternetAddressList(_message.Bcc); }
            set { _message.Bcc.AddRange(ParseAddressList(value)); }
        }

        private static IEnumerable<MailboxAddress> ParseAddressList(string addressList)
        {
            // Returning an empty list lets the setters call AddRange without a check.
            if (addressList.IsNullOrEmpty())
            {
                return new List<MailboxAddress>();
            }

            // The input is split on the one character that Utils.GetSeparator picks for this
            // string. Blank entries are dropped, and each remaining entry is trimmed and becomes a
            // mailbox with no display name.
            char[] separatorChar = { Utils.GetSeparator(addressList) };
            return addressList.Split(separatorChar, StringSplitOptions.RemoveEmptyEntries).Select(address => new MailboxAddress(null, address.Trim()));
        }

        [ActivityOutput("Subject")]
        public string Subject
        {
            get { return _message.Subject; }
            set { _message.Subject = value; }
        }

        [ActivityOutput("Message Body")]
        public string MessageBody
        {
            // Plain text is returned unless the message has an HTML body and PublishPlainText is
            // false. For example, an HTML message with PublishPlainText set to true publishes
            // TextBody.
            get { return !Html || PublishPlainText ? _message.TextBody : _message.HtmlBody; }
        }

        public bool PublishPlainText { get; set; }


        [ActivityOutput("HTML")]
        public bool Html => !_message.HtmlBody.IsNullOrEmpty();

        /// <summary>
        /// default(DateTime) and DateTime.MinValue are the same value, so sent and received dates
        /// share one fallback of 1 January 0001.
        /// </summary>
        [ActivityOutput("Date Sent in UTC")]
        public DateTime DateSentUtc => _messageSummary?.DateSentUtc ?? default(DateTime);

        [ActivityOutput("Date Sent")]
        public DateTime DateSentLocal => _messageSummary?.DateSentLocal ?? default(DateTime);

        [ActivityOutput("Date Received in UTC")]
        public DateTime DateReceivedUtc => _messageSummary?.DateReceivedUtc ?? DateTime.MinValue;

        [ActivityOutput("Date Received")]
        public DateTime DateReceivedLocal => _messageSummary?.DateReceivedLocal ?? DateTime.MinValue;

        /// <summary>
        /// The sent date as the message header gives it, with its offset; the server's received
        /// date is only known in local time and UTC, so its offset is their difference.
        /// </summary>
        public DateTime DateSentOriginal => _message.Date.DateTime;

        public TimeSpan DateSentTimeZone => _message.Date.Offset;

        public DateTime DateReceivedOriginal => DateReceivedLocal;

        /// <summary>
        /// Example: a local time of 10:00 and a UTC time of 08:00 give +02:00. With no summary,
        /// both values are MinValue and the offset is zero.
        /// </summary>
        public TimeSpan DateReceivedTimeZone => DateReceivedLocal - DateReceivedUtc;

        public bool IsEncrypted => false;
        public bool IsSigned => false;
        public bool IsReadOnly => false;

        [ActivityOutput("Attachment Count")]
        public int AttachmentCount => _message.Attachments.Count();

        [ActivityOutput("Saved Attachments")]
        public string SavedAttachments { get; private set; }

        [ActivityOutput("Priority")]
        public string Priority
        {
            get { return GetPriority(); }
            set { SetPriority(value); }
        }

        public String BodyText
        {
            set
            {
                _bodyText = value;
                // Every change to the text, the HTML or the attachments regenerates the entire
                // body. The setters and AddAttachment can therefore be called in any order, and
                // the last rebuild reflects all of them.
                _message.Body = BuildMessageBody();
            }
        }

        public String BodyHtml
        {
            set
            {
                _bodyHtml = value;
                _message.Body = BuildMessageBody();
            }
        }

        public void AddAttachment(string path)
        {
            _attachments.Add(path);
            _message.Body = BuildMessageBody();
        }

        /// <summary>
        /// BodyBuilder chooses the MIME structure from what is present, so leaving text or HTML
        /// unset, rather than empty, keeps that part out of the body.
        /// </summary>
        private MimeEntity BuildMessageBody()
        {
            var builder = new BodyBuilder();

            if (!_bodyText.IsNullOrEmpty())
            {
                builder.TextBody = _bodyText;
            }

            if (!_bodyHtml.IsNullOrEmpty())
            {
                builder.HtmlBody = _bodyHtml;
            }

            foreach (var attachment in _attachments)
            {
                // BodyBuilder's Add(string) reads the file at this path, so each listed file must
                // still exist whenever the body is rebuilt.
                builder.Attachments.Add(attachment);
            }

            return builder.ToMessageBody();
        }

        // ReSharper disable once UnusedMember.Global
        public static implicit operator MimeMessage(EmailMessage msg)
        {
            // Returns the wrapped instance itself, so later changes made through this wrapper also
            // show up in the converted MimeMessage.
            return msg._message;
        }

        public void SaveAttachments(string folderPath, string saveOption)
        {
            var savedItems = new StringBuilder();

            foreach (var attachment in _message.Attachments)
            {
                // Skips attachments that are not MimePart, such as attached messages, because only
                // MimePart provides the Content and FileName used below.
                if (!(attachment is MimePart entityPart))
                {
                    continue;
                }

                // AttachmentFileName.Generate applies saveOption to choose a name within
                // folderPath. A null or empty result means this attachment is not saved.
                var fileName = AttachmentFileName.Generate(folderPath, entityPart.FileName, saveOption);
                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }

                // File.Create overwrites any existing file with that name, and DecodeTo writes the
                // content with its transfer encoding removed.
                using (var stream = File.Create(Path.Combine(folderPath, fileName)))
                {
                    entityPart.Content.DecodeTo(stream);
                }

                AddFileName(savedItems, fileName);
            }

            // Replaced on every call, so it lists only this call's files, comma-separated, or is
            // empty when none were saved.
            SavedAttachments = savedItems.ToString();
        }

        /// <summary>
        /// Only header values are returned; the header names are dropped.
        /// </summary>
        public IEnumerable<string> Headers => _message.Headers.Select(h => h.Value);

        private static void AddFileName(StringBuilder strBuilder, string fileName)
        {
            if (strBuilder.Length > 0)
            {
                strBuilder.Append(", ");
            }

            strBuilder.Append(fileName);
        }

        public static bool IsValidPriority(string priority)
        {
            // Accepts the same three words that SetPriority recognises, case-insensitively, plus
            // an empty value meaning no priority was given.
            return priority.IsNullOrEmpty()
                   || priority.Equals("High", StringComparison.OrdinalIgnoreCase)
                   || priority.Equals("Normal", StringComparison.OrdinalIgnoreCase)
                   || priority.Equals("Low", StringComparison.OrdinalIgnoreCase);
        }

        private void SetPriority(string value)
        {
            // Null and unrecognised values leave the current priority headers unchanged.
            if (value == null)
            {
                return;
            }

            if (value.Equals("High", StringComparison.OrdinalIgnoreCase))
            {
                // Both the Priority and X-Priority headers are set, so clients that read either
                // one see the same level.
                _message.Priority = MessagePriority.Urgent;
                _message.XPriority = XMessagePriority.Highest;
            }
            else if (value.Equals("Low", StringComparison.OrdinalIgnoreCase))
            {
                _message.Priority = MessagePriority.NonUrgent;
                _message.XPriority = XMessagePriority.Lowest;
            }
            else if (value.Equals("Normal", StringComparison.OrdinalIgnoreCase))
            {
                _message.Priority = MessagePriority.Normal;
                _message.XPriority = XMessagePriority.Normal;
            }
        }

        private string GetPriority()
        {
            // High is checked before Low and Normal, so conflicting headers resolve upward. For
            // example, Priority NonUrgent with X-Priority Highest reports "High".
            if (_message.Priority == MessagePriority.Urgent
                || _message.XPriority == XMessagePriority.High
                || _message.XPriority == XMessagePriority.Highest)
            {
                return "High";
            }

            if (_message.Priority == MessagePriority.NonUrgent
                || _message.XPriority == XMessagePriority.Low
                || _message.XPriority == XMessagePriority.Lowest)
            {
                return "Low";
            }

            if (_message.Priority == MessagePriority.Normal
                || _message.XPriority == XMessagePriority.Normal)
            {
                return "Normal";
            }

            // Null when neither header matches any of the three levels.
            return null;
        }

        public static string FormatInternetAddressList(InternetAddressList addressList)
        {
            // Addresses are joined with ";" in their encoded form. A null or empty list gives null
            // rather than an empty string.
            return addressList == null || addressList.Count == 0
                ? null
                : string.Join(";", addressList.Select(address => address.ToString(true)));
        }
    }
}
