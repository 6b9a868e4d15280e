namespace ComponentPro.Net.Mail
{
    using System;
    using System.Collections;
    using System.Security.Cryptography.X509Certificates;
    using System.IO;
    using System.Collections.Generic;
    using System.Text;
    using ComponentPro.Security.Cryptography.Pkcs;
    using ComponentPro.Net.Mail.Headers;
    using ComponentPro.Diagnostics;

    public class MailMessage
    {
        /// <summary>
        /// These are config flags used only inside this class. NoOutlookPlainText suppresses the
        /// plain-text body when an MSG is built. StopAfterHeaders makes the parser read only the
        /// header block.
        /// </summary>
        private const MimeOptions NoOutlookPlainText = (MimeOptions)8388608L;
        private const MimeOptions StopAfterHeaders = (MimeOptions)4194304L;
        /// <summary>
        /// This is an inverse mask that clears several config flags from parts parsed out of
        /// secured content. All other flags pass through.
        /// </summary>
        private const MimeOptions SecuredPartConfigMask = (MimeOptions)(-229635L);

        internal XTrace Logger
        {
            get { return this.logger; }
            set
            {
                // An unchanged logger is not passed on again to the enveloped part.
                if (this.logger == value)
                    return;

                this.logger = value;
                if (this.envelopedPart != null)
                    this.envelopedPart.Logger = this.logger;
            }
        }

        public bool Silent
        {
            get { return this.silent; }
            set { this.silent = value; }
        }

        public bool ReadOnly
        {
            get
            {
                // A message that is encrypted or signed in any way is read-only. Its content
                // collections cannot be changed until the protection is removed.
                return this.state != SecurityState.None;
            }
        }
        /// <summary>
        /// The new message gets its own copies of the header part, attachments, alternate views and
        /// linked resources. recipients, signers and signedPart are shared with the source by
        /// reference.
        /// </summary>
        public MailMessage Clone()
        {
            MailMessage message = new MailMessage();
            message.config = this.config;
            message.defaultCharset = this.defaultCharset;
            message.isReport = this.isReport;
            message.headerPart = this.headerPart.CloneMessage();
            message.attachments = this.attachments.Clone();
            // The cloned attachment collection is pointed back at the new message, not at the
            // source.
            message.attachments.Owner = message;
            message.alternateViews = this.alternateViews.Clone();
            message.linkedResources = this.linkedResources.Clone();
            message.state = this.state;
            message.previousState = this.previousState;
            // In the SignedEncrypted and Reserved states the enveloped part is not copied, so the
            // clone has none.
            if ((this.state != SecurityState.SignedEncrypted) && (this.state != SecurityState.Reserved))
            {
                if (this.envelopedPart != null)
                    message.envelopedPart = this.envelopedPart.Clone();
            }
            if (this.signedPart != null)
                message.signedPart = this.signedPart;

#if SMIME
            message.recipients = this.recipients;
            message.signers = this.signers;
#endif
            message.silent = this.silent;
            message.logger = this.logger;
            return message;
        }

        public MailMessage CreateReply(MailAddress sender, ReplyBodyTransformation transformation)
        {
            return this.CreateReply(sender, transformation, false);
        }

        public MailMessage CreateReply(MailAddress sender, ReplyBodyTransformation transformation, bool replyToAll)
        {
            if (sender == null)
                throw new ArgumentNullException("sender");

            MailMessage message = new MailMessage();
            switch (transformation)
            {
                // Keep body as it is.
                case ReplyBodyTransformation.KeepOriginal:
                    if (this.HasBodyText)
                        message.BodyText = this.BodyText;
                    if (this.HasBodyHtml)
                        message.BodyHtml = this.BodyHtml;
                    break;
                // Attach original message.
                case ReplyBodyTransformation.Attachment:
                    message.Attachments.Add(new Attachment(this));
                    break;
                case ReplyBodyTransformation.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("transformation");
            }

            message.MessageIdentifier = new MessageIdentifier();
            if (this.MessageIdentifier != null)
            {
                // Set the new message's In-Reply-To header value to the original
                // message's Message-ID header value.
                message.InReplyTo.Add(this.MessageIdentifier);
                // Copy the original message's References header value, if any,
                // drop identifiers after the first while there are more than nine,
                // then append the original message's Message-ID header value.
                MessageIdentifierCollection references;
                // A References header whose value is not an identifier collection is taken as
                // an absent one.
                Header referencesHeader = this.Headers["References"];
                if (referencesHeader != null)
                {
                    references = referencesHeader.Value as MessageIdentifierCollection;
                    if (references != null)
                        references = (MessageIdentifierCollection)references.Clone();
                    else
                        references = new MessageIdentifierCollection();
                }
                else
                {
                    references = new MessageIdentifierCollection();
                }
                // The first identifier (the thread root) is kept, and those after it are dropped.
                // For example, 12 ids shrink to the root plus the last 8, and the appended
                // original id makes at most 10.
                while (references.Count > 9)
                    references.RemoveAt(1);
                // The original's Message-ID is appended only when it is not already listed,
                // comparing by Id.
                bool newMessageIdentifierFound = true;
                for (int i = 0; i < references.Count; i++)
                {
                    if (references[i].Id == this.MessageIdentifier.Id)
                    {
                        newMessageIdentifierFound = false;
                        break;
                    }
                }
                if (newMessageIdentifierFound)
                    references.Add(this.MessageIdentifier);
                message.Headers.Add(new Header("References", references));
            }

            message.From = sender;

            // Reply-all targets From, Reply-To and To together. A plain reply prefers Reply-To and
            // falls back to From.
            MailAddressCollection addresses = new MailAddressCollection();
            if (replyToAll)
            {
                addresses.AddRange(this.From);
                addresses.AddRange(this.ReplyTo);
                addresses.AddRange(this.To);
            }
            else if ((this.ReplyTo != null) && (this.ReplyTo.Count > 0))
            {
                addresses.AddRange(this.ReplyTo);
            }
            else
            {
                addresses.AddRange(this.From);
            }

            MailAddressCollection cc = (MailAddressCollection)this.Cc.Clone();
            // Addresses are compared in lower case using the invariant culture, so the comparison
            // does not depend on the thread culture.
            string senderAddress = sender.Address.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            for (int i = 0; i < addresses.Count; i++)
            {
                int j = 0;
                string address = addresses[i].Address.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                // The sender's own address is removed wherever it appears. Any address seen more
                // than once keeps only its first occurrence; for example, [a, B, A] becomes [a,
                // B].
                for (int k = 0; k < addresses.Count; k++)
                {
                    string compareAddress = addresses[k].Address.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    if (senderAddress == compareAddress)
                    {
                        addresses.RemoveAt(k);
                        // k-- re-examines the index after RemoveAt shifts the list.
                        k--;
                    }
                    else if (address == compareAddress)
                    {
                        j++;
                        if (j > 1)
                        {
                            addresses.RemoveAt(k);
                            k--;
                        }
                    }
                }
                // Cc entries equal to the sender or to any To address are removed. Each person
                // then appears once, with To taking precedence.
                for (int k = 0; k < cc.Count; k++)
                {
                    string compareAddress = cc[k].Address.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    if (senderAddress == compareAddress)
                    {
                        cc.RemoveAt(k);
                        k--;
                    }
                    else if (address == compareAddress)
                    {
                        // Remove recipient from CC if it will be on To.
                        cc.RemoveAt(k);
                        k--;
                    }
                }
            }
            // Cc is carried over only for reply-all. A plain reply gets no Cc, even though the
            // cleanup above ran.
            if (replyToAll)
                message.Cc = cc;
            message.To = addresses;
            // Trim removes the trailing space when the original subject is empty, so that case
            // gives "RE:".
            message.Subject = ("RE: " + this.Subject).Trim();

            return message;
        }

        public MailMessage()
        {
            this.silent = true;
            this.logger = XTrace.Default;
            this.Initialize();
            // New messages start with a fresh Message-ID and the current local time as Date. Load
            // replaces both with the values from the loaded input.
            this.headerPart.MessageId = new MessageIdentifier();
            this.headerPart.Date = new MailDateTime(DateTime.Now);
        }

        public MailMessage(string fileName)
            : this()
        {
            // The license check runs before the file is loaded.
            ComponentPro.Licensing.Mail.UltimateLicenseManager.c_G3E();
            this.Load(fileName);
        }

        public MailMessage(Stream stream)
            : this()
        {
            this.Load(stream);
        }

        internal MailMessage(MimeMessage message)
            : this()
        {
            if (message == null)
                throw new ArgumentNullException("message");

            this.LoadFrom(message);
            // silent and logger are taken from the source part after LoadFrom. LoadFrom itself
            // does not touch them.
            this.silent = message.Silent;
            this.logger = message.Logger;
        }

        /// <summary> 
        /// Initialize internal variables.
        /// </summary>
        private void Initialize()
        {
            this.headerPart = new MimeMessage();

            this.attachments = new AttachmentCollection();
            this.attachments.Owner = this;
            this.alternateViews = new AlternateViewCollection();
            this.linkedResources = new LinkedResourceCollection();

            this.isReport = false;

#if SMIME
            this.recipients = new SubjectInfoCollection();
            this.signers = new SubjectInfoCollection();
#endif

            this.unparsedContent = null;
            this.state = SecurityState.None;
            this.previousState = SecurityState.None;
            this.signedPart = null;

            this.protectedPart = null;
            this.envelopedPart = null;
        }

        internal static MailMessage FromMimeMessage(MimeMessage message)
        {
            return new MailMessage(message);
        }

        public string EnvelopeId
        {
            get { return this.headerPart.EnvelopeId; }
            set { this.headerPart.EnvelopeId = value; }
        }

        public MailPriority Priority
        {
            get { return (MailPriority)this.headerPart.Priority; }
            set { this.headerPart.Priority = (MailPriority)value; }
        }

        /// <summary>
        /// Importance is read from Importance or else from X-Importance. Any value containing "low"
        /// maps to Low, and any containing "hi" maps to High. Otherwise the value maps to Normal.
        /// </summary>
        internal ImportanceLevel Importance
        {
            get
            {
                Header header = this.headerPart.Headers["Importance"];
                if (header == null)
                    header = this.headerPart.Headers["X-Importance"];

                if (header == null)
                    return ImportanceLevel.Normal;

                string value = header.Raw.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (value.IndexOf("low") >= 0)
                    return ImportanceLevel.Low;
                else if (value.IndexOf("hi") >= 0)
                    return ImportanceLevel.High;
                else if (value.Length == 1)
                {
                    // A single-character value is read as a numeric importance code.
                    int importance = value[0];
                    if (importance == '2')
                        return ImportanceLevel.High;
                    else if (importance == '1')
                        return ImportanceLevel.High;
                }

                return ImportanceLevel.Normal;
            }
            set
            {
                string importanceValue;
                switch (value)
                {
                    case ImportanceLevel.Low:
                        importanceValue = "Low";
                        break;
                    case ImportanceLevel.Normal:
                        importanceValue = "Normal";
                        break;
                    case ImportanceLevel.High:
                        importanceValue = "High";
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value", value, "Invalid importance.");
                }
                // Writing stores the value in Importance and removes X-Importance, so reading it
                // back cannot pick up a stale X-Importance value.
                this.headerPart.Headers["Importance"] = new Header("Importance", importanceValue);
                this.headerPart.Headers.Remove("X-Importance");
            }
        }

        private Attachment FindAttachment(string mediaType, string fileName)
        {
            foreach (Attachment item in this.Attachments)
            {
                if (item.ContentType.MediaType == mediaType)
                {
                    if ((fileName == null) || (item.FileName == fileName))
                        return item;
                }
            }

            return null;
        }

        private AlternateView FindAlternateView(string mediaType)
        {
            int index;
            return this.FindAlternateView(mediaType, out index);
        }

        private AlternateView FindAlternateView(string mediaType, out int index)
        {
            index = 0;
            while (index < this.AlternateViews.Count)
            {
                if (this.AlternateViews[index].ContentType.MediaType == mediaType)
                {
                    return this.AlternateViews[index];
                }
                index++;
            }
            return null;
        }

        private AttachmentBase FindRtfBody()
        {
            int index;
            return this.FindRtfBody(out index);
        }

        /// <summary>
        /// An RTF body is searched in this order: a text/rtf view, then an application/rtf view,
        /// then an application/rtf attachment. index is -1 when the body is an attachment or is not
        /// found.
        /// </summary>
        private AttachmentBase FindRtfBody(out int index)
        {
            index = -1;
            AttachmentBase rtf = this.FindAlternateView("text/rtf", out index);
            if (rtf == null)
                rtf = this.FindAlternateView("application/rtf", out index);
            if (rtf == null)
                rtf = this.FindAttachment("application/rtf", null);
            return rtf;
        }

        public bool HasBodyHtml
        {
            get
            {
                AlternateView view = this.FindAlternateView("text/html");
                return (view != null);
            }
        }

        public bool HasBodyText
        {
            get
            {
                AlternateView view = this.FindAlternateView("text/plain");
                return (view != null);
            }
        }

        public string BodyHtml
        {
            get
            {
                AlternateView bodyHtml = this.FindAlternateView("text/html");
                if (bodyHtml == null)
                    return "";
                return bodyHtml.ContentString;
            }
            set
            {
                // A message whose multipart structure was kept unparsed has no editable view list.
                // Changing the body would be silently ignored, so it throws.
                if (unparsedContent != null)
                    throw new MailException("Modifying message content is not possible for messages loaded without parsing the MIME tree.");

                AlternateView alternateView = this.FindAlternateView("text/html");
                // null or "" removes the HTML view. An empty HTML body is never stored.
                if ((value == null) || value.Length == 0)
                {
                    if (alternateView != null)
                        this.AlternateViews.Items.Remove(alternateView);
                    return;
                }
                else if (alternateView == null)
                {
                    MimeEntity messagePart = new MimeEntity();
                    alternateView = new AlternateView(messagePart);
                    this.AlternateViews.Add(alternateView);
                }
                value = NormalizeLineBreaks(value);
                if (defaultCharset != null)
                    alternateView.SetContent(value, "text/html", defaultCharset);
                else
                    alternateView.SetContent(value, "text/html");
                // The part remembers the default charset, which may be null, so that saving
                // encodes the content the same way.
                alternateView.Entity.DefaultCharset = defaultCharset;
            }
        }
        public string BodyText
        {
            get
            {
                AlternateView bodyText = this.FindAlternateView("text/plain");
                if (bodyText == null)
                    return "";
                return bodyText.ContentString;
            }
            set
            {
                if (unparsedContent != null)
                    throw new MailException("Modifying message content is not possible for messages loaded without parsing the MIME tree.");

                AlternateView alternateView = this.FindAlternateView("text/plain");
                // Only null removes the plain view. An empty string keeps an empty text/plain
                // view.
                if (value == null)
                {
                    if (alternateView != null)
                        AlternateViews.Items.Remove(alternateView);
                    return;
                }
                else if (alternateView == null)
                {
                    MimeEntity messagePart = new MimeEntity();
                    alternateView = new AlternateView(messagePart);
                    // A new plain view is inserted first, so text/plain comes before richer views
                    // in multipart/alternative.
                    this.AlternateViews.Insert(0, alternateView);
                }
                value = NormalizeLineBreaks(value);
                if (defaultCharset != null)
                    alternateView.SetContent(value, "text/plain", defaultCharset);
                else
                    alternateView.SetContent(value, "text/plain");
                alternateView.Entity.DefaultCharset = defaultCharset;
            }
        }

        /// <summary>
        /// LF becomes CRLF. CR, DEL and other control characters except tab are dropped, so
        /// "a\r\nb" stays "a\r\nb" and "a\rb" becomes "ab".
        /// </summary>
        private static string NormalizeLineBreaks(string text)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if ((c >= ' ') && (c != '\x007f'))
                {
                    builder.Append(c);
                }
                else
                {
                    switch (c)
                    {
                        case '\t':
                            builder.Append(c);
                            break;

                        case '\n':
                            builder.Append("\r\n");
                            break;
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Removes every header whose name does not start with "content-". The part can then be
        /// nested without carrying message-level headers.
        /// </summary>
        private static void KeepContentHeaders(MimeEntity part)
        {
            for (int i = 0; i < part.Headers.Count; i++)
            {
                Header header = part.Headers[i];
                string str = header.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (!str.StartsWith("content-"))
                {
                    part.Headers.RemoveAt(i);
                    i--;
                }
            }
        }

        /// <summary>
        /// Every content header in the target is replaced by the source's. Other headers are
        /// appended, not merged, so a name present in both ends up twice.
        /// </summary>
        private static void CopyHeaders(MimeEntity source, MimeEntity target, bool skipContentHeaders)
        {
            int i;

            // Remove headers that start with "content-" from the target.

            for (i = 0; i < target.Headers.Count; i++)
            {
                Header header = target.Headers[i];
                string str = header.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (str.StartsWith("content-"))
                {
                    target.Headers.RemoveAt(i);
                    i--;
                }
            }

            // Insert headers from the source into the target.

            for (i = 0; i < source.Headers.Count; i++)
            {
                Header header = source.Headers[i];
                string str = header.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                // A clone is stored, so later edits to the source part do not change the target.
                header = header.Clone();

                if (str.StartsWith("content-"))
                {
                    if (!skipContentHeaders)
                        target.Headers[str] = header;
                }
                else
                {
                    target.Headers.Add(header);
                }
            }
        }

        /// <summary>
        /// The top-level part type needs a full message-part copy. Nested parts use the generic
        /// part copy.
        /// </summary>
        private static MimeEntity ClonePart(AlternateView view, Type partType)
        {
            if (partType == typeof(MimeMessage))
                return view.Entity.CloneMessage();
            return view.Entity.Clone();
        }
        /// <summary>
        /// With no views, an empty part is created. A single view is used as it is, except for a
        /// top-level non-plain view without flag T, which is wrapped in multipart/alternative.
        /// Signing and encryption always use the single view as it is.
        /// </summary>
        private MimeEntity CreateAlternativePart(Type partType, bool topLevel, bool forSecuring)
        {
            switch (this.alternateViews.Count)
            {
                case 0:
                    return (MimeEntity)Activator.CreateInstance(partType);

                case 1:
                    bool flag = (this.config & MimeOptions.SingleViewUnwrapped) != 0;
                    if (((!flag && !forSecuring) && topLevel) && (this.alternateViews[0].ContentType.MediaType != "text/plain"))
                        break;
                    return MailMessage.ClonePart(this.alternateViews[0], partType);
            }

            MimeEntity containerMessagePart = (MimeEntity)Activator.CreateInstance(partType);
            // An empty value here blanks that field on the container, so it does not take one over
            // from a view.
            containerMessagePart.Preamble = "";
            containerMessagePart.ContentType = new ContentType("multipart/alternative");
            for (int i = 0; i < this.AlternateViews.Count; i++)
            {
                containerMessagePart.Parts.Add(MailMessage.ClonePart(this.AlternateViews[i], typeof(MimeEntity)));
            }
            return containerMessagePart;
        }

        /// <summary>
        /// Linked resources need a multipart/related wrapper. Its "type" parameter names the media
        /// type of the first (root) child.
        /// </summary>
        private MimeEntity CreateRelatedPart(Type partType, bool topLevel, bool forSecuring)
        {
            if (this.LinkedResources.Count == 0)
                return this.CreateAlternativePart(partType, topLevel, forSecuring);

            // The inner alternative part is never top-level, so a single view is not wrapped a
            // second time.
            MimeEntity childPart = this.CreateAlternativePart(typeof(MimeEntity), false, forSecuring);
            MimeEntity containerMessagePart = (MimeEntity)Activator.CreateInstance(partType);
            containerMessagePart.ContentType = new ContentType("multipart/related");
            containerMessagePart.ContentType.Parameters["type"] = childPart.ContentType.MediaType;
            containerMessagePart.Parts.Add(childPart);
            for (int i = 0; i < this.LinkedResources.Count; i++)
            {
                containerMessagePart.Parts.Add(this.LinkedResources[i].Entity.Clone());
            }
            return containerMessagePart;

        }

        internal MimeMessage GetMimeMessage()
        {
            return this.GetMimeMessage(true);
        }

        /// <summary>
        /// Unparsed content is written back exactly as loaded. This means edits to views and
        /// attachments never reach the output.
        /// </summary>
        private MimeEntity CreateContentPart(Type partType, bool forSecuring)
        {
            if (this.unparsedContent != null)
                return this.unparsedContent.Clone();

            if (this.Attachments.Count > 0)
            {
                MimeEntity containerMessagePart = this.CreateRelatedPart(typeof(MimeEntity), false, forSecuring);

                MimeEntity mixedPart = (MimeEntity)Activator.CreateInstance(partType);
                // multipart/report is used only for a report with exactly one view and at least
                // one attachment. Any other mix is saved as multipart/mixed.
                if ((this.isReport && (this.AlternateViews.Count == 1)) && (this.Attachments.Count >= 1))
                    mixedPart.ContentType = new ContentType("multipart/report");
                else
                    mixedPart.ContentType = new ContentType("multipart/mixed");
                mixedPart.Parts.Add(containerMessagePart);
                for (int i = 0; i < this.Attachments.Count; i++)
                {
                    mixedPart.Parts.Add(this.Attachments[i].ToEntity());
                }
                return mixedPart;
            }

            return this.CreateRelatedPart(partType, true, forSecuring);
        }

        /// <summary>
        /// A protected message is saved from its stored protected part, not rebuilt. Clearing the
        /// signature pointer without setting this part makes save fail, which keeps the signed
        /// bytes from being re-created.
        /// </summary>
        private MimeMessage GetMimeMessage(bool includeHeaders)
        {
            MimeMessage parentPart;
            if (this.state == SecurityState.None)
                parentPart = (MimeMessage)this.CreateContentPart(typeof(MimeMessage), false);
            else
            {
                if (this.protectedPart == null)
                    throw new MailException("Cannot save or encrypt the message because the signed content has been modified. Remove the signature first.");

                parentPart = this.protectedPart.CloneMessage();
                // Only the protected part's content headers are kept, and the message headers are
                // laid over them below.
                MailMessage.KeepContentHeaders(parentPart);
            }

            if (includeHeaders)
            {
                MailMessage.CopyHeaders(this.headerPart, parentPart, false);
                parentPart.EnvelopeId = this.headerPart.EnvelopeId;
                // These fields are copied from the header part only when the target's ReadOnly is
                // false.
                if (!parentPart.ReadOnly)
                {
                    parentPart.Preamble = this.headerPart.Preamble;
                    parentPart.Epilogue = this.headerPart.Epilogue;
                }
            }

            parentPart.Options = this.config;
            parentPart.DefaultCharset = this.defaultCharset;
            return parentPart;
        }

        /// <summary>
        /// A FileStream that reports end of stream once the first blank line (LF LF, or LF CR LF)
        /// has been returned. Parsing then sees only the header block.
        /// </summary>
        private class HeaderFileStream : FileStream
        {
            /// <summary>
            /// Four bytes are enough to hold the longest terminator, CR LF CR LF, when it spans two
            /// reads.
            /// </summary>
            private const int TailLength = 4;

            public HeaderFileStream(string path)
                : base(path, FileMode.Open)
            {
                this.tail = new byte[4];
            }

            /// <summary>
            /// A negative index reaches back into the previous read. For example, -1 maps to
            /// tail[3], the last byte of the earlier buffer.
            /// </summary>
            private byte GetByte(byte[] buffer, int index)
            {
                return (index < 0) ? this.tail[4 + index] : buffer[index];
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                if (this.endOfHeaders)
                    return 0;

                int read = base.Read(buffer, offset, count);
                if (read == 0)
                    return read;

                for (int i = 0; i < read; i++)
                {
                    if (buffer[i] == 10)
                    {
                        int position = i - 1;
                        byte previous = this.GetByte(buffer, position);
                        if (previous == 13)
                        {
                            position--;
                            previous = this.GetByte(buffer, position);
                        }
                        if (previous == 10)
                        {
                            // The returned count is cut just after the terminating LF. The caller
                            // never sees body bytes, and later reads return 0.
                            read = i + 1;
                            this.endOfHeaders = true;
                            break;
                        }
                    }
                }
                // tail keeps the last four bytes seen, so the next read can find a blank line that
                // started in this one.
                if (!this.endOfHeaders)
                {
                    if (read >= 4)
                    {
                        Array.Copy(buffer, (offset + read) - 4, this.tail, 0, 4);
                    }
                    else
                    {
                        // On a short read, the older tail bytes shift left by read positions and
                        // the new bytes fill the end. For example, with read = 1, tail[1..2] moves
                        // to tail[0..1], and buffer[0] lands in tail[3].
                        Array.Copy(this.tail, read, this.tail, 0, 3 - read);
                        Array.Copy(buffer, 0, this.tail, 4 - read, read);
                    }
                }
                this.BytesRead += read;
                return read;
            }

            public long BytesRead;
            private bool endOfHeaders;
            private readonly byte[] tail;
        }

#if SMIME
        public SubjectInfoCollection Recipients
        {
            get { return this.recipients; }
        }

        public SubjectInfoCollection Signers
        {
            get { return this.signers; }
        }
#endif

        public bool IsEncrypted
        {
            get
            {
                switch (this.state)
                {
                    case SecurityState.Encrypted:
                    case SecurityState.EncryptedSigned:
                    case SecurityState.SignedEncrypted:
                        return true;

                    case SecurityState.Signed:
                        return false;
                }

                return false;
            }
        }

        public bool IsSigned
        {
            get
            {
                switch (this.state)
                {
                    case SecurityState.Signed:
                    case SecurityState.SignedEncrypted:
                        return true;

                    case SecurityState.EncryptedSigned:
                        return false;
                }

                return false;
            }
        }

        public bool Decryptable
        {
            get
            {
                if (!this.IsEncrypted)
                    return false;

                if (this.envelopedPart == null)
                    return false;

                return this.envelopedPart.CanDecrypt;
            }
        }

        public MessageEncryptionAlgorithm EncryptionAlgorithm
        {
            get
            {
                if ((!this.IsEncrypted) || (this.envelopedPart == null))
                    return MessageEncryptionAlgorithm.None;
                // Each standard algorithm OID from the CMS content-encryption info is mapped to
                // the enum. Any other OID reports Unsupported.
                switch (this.envelopedPart.EncryptionAlgorithmOid)
                {
                    case "2.16.840.1.101.3.4.1.2": return MessageEncryptionAlgorithm.AES128;
                    case "2.16.840.1.101.3.4.1.22": return MessageEncryptionAlgorithm.AES192;
                    case "2.16.840.1.101.3.4.1.42": return MessageEncryptionAlgorithm.AES256;
                    case "1.2.840.113549.3.7": return MessageEncryptionAlgorithm.TripleDES;
                    case "1.3.14.3.2.7": return MessageEncryptionAlgorithm.DES;
                    case "1.2.840.113549.3.2": return MessageEncryptionAlgorithm.RC2;
                    case "1.2.643.2.2.21": return MessageEncryptionAlgorithm.GOST_28147_89;
                    default: return MessageEncryptionAlgorithm.Unsupported;
                }
            }
        }

        /// <summary>
        /// The three content collections always change read-only state together.
        /// </summary>
        private void SetReadOnly(bool readOnly)
        {
            this.attachments.ReadOnly = readOnly;
            this.alternateViews.ReadOnly = readOnly;
            this.linkedResources.ReadOnly = readOnly;
        }

        public MailDateTime Date
        {
            get
            {
                MailDateTime date = this.headerPart.Date;
                if (date == null)
                    date = this.ReceivedDate;
                // A date more than ten years after the current year is treated as invalid, and
                // null is returned.
                if ((date == null) || (date.UniversalTime.Year > (DateTime.Now.Year + 10)))
                    return null;
                return date;
            }
            set { this.headerPart.Date = value; }
        }

        public MailDateTime ReceivedDate
        {
            get
            {
                MailDateTime date = null;
                // The first Received header is used. The date is the text after its last ';', and
                // a parse failure gives null.
                string raw = this.Headers.GetRaw("received");
                if (raw != null)
                {
                    int index = raw.LastIndexOf(';');
                    if (index >= 0)
                        raw = raw.Substring(index + 1);
                    try
                    {
                        Header header = new Header("date", raw);
                        date = header.Value as MailDateTime;
                    }
                    catch
                    {
                    }
                }
                if ((date == null) || (date.UniversalTime.Year > (DateTime.Now.Year + 10)))
                    return null;
                return date;
            }
        }

        public MailAddressCollection From
        {
            get { return this.headerPart.From; }
            set { this.headerPart.From = value; }
        }

        public MailAddress Sender
        {
            get { return this.headerPart.Sender; }
            set { this.headerPart.Sender = value; }
        }

        public MailAddressCollection ReplyTo
        {
            get { return this.headerPart.ReplyTo; }
            set { this.headerPart.ReplyTo = value; }
        }

        public MailAddressCollection To
        {
            get { return this.headerPart.To; }
            set { this.headerPart.To = value; }
        }

        public MailAddressCollection Cc
        {
            get { return this.headerPart.Cc; }
            set { this.headerPart.Cc = value; }
        }

        public MailAddressCollection Bcc
        {
            get { return this.headerPart.Bcc; }
            set { this.headerPart.Bcc = value; }
        }

        public MessageIdentifier MessageIdentifier
        {
            get { return this.headerPart.MessageId; }
            set { this.headerPart.MessageId = value; }
        }

        public MessageIdentifierCollection InReplyTo
        {
            get { return this.headerPart.InReplyTo; }
            set { this.headerPart.InReplyTo = value; }
        }

        public string Subject
        {
            // Tabs left by header unfolding become spaces in the subject that callers see.
            get { return this.headerPart.Subject.Replace('\t', ' '); }
            set { this.headerPart.Subject = value; }
        }

        public HeaderCollection Headers
        {
            get { return this.headerPart.Headers; }
        }

        public AttachmentCollection Attachments
        {
            get { return this.attachments; }
        }

        public AlternateViewCollection AlternateViews
        {
            get { return this.alternateViews; }
        }

        public LinkedResourceCollection LinkedResources
        {
            get { return this.linkedResources; }
        }

        public System.Text.Encoding DefaultCharset
        {
            get { return this.defaultCharset; }
            set { this.defaultCharset = value; }
        }

        internal MimeOptions Options
        {
            get { return this.config; }
            set { this.config = value; }
        }

        public MailMessageConfig Config
        {
            get { return (MailMessageConfig)this.config; }
            set { this.config = (MimeOptions)value; }
        }

        public event MimeUnparsableHeaderEventHandler UnparsableHeader
        {
            add { this.unparsableHeader += value; }
            remove { this.unparsableHeader -= value; }
        }

        public void Load(Stream input)
        {
            // The first eight bytes are read in a loop, because a stream may return fewer bytes
            // than asked for even before its end.
            byte[] buffer = new byte[8];
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = input.Read(buffer, offset, buffer.Length - offset);
                if (read == 0)
                    break;
                offset += read;
            }
            // The eight bytes are compared, as one little-endian Int64, against the compound-file
            // signature used by MSG files. Shorter input always takes the MIME path.
            if ((offset == buffer.Length) && (BitConverter.ToInt64(buffer, 0) == -2226271756974174256L))
            {
                MsgFile msg = new MsgFile();
                // The MSG reader starts again at position 0, so the stream must support seeking.
                // The bytes already peeked are not replayed here.
                if (!input.CanSeek)
                    throw new NotSupportedException("Only seekable streams are supported for loading MSG files.");
                input.Position = 0L;
                try
                {
                    // Bit 0x200000 of the config is passed on to the MSG reader as two reader
                    // options.
                    if ((((long)this.Options) & 0x200000L) == 0x200000L)
                    {
                        msg.Options.c_F5G = true;
                        msg.Options.c_G5G = true;
                    }

                    msg.Load(input);
                    this.LoadFrom(msg);
                }
                catch (OpenMcdf.FileFormatException exception)
                {
                    throw new MailException("Error while parsing compound MSG file.", exception);
                }
                catch (EndOfStreamException exception2)
                {
                    throw new MailException("Error while parsing compound MSG file.", exception2);
                }
            }
            else
            {
                MimeMessage part = new MimeMessage();
                part.Options = this.config;
                part.DefaultCharset = this.defaultCharset;
                part.UnparsableHeader += unparsableHeader;
                part.Silent = this.silent;
                part.Logger = this.logger;
                // The peeked bytes are handed back in front of the rest of the input. This means
                // non-seekable streams are parsed from their first byte.
                part.Load(new PrefixedStream(buffer, input, offset));
                this.LoadFrom(part);
            }
        }

        public void Load(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            if (fileName.Length == 0)
                throw new ArgumentException("Argument cannot be empty.", "fileName");

            // The file is opened read-only and closed after parsing, even when Load throws.
            using (Stream stream = File.OpenRead(fileName))
            {
                this.Load(stream);
            }
        }

        public void Load(byte[] data)
        {
            // The array is wrapped without copying and marked non-writable. Changing data during
            // Load changes what gets parsed.
            MemoryStream stream = new MemoryStream(data, false);
            this.Load(stream);
        }

        /// <summary>
        /// A single part goes to the views if it is text, or to the attachments otherwise. A signed
        /// part of type D contributes its content as the body and its extra part as attachments.
        /// </summary>
        private void AddBodyPart(MimeEntity part)
        {
            if (!part.IsMultipart)
            {
                if ((part.Kind == MimeEntityKind.Signed) && (part.InnerContent != null))
                {
                    this.AddBodyPart(part.InnerContent);
                    if (part.SignaturePart != null)
                        this.AddAttachments(part.SignaturePart);
                }
                else if (part.ContentType.MediaType.StartsWith("text/"))
                {
                    this.AlternateViews.Add(new AlternateView(part));
                }
                else
                {
                    this.Attachments.Add(new Attachment(part, this.attachments));
                }
            }
            else
            {
                switch (part.ContentType.MediaType)
                {
                    case "multipart/mixed":
                    case "multipart/signed":
                    case "multipart/report":
                    case "multipart/specific":
                        // In mixed-style containers, the first child of type B or the first child
                        // not marked "attachment" becomes the body. Every later child is added as
                        // an attachment, nested parts included.
                        if (part.Parts.Count > 0)
                        {
                            bool bodyFound = false;
                            for (int i = 0; i < part.Parts.Count; i++)
                            {
                                MimeEntity child = part.Parts[i];
                                if (!bodyFound)
                                {
                                    if (child.Kind == MimeEntityKind.Multipart)
                                    {
                                        this.AddBodyPart(child);
                                        bodyFound = true;
                                        continue;
                                    }
                                    ContentDisposition contentDisposition = child.ContentDisposition;
                                    if ((contentDisposition == null) || (contentDisposition.Disposition != "attachment"))
                                    {
                                        this.AddBodyPart(child);
                                        bodyFound = true;
                                        continue;
                                    }
                                }
                                this.AddAttachments(child);
                            }
                        }
                        else if (part.InnerContent != null)
                        {
                            this.AddBodyPart(part.InnerContent);
                        }
                        return;

                    case "multipart/alternative":
                        for (int j = 0; j < part.Parts.Count; j++)
                        {
                            this.AddBodyPart(part.Parts[j]);
                        }
                        return;

                    case "multipart/related":
                        this.AddRelatedParts(part);
                        return;
                }
                // Multipart types not listed above are flattened into attachments.
                this.AddAttachments(part);
            }
        }
        /// <summary>
        /// The root is the part whose Content-ID equals the "start" parameter. Failing that, it is
        /// the first part matching the "type" parameter, and otherwise the first part.
        /// </summary>
        private void AddRelatedParts(MimeEntity container)
        {
            MimeEntity bodyPart = null;

            if (container.Parts.Count == 0)
                return;

            string start = container.ContentType.Parameters["start"];
            if (start != null)
            {
                foreach (MimeEntity part in container.Parts)
                {
                    string id = part.ContentId != null ? part.ContentId.ToString() : null;
                    if (id == start)
                    {
                        bodyPart = part;
                        break;
                    }
                }
            }

            if (bodyPart == null)
            {
                bodyPart = container.Parts[0];
                string type = container.ContentType.Parameters["type"];
                if (type != null)
                {
                    foreach (MimeEntity part in container.Parts)
                    {
                        if (part.ContentType.MediaType == type)
                        {
                            bodyPart = part;
                            break;
                        }
                    }
                }
            }

            // Only a text root or a multipart/alternative root is understood. For any other root
            // the whole container is kept as attachments.
            if (bodyPart.IsMultipart)
            {
                if (bodyPart.ContentType.MediaType != "multipart/alternative")
                {
                    this.AddAttachments(container);
                    return;
                }
                this.AddBodyPart(bodyPart);
            }
            else if (bodyPart.ContentType.MediaType.StartsWith("text/"))
            {
                this.AddBodyPart(bodyPart);
            }
            else // must be truly related, because we don't know how to handle other cases.
            {
                this.AddAttachments(container);
                return;
            }

            for (int i = 0; i < container.Parts.Count; i++)
            {
                MimeEntity part = container.Parts[i];
                if (part == bodyPart)
                    continue;
                // A sibling whose type is not A is wrapped as an attached message and keeps its
                // name.
                if (part.Kind != MimeEntityKind.Simple)
                {
                    Attachment attachment = new Attachment(FromMimeMessage(part.CloneMessage()), part.FileName, this.attachments);
                    this.Attachments.Add(attachment);
                }
                else
                {
                    ContentDisposition contentDisposition = part.ContentDisposition;
                    // An "attachment" part with neither Content-Location nor Content-ID cannot be
                    // referenced from the body, so it stays an ordinary attachment.
                    if ((contentDisposition != null) && (contentDisposition.Disposition == "attachment") &&
                         (part.Headers["Content-Location"] == null) && (part.Headers["Content-ID"] == null))
                    {
                        Attachment attachment = new Attachment(part, this.attachments);
                        this.Attachments.Add(attachment);
                    }
                    else
                    {
                        LinkedResource linkedResource = new LinkedResource(part);
                        this.LinkedResources.Add(linkedResource);
                    }
                }
            }

        }
        /// <summary>
        /// Nested multiparts are flattened depth-first, and each leaf becomes an attachment.
        /// </summary>
        private void AddAttachments(MimeEntity part)
        {
            if (!part.IsMultipart)
            {
                this.Attachments.Add(new Attachment(part, this.attachments));
            }
            else
            {
                for (int i = 0; i < part.Parts.Count; i++)
                {
                    this.AddAttachments(part.Parts[i]);
                }
            }
        }
        /// <summary>
        /// All previous content and security state is reset before loading. Content headers are
        /// left out of the header part, because they belong to the body structure.
        /// </summary>
        private void LoadFrom(MimeMessage message)
        {
            this.Initialize();
            this.isReport = message.ContentType.MediaType == "multipart/report";
            MailMessage.CopyHeaders(message, this.headerPart, true);
            this.headerPart.Preamble = message.Preamble;
            this.headerPart.Epilogue = message.Epilogue;
            this.headerPart.EnvelopeId = message.EnvelopeId;
            this.ProcessContent(message);
        }

        private void ProcessContent(MimeEntity part)
        {
            ExtractContent(part);

            // TNEF expansion, RTF-to-HTML conversion and uuencode expansion are all skipped when
            // config flag B or J is set.
            if ((this.config & (MimeOptions.NoContentProcessing | MimeOptions.HeadersOnly)) == 0)
            {
                // Post-processing changes the collections. Read-only state is lifted for that time
                // and restored afterwards.
                bool wasReadOnly = this.attachments.ReadOnly;
                if (wasReadOnly)
                    this.SetReadOnly(false);

                try { TnefDecoder.Check(this, false); }
                catch (Exception exception) { if ((this.config & MimeOptions.IgnoreInvalidMime) == 0) { throw new MailException("Invalid TNEF message.", exception); } }

                this.BuildHtmlViewFromRtf(false);
                this.ExpandUuencodedAttachments();

                if (wasReadOnly)
                    this.SetReadOnly(true);
            }
        }

        const string RtfImagePrefix = "<img border=0 src=\"cid:embedded-rtf-attachment-id";
        /// <summary>
        /// Both RTF image constants match the placeholders the RTF-to-HTML conversion writes for
        /// embedded pictures. A placeholder is found by prefix first and then resolved per
        /// attachment with RtfImageFormat.
        /// </summary>
        const string RtfImageFormat = "<img border=0 src=\"cid:{0}\">";
        /// <summary>
        /// Builds an HTML view from an RTF body when none exists. With force set, it instead
        /// re-scans an existing HTML view for attachments it references. Either way, referenced
        /// attachments that hold an OLE-wrapped stream are moved into LinkedResources.
        /// </summary>
        internal void BuildHtmlViewFromRtf(bool force)
        {
            int pos;
            AlternateView plain;
            AlternateView html = FindAlternateView("text/html");
            AttachmentBase rtf = FindRtfBody(out pos);
            string body;
            bool rtfBody = false;
            if (html != null)
            {
                // Without force, an existing HTML view is taken as authoritative, and nothing is
                // converted or moved.
                if (!force)
                    return; // suppose original html is already in the alternate views

                body = html.ContentString;
                if (body == null)
                    return;
                rtfBody = true;
            }
            else if (rtf != null)
            {
                Encoding rtfEncoding = CharsetMap.GetEncoding("eightbit");
                string rtfText = rtf.Entity.GetText(rtfEncoding);
                MsgRtfBody rtfParser = new MsgRtfBody(rtfText);
                // RTF that carries encapsulated HTML is unwrapped directly. That result is then
                // scanned for cid references like any HTML body.
                if (rtfParser.FromHtml)
                {
                    body = rtfParser.GetEncapsulatedHtml();
                    rtfBody = true;
                }
                else if ((config & MimeOptions.NoRtfConversion) == 0)
                {
                    body = rtfParser.GetHtml();
                    if (body == null)
                        return;

                    if (body.IndexOf(RtfImagePrefix, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        for (int i = 0; i < this.Attachments.Count; i++)
                        {
                            Attachment attachment = this.Attachments[i];
                            string contentId = attachment.Entity.Headers.GetRaw("X-Content-ID");
                            if (contentId == null)
                                continue;

                            // X-Content-ID is removed before the attachment is examined. A second
                            // pass therefore never handles the same attachment again.
                            attachment.Entity.Headers.Remove("X-Content-ID");

                            bool wrappedByOleStream;
                            using (Stream stream = attachment.GetContentStream())
                            {
                                wrappedByOleStream = MsgAttachment.IsOleStream(stream);
                            }

                            if (wrappedByOleStream)
                            {
                                if (body.IndexOf(string.Format(RtfImageFormat, contentId), StringComparison.OrdinalIgnoreCase) >= 0)
                                {
                                    this.AddLinkedResource(attachment, contentId);
                                    // The i-- keeps the loop on the element that slides into the
                                    // removed slot.
                                    this.Attachments.RemoveAt(i--);
                                }
                            }
                            else
                            {
                                // When the attachment is not OLE-wrapped, the image placeholder is
                                // replaced with a visible name. For example, a placeholder for
                                // "pic.png" becomes " <<pic.png>> " in the rendered HTML.
                                body = body.Replace(string.Format(RtfImageFormat, contentId), string.Format(" &lt;&lt;{0}&gt;&gt; ", attachment.FileName));
                            }
                        }
                    }
                }
                else return;

                plain = new AlternateView();
                plain.SetContent(body, "text/html", Encoding.UTF8);
                // pos is the index of the RTF alternate view. The new HTML view takes that slot,
                // so view order is kept; when the RTF came from an attachment, pos is negative and
                // the view is appended.
                if (pos < 0)
                    alternateViews.Add(plain);
                else
                    alternateViews.Insert(pos, plain);
            }
            else
            {
                return;
            }
            if (rtfBody)
            {
                pos = 0;
                int bodyPos = 0;
                // Only attachments whose Content-ID appears as "cid:<id>" in the body are
                // candidates. An empty id is skipped, because "cid:" alone would match any
                // reference.
                while (pos < this.Attachments.Count)
                {
                    Attachment attachment = this.Attachments[pos];
                    if (attachment.ContentIdentifier != null)
                    {
                        string cid = attachment.ContentIdentifier.Id;
                        if ((cid != null) && (cid.Length > 0) && (body.IndexOf("cid:" + cid, StringComparison.Ordinal) >= 0))
                        {
                            bool wrappedByOleStream;
                            using (Stream stream = attachment.GetContentStream())
                            {
                                wrappedByOleStream = MsgAttachment.IsOleStream(stream);
                            }

                            if (wrappedByOleStream)
                            {
                                this.AddLinkedResource(attachment, cid);
                                // pos-- offsets the pos++ below, so the element moved into this
                                // slot is not skipped.
                                this.Attachments.RemoveAt(pos--);
                            }
                        }
                    }
                    pos++;
                    bodyPos++;
                }
            }
        }

        private void AddLinkedResource(Attachment attachment, string contentId)
        {
            LinkedResource lr = new LinkedResource();
            lr.Entity.Options = MimeOptions.ForceInline;
            lr.SetContent(attachment.GetContentStream(), attachment.FileName, attachment.MediaType);
            lr.ContentIdentifier = new MessageIdentifier(contentId);
            this.LinkedResources.Add(lr);
        }

        private void ExpandUuencodedAttachments()
        {
            int i;
            for (i = 0; i < this.attachments.Count; i++)
            {
                Attachment attach = this.attachments[i];
                MimeEntity child = attach.Entity;
                if (child == null)
                    continue;

                // Only attachments with uuencode transfer encoding are expanded. The second call
                // is a fallback used only when the first call finds no parts.
                if (child.ContentTransferEncoding.ToString() != "uuencode")
                    continue;

                MimeEntity[] parts = UuencodedContent.ExtractParts(child, false);
                if (parts.Length == 0)
                    parts = UuencodedContent.ExtractParts(child, true);
                if (parts.Length > 0)
                {
                    // The encoded attachment is replaced by its decoded parts, and i-- re-checks
                    // the slot the removal shifted into.
                    this.attachments.RemoveAt(i);
                    i--;
                    for (int j = 0; j < parts.Length; j++)
                    {
                        this.attachments.Add(new Attachment(parts[j], this.attachments));
                    }
                }
            }
        }

        /// <summary>
        /// Security layers are walked from the outside in. The first layer of either kind becomes
        /// protectedPart, and the content below is parsed only for signed data.
        /// </summary>
        private void ExtractContent(MimeEntity part)
        {
            switch (part.Kind)
            {
                case MimeEntityKind.Enveloped:
                    if (this.protectedPart == null)
                        this.protectedPart = part;
                    if (this.envelopedPart == null)
                    {
                        this.SetReadOnly(true);
                        this.envelopedPart = part;
#if SMIME
                        this.recipients = new SubjectInfoCollection(envelopedPart.c_Q3G.c_W4D);
#endif
                        // Encryption found inside a signature gives SignedEncrypted. Otherwise the
                        // state is Encrypted, and nothing further is parsed until Decrypt runs.
                        if (this.state == SecurityState.Signed)
                            this.state = SecurityState.SignedEncrypted;
                        else
                            this.state = SecurityState.Encrypted;
                        return;
                    }
                    break;

                case MimeEntityKind.Signed:
                    if (this.protectedPart == null)
                        this.protectedPart = part;
                    if (this.signedPart == null)
                    {
                        this.signedPart = part;
#if SMIME
                        this.signers = new SubjectInfoCollection(signedPart.c_A1G.c_BCE);
#endif
                        this.state = SecurityState.Signed;
                    }
                    this.ExtractContent(part.InnerContent);
                    return;
            }

            if (part.IsMultipart)
            {
                this.AddBodyPart(part);
            }
            else
            {
                ContentDisposition contentDisposition = part.ContentDisposition;
                string disposition = (contentDisposition != null) ? contentDisposition.Disposition : null;
                string mediaType = part.ContentType.MediaType;
                // A multipart that is not understood is kept whole as unparsed content. The
                // collections are locked so edits cannot be lost on save.
                if (mediaType.StartsWith("multipart/"))
                {
                    // Structure to scrape.
                    this.unparsedContent = part.Clone();
                    MailMessage.KeepContentHeaders(this.unparsedContent);
                    this.alternateViews.ReadOnly = true;
                    this.linkedResources.ReadOnly = true;
                    this.attachments.ReadOnly = true;
                }
                else if (mediaType.StartsWith("text/") && ((disposition == null) || (disposition == "inline")))
                {
                    // Text bodies are checked for embedded encoded blocks, and any found are added
                    // as attachments beside the view.
                    MimeEntity[] tnefParts = UuencodedContent.ExtractParts(part, false);
                    this.AlternateViews.Add(new AlternateView(part));
                    for (int i = 0; i < tnefParts.Length; i++)
                    {
                        this.Attachments.Add(new Attachment(tnefParts[i], this.attachments));
                    }
                }
                else
                {
                    this.Attachments.Add(new Attachment(part, this.attachments));
                }
            }

            // A signed message stays read-only, so its content matches what was signed.
            if (this.signedPart != null)
                this.SetReadOnly(true);
        }

        public void Save(Stream output)
        {
            this.Save(output, MailFormat.Mime);
        }

        public void Save(string fileName)
        {
            this.Save(fileName, MailFormat.Mime);
        }

        public void Save(Stream output, MailFormat format)
        {
            if (output == null)
                throw new ArgumentNullException("output");

            switch (format)
            {
                case MailFormat.Mime:
                    MimeMessage parentPart = this.GetMimeMessage();
                    parentPart.DefaultCharset = this.defaultCharset;
                    parentPart.Save(output);
                    break;

                case MailFormat.OutlookMsg:
                case MailFormat.OutlookTnef:
                    SaveMsg(output, format);
                    break;

                default:
                    throw new ArgumentOutOfRangeException("format", format, "Invalid message format.");
            }
        }

        public void Save(string fileName, MailFormat format)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");

            MimeMessage parentPart;
            switch (format)
            {
                case MailFormat.Mime:
                    parentPart = this.GetMimeMessage();
                    parentPart.DefaultCharset = this.defaultCharset;
                    break;

                case MailFormat.OutlookMsg:
                case MailFormat.OutlookTnef:
                    parentPart = null;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("format", format, "Invalid message format.");
            }

            // The file is opened only after the format has been checked. An invalid format
            // therefore never creates or truncates the file.
            Stream output = MailFileHelper.CreateFile(fileName, (message, error) => new MailException(message, error));
            try
            {
                if (parentPart == null)
                    SaveMsg(output, format);
                else
                    parentPart.Save(output);
            }
            finally
            {
                if (output != null)
                    output.Dispose();
            }
        }

        private void SaveMsg(Stream output, MailFormat format)
        {
#if OUTLOOKMSG // Outlook .msg/TNEF and the RTF body: the MAPI engine (MsgFile, MapiPropertyId, MsgPropertyCollection, MsgAttachment, ...) is not written (see README, Mail)
            try
            {
                MsgFile msg = this.CreateMsg(format);
                msg.Save(output);
            }
            catch (OpenMcdf.FileFormatException exception)
            {
                throw new MailException("Error while constructing compound MSG file.", exception);
            }
            catch (EndOfStreamException exception2)
            {
                throw new MailException("Error while constructing compound MSG file.", exception2);
            }
#else
            throw new NotSupportedException("Saving as Outlook .msg or TNEF is not supported in this build.");
#endif
        }

#if OUTLOOKMSG // Outlook .msg/TNEF and the RTF body: the MAPI engine (MsgFile, MapiPropertyId, MsgPropertyCollection, MsgAttachment, ...) is not written (see README, Mail)
        private MsgFile CreateMsg(MailFormat format)
        {
            MsgFile msg = new MsgFile();
            if (format == MailFormat.OutlookMsg)
                msg.IsMsgFormat = true;

            MimeMessage entityModel = this.GetMimeMessage(false);

            if (this.protectedPart != null)
            {
                // For this signature form the clear MIME body is stored, together with the
                // protected part's Content-Type.
                if ((this.protectedPart.Kind == MimeEntityKind.Signed) && this.protectedPart.c_A1G.c_DCE)
                {
                    entityModel.DefaultCharset = this.defaultCharset;
                    StringWriter sw = new StringWriter();
                    this.protectedPart.ContentType.Encode(sw);
                    msg.c_T6G(entityModel.c_U6G(), sw.ToString());
                }
                else
                {
                    // Other protected content is written as the raw CMS structure, along with its
                    // Content-Type and transfer encoding.
                    c_RY protectedStream = new c_RY();
                    switch (this.protectedPart.Kind)
                    {
                        case MimeEntityKind.Enveloped:
                            this.protectedPart.c_Q3G.Save(protectedStream);
                            break;

                        case MimeEntityKind.Signed:
                            this.protectedPart.c_A1G.Save(protectedStream);
                            break;

                        default:
                            throw new InvalidOperationException("Invalid message structure.");
                    }
                    StringWriter sw = new StringWriter();
                    this.protectedPart.ContentType.Encode(sw);
                    msg.c_V6G(protectedStream, sw.ToString(), this.protectedPart.ContentTransferEncoding.ToString());
                }
            }
            else
            {
                string messageClass = this.Headers.GetRaw("X-Outlook-MessageClass");
                if (messageClass != null)
                {
                    // Only these message classes are carried over from X-Outlook-MessageClass. Any
                    // other value leaves the default class.
                    if (messageClass.Equals("IPM.Post", StringComparison.InvariantCultureIgnoreCase)
                        || messageClass.Equals("REPORT.IPM.Note.IPNRN", StringComparison.InvariantCultureIgnoreCase))
                    {
                        msg.MessageClass = messageClass;
                    }
                }

                AlternateView textPart = this.FindAlternateView("text/plain");
                AlternateView htmlPart = this.FindAlternateView("text/html");
                AttachmentBase rtfPart = this.FindRtfBody();

                // The charset is taken from the first of the HTML, RTF and plain views that has
                // one.
                if (htmlPart != null && htmlPart.Charset != null)
                    SetMsgCharset(msg, htmlPart.Charset);
                else if (rtfPart != null && rtfPart.Charset != null)
                    SetMsgCharset(msg, rtfPart.Charset);
                else if (textPart != null && textPart.Charset != null)
                    SetMsgCharset(msg, textPart.Charset);

                if (htmlPart != null && htmlPart.ContentIdentifier != null)
                    msg.Properties.c_B7G<string>(MapiPropertyId.BodyContentId, htmlPart.ContentIdentifier.Id);
                else if (rtfPart != null && rtfPart.ContentIdentifier != null)
                    msg.Properties.c_B7G<string>(MapiPropertyId.BodyContentId, rtfPart.ContentIdentifier.Id);
                else if (textPart != null && textPart.ContentIdentifier != null)
                    msg.Properties.c_B7G<string>(MapiPropertyId.BodyContentId, textPart.ContentIdentifier.Id);
                if (htmlPart != null && htmlPart.ContentLocation != null)
                    msg.Properties.c_B7G<string>(MapiPropertyId.BodyContentLocation, htmlPart.ContentLocation);
                else if (rtfPart != null && rtfPart.ContentLocation != null)
                    msg.Properties.c_B7G<string>(MapiPropertyId.BodyContentLocation, rtfPart.ContentLocation);
                else if (textPart != null && textPart.ContentLocation != null)
                    msg.Properties.c_B7G<string>(MapiPropertyId.BodyContentLocation, textPart.ContentLocation);

                if (textPart != null)
                {
                    // Plain text is the main body only when it is the sole body. Otherwise it is
                    // stored as the secondary plain-text copy.
                    if (htmlPart == null && rtfPart == null)
                        msg.c_C7G(textPart.ContentString);
                    else
                        msg.TextBody = textPart.ContentString;
                }
                if (htmlPart != null)
                    msg.c_E7G(htmlPart.ContentString);

                if ((this.config & NoOutlookPlainText) != 0)
                    msg.TextBody = null;

                if (rtfPart != null)
                {
                    if (htmlPart == null)
                    {
                        if (textPart == null)
                            msg.TextBody = String.Empty;
                        if (rtfPart.MediaType == "text/rtf")
                            msg.RtfText = rtfPart.ContentString;
                        else
                        {
                            // application/rtf bytes are read fully and decoded byte for byte.
                            // Stream.Read may return fewer bytes than asked for.
                            int rtfTextLength = (int)rtfPart.GetContentLength();
                            using (Stream stream = rtfPart.GetContentStream())
                            {
                                byte[] rtfText = new byte[rtfTextLength];
                                while (rtfTextLength > 0)
                                    rtfTextLength -= stream.Read(rtfText, rtfText.Length - rtfTextLength, rtfTextLength);
                                msg.RtfText = CharsetMap.GetEncoding("eightbit").GetString(rtfText, 0, rtfText.Length);
                            }
                        }
                    }
                }

                foreach (LinkedResource lr in this.LinkedResources)
                {
                    this.AddMsgAttachment(msg, lr, lr.FileName, null);
                }

                foreach (Attachment at in this.Attachments)
                {
                    // The RTF attachment already went into the RTF body property, so it is not
                    // added as an attachment a second time.
                    if (at != rtfPart)
                    {
                        string title = at.Name;
                        MailMessage embeddedMsg = at.ContentMessage;
                        if (embeddedMsg != null)
                        {
                            // Attached messages are converted recursively. Their title falls back
                            // to the name, then the subject, then the description.
                            MsgFile embeddedPstMsg = embeddedMsg.CreateMsg(format);
                            if (String.IsNullOrEmpty(title))
                            {
                                title = embeddedPstMsg.Subject;
                                if (String.IsNullOrEmpty(title))
                                    title = at.ContentDescription;
                            }
                            MsgAttachment embeddedMessage = msg.Attachments.Add(embeddedPstMsg, title);
                            if (!at.WritesFileName)
                                embeddedMessage.Properties.Add(MapiPropertyId.AttachFileName, at.FileName);
                        }
                        else
                        {
                            if (at.WritesFileName || String.IsNullOrEmpty(title))
                                title = null;
                            this.AddMsgAttachment(msg, at, at.FileName, title);
                        }
                    }
                }
            }
            if (this.MessageIdentifier != null)
                msg.MessageId = this.MessageIdentifier.Id;
            if (this.Headers["subject"] != null)
                msg.Subject = this.Subject;
            if ((this.Headers["date"] != null) && (this.Date != null))
                msg.SubmitTime = this.Date.UniversalTime;
            // Delivery time comes from X-Outlook-MessageDeliveryDate when that parses. Otherwise
            // the Received date is used.
            if (!CopyDateHeaderToProperty(msg, MapiPropertyId.MessageDeliveryTime, "X-Outlook-MessageDeliveryDate")
                && (this.Headers["received"] != null) && (this.ReceivedDate != null))
                msg.DeliveryTime = this.ReceivedDate.UniversalTime;
            if (this.Sender != null)
            {
                msg.SenderAddress = this.Sender.Address;
                // An empty display name is replaced by the address, so the property is never
                // blank.
                msg.SenderName = (this.Sender.DisplayName.Length == 0) ? this.Sender.Address : this.Sender.DisplayName;
            }
            else if (this.From.Count > 0)
            {
                msg.SenderAddress = this.From[0].Address;
                msg.SenderName = (this.From[0].DisplayName.Length == 0) ? this.From[0].Address : this.From[0].DisplayName;
            }
            else
            {
                this.CopyHeaderToProperty(msg, MapiPropertyId.SenderName, "X-Outlook-SenderName");
                this.CopyHeaderToProperty(msg, MapiPropertyId.SenderAddressType, "X-Outlook-SenderAddressType");
                this.CopyHeaderToProperty(msg, MapiPropertyId.SenderEmailAddress, "X-Outlook-SenderEmailAddress");
            }
            if (this.From.Count > 0)
            {
                msg.SentRepresentingAddress = this.From[0].Address;
                msg.SentRepresentingName = (this.From[0].DisplayName.Length == 0) ? this.From[0].Address : this.From[0].DisplayName;
            }
            else
            {
                this.CopyHeaderToProperty(msg, MapiPropertyId.SentRepresentingName, "X-Outlook-SentRepresentingName");
                this.CopyHeaderToProperty(msg, MapiPropertyId.SentRepresentingAddressType, "X-Outlook-SentRepresentingAddressType");
                this.CopyHeaderToProperty(msg, MapiPropertyId.SentRepresentingEmailAddress, "X-Outlook-SentRepresentingEmailAddress");
            }
            for (int i = 0; i < this.To.Count; i++)
            {
                msg.Recipients.Add(MapiRecipientType.To, this.To[i].Address, (this.To[i].DisplayName.Length == 0) ? null : this.To[i].DisplayName);
            }
            for (int i = 0; i < this.Cc.Count; i++)
            {
                msg.Recipients.Add(MapiRecipientType.Cc, this.Cc[i].Address, (this.Cc[i].DisplayName.Length == 0) ? null : this.Cc[i].DisplayName);
            }
            for (int i = 0; i < this.Bcc.Count; i++)
            {
                msg.Recipients.Add(MapiRecipientType.Bcc, this.Bcc[i].Address, (this.Bcc[i].DisplayName.Length == 0) ? null : this.Bcc[i].DisplayName);
            }

            MemoryStream memory = new MemoryStream();
            // The transport headers are a copy of the message headers without X-Outlook-* and
            // X-Unsent, because those are written as MSG properties instead.
            MimeEntity rw = this.headerPart.Clone();
            for (int i = 0; i < rw.Headers.Count; i++)
            {
                string name = rw.Headers[i].Name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                if (name.StartsWith("x-outlook-", StringComparison.Ordinal))
                {
                    rw.Headers.RemoveAt(i--);
                    continue;
                }
                switch (name)
                {
                    case "x-unsent":
                        rw.Headers.RemoveAt(i--);
                        continue;
                }
            }
            foreach (Header h in entityModel.Headers)
            {
                if (h.Name.StartsWith("content-", StringComparison.InvariantCultureIgnoreCase))
                    rw.Headers[h.Name] = h.Clone();
            }
            rw.ContentType = entityModel.ContentType;
            rw.DefaultCharset = this.defaultCharset;
            rw.Save(memory);
            string transportMessageHeaders = CharsetMap.Latin1Encoding.GetString(memory.GetBuffer(), 0, (int)memory.Length);
            int index = transportMessageHeaders.IndexOf("\r\n\r\n");
            // Only the header block is kept. index + 4 keeps the closing CRLF CRLF.
            if (index >= 0)
                transportMessageHeaders = transportMessageHeaders.Substring(0, index + 4);
            msg.TransportHeaders = transportMessageHeaders;
            msg.Priority = (c_RZ)this.Priority;
            msg.Importance = (c_SZ)this.Importance;
            msg.IsUnsent = (this.Headers.GetRaw("X-Unsent") == "1");

            this.CopyIntHeaderToProperty(msg, MapiPropertyId.LastVerbExecuted, "X-Outlook-LastVerbExecuted");
            this.CopyDateHeaderToProperty(msg, MapiPropertyId.LastVerbExecutionTime, "X-Outlook-LastVerbExecutionTime");
            this.CopyIntHeaderToProperty(msg, MapiPropertyId.IconIndex, "X-Outlook-IconIndex");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalSubject, "X-Outlook-OriginalSubject");
            this.CopyHeaderToProperty(msg, MapiPropertyId.ReportText, "X-Outlook-ReportText");
            this.CopyDateHeaderToProperty(msg, MapiPropertyId.ReportTime, "X-Outlook-ReportTime");
            this.CopyDateHeaderToProperty(msg, MapiPropertyId.OriginalSubmitTime, "X-Outlook-OriginalSubmitTime");
            this.CopyDateHeaderToProperty(msg, MapiPropertyId.OriginalDeliveryTime, "X-Outlook-OriginalDeliveryTime");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalDisplayTo, "X-Outlook-OriginalDisplayTo");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalDisplayCc, "X-Outlook-OriginalDisplayCc");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalDisplayBcc, "X-Outlook-OriginalDisplayBcc");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalDisplayName, "X-Outlook-OriginalDisplayName");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalSentRepresentingName, "X-Outlook-OriginalSentRepresentingName");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalSentRepresentingAddressType, "X-Outlook-OriginalRepresentingAddressType");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalSentRepresentingEmailAddress, "X-Outlook-OriginalRepresentingEmailAddress");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalSenderName, "X-Outlook-OriginalSenderName");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalSenderAddressType, "X-Outlook-OriginalSenderAddressType");
            this.CopyHeaderToProperty(msg, MapiPropertyId.OriginalSenderEmailAddress, "X-Outlook-OriginalSenderEmailAddress");

            if (this.Headers["Keywords"] != null && this.Headers["Keywords"].Value != null)
            {
                string keywordText = this.Headers["Keywords"].Value.ToString();
                // Both ", " and "," separate keywords, and empty entries are dropped. For example,
                // "a, b,,c" gives [a, b, c].
                string[] keywords = keywordText.Split(new string[] { ", ", "," }, StringSplitOptions.RemoveEmptyEntries);
                if (keywords.Length > 0)
                    msg.c_B8G("Keywords", MapiNameKind.C, keywords);
            }
            return msg;
        }

        private void CopyHeaderToProperty(MsgFile msg, MapiPropertyId tag, string headerName)
        {
            string value = this.Headers.GetRaw(headerName);
            if (value != null)
                msg.Properties.Add(tag, value);
        }

        private void CopyIntHeaderToProperty(MsgFile msg, MapiPropertyId tag, string headerName)
        {
            int value;
            // A missing or non-numeric header is skipped. TryParse returns false for null.
            if (int.TryParse(this.Headers.GetRaw(headerName), out value))
                msg.Properties.Add(tag, value);
        }

        private bool CopyDateHeaderToProperty(MsgFile msg, MapiPropertyId tag, string headerName)
        {
            DateTime value;
            if (DateTime.TryParse(this.Headers.GetRaw(headerName), out value))
            {
                msg.Properties.c_C8G(tag, value);
                return true;
            }
            return false;
        }

        private void AddMsgAttachment(MsgFile msg, AttachmentBase attachment, string fileName, string displayName)
        {
            string mediaType = attachment.MediaType;
            string charset = attachment.ContentType.CharSet;
            string contentId = attachment.ContentIdentifier == null ? null : attachment.ContentIdentifier.Id;
            string contentLocation = attachment.ContentLocation;
            using (Stream stream = attachment.GetContentStream())
            {
                // Linked images, CSS and scripts that have a Content-ID or Content-Location are
                // stored as inline resources. Everything else is stored as a normal attachment.
                if ((attachment is LinkedResource) && (contentId != null || contentLocation != null))
                {
                    if (mediaType.StartsWith("image/", StringComparison.OrdinalIgnoreCase)
                        || mediaType.Equals("text/css", StringComparison.OrdinalIgnoreCase)
                        || mediaType.Equals("text/javascript", StringComparison.OrdinalIgnoreCase)
                        || mediaType.Equals("application/javascript", StringComparison.OrdinalIgnoreCase))
                    {
                        msg.Attachments.c_F8G(stream, fileName, mediaType, charset, contentId, contentLocation);
                        return;
                    }
                }
                msg.Attachments.Add(stream, fileName, displayName, mediaType, charset, contentId, contentLocation);
            }
        }

        private void SetMsgCharset(MsgFile msg, Encoding charset)
        {
            // For the Outlook MSG format the charset is stored as a code page, and for TNEF as an
            // Encoding.
            if (msg.IsMsgFormat)
            {
                msg.c_G8G(charset.CodePage);
                return;
            }
            msg.Encoding = charset;
        }

