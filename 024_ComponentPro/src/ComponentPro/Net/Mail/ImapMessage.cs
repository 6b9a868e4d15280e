using global::System;
using global::System.IO;
using ComponentPro.Net.Mail.Headers;
using global::System.Collections;
using global::System.Globalization;
using global::System.Net;

namespace ComponentPro.Net.Mail
{
    /// <summary>
    /// Specifies an IMAP mail message.
    /// </summary>
    /// <remarks>
    /// Some message fields (Flags property for example) are liable to changes and the ImapMessage object holds 
    /// copies of those fields. The fields not retrieved from the mail server are not in sync when the
    /// <see cref="ImapMessage"/> object is retrieved.
    /// </remarks>
    /// <seealso cref="ImapMailbox"/>
    public sealed class ImapMessage
    {
        /// <summary>
        /// Message inbox index.
        /// </summary>
        private int inboxIndex;

        /// <summary>
        /// Unique identifier.
        /// </summary>
        private string uniqueId;

        /// <summary>
        /// Message flags.
        /// </summary>
        private ImapMessageFlags flags;

        /// <summary>
        /// String representation of the message flags.
        /// </summary>
        private string[] keywords;

        /// <summary>
        /// Cached headers.
        /// </summary>
        private MimeMessage headers;

        /// <summary>
        /// Set of fields fetched from the server.
        /// </summary>
        private ImapEnvelopeParts validFields;

        /// <summary>
        /// Size of the entire message in bytes.
        /// </summary>
        private long size;

        /// <summary>
        /// Date the message was received by the server.
        /// </summary>
        private MailDateTime receivedDate;

        /// <summary>
        /// A exception that occurred while parsing the message header.
        /// </summary>
        private Exception headersParsingError;

        /// <summary>
        /// A exception that occurred while parsing the message body.
        /// </summary>
        private Exception bodyParsingError;

        private byte[] rawBody;
        private byte[] rawHeaders;
        private string bodyText;
        private string bodyHtml;
        private bool hasAttachment;
        private bool hasResources;
        private bool isSignedOrEncrypted;

        /// <summary>
        /// Returns a value indicating which message fields were fetched from the server.
        /// </summary>
        /// <value>
        /// A value indicating which message fields were fetched from the server.
        /// </value>
        /// <remarks>
        /// To fetch message fields from the server, call the <see cref="ImapMailbox.FetchMessages"/>
        /// method.
        /// </remarks>
        public ImapEnvelopeParts ValidFields
        {
            get { return this.validFields; }
        }

        /// <summary>
        /// Returns a exception that occurred while parsing the message header.
        /// </summary>
        /// <value>
        /// A <see cref="Exception"/> object that occurred while parsing the message header.
        /// </value>
        /// <remarks>
        /// A method, such as the <see cref="ReplyTo"/> property, attempts to parse header only when it it called.
        /// If no exception occurred while prasing the header, this property returns <b>null</b>.
        /// </remarks>
        public Exception HeadersParsingError
        {
            get { return this.headersParsingError; }
        }

        /// <summary>
        /// Returns a exception that occurred while parsing the message body.
        /// </summary>
        /// <value>
        /// A <see cref="Exception"/> object that occurred while parsing the message body.
        /// </value>
        /// <remarks>
        /// A method, such as the <see cref="BodyText"/> property, attempts to parse body only when it it called.
        /// If no exception occurred while prasing the body, this property returns <b>null</b>.
        /// </remarks>
        public Exception BodyParsingError
        {
            get { return this.bodyParsingError; }
        }

        internal byte[] RawBody
        {
            get { return this.rawBody; }
        }

        internal byte[] RawHeaders
        {
            get { return this.rawHeaders; }
        }

        /// <summary>
        /// Returns a copy of the raw header section of the message.
        /// </summary>
        /// <returns>
        /// A copy of the header section, or <b>null</b> if the requested
        /// part is not available.
        /// </returns>
        public byte[] GetRawHeaders()
        {
            if (this.rawHeaders == null)
                return null;
            return (byte[])this.rawHeaders.Clone();
        }

        /// <summary>
        /// Clears identifiers that were not requested in this fetch, so stale values from an
        /// earlier fetch are not reported. The Body bit is also dropped when neither body was
        /// obtained.
        /// </summary>
        internal void ResetUnrequestedFields(ImapEnvelopeParts requestedFields)
        {
            if ((requestedFields & ImapEnvelopeParts.UniqueId) != ImapEnvelopeParts.UniqueId)
                this.uniqueId = null;
            if ((requestedFields & ImapEnvelopeParts.MessageInboxIndex) != ImapEnvelopeParts.MessageInboxIndex)
                this.inboxIndex = 0;
            if (this.bodyHtml == null && this.bodyText == null)
                this.validFields &= (~ImapEnvelopeParts.Body);
        }
        private ArrayList parts = new ArrayList();