#endif
        public byte[] ToByteArray()
        {
            MemoryStream stream = new MemoryStream();
            this.Save(stream);
            return stream.ToArray();
        }

        private MimeEntity ParseSecuredPart(string headers, byte[] data, string transferEncoding)
        {
            // The synthetic header block is placed in front of the secured bytes. The binary CMS
            // data can then be parsed as a MIME part.
            byte[] headerBytes = ProtocolEncoding.Latin1.GetBytes(headers);
            PrefixedStream stream = new PrefixedStream(headerBytes, new MemoryStream(data, false), 0L);
            MimeEntity part = this.ParseMimePart(stream);
            // Base64 is used unless the MSG gives a transfer encoding the parser recognizes.
            TransferEncoding encoding = TransferEncoding.Base64;
            if (transferEncoding != null)
            {
                Header header = new Header("content-transfer-encoding", transferEncoding);
                ContentTransferEncoding value = header.Value as ContentTransferEncoding;
                if (value != null)
                    encoding = value.Encoding;
            }
            part.TransferEncoding = encoding;
            this.headerPart.Preamble = null;
            this.headerPart.Epilogue = null;
            return part;
        }

        private MimeEntity ParseMimePart(Stream input)
        {
            MimeMessage part = new MimeMessage();
            part.Silent = this.silent;
            part.Logger = this.logger;
            part.Options = this.config & SecuredPartConfigMask;
            part.DefaultCharset = this.defaultCharset;
            part.UnparsableHeader += unparsableHeader;
            part.Load(input);
            return part;
        }

        private void LoadFrom(MsgFile msg)
        {
            this.Initialize();
            string messageClass = null;
            // The message class decides the loading path, compared case-insensitively.
            string lowerClass = msg.MessageClass.ToLower(System.Globalization.CultureInfo.InvariantCulture);

            if (lowerClass == "ipm.note.smime" || lowerClass == "ipm.note.secure")
            {
                MsgAttachment securedAttachment = this.FindSecuredAttachment(msg);
                byte[] securedData = (byte[])securedAttachment.Data;
                string transferEncoding = msg.Properties.GetNamedValue<string>("content-transfer-encoding");
                // The attachment is checked for signed data first and then for enveloped data.
                // Anything else is rejected.
                if (SignedMessage.IsSignedData(securedData, 0, securedData.Length))
                {
                    string signedHeaders = "Content-Type: application/pkcs7-mime; name=smime.p7m; smime-type=signed-data\r\nContent-Transfer-Encoding: binary\r\n\r\n";
                    this.protectedPart = this.signedPart = this.ParseSecuredPart(signedHeaders, securedData, transferEncoding);
#if SMIME
                    this.signers = new SubjectInfoCollection(this.signedPart.c_A1G.c_BCE);
#endif
                    this.state = SecurityState.Signed;
                    this.ExtractContent(this.signedPart.InnerContent);
                }
                else if (EnvelopedMessage.IsEnvelopedData(securedData, 0, securedData.Length))
                {
                    string envelopedHeaders = "Content-Type: application/pkcs7-mime; name=smime.p7m; smime-type=enveloped-data\r\nContent-Transfer-Encoding: binary\r\n\r\n";
                    this.protectedPart = this.envelopedPart = this.ParseSecuredPart(envelopedHeaders, securedData, transferEncoding);
#if SMIME
                    this.recipients = new SubjectInfoCollection(this.envelopedPart.c_Q3G.c_W4D);
#endif
                    this.state = SecurityState.Encrypted;
                    this.SetReadOnly(true);
                }
                else
                {
                    throw new MailException("Secured content was not recognized.");
                }
                this.ApplyMsgHeaders(msg);
            }
            else if (lowerClass == "ipm.note.secure.sign" || lowerClass == "ipm.note.smime.multipartsigned")
            {
                MsgAttachment signedAttachment = this.FindSecuredAttachment(msg);
                MemoryStream signedStream = new MemoryStream((byte[])signedAttachment.Data, false);
                MimeEntity signedContent = this.ParseMimePart(signedStream);
                this.ProcessContent(signedContent);
                this.ApplyMsgHeaders(msg);
            }
            else
            {
                if (lowerClass == "report.ipm.note.ipnrn" && (this.config & MimeOptions.OutlookProperties) == MimeOptions.OutlookProperties)
                {
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalSubject, "X-Outlook-OriginalSubject");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.ReportText, "X-Outlook-ReportText");
                    this.CopyPropertyToHeader<DateTime?>(msg.Properties, MapiPropertyId.ReportTime, "X-Outlook-ReportTime");
                    this.CopyPropertyToHeader<DateTime?>(msg.Properties, MapiPropertyId.OriginalSubmitTime, "X-Outlook-OriginalSubmitTime");
                    this.CopyPropertyToHeader<DateTime?>(msg.Properties, MapiPropertyId.OriginalDeliveryTime, "X-Outlook-OriginalDeliveryTime");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalDisplayTo, "X-Outlook-OriginalDisplayTo");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalDisplayCc, "X-Outlook-OriginalDisplayCc");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalDisplayBcc, "X-Outlook-OriginalDisplayBcc");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalDisplayName, "X-Outlook-OriginalDisplayName");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalSentRepresentingName, "X-Outlook-OriginalSentRepresentingName");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalSentRepresentingAddressType, "X-Outlook-OriginalRepresentingAddressType");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalSentRepresentingEmailAddress, "X-Outlook-OriginalRepresentingEmailAddress");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalSenderName, "X-Outlook-OriginalSenderName");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalSenderAddressType, "X-Outlook-OriginalSenderAddressType");
                    this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.OriginalSenderEmailAddress, "X-Outlook-OriginalSenderEmailAddress");
                }
                if (lowerClass != "ipm.note")
                    messageClass = msg.MessageClass;

                // Body text uses the MSG's body encoding. UTF-8 is used when that encoding fails
                // the c_U8G check.
                Encoding bodyEncoding = msg.GetBodyEncoding(true);
                if (bodyEncoding == null)
                    bodyEncoding = Encoding.UTF8;
                this.ApplyMsgHeaders(msg);

                string text = msg.TextBody;
                // Fallbacks run when the plain text is missing or when the format is not MSG.
                if (!msg.IsMsgFormat || text == null)
                {
                    if (msg.Properties.GetValue<bool>(MapiPropertyId.RtfInSync) && msg.GetRtfEncapsulatedText() != null)
                    {
                        text = msg.GetRtfEncapsulatedText();
                    }
                    else
                    {
                        byte[] internetBody = msg.Properties.GetNamedValue<byte[]>("Internet Charset Body");
                        if (internetBody != null)
                            text = msg.GetBodyEncoding(false).GetString(internetBody, 0, internetBody.Length);
                    }
                }
                if (text != null)
                    this.AddAlternateView(this.alternateViews, msg, text, "text/plain", bodyEncoding);

                Dictionary<int, int> rtfOrder = null;
                string html = string.Empty;
                if (msg.HtmlBody != null)
                {
                    html = msg.HtmlBody;
                }
                else if (!string.IsNullOrEmpty(msg.RtfText) && msg.GetRtfEncapsulatedText() == null && (this.config & MimeOptions.NoRtfConversion) == 0)
                {
                    html = msg.RtfBody.GetHtml();
                    if (html == null)
                        html = string.Empty;
                    else
                        rtfOrder = GetRtfAttachmentOrder(msg);
                }

                if (!string.IsNullOrEmpty(msg.RtfText) && msg.GetRtfEncapsulatedText() == null && msg.GetRtfEncapsulatedHtml() == null)
                {
                    if (msg.RtfBody.IsRichText)
                    {
                        // RTF is kept as an application/rtf attachment unless flag X asks for it
                        // as an alternate view.
                        if ((this.config & MimeOptions.RtfBodyAsAlternateView) == 0)
                        {
                            this.AddAttachment(this.attachments, new MemoryStream(CharsetMap.GetEncoding("eightbit").GetBytes(msg.RtfText), false), new ContentType("application/rtf"), AttachmentBase.EncodeFileName(this.Subject + ".rtf"), msg.Properties.GetValue<string>(MapiPropertyId.BodyContentId), msg.Properties.GetValue<string>(MapiPropertyId.BodyContentLocation));
                        }
                        else
                        {
                            AlternateView rtfView = new AlternateView(new MemoryStream(CharsetMap.GetEncoding("eightbit").GetBytes(msg.RtfText), false), "application/rtf");
                            if (!string.IsNullOrEmpty(msg.Properties.GetValue<string>(MapiPropertyId.BodyContentId)))
                                rtfView.ContentIdentifier = new MessageIdentifier(msg.Properties.GetValue<string>(MapiPropertyId.BodyContentId));
                            if (!string.IsNullOrEmpty(msg.Properties.GetValue<string>(MapiPropertyId.BodyContentLocation)))
                                rtfView.ContentLocation = (msg.Properties.GetValue<string>(MapiPropertyId.BodyContentLocation));
                            this.alternateViews.Add(rtfView);
                        }
                    }
                    else
                    {
                        this.AddAlternateView(this.alternateViews, msg, msg.RtfText, "text/rtf", bodyEncoding);
                    }
                }

                int attachmentIndex = 0;
                for (int i = 0; i < msg.Attachments.Count; i++)
                {
                    MsgAttachment item = msg.Attachments[i];
                    if (!item.IsEmbeddedMessage)
                    {
                        if (item.DataType != MapiValueType.Binary)
                        {
                            // Attachments of type None, or of type Object with no data, are skipped. Any
                            // other non-binary attachment is an error.
                            if (item.DataType == MapiValueType.None || (item.DataType == MapiValueType.Object && item.Data == null))
                                continue;
                            if (item.DataType != MapiValueType.Object || !(item.Data is byte[]))
                                throw new MailException("Attachment content is not binary.");
                        }

                        byte[] data = (byte[])item.Data;
                        bool inline = item.Properties.GetValue<bool>(MapiPropertyId.AttachmentHidden);
                        string contentId = item.Properties.GetValue<string>(MapiPropertyId.AttachContentId);
                        string contentLocation = item.Properties.GetValue<string>(MapiPropertyId.AttachContentLocation);
                        if (contentLocation != null)
                            contentLocation = (contentLocation);
                        string mimeTag = item.Properties.GetValue<string>(MapiPropertyId.AttachMimeTag);
                        ContentType contentType = mimeTag == null ? null : new Header("Content-type", mimeTag).Value as ContentType;
                        // A missing or invalid MIME tag becomes application/octet-stream.
                        if (contentType == null)
                            contentType = new ContentType("application/octet-stream");
                        else if (!ContentType.IsValidMediaType(contentType.MediaType))
                            contentType = new ContentType("application/octet-stream");

                        string mediaType = contentType.MediaType;
                        string charset = item.Properties.GetValue<string>(MapiPropertyId.TextAttachmentCharset);
                        if (charset != null)
                        {
                            contentType.CharSet = charset;
                        }
                        else if (mediaType.StartsWith("text/"))
                        {
                            bool ascii = true;
                            for (int j = 0; j < data.Length; j++)
                            {
                                // Text containing any byte of 127 or above needs a charset. Pure
                                // ASCII gets none.
                                if (data[j] >= 127)
                                {
                                    ascii = false;
                                    break;
                                }
                            }
                            if (!ascii)
                            {
                                // A UTF-8 byte-order mark wins. After that comes the default
                                // charset, and then the component's own default.
                                if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
                                    contentType.CharSet = "utf-8";
                                else if (this.defaultCharset != null)
                                    contentType.CharSet = this.defaultCharset.WebName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                                else
                                    contentType.CharSet = CharsetMap.Latin1Encoding.WebName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                            }
                        }

                        string fileName = GetAttachmentFileName(item.Properties, true);
                        if (string.IsNullOrEmpty(fileName))
                            fileName = "Untitled";
                        else
                            contentType.Parameters["name"] = fileName;

                        if (rtfOrder != null)
                        {
                            contentId = string.Format("embedded-rtf-attachment-id{0}@componentpro.net", rtfOrder[i]);
                            if (!item.IsPicture)
                                html = html.Replace(string.Format(RtfImageFormat, contentId), string.Format(" &lt;&lt;{0}&gt;&gt; ", fileName));
                        }
                        else if (string.IsNullOrEmpty(contentId))
                        {
                            string generatedId = string.Format("ATT-{0}-{1}", attachmentIndex, fileName);
                            int position = html.IndexOf(generatedId);
                            if (position > 0)
                            {
                                contentId = generatedId;
                                if (html[position - 1] != ':')
                                    html = html.Replace(contentId, string.Format("cid:{0}", contentId));
                            }
                        }

                        // Attachments marked inline, or referenced as cid:<id> in the HTML, become
                        // linked resources. Other attachments stay ordinary attachments.
                        if (inline || (!string.IsNullOrEmpty(contentId) && html.IndexOf("cid:" + contentId) >= 0))
                        {
                            LinkedResource resource = new LinkedResource();
                            resource.SetContent(new MemoryStream(data, false), fileName, "application/octet-stream");
                            resource.Entity.ContentType = contentType;
                            if (!string.IsNullOrEmpty(contentId))
                                resource.ContentIdentifier = new MessageIdentifier(contentId);
                            if (!string.IsNullOrEmpty(contentLocation))
                                resource.ContentLocation = contentLocation;
                            if (resource.ContentDisposition == null)
                                resource.Entity.ContentDisposition = new ContentDisposition("inline");
                            else
                                resource.ContentDisposition.Inline = true;
                            this.linkedResources.Add(resource);
                        }
                        else
                        {
                            this.AddAttachment(this.attachments, new MemoryStream(data, false), contentType, fileName, contentId, contentLocation);
                        }
                    }
                    else
                    {
                        MailMessage embeddedMessage = new MailMessage();
                        embeddedMessage.LoadFrom(item.GetEmbeddedMessage());
                        string displayName = GetAttachmentDisplayName(item.Properties);
                        if (displayName != null)
                        {
                            string baseName = displayName;
                            // A display name equal to the embedded subject, with or without
                            // ".eml", is dropped, so the subject is used instead.
                            if (baseName.EndsWith(".eml", StringComparison.OrdinalIgnoreCase))
                                baseName = baseName.Substring(0, baseName.Length - 4);
                            if (baseName.Equals(embeddedMessage.Subject, StringComparison.OrdinalIgnoreCase))
                                displayName = null;
                        }
                        Attachment embeddedAttachment = new Attachment(embeddedMessage, displayName, this.attachments);
                        if (!embeddedAttachment.WritesFileName)
                            embeddedAttachment.Entity.FileName = embeddedAttachment.FileName;
                        this.attachments.Add(embeddedAttachment);
                    }
                    attachmentIndex++;
                }

                // The HTML view is added last. Every cid rewrite made in the attachment loop is
                // therefore included in it.
                if (!string.IsNullOrEmpty(html))
                    this.AddAlternateView(this.alternateViews, msg, html, "text/html", bodyEncoding);
            }

            if (this.Headers["X-Outlook-MessageClass"] == null && messageClass != null)
                this.Headers["X-Outlook-MessageClass"] = new Header("X-Outlook-MessageClass", (object)(messageClass));

            if (msg.IsUnsent)
                this.Headers["X-Unsent"] = new Header("X-Unsent", "1");
            else
                this.Headers.Remove("X-Unsent");

            this.CopyPropertyToHeader<int?>(msg.Properties, MapiPropertyId.LastVerbExecuted, "X-Outlook-LastVerbExecuted");
            this.CopyPropertyToHeader<DateTime?>(msg.Properties, MapiPropertyId.LastVerbExecutionTime, "X-Outlook-LastVerbExecutionTime", "{0:r}");
            // An icon index of -1 is treated as absent and produces no header.
            this.CopyPropertyToHeader<int?>(msg.Properties, MapiPropertyId.IconIndex, "X-Outlook-IconIndex", (object)(-1));

            if ((this.config & MimeOptions.OutlookProperties) == MimeOptions.OutlookProperties)
            {
                this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.SentRepresentingName, "X-Outlook-SentRepresentingName");
                this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.SentRepresentingAddressType, "X-Outlook-SentRepresentingAddressType");
                this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.SentRepresentingEmailAddress, "X-Outlook-SentRepresentingEmailAddress");
                this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.SenderName, "X-Outlook-SenderName");
                this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.SenderAddressType, "X-Outlook-SenderAddressType");
                this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.SenderEmailAddress, "X-Outlook-SenderEmailAddress");
                this.CopyPropertyToHeader<string>(msg.Properties, MapiPropertyId.SenderSmtpAddress, "X-Outlook-SenderSmtpAddress");

                for (int i = 0; i < msg.Recipients.Count; i++)
                {
                    MsgRecipient recipient = msg.Recipients[i];
                    string key = string.Format("X-Outlook-Recipient{0}-Type", i);
                    this.Headers[key] = new Header(key, (object)(this.RecipientTypeName(recipient.RecipientType)));

                    this.CopyPropertyToHeader<string>(recipient.Properties, MapiPropertyId.DisplayName, string.Format("X-Outlook-Recipient{0}-Name", i));
                    this.CopyPropertyToHeader<string>(recipient.Properties, MapiPropertyId.AddressType, string.Format("X-Outlook-Recipient{0}-AddressType", i));
                    this.CopyPropertyToHeader<string>(recipient.Properties, MapiPropertyId.EmailAddress, string.Format("X-Outlook-Recipient{0}-EmailAddress", i));
                    this.CopyPropertyToHeader<string>(recipient.Properties, MapiPropertyId.SmtpAddress, string.Format("X-Outlook-Recipient{0}-SmtpAddress", i));
                }
            }

            if (this.Headers["Keywords"] == null)
            {
                string[] keywords = msg.Properties.GetNamedValue<string[]>("Keywords");
                if (keywords != null)
                {
                    StringBuilder headerValue = new StringBuilder();
                    foreach (string keyword in keywords)
                    {
                        if (headerValue.Length > 0)
                            headerValue.Append(", ");
                        headerValue.Append(keyword);
                    }
                    this.Headers["Keywords"] = new Header("Keywords", headerValue.ToString());
                }
            }

            // Named string properties that do not clash with existing or content headers become
            // headers. Names containing ':' are skipped, because they cannot form a valid header
            // line.
            foreach (MsgProperty property in msg.Properties)
            {
                if ((property.Kind == MapiPropertyKind.Named) && (property.Name.Kind == MapiNameKind.String))
                {
                    string header = property.FileName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
                    if ((this.Headers[header] == null) && (header.IndexOf(':') < 0) && !header.StartsWith("content-"))
                    {
                        switch (property.DataType)
                        {
                            case MapiValueType.String8:
                            case MapiValueType.Unicode:
                                this.Headers[header] = new Header(header, (object)(property.Value.ToString()));
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps attachment index to zero-based rendering position. Attachments without a position
        /// sort last, in index order, using keys from int.MaxValue - count upward; for example,
        /// with 3 attachments the keys are MaxValue-3 to MaxValue-1, which never overflows. If two
        /// attachments share a key, the later one replaces the earlier.
        /// </summary>
        private static Dictionary<int, int> GetRtfAttachmentOrder(MsgFile msg)
        {
            int defaultPosition = int.MaxValue - msg.Attachments.Count;
            SortedList<int, int> list = new SortedList<int, int>();
            for (int j = 0; j < msg.Attachments.Count; j++)
            {
                MsgAttachment item = msg.Attachments[j];
                int key = item.Properties.GetValue<int>(MapiPropertyId.RenderingPosition, defaultPosition++);
                list[key] = j;
            }
            Dictionary<int, int> dictionary = new Dictionary<int, int>();
            int order = 0;
            foreach (int index in list.Values)
            {
                dictionary[index] = order;
                order++;
            }
            return dictionary;
        }
        private void ApplyMsgHeaders(MsgFile msg)
        {
            if (msg.TransportHeaders != null)
            {
                // Transport headers are parsed as UTF-8 in header-only mode, and only non-content
                // headers are taken over.
                byte[] bytes = CharsetMap.GetEncoding("utf-8").GetBytes(msg.TransportHeaders);
                MimeMessage headerMessage = new MimeMessage();
                headerMessage.Silent = this.silent;
                headerMessage.Logger = this.logger;
                headerMessage.Options = this.config | MimeOptions.HeadersOnly | MimeOptions.IgnoreUnparsableHeaders | StopAfterHeaders;
                headerMessage.DefaultCharset = CharsetMap.GetEncoding("utf-8");
                headerMessage.UnparsableHeader += unparsableHeader;
                headerMessage.Load(new MemoryStream(bytes, false));
                MailMessage.CopyHeaders(headerMessage, this.headerPart, true);
            }
            // When the represented sender is missing or equal to the sender, only From is set.
            // Otherwise both From and Sender are set. Headers already present are never
            // overwritten.
            if ((msg.SentRepresentingAddress == null) || msg.SentRepresentingAddress.Equals(msg.SenderAddress, StringComparison.InvariantCultureIgnoreCase))
            {
                if (this.Headers["from"] == null)
                {
                    if (msg.SenderAddress != null)
                    {
                        this.From = new MailAddress(msg.SenderAddress, msg.SenderName);
                    }
                    else
                    {
                        string owner = msg.Properties.GetValue<string>(MapiPropertyId.CreatorName);
                        if ((owner != null) && (owner.IndexOf('@') > 0))
                            this.From = new MailAddress(owner);
                    }
                }
            }
            else
            {
                if (this.Headers["from"] == null)
                    this.From = new MailAddress(msg.SentRepresentingAddress, msg.SentRepresentingName);
                if (this.Headers["sender"] == null)
                    this.Sender = new MailAddress(msg.SenderAddress, msg.SenderName);
            }

            // Recipients from the MSG fill only the address headers that the transport headers did
            // not provide.
            bool hasTo = Headers["to"] != null;
            bool hasCc = Headers["cc"] != null;
            bool hasBcc = Headers["bcc"] != null;

            foreach (MsgRecipient recipient in msg.Recipients)
            {
                MailAddress address = new MailAddress(recipient.Address, recipient.DisplayName);

                switch (recipient.RecipientType)
                {
                    case MapiRecipientType.To:
                        if (!hasTo)
                            this.To.Add(address);
                        break;

                    case MapiRecipientType.Cc:
                        if (!hasCc)
                            this.Cc.Add(address);
                        break;

                    case MapiRecipientType.Bcc:
                        if (!hasBcc)
                            this.Bcc.Add(address);
                        break;
                }
            }

            if ((Headers["subject"] == null) && (msg.Subject != null))
                this.Subject = CleanSubject(msg.Subject);
            if ((Headers["date"] == null) && (msg.SubmitTime != null))
                this.Date = new MailDateTime(msg.SubmitTime.Value.ToLocalTime());
            if ((Headers["received"] == null) && (msg.DeliveryTime != null))
                this.CopyPropertyToHeader<DateTime?>(msg.Properties, MapiPropertyId.MessageDeliveryTime, "X-Outlook-MessageDeliveryDate", "{0:r}");
            if ((Headers["message-id"] == null) && (msg.MessageId != null))
                this.MessageIdentifier = new MessageIdentifier(msg.MessageId);
            this.Priority = (MailPriority)msg.Priority;
            this.Importance = (ImportanceLevel)msg.Importance;
        }
        private string CleanSubject(string subject)
        {
            if (subject == null)
                return null;
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < subject.Length; i++)
            {
                char c = subject[i];
                // Control characters are dropped except tab. LF becomes a space, so "a\r\nb"
                // becomes "a b".
                if ((c == '\t') || (c >= ' '))
                    builder.Append(c);
                if (c == '\n')
                    builder.Append(' ');
            }
            return builder.ToString().Trim();
        }
        private string RecipientTypeName(MapiRecipientType type)
        {
            switch (type)
            {
                case MapiRecipientType.To:
                    return "To";

                case MapiRecipientType.Cc:
                    return "Cc";

                case MapiRecipientType.Bcc:
                    return "Bcc";
            }
            // An unknown recipient type is written as its number.
            return ((int)type).ToString();
        }
        private void CopyPropertyToHeader<T>(MsgPropertyCollection properties, MapiPropertyId tag, string headerName)
        {
            this.CopyPropertyToHeader<T>(properties, tag, headerName, "{0}", null);
        }
        private void CopyPropertyToHeader<T>(MsgPropertyCollection properties, MapiPropertyId tag, string headerName, object ignoredValue)
        {
            this.CopyPropertyToHeader<T>(properties, tag, headerName, "{0}", ignoredValue);
        }
        private void CopyPropertyToHeader<T>(MsgPropertyCollection properties, MapiPropertyId tag, string headerName, string format)
        {
            this.CopyPropertyToHeader<T>(properties, tag, headerName, format, null);
        }
        private void CopyPropertyToHeader<T>(MsgPropertyCollection properties, MapiPropertyId tag, string headerName, string format, object ignoredValue)
        {
            T local = properties.GetValue<T>(tag);
            // A missing value, or one equal to ignoredValue, adds no header.
            if ((local != null) && !local.Equals(ignoredValue))
                this.Headers[headerName] = new Header(headerName, (object)(string.Format(format, local)));
        }
        private AlternateView AddAlternateView(AlternateViewCollection views, MsgFile msg, string content, string mediaType, Encoding encoding)
        {
            AlternateView item = new AlternateView();
            // Trailing NUL characters from the MSG string are removed.
            item.SetContent(content.TrimEnd(new char[1]), mediaType, encoding);
            // A plain view does not take the body Content-ID or Content-Location when an HTML body
            // is present, because they belong to the HTML view.
            if ((mediaType != "text/plain") || (msg.HtmlBody == null))
            {
                if (!string.IsNullOrEmpty(msg.Properties.GetValue<string>(MapiPropertyId.BodyContentId)))
                    item.ContentIdentifier = new MessageIdentifier(msg.Properties.GetValue<string>(MapiPropertyId.BodyContentId));
                if (!string.IsNullOrEmpty(msg.Properties.GetValue<string>(MapiPropertyId.BodyContentLocation)))
                    item.ContentLocation = (msg.Properties.GetValue<string>(MapiPropertyId.BodyContentLocation));
            }
            views.Add(item);
            return item;
        }
        private void AddAttachment(AttachmentCollection collection, Stream content, ContentType contentType, string fileName, string contentId, string contentLocation)
        {
            Attachment item = new Attachment();
            item.Entity.Options |= MimeOptions.ForceInline;
            item.SetContent(content, fileName, contentType.MediaType);
            item.Entity.ContentType = contentType;
            if (!string.IsNullOrEmpty(contentId))
                item.ContentIdentifier = new MessageIdentifier(contentId);
            if (!string.IsNullOrEmpty(contentLocation))
                item.ContentLocation = contentLocation;
            collection.Add(item);
        }
        private MsgAttachment FindSecuredAttachment(MsgFile msg)
        {
            if (msg.Attachments.Count == 0)
                throw new MailException("Secured content not found.");
            MsgAttachment item = null;
            // A single attachment is taken as the secured part. Among several, the first binary
            // part tagged pkcs7-mime or multipart/signed wins. Failing that, the last binary part
            // with no tag is used.
            if (msg.Attachments.Count == 1)
            {
                item = msg.Attachments[0];
            }
            else
            {
                foreach (MsgAttachment candidate in msg.Attachments)
                {
                    if (candidate.DataType == MapiValueType.Binary)
                    {
                        string mimeTag = candidate.Properties.GetValue<string>(MapiPropertyId.AttachMimeTag);
                        if (mimeTag != null)
                        {
                            if (mimeTag.Equals("application/pkcs7-mime", StringComparison.InvariantCultureIgnoreCase) || mimeTag.Equals("multipart/signed", StringComparison.InvariantCultureIgnoreCase))
                            {
                                item = candidate;
                                break;
                            }
                        }
                        else
                        {
                            item = candidate;
                        }
                    }
                }
                if (item == null)
                    throw new MailException("Secured content not found.");
            }
            if (item.DataType != MapiValueType.Binary)
                throw new MailException("Secured content is not binary.");
            return item;
        }
        private static string GetAttachmentFileName(MsgPropertyCollection properties, bool useDisplayName)
        {
            string fileName = MailMessage.GetRawAttachmentFileName(properties, useDisplayName);
            if (fileName == null)
                return null;
            return fileName.Trim();
        }
        private static string GetRawAttachmentFileName(MsgPropertyCollection properties, bool useDisplayName)
        {
            MsgProperty prop = properties[MapiPropertyId.AttachLongFileName];
            if (prop != null)
                return (string)prop.Value;
            prop = properties[MapiPropertyId.AttachLongPathName];
            if (prop != null)
                return Path.GetFileName((string)prop.Value);
            prop = properties[MapiPropertyId.AttachFileName];
            if (prop != null)
                return (string)prop.Value;
            prop = properties[MapiPropertyId.AttachPathName];
            if (prop != null)
                return Path.GetFileName((string)prop.Value);
            prop = properties[MapiPropertyId.AttachTransportName];
            if (prop != null)
                return Path.GetFileName((string)prop.Value);
            if (useDisplayName)
                return MailMessage.GetAttachmentDisplayName(properties);
            return null;
        }
        private static string GetAttachmentDisplayName(MsgPropertyCollection properties)
        {
            string attachmentFriendlyName = MailMessage.GetRawAttachmentDisplayName(properties);
            if (attachmentFriendlyName == null)
                return null;
            return attachmentFriendlyName.Trim();
        }
        private static string GetRawAttachmentDisplayName(MsgPropertyCollection properties)
        {
            MsgProperty prop = properties[MapiPropertyId.DisplayName];
            if (prop == null)
                return null;
            string name = ((string)prop.Value).Trim();
            // A trailing size such as " (12 kB)" is removed. For example, "report.pdf (12 kB)"
            // becomes "report.pdf". A result of only whitespace becomes null.
            if (name.EndsWith(" B)") || name.EndsWith(" kB)") || name.EndsWith(" KB)") || name.EndsWith(" MB)"))
            {
                int index = name.LastIndexOf(" (");
                if (index < 0)
                    return name;
                name = name.Substring(0, index);
            }
            if (name.Length == 0)
                return null;
            return name;
        }

        public void Decrypt()
        {
            if (this.envelopedPart == null)
                throw new MailException("The message is not encrypted.");

            MimeEntity messagePart;
            // Decryption repeats while processing finds another enveloped layer, so nested
            // encryption is removed completely.
            do
            {
                SetReadOnly(false);
                this.envelopedPart.Logger = logger;
                this.envelopedPart.Decrypt();
                messagePart = this.envelopedPart.InnerContent;
                this.envelopedPart = null;
                this.protectedPart = null;
                this.ProcessContent(messagePart);
            } while (envelopedPart != null);

            switch (this.state)
            {
                case SecurityState.SignedEncrypted:
                    this.previousState = this.state;
                    this.state = SecurityState.Signed;
                    this.protectedPart = null;
                    this.SetReadOnly(true);
                    break;

                case SecurityState.Encrypted:
                case SecurityState.EncryptedSigned:
                    // A signature that was inside the encryption stays in effect. A message that
                    // was signed and then encrypted is no longer treated as signed once decrypted.
                    if ((this.signedPart == null) || (this.previousState == SecurityState.SignedEncrypted))
                    {
                        this.previousState = this.state;
                        this.state = SecurityState.None;
                        this.protectedPart = null;
                        this.SetReadOnly(false);
                    }
                    else
                    {
                        this.previousState = this.state;
                        this.state = SecurityState.Signed;
                        this.protectedPart = this.signedPart;
                        this.SetReadOnly(true);
                    }
                    break;

                case SecurityState.Signed:
                    break;
            }
        }

        public void RemoveSignature()
        {
            if (this.signedPart == null)
                throw new MailException("The message is not signed.");

            this.previousState = this.state;

            // Removing the signature from an encrypted message leaves the message encrypted and
            // read-only.
            if (this.envelopedPart != null)
            {
                this.protectedPart = this.envelopedPart;
                this.state = SecurityState.Encrypted;
            }
            else
            {
                this.protectedPart = null;
                this.state = SecurityState.None;
                this.SetReadOnly(false);
            }

            this.signedPart = null;
#if SMIME
            this.signers = new SubjectInfoCollection();
#endif
        }

        public void Encrypt(IEnumerable<X509Certificate2> recipients)
        {
            if (recipients == null)
                throw new ArgumentNullException("recipients");

            List<X509Certificate2> recipientList = new List<X509Certificate2>(recipients);
            this.Encrypt(recipientList.ToArray());
        }

        public void Encrypt(params X509Certificate2[] recipients)
        {
            if (recipients == null)
                throw new ArgumentNullException("recipients");

            // TripleDES is the default. GOST is chosen only when no non-null certificate is
            // present, and that case is then rejected by the overload this call leads to.
            MessageEncryptionAlgorithm encryptionAlgorithm = MessageEncryptionAlgorithm.TripleDES;
            bool testedGost = true;
            foreach (X509Certificate2 recipient in recipients)
            {
                if (recipient == null)
                    continue;

                SmimeCertificates.FromCertificate(recipient);

                testedGost = false;
                break;
            }
            if (testedGost)
                encryptionAlgorithm = MessageEncryptionAlgorithm.GOST_28147_89;

            this.Encrypt(encryptionAlgorithm, recipients);
        }

        public void Encrypt(MessageEncryptionAlgorithm encryptionAlgorithm, IEnumerable<X509Certificate2> recipients)
        {
            if (recipients == null)
                throw new ArgumentNullException("recipients");

            List<X509Certificate2> recipientList = new List<X509Certificate2>(recipients);
            this.Encrypt(encryptionAlgorithm, recipientList.ToArray());
        }

        public void Encrypt(MessageEncryptionAlgorithm encryptionAlgorithm, params X509Certificate2[] recipients)
        {
            string algorithmId;
            switch (encryptionAlgorithm)
            {
                case MessageEncryptionAlgorithm.AES128: algorithmId = "2.16.840.1.101.3.4.1.2"; break;
                case MessageEncryptionAlgorithm.AES192: algorithmId = "2.16.840.1.101.3.4.1.22"; break;
                case MessageEncryptionAlgorithm.AES256: algorithmId = "2.16.840.1.101.3.4.1.42"; break;
                case MessageEncryptionAlgorithm.TripleDES: algorithmId = "1.2.840.113549.3.7"; break;
                case MessageEncryptionAlgorithm.DES: algorithmId = "1.3.14.3.2.7"; break;
                case MessageEncryptionAlgorithm.RC2: algorithmId = "1.2.840.113549.3.2"; break;
                case MessageEncryptionAlgorithm.GOST_28147_89: algorithmId = "1.2.643.2.2.21"; break;
                default:
                    throw new ArgumentException("Invalid encryption algorithm.", "encryptionAlgorithm");
            }

            if (recipients == null)
                throw new ArgumentNullException("recipients");
            if (recipients.Length == 0)
                throw new ArgumentException("One or more recipients have to be specified to be able to encrypt the message.", "recipients");
            if (Array.IndexOf(recipients, null, 0, recipients.Length) >= 0)
                throw new ArgumentException("Null item is present in the collection.", "recipients");
            if ((this.envelopedPart != null) || this.IsEncrypted)
                throw new MailException("The message has already been encrypted.");
            // A signature with no protected part means the signed content was changed after
            // signing. Encrypting now would not match the signature.
            if ((this.signedPart != null) && (this.protectedPart == null))
                throw new MailException("Cannot save or encrypt the message because the signed content has been modified. Remove the signature first.");

            this.envelopedPart = new MimeEntity();
            this.envelopedPart.Silent = this.silent;
            this.envelopedPart.Logger = this.logger;
            ComponentPro.Security.Certificates.X509Certificate[] recipientCertificates = new ComponentPro.Security.Certificates.X509Certificate[recipients.Length];
            for (int i = 0; i < recipients.Length; i++)
            {
                recipientCertificates[i] = SmimeCertificates.FromCertificate(recipients[i]);
            }

            // An unsigned message encrypts freshly built content. A signed message wraps the
            // existing signed part, which keeps the signature bytes intact.
            if (this.signedPart == null)
            {
                MimeEntity container = CreateContentPart(typeof(MimeEntity), true);
                this.envelopedPart.SetEnvelopedContent(container, algorithmId, recipientCertificates);
                this.envelopedPart.EncodeEnveloped();
                SetReadOnly(true);
                this.previousState = this.state;
                this.state = SecurityState.Encrypted;
            }
            else
            {
                this.envelopedPart.SetEnvelopedContent(signedPart, algorithmId, recipientCertificates);
                this.envelopedPart.EncodeEnveloped();
                this.previousState = this.state;
                this.state = SecurityState.EncryptedSigned;
            }

            this.signedPart = null;

            this.protectedPart = this.envelopedPart;
#if SMIME
            this.recipients = new SubjectInfoCollection(envelopedPart.c_Q3G.c_W4D);
            this.signers = new SubjectInfoCollection();
#endif
            // The clear content is discarded, so only the encrypted form remains. Decrypt brings
            // it back.
            this.attachments.Items.Clear();
            this.alternateViews.Items.Clear();
            this.linkedResources.Items.Clear();
        }

        public void Sign(IEnumerable<X509Certificate2> signers)
        {
            if (signers == null)
                throw new ArgumentNullException("signers");

            List<X509Certificate2> signerList = new List<X509Certificate2>(signers);
            this.Sign(signerList.ToArray());
        }

        public void Sign(params X509Certificate2[] signers)
        {
            if (signers == null)
                throw new ArgumentNullException("signers");

            // Detached is the default signature style.
            ComponentPro.Security.Certificates.HashAlgorithmType algorithm = ComponentPro.Security.Certificates.HashAlgorithmType.SHA256;
            this.Sign(algorithm, MailSignatureStyle.Detached, signers);
        }

        public void Sign(ComponentPro.Security.Certificates.HashAlgorithmType algorithm, IEnumerable<X509Certificate2> signers)
        {
            if (signers == null)
                throw new ArgumentNullException("signers");

            List<X509Certificate2> signerList = new List<X509Certificate2>(signers);
            this.Sign(algorithm, signerList.ToArray());
        }

        public void Sign(ComponentPro.Security.Certificates.HashAlgorithmType algorithm, params X509Certificate2[] signers)
        {
            this.Sign(algorithm, MailSignatureStyle.Detached, signers);
        }

        public void Sign(ComponentPro.Security.Certificates.HashAlgorithmType algorithm, MailSignatureStyle style, IEnumerable<X509Certificate2> signers)
        {
            if (signers == null)
                throw new ArgumentNullException("signers");

            List<X509Certificate2> signerList = new List<X509Certificate2>(signers);
            this.Sign(algorithm, style, signerList.ToArray());
        }

        public void Sign(ComponentPro.Security.Certificates.HashAlgorithmType algorithm, MailSignatureStyle style, params X509Certificate2[] signers)
        {
            if (signers == null)
                throw new ArgumentNullException("signers");
            if (signers.Length == 0)
                throw new ArgumentException("One or more signers have to be specified to be able to sign the message.", "signers");
            if (Array.IndexOf(signers, null, 0, signers.Length) >= 0)
                throw new ArgumentException("Null item is present in the collection.", "signers");
            // A message that is already signed in any state is rejected. EncryptedSigned is
            // included because its signed part has been cleared.
            if ((this.signedPart != null) || IsSigned || this.state == SecurityState.EncryptedSigned)
                throw new MailException("The message has already been signed.");

            switch (style)
            {
                case MailSignatureStyle.Detached:
                case MailSignatureStyle.Enveloped:
                    this.signedPart = new MimeEntity();
                    // The signed part keeps only the config flags M, L and N.
                    this.signedPart.Options = this.config
                                     & (MimeOptions.EncodeForTransport | MimeOptions.LoadFull);
                    this.signedPart.Silent = this.silent;
                    this.signedPart.Logger = this.logger;

                    ComponentPro.Security.Certificates.X509Certificate[] signingCertificates =
                        new ComponentPro.Security.Certificates.X509Certificate[signers.Length];
                    for (int i = 0; i < signers.Length; i++)
                    {
                        signingCertificates[i] = SmimeCertificates.FromCertificate(signers[i]);
                    }

                    if (this.envelopedPart == null)
                    {
                        MimeEntity container = CreateContentPart(typeof(MimeEntity), true);
                        this.signedPart.SetSignedContent(container, style, algorithm, signingCertificates);
                        this.signedPart.EncodeSigned();
                        SetReadOnly(true);
                        this.previousState = this.state;
                        this.state = SecurityState.Signed;
                    }
                    else
                    {
                        // Signing an encrypted message signs the enveloped part with style C.
                        this.signedPart.SetSignedContent(this.envelopedPart, MailSignatureStyle.Enveloped, algorithm, signingCertificates);
                        this.signedPart.EncodeSigned();
                        this.previousState = this.state;
                        this.state = SecurityState.SignedEncrypted;
                    }

                    this.protectedPart = this.signedPart;
#if SMIME
                    this.signers = new SubjectInfoCollection(signedPart.c_A1G.c_BCE);
#endif
                    break;

                default:
                    throw new ArgumentException("Invalid signature style.", "style");
            }
        }

#if SMIME // the signature check and its validation result types are not written yet (see README, Mail)
        public MailSignatureValidationResult ValidateSignature()
        {
            return this.c_BBH(false, default(ComponentPro.Security.Certificates.c_TK), c_QJ.c_UMD);
        }

        internal MailSignatureValidationResult c_BBH(bool offline, ComponentPro.Security.Certificates.c_TK options)
        {
            return this.c_BBH(offline, options, c_QJ.c_UMD);
        }

        internal MailSignatureValidationResult c_BBH(bool offline, ComponentPro.Security.Certificates.c_TK options, c_RJ validator)
        {
            if (this.signedPart == null)
                throw new MailException("Cannot validate a message that is not signed.");

            this.signedPart.Logger = this.logger;
            SignatureValidationResult innerResult = this.signedPart.c_BBH(offline, options, validator);
            MailSignatureStatus localSecurity = MailSignatureStatus.OK;
            ArrayList list = new ArrayList();
            // Unless flag P is set, every From and Sender address must appear among the e-mail
            // addresses in a signer certificate. The addresses not found are returned, and with no
            // sender at all the status is MissingSender.
            if ((config & MimeOptions.P) == 0)
            {
                int fromCount = headerPart.From.Count;
                int senderCount = headerPart.Sender == null ? 0 : 1;
                MailAddress[] addressArray = new MailAddress[fromCount + senderCount];
                headerPart.From.CopyTo(addressArray, 0);
                if (headerPart.Sender != null) addressArray[addressArray.Length - 1] = headerPart.Sender;

                if (addressArray.Length == 0)
                {
                    localSecurity |= MailSignatureStatus.MissingSender;
                }

                foreach (MailAddress address in addressArray)
                {
                    bool wasFound = false;
                    foreach (SubjectInfo info in Signers)
                    {
                        if (info.Certificate != null)
                        {
                            foreach (string email in info.c_GBH.c_WKD())
                            {
                                if (String.Compare(email, address.Address, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                                {
                                    wasFound = true;
                                    break;
                                }
                            }
                            if (wasFound) break;
                        }
                    }
                    if (!wasFound)
                    {
                        list.Add(address.Address);
                    }
                }

            }
            return new MailSignatureValidationResult(innerResult, (string[])list.ToArray(typeof(string)), localSecurity);
        }

#endif
        [NonSerialized]
        private MimeOptions config;
        [NonSerialized]
        private Encoding defaultCharset;
        [NonSerialized]
        private MimeUnparsableHeaderEventHandler unparsableHeader;
        [NonSerialized]
        private bool isReport;
        [NonSerialized]
        private MimeEntity unparsedContent;
        [NonSerialized]
        private MimeMessage headerPart;
        [NonSerialized]
        private AttachmentCollection attachments;
        [NonSerialized]
        private AlternateViewCollection alternateViews;
        [NonSerialized]
        private LinkedResourceCollection linkedResources;
        [NonSerialized]
        private MimeEntity protectedPart;
        [NonSerialized]
        private MimeEntity envelopedPart;
        [NonSerialized]
        private MimeEntity signedPart;
#if SMIME
        [NonSerialized]
        private SubjectInfoCollection recipients;
        [NonSerialized]
        private SubjectInfoCollection signers;
#endif
        [NonSerialized]
        private SecurityState state;
        [NonSerialized]
        private SecurityState previousState;
        [NonSerialized]
        private XTrace logger;
        [NonSerialized]
        private bool silent;

        internal enum ImportanceLevel
        {
            Low = 0,
            Normal = 1,
            High = 2
        }

        private enum SecurityState
        {
            None = 0,
            Encrypted = 1,
            Signed = 2,
            EncryptedSigned = 3,
            SignedEncrypted = 4,
            Reserved = 5
        }
    }
}