        internal ImapMessage(int inboxIndex, ImapEnvelopeParts validFields)
        {
            this.inboxIndex = inboxIndex;
            this.flags = ImapMessageFlags.None;
            this.headers = new MimeMessage();
            this.validFields = validFields;
        }

        /// <summary>
        /// Stores one data item from a FETCH response. item is the item name as received. value can
        /// be a byte[] literal, a ImapList list, a string or a Stream, depending on the item.
        /// When parseHeaders is true, a full body literal is not kept, and header literals are
        /// decoded into headers.
        /// </summary>
        internal void SetField(string item, object value, bool parseHeaders)
        {
            ImapList FR = value as ImapList;
            byte[] data = value as byte[];
            String messageId;
            Stream stream;

            switch (item)
            {
                case "BODY[]":
                case "BODY.PEEK[]":
                case "RFC822":
                    // The full raw body is kept only when headers are not being parsed.
                    if (data == null || parseHeaders)
                        break;
                    this.rawBody = data;
                    break;
                case "RFC822.SIZE":
                    // A size that cannot be parsed becomes 0.
                    this.size = ImapUtil.GetLongValue(ImapList.ToText(value, ImapUtil.DefaultEncoding), 0L);
                    break;
                case "UID":
                    this.uniqueId = value as String;
                    break;
                case "INTERNALDATE":
                    messageId = ImapList.ToText(value, ImapUtil.DefaultEncoding);
                    if (messageId != null)
                        this.receivedDate = new Header("Date", messageId).Value as MailDateTime;
                    break;
                case "FLAGS":
                    if (FR == null)
                        break;
                    this.flags = ImapUtil.ParseFlags(FR);
                    keywords = ImapUtil.ParseKeywords(FR);
                    // The Keywords flag reflects whether any non-system keywords were parsed, so
                    // it is set or cleared on every FLAGS update.
                    if (keywords != null)
                        this.flags |= ImapMessageFlags.Keywords;
                    else
                        this.flags &= (~ImapMessageFlags.Keywords);
                    break;
                case "RFC822.HEADER":
                case "BODY.PEEK[HEADER]":
                case "BODY[HEADER]":
                    if (data == null)
                        break;
                    this.rawHeaders = data;
                    if (parseHeaders)
                        this.ParseHeaders(data);
                    break;
                case "ENVELOPE":
                    if (FR == null)
                        break;
                    this.ParseEnvelope(FR);
                    break;
                case "BODY":
                    if (FR == null)
                        break;
                    this.ParseBodyStructure(FR, "", ImapMessagePartKind.Text);
                    break;
                // These are not IMAP item names. They carry a Stream holding a decoded text or
                // HTML body section.
                case "BODY.PLAIN":
                case "BODY.HTML":
                    stream = value as Stream;
                    this.ParseBodySection(item, stream);
                    break;
            }
        }

        /// <summary>
        /// Decodes a MIME body section and stores its content as the text or HTML body. The stream
        /// is always closed, even when decoding fails. On failure the Body bit is cleared from
        /// validFields and the error is kept in bodyParsingError.
        /// </summary>
        private void ParseBodySection(string item, Stream input)
        {
            string s;
            MimeMessage tempHeaders;

            try
            {
                tempHeaders = new MimeMessage();
                tempHeaders.Options = MimeOptions.IgnoreUnparsableHeaders | MimeOptions.IgnoreInvalidMime;
                tempHeaders.Load(input);
                s = tempHeaders.GetText();
            }
            catch (MimeException mexc)
            {
                this.validFields &= (~ImapEnvelopeParts.Body);
                this.bodyParsingError = mexc;
                return;
            }
            finally
            {
                input.Close();
            }

            switch (item)
            {
                case "BODY.HTML":
                    this.bodyHtml = s;
                    break;
                case "BODY.PLAIN":
                    this.bodyText = s;
                    break;
            }
        }

        /// <summary>
        /// Decodes raw header bytes into headers. On a MIME error, validFields is narrowed to the
        /// Fast set, the error is kept, and headers is replaced with an empty set whose subject
        /// marks the failure. Callers therefore never see a null headers value.
        /// </summary>
        private void ParseHeaders(byte[] data)
        {
            MemoryStream ms;
            MimeMessage tempMime;

            try
            {
                ms = new MemoryStream(data, false);
                tempMime = new MimeMessage();
                tempMime.Options = MimeOptions.IgnoreUnparsableHeaders | MimeOptions.IgnoreInvalidMime;
                tempMime.Options |= MimeOptions.HeadersOnly;
                tempMime.Load(ms);
                this.headers = tempMime;
            }
            catch (MimeException mexc)
            {
                this.validFields &= ImapEnvelopeParts.Fast;
                this.headersParsingError = mexc;
                this.headers = new MimeMessage();
                this.headers.Subject = "Unparsable headers.";
            }
        }

        /// <summary>
        /// Builds headers from an ENVELOPE list. The items are in fixed order: date, subject, from,
        /// sender, reply-to, to, cc, bcc, in-reply-to and message-id.
        /// </summary>
        private void ParseEnvelope(ImapList envelope)
        {
            MimeMessage mh;
            String str;
            MailAddressCollection col;

            try
            {
                // At least ten items are required so that indexes 0 through 9 are all present.
                if (envelope.Count < 10)
                    throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);

                mh = new MimeMessage();

                // Date
                str = envelope.GetString(0);
                if (str != null)
                    mh.Headers.Add(new Header("Date", str));

                // Subject
                str = envelope.GetString(1, true);
                if (str != null)
                    mh.Headers.Add(new Header("Subject", str));

                // From
                mh.Headers.Add(new Header("From", ParseAddressList(envelope.GetItem(2))));

                // Sender
                col = ParseAddressList(envelope.GetItem(3));
                // Only the first sender address is used, because Sender holds a single address.
                if (col.Count > 0)
                    mh.Headers.Add(new Header("Sender", col[0]));

                // Reply-To
                mh.Headers.Add(new Header("Reply-To", ParseAddressList(envelope.GetItem(4))));

                // To
                mh.Headers.Add(new Header("To", ParseAddressList(envelope.GetItem(5))));

                // Cc
                mh.Headers.Add(new Header("Cc", ParseAddressList(envelope.GetItem(6))));

                // Bcc
                mh.Headers.Add(new Header("Bcc", ParseAddressList(envelope.GetItem(7))));

                // In-Reply-To
                str = envelope.GetString(8);
                if (str != null)
                    mh.Headers.Add(new Header("In-Reply-To", str));

                // Message-Id
                str = envelope.GetString(9);
                if (str != null)
                    mh.Headers.Add(new Header("Message-ID", str));

                // headers is replaced only after every field has parsed, so a failure partway
                // through never leaves a half-built set.
                this.headers = mh;
            }
            catch (ImapException imape)
            {
                // When the envelope cannot be parsed, the address and subject fields are marked as
                // not fetched, and a placeholder subject is set.
                validFields &= ~(ImapEnvelopeParts.Envelope & ~ImapEnvelopeParts.Fast);
                headersParsingError = imape;
                headers = new MimeMessage();
                headers.Subject = "Unparsable envelope.";
            }
            catch (MimeException mexc)
            {
                validFields &= ~(ImapEnvelopeParts.Envelope & ~ImapEnvelopeParts.Fast);
                headersParsingError = mexc;
                headers = new MimeMessage();
                headers.Subject = "Unparsable envelope.";
            }
        }

        /// <summary>
        /// Returns true for parts that can hold the readable message body: a text leaf, or
        /// multipart/alternative or multipart/related. Structures that fail ParseBodyType return
        /// false.
        /// </summary>
        private static bool IsBodyContainer(ImapList structure)
        {
            bool isMultipart;
            String type, subtype;
            int count;

            if (!ParseBodyType(structure, out isMultipart, out type, out subtype, out count))
                return false;

            if (isMultipart)
            {
                if (String.Compare(subtype, "alternative", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    return true;
                if (String.Compare(subtype, "related", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    return true;
            }
            else
            {
                if (String.Compare(type, "text", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Splits a BODYSTRUCTURE list into its type, subtype and child count. A list whose first
        /// item is not a string is treated as multipart. Returns false when the list is too short
        /// or malformed, and every out value is then set so the caller can test the result alone.
        /// </summary>
        private static bool ParseBodyType(ImapList structure, out bool isMultipart,
            out String type, out String subtype, out int count)
        {
            if (structure.Count < 2)
            {
                isMultipart = false;
                type = null;
                subtype = null;
                count = 0;
                return false;
            }

            type = structure.GetString(0);
            if (type == null)
            {
                type = "multipart";
                isMultipart = true;
                subtype = null;
                count = 0;
                for (int i = 0; i < structure.Count; i++)
                {
                    if (structure.GetItem(i) is ImapList)
                    {
                        count = i + 1;
                        continue;
                    }
                    subtype = structure.GetString(i);
                    break;
                }
                // A multipart list made only of child lists has no subtype, and the part is
                // rejected. Callers then skip the whole structure.
                if (subtype == null)
                {
                    subtype = null;
                    return false;
                }
            }
            else
            {
                isMultipart = false;
                count = 0;

                // A single-part structure needs at least six items: type, subtype, parameters, id,
                // description and encoding. Shorter lists are rejected rather than read out of
                // range.
                if (structure.Count < 6)
                {
                    subtype = null;
                    return false;
                }
                else
                {
                    subtype = structure.GetString(1);
                }
            }

            return true;
        }

        /// <summary>
        /// Walks the BODYSTRUCTURE tree and adds one ImapMessagePart per leaf to parts. section
        /// builds the IMAP part number with a trailing dot at each level, for example "2.1.". kind
        /// is passed down and changes as the walk moves from the main text into attachments or
        /// linked resources.
        /// </summary>
        private void ParseBodyStructure(ImapList structure, string section, ImapMessagePartKind kind)
        {
            bool isMultipart;
            String type, subtype;
            int count;
            if (!ParseBodyType(structure, out isMultipart, out type, out subtype, out count))
                return;

            if (isMultipart)
            {
                // For multipart/signed only the first child, the signed content, is walked. The
                // signature part after it is never added to parts.
                if (String.Compare(subtype, "signed", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    isSignedOrEncrypted = true;

                    ImapList subSymbol = structure.GetItem(0) as ImapList;
                    if (subSymbol != null)
                        ParseBodyStructure(subSymbol, section + "1.", kind);
                }
                else if (String.Compare(subtype, "alternative", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        ImapList subSymbol = structure.GetItem(i) as ImapList;
                        if (subSymbol != null)
                            ParseBodyStructure(subSymbol, section + (i + 1) + ".", kind);
                    }
                }
                else if (String.Compare(subtype, "mixed", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        ImapList subSymbol = structure.GetItem(i) as ImapList;
                        if (subSymbol != null)
                        {
                            ParseBodyStructure(subSymbol, section + (i + 1) + ".", kind);
                            // A container is text, multipart/alternative or multipart/related, as
                            // tested by IsBodyContainer.
                            if (IsBodyContainer(subSymbol))
                                kind = ImapMessagePartKind.Attachment;
                        }
                    }
                }
                else
                {
                    // Any other multipart, related included, takes its first child as the main
                    // content with the incoming kind. The remaining children become linked
                    // resources under "related" and attachments otherwise.
                    ImapList subSymbol = structure.GetItem(0) as ImapList;
                    if (subSymbol != null)
                        ParseBodyStructure(subSymbol, section + "1.", kind);

                    if (String.Compare(subtype, "related", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        kind = ImapMessagePartKind.LinkedResource;
                    else
                        kind = ImapMessagePartKind.Attachment;

                    // The loop starts at 1 because child 0 was already walked above.
                    for (int i = 1; i < count; i++)
                    {
                        subSymbol = structure.GetItem(i) as ImapList;
                        if (subSymbol != null)
                            ParseBodyStructure(subSymbol, section + (i + 1) + ".", kind);
                    }
                }
            }
            else
            {
                // An S/MIME part only sets the flag. It is not added to parts, so it never counts
                // toward HasAttachment.
                if (String.Compare(type, "application", true, System.Globalization.CultureInfo.InvariantCulture) == 0 && subtype != null)
                {
                    if (String.Compare(subtype, "pkcs7-mime", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        isSignedOrEncrypted = true;
                        return;
                    }
                    if (String.Compare(subtype, "x-pkcs7-mime", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        isSignedOrEncrypted = true;
                        return;
                    }
                }
                // A leaf whose type string is "multipart" is not a real content part, so it is
                // skipped. The only thing taken from it is the signed flag.
                if (String.Compare(type, "multipart", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                {
                    if (subtype != null && String.Compare(subtype, "signed", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        this.isSignedOrEncrypted = true;

                    return;
                }
                // While in the Text context, a non-text leaf such as an inline image is
                // reclassified as an attachment.
                if (kind == ImapMessagePartKind.Text && String.Compare(type, "text", true, System.Globalization.CultureInfo.InvariantCulture) != 0)
                    kind = ImapMessagePartKind.Attachment;

                if (subtype == null)
                    subtype = "unknown";
                else
                    subtype = subtype.ToLower(CultureInfo.InvariantCulture);

                // Item 3 is the body id, item 4 is the description, which is used only as a
                // fallback file name, item 5 is the encoding, and item 6 is the size. A missing
                // encoding defaults to "7bit".
                string id = structure.GetString(3);
                string name = structure.GetString(4);
                string cte = structure.GetString(5); if (cte == null) cte = "7bit"; else cte = cte.ToLower(CultureInfo.InvariantCulture);
                // A missing or unparsable size becomes 0.
                uint size = ImapUtil.GetUintValue(structure.GetString(6), 0u);

                ImapList parameterList = structure.GetItem(2) as ImapList;
                string charset = null;
                string filename = null;

                if (parameterList != null)
                {
                    // Parameters come as name/value pairs. Stopping at Count - 1 skips a trailing
                    // unpaired name. When a name repeats, the first value wins.
                    for (int i = 0; i < parameterList.Count - 1; i += 2)
                    {
                        string attName = parameterList.GetString(i);
                        string attValue = parameterList.GetString(i + 1, true);
                        if (String.Compare(attName, "charset", true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                        {
                            if (charset == null)
                                charset = attValue;
                        }
                        else if (String.Compare(attName, "name", true, System.Globalization.CultureInfo.InvariantCulture) == 0 && filename == null)
                        {
                            filename = attValue;
                        }
                    }
                }
                if (filename == null)
                    filename = name;

                // A single-part message has no section number, so "TEXT" addresses its body.
                // Otherwise the trailing dot is stripped, turning "1.2." into "1.2".
                if (section.Length == 0)
                    section = "TEXT";
                else
                    section = section.Substring(0, section.Length - 1);

                ImapMessagePart mpart = new ImapMessagePart(type, subtype, id, charset, cte, filename, size, section, kind);
                parts.Add(mpart);
                // The flags follow the part's own kind, so only parts added here set them.
                switch (mpart.Kind)
                {
                    case ImapMessagePartKind.Attachment:
                        hasAttachment = true; break;
                    case ImapMessagePartKind.LinkedResource:
                        hasResources = true; break;
                }
            }
        }

        /// <summary>
        /// Converts an IMAP address list into a collection. NIL or a non-list value gives an empty
        /// collection. Entries with fewer than four items are skipped. Item 0 is the display name,
        /// item 2 is the mailbox and item 3 is the host.
        /// </summary>
        private static MailAddressCollection ParseAddressList(object value)
        {
            MailAddressCollection addresses = new MailAddressCollection();
            ImapList list = value as ImapList;
            if (list == null)
                return addresses;

            for (int i = 0; i < list.Count; i++)
            {
                ImapList subList = list.GetItem(i) as ImapList;
                if (subList != null && subList.Count >= 4)
                {
                    string displayName = subList.GetString(0, true);
                    string usrName = subList.GetString(2);
                    string domain = subList.GetString(3);
                    if (displayName != null)
                        displayName = new Header("Subject", displayName).Value.ToString();
                    MailAddress ma;
                    // When there is no host, the mailbox name is passed as the display name with
                    // no address. When there is no mailbox, only the display name is kept, which
                    // is the form used by group markers.
                    if (usrName != null && usrName.Length > 0)
                    {
                        if (domain != null && domain.Length > 0)
                            ma = new MailAddress(usrName + "@" + domain, displayName);
                        else
                            ma = new MailAddress(null, usrName);
                    }
                    else
                        ma = new MailAddress(null, displayName);
                    addresses.Add(ma);
                }
            }
            return addresses;
        }

        #region Public Instance Properties

        /// <summary>
        /// Returns the message inbox index.
        /// </summary>
        /// <value>
        /// The message inbox index, or 0 if inbox index is not available.
        /// </value>
        /// <seealso cref="ImapMailbox"/>
        public int MessageInboxIndex
        {
            get { return this.inboxIndex; }
        }

        /// <summary>
        /// Returns the unique identifier.
        /// </summary>
        /// <value>
        /// The unique identifier, or <b>null</b> if unique identifier
        /// is not available.
        /// </value>
        public string UniqueId
        {
            get { return this.uniqueId; }
        }

        /// <summary>
        /// Gets the message flags.
        /// </summary>
        /// <value>
        /// A combination of one or more <see cref="ImapMessageFlags"/> enumeration members.
        /// </value>
        public ImapMessageFlags Flags
        {
            get { return this.flags; }
        }

        /// <summary>
        /// Returns the keywords.
        /// </summary>
        /// <returns>
        /// The keywords.
        /// </returns>
        public string[] GetKeywords()
        {
            if (this.keywords == null)
                return new string[0];
            return (string[])this.keywords.Clone();
        }

        /// <summary>
        /// Gets a value indicating whether this message has been answered.
        /// </summary>
        /// <value>
        /// <b>true</b> if the message has been answered, <b>false</b> otherwise.
        /// </value>
        public bool IsAnswered
        {
            get { return (this.flags & ImapMessageFlags.Answered) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether this message has been deleted.
        /// </summary>
        /// <value>
        /// <b>true</b> if the message has been deleted, <b>false</b> otherwise.
        /// </value>
        public bool IsDeleted
        {
            get { return (this.flags & ImapMessageFlags.Deleted) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether this message is a draft.
        /// </summary>
        /// <value>
        /// <b>true</b> if the message has been drafted, <b>false</b> otherwise.
        /// </value>
        public bool IsDraft
        {
            get { return (this.flags & ImapMessageFlags.Draft) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether this message is flagged.
        /// </summary>
        /// <value>
        /// <b>true</b> if the message has been flagged, <b>false</b> otherwise.
        /// </value>
        public bool IsFlagged
        {
            get { return (this.flags & ImapMessageFlags.Flagged) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether this message is recent.
        /// </summary>
        /// <value>
        /// <b>true</b> if the message is recent, <b>false</b> otherwise.
        /// </value>
        public bool IsRecent
        {
            get { return (this.flags & ImapMessageFlags.Recent) != 0; }
        }

        /// <summary>
        /// Gets a value indicating whether this message appear to have been seen.
        /// </summary>
        /// <value>
        /// <b>true</b> if the message appears to have been seen, <b>false</b> otherwise.
        /// </value>
        public bool IsSeen
        {
            get { return (this.flags & ImapMessageFlags.Seen) != 0; }
        }

        /// <summary>
        /// Gets the size of the entire message in bytes.
        /// </summary>
        /// <value>
        /// The size of the entire message in bytes.
        /// </value>
        public long Size
        {
            get { return this.size; }
        }

        /// <summary>
        /// Gets the message date as found in the message header.
        /// </summary>
        /// <value>
        /// The message date as found in the message header.
        /// </value>
        public MailDateTime Date
        {
            get { return this.headers.Date; }
        }

        /// <summary>
        /// Gets the message date as provided by the IMAP server.
        /// </summary>
        /// <value>
        /// The message date as provided by the IMAP server.
        /// </value>
        public MailDateTime ReceivedDate
        {
            get { return this.receivedDate; }
        }

        /// <summary>
        /// Gets the message originator's addresses.
        /// </summary>
        /// <value>
        /// A <see cref="MailAddressCollection"/> identifying the message originator.
        /// </value>
        public MailAddressCollection From
        {
            get { return this.headers.From; }
        }

        /// <summary>
        /// Gets the address of the agent submitting the message on behalf of the
        /// actual author.
        /// </summary>
        /// <value>
        /// A <see cref="MailAddress"/> identifying the agent submitting the message, or
        /// the first originator address if no sender is specified.
        /// </value>
        public MailAddress Sender
        {
            // Falls back to the first From address when no Sender header is present. Returns null
            // only when both are absent.
            get
            {
                MailAddress ma = this.headers.Sender;
                if (ma != null)
                    return ma;
                if (this.headers.From.Count > 0)
                    return this.headers.From[0];
                return null;
            }
        }

        /// <summary>
        /// Gets the address to which the recipient should send the reply.
        /// </summary>
        /// <value>
        /// A <see cref="MailAddressCollection"/> identifying the reply-to address.
        /// </value>
        public MailAddressCollection ReplyTo
        {
            get { return this.headers.ReplyTo; }
        }

        /// <summary>
        /// Gets the list of primary recipients.
        /// </summary>
        /// <value>
        /// A <see cref="MailAddressCollection"/> containing the primary recipients.
        /// </value>
        public MailAddressCollection To
        {
            get { return this.headers.To; }
        }

        /// <summary>
        /// Gets the list of secondary recipients.
        /// </summary>
        /// <value>
        /// A <see cref="MailAddressCollection"/> containing the secondary recipients.
        /// </value>
        public MailAddressCollection CC
        {
            get { return this.headers.Cc; }
        }

        /// <summary>
        /// Gets the list of blind-recipients.
        /// </summary>
        /// <value>
        /// A <see cref="MailAddressCollection"/> containing the list of blind-recipients.
        /// </value>
        public MailAddressCollection Bcc
        {
            get { return this.headers.Bcc; }
        }

        /// <summary>
        /// Gets the unique message identifier.
        /// </summary>
        /// <value>
        /// A <see cref="MessageIdentifier"/> identifying the message.
        /// </value>
        public MessageIdentifier MessageIdentifier
        {
            get { return this.headers.MessageId; }
        }

        /// <summary>
        /// Gets the list of identifiers of the messages to which this message is responding.
        /// </summary>
        /// <value>
        /// A <see cref="MessageIdentifierCollection"/> containing the identifiers of the
        /// messages to which this message is responding.
        /// </value>
        public MessageIdentifierCollection InReplyTo
        {
            get { return this.headers.InReplyTo; }
        }

        /// <summary>
        /// Gets the message subject.
        /// </summary>
        /// <value>
        /// The message subject.
        /// </value>
        public string Subject
        {
            get { return this.headers.Subject; }
        }

        /// <summary>
        /// Gets the message headers as a collection.
        /// </summary>
        /// <value>
        /// A <see cref="HeaderCollection"/> containing the headers.
        /// </value>
        public HeaderCollection Headers
        {
            get { return this.headers.Headers; }
        }

        /// <summary>
        /// Gets a value indicating whether this message has an HTML section for the message body.
        /// </summary>
        /// <value>
        /// <b>true</b> if this message has an HTML section for the message body; <b>false</b> otherwise.
        /// </value>
        public bool HasBodyHtml
        {
            get { return (this.bodyHtml != null); }
        }

        /// <summary>
        /// Gets a value indicating whether this message has a plain-text section for the message body.
        /// </summary>
        /// <value>
        /// <b>true</b> if this message has a plain-text section for the message body; <b>false</b> otherwise.
        /// </value>
        public bool HasBodyText
        {
            get { return (this.bodyText != null); }
        }

        /// <summary>
        /// Gets the HTML section of the message body.
        /// </summary>
        /// <value>
        /// The HTML section of the message body.
        /// </value>
        public string BodyHtml
        {
            get
            {
                // A missing body is returned as an empty string. HasBodyHtml tells the two cases
                // apart.
                if (this.bodyHtml == null)
                    return "";
                return this.bodyHtml;
            }
        }

        /// <summary>
        /// Gets the plain-text section of the message body.
        /// </summary>
        /// <value>
        /// The plain-text section of the message body.
        /// </value>
        public string BodyText
        {
            get
            {
                if (this.bodyText == null)
                    return "";
                return this.bodyText;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this message includes any non-resource
        /// attachment.
        /// </summary>
        /// <value>
        /// <b>true</b> if the message includes an attachment.
        /// </value>
        /// <remarks>
        /// <b>HasAttachment</b> returns <b>true</b> when the message has any body part that
        /// does not have the kind <see cref="ImapMessagePartKind.Text"/> or
        /// <see cref="ImapMessagePartKind.LinkedResource"/>.
        /// </remarks>
        public bool HasAttachment
        {
            get { return (this.hasAttachment); }
        }

        /// <summary>
        /// Gets a value indicating whether at least one linked-resource file is available.
        /// </summary>
        /// <value>
        /// <b>true</b> if this instance has resources; <b>false</b> otherwise.
        /// </value>
        /// <remarks>
        /// <b>HasResources</b> returns <b>true</b> when the message has any body part that
        /// has the kind <see cref="ImapMessagePartKind.LinkedResource"/>.
        /// </remarks>
        public bool HasResources
        {
            get { return (this.hasResources); }
        }

        /// <summary>
        /// Gets a list of message parts.
        /// </summary>
        /// <returns>
        /// A list of message parts.
        /// </returns>
        public ImapMessagePart[] GetParts()
        {
            ImapMessagePart[] tmp = new ImapMessagePart[parts.Count];
            for (int i = 0; i < parts.Count; i++)
                tmp[i] = (ImapMessagePart)parts[i];

            return tmp;
        }

        /// <summary>
        /// Gets a value indicating whether this message includes attachments signed or encrypted
        /// using S/MIME format.
        /// </summary>
        /// <value>
        /// <b>true</b> if this message includes attachments signed or encrypted using S/MIME format;
        /// <b>false</b> otherwise.
        /// </value>
        /// <remarks>
        /// An attachment is signed or encrypted using S/MIME if at least one part has the
        /// following content type:
        /// <list type="table">
        /// <listheader>
        /// <term>Type</term>
        /// <term>Subtype</term>
        /// </listheader>
        /// <item>
        /// <term>multipart</term>
        /// <term>signed</term>
        /// </item>
        /// <item>
        /// <term>application</term>
        /// <term>pkcs7-mime</term>
        /// </item>
        /// <item>
        /// <term>application</term>
        /// <term>x-pkcs7-mime</term>
        /// </item>
        /// </list>
        /// 
        /// </remarks>
        public bool IsSignedOrEncrypted
        {
            get { return this.isSignedOrEncrypted; }
        }

        
        #endregion
    }

    /// <summary>
    /// Specifies a message part.
    /// </summary>
    /// <seealso cref="ImapMessage"/>
    /// <seealso cref="ImapMailbox"/>
    public class ImapMessagePart
    {
        private readonly string subtype;
        private readonly MessageIdentifier contentId;
        private readonly string fileName;
        private long size;
        private readonly ContentType contentType;
        private readonly ContentTransferEncoding transferEncoding;
        private readonly string section;
        private readonly ImapMessagePartKind translationResultKind;

        internal string Subtype
        {
            get { return subtype; }
        }

        /// <summary>
        /// Gets the message part's content ID.
        /// </summary>
        /// <value>
        /// A <see cref="MessageIdentifier"/> object identifying the content ID.
        /// </value>
        public MessageIdentifier ContentId
        {
            get { return this.contentId; }
        }

        /// <summary>
        /// Gets a filename to be assigned to this body part.
        /// </summary>
        /// <value>
        /// A filename to be assigned to this body part.
        /// </value>
        public string FileName
        {
            get { return this.fileName; }
        }

        /// <summary>
        /// Gets an estimated size of the body part in bytes.
        /// </summary>
        /// <value>
        /// An estimated size of the body part in bytes.
        /// </value>
        /// <remarks>
        /// The reported size is for the encoded content.
        /// </remarks>
        public long Size
        {
            get { return this.size; }
        }

        /// <summary>
        /// Gets the message body MIME section within the full message body MIME structure.
        /// </summary>
        /// <value>
        /// The message body MIME section within the full message body MIME structure.
        /// </value>
        internal string Section
        {
            get { return section; }
        }

        /// <summary>
        /// Gets a hint as to the message type that may have been specified within the
        /// full message body MIME structure.
        /// </summary>
        /// <value>
        /// A hint as to the message type that may have been specified within the
        /// full message body MIME structure.
        /// </value>
        public ImapMessagePartKind Kind
        {
            get { return translationResultKind; }
        }

        /// <summary>
        /// Gets the content type of this part.
        /// </summary>
        /// <value>
        /// A <see cref="ContentType"/> object representing the content type.
        /// </value>
        public ContentType ContentType
        {
            get { return this.contentType; }
        }

        /// <summary>
        /// Gets the content transfer encoding.
        /// </summary>
        /// <value>
        /// A <see cref="ContentTransferEncoding"/> object representing the content transfer encoding.
        /// </value>
        internal ContentTransferEncoding DecodingInfo
        {
            get { return this.transferEncoding; }
        }

        /// <summary>
        /// Gets a string that uniquely identifies this message body part.
        /// </summary>
        /// <value>
        /// A string that uniquely identifies this message body part.
        /// </value>
        public string Id
        {
            // The id has the form "section/encoding", for example "1.2/3". FromSectionId parses
            // this same form back.
            get { return this.section + "/" + (int)this.transferEncoding.EncodingType; }
        }

        /// <summary>
        /// Rebuilds a part from an id made by Id. When the encoding suffix is missing, it defaults
        /// to the encoding whose value is 4. The content type is always application/octet-stream,
        /// because the id does not carry it.
        /// </summary>
        private ImapMessagePart(string section)
        {
            if (section == null)
                throw new ArgumentNullException("sectionId");

            String[] parts = section.Split('/');
            if (parts.Length < 1 || parts.Length > 2)
                throw new ArgumentException("Specified section ID is invalid.", "sectionId");

            this.section = parts[0];

            int encoding;
            if (parts.Length == 2)
                encoding = ImapUtil.GetIntValue(parts[1], 0);
            else
                encoding = 4;

            this.transferEncoding = new ContentTransferEncoding((TransferEncoding)encoding);
            if (!transferEncoding.IsValid)
                throw new ArgumentException("Specified section ID is invalid.", "sectionId");

            contentType = new ContentType("application/octet-stream");
        }

        internal static ImapMessagePart FromSectionId(string section)
        {
            return new ImapMessagePart(section);
        }

        internal ImapMessagePart(string type, string subtype, string contentId,
            string charset, string contentTransferEncoding, string filename,
            long size, string section, ImapMessagePartKind evaluatedKind)
        {
            // A text part with no charset parameter is given "us-ascii", so the content type
            // always names a charset.
            if (evaluatedKind == ImapMessagePartKind.Text && charset == null)
                charset = "us-ascii";
            string canonicalFieldBody;
            if (charset != null)
                canonicalFieldBody = String.Format(CultureInfo.InvariantCulture, "{0}/{1}; charset={2}",
                    type, subtype, charset);
            else
                canonicalFieldBody = String.Format(CultureInfo.InvariantCulture, "{0}/{1}", type, subtype);

            // The type is parsed through a Content-Type header. A value that cannot be parsed
            // falls back to application/octet-stream.
            Header ctHeader = new Header("Content-Type", canonicalFieldBody);
            this.contentType = ctHeader.Value as ContentType;
            if (this.contentType == null)
                this.contentType = new ContentType("application/octet-stream");

            ctHeader = new Header("Content-Transfer-Encoding", contentTransferEncoding);
            this.transferEncoding = ctHeader.Value as ContentTransferEncoding;
            // An unknown or invalid transfer encoding falls back to Binary.
            if (this.transferEncoding == null || !transferEncoding.IsValid)
                this.transferEncoding = new ContentTransferEncoding(TransferEncoding.Binary);

            this.subtype = subtype;
            if (contentId != null && contentId.Length > 0)
                this.contentId = new MessageIdentifier(contentId);
            else
                this.contentId = null;
            this.fileName = filename;
            this.size = size;
            this.section = section;
            this.translationResultKind = evaluatedKind;
        }

        /// <summary>
        /// Prefixes the fetched part bytes with minimal Content-Type and Content-Transfer-Encoding
        /// headers and a blank line, so the stream can be decoded as a standalone MIME entity.
        /// Returns null when value is not a byte array. The stream is positioned at 0.
        /// </summary>
        internal MemoryStream CreateStream(object value)
        {
            byte[] content = value as byte[];
            if (content == null)
                return null;

            StringWriter sw = new StringWriter();
            sw.Write("Content-Type: ");
            this.contentType.Encode(sw);
            sw.Write("\r\n");
            sw.Write("Content-Transfer-Encoding: ");
            this.transferEncoding.Encode(sw);
            sw.Write("\r\n");
            sw.Write("\r\n");

            MemoryStream ms = new MemoryStream();
            byte[] bytes = ImapUtil.DefaultEncoding.GetBytes(sw.ToString());
            ms.Write(bytes, 0, bytes.Length);
            ms.Write(content, 0, content.Length);
            ms.Position = 0;

            return ms;
        }
    }
}
