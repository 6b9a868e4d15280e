using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

// The Outlook .msg reader MailMessage.Load calls (its MsgFile message with the property bag MsgPropertyCollection, properties MsgProperty,
// attachments MsgAttachment, recipients MsgRecipient and the enums of tags, types and kinds), written from MailMessage's calls: an .msg
// file is an OLE compound file (read with OpenMcdf) whose MAPI properties stand in "__properties_version1.0" and
// "__substg1.0_TTTTPPPP" streams, with storages for recipients, attachments and named properties ([MS-OXMSG]). The
// property ids are those of [MS-OXPROPS].
namespace ComponentPro.Net.Mail
{
    /// <summary>The MAPI properties MailMessage reads (their 16-bit ids).</summary>
    internal enum MapiPropertyId
    {
        OriginalSubject = 0x0049,  // original subject
        ReportText = 0x1001,  // report text
        ReportTime = 0x0032,  // report time
        OriginalSubmitTime = 0x004E,  // original submit time
        OriginalDeliveryTime = 0x0055,  // original delivery time
        OriginalDisplayTo = 0x0074,  // original display to
        OriginalDisplayCc = 0x0073,  // original display cc
        OriginalDisplayBcc = 0x0072,  // original display bcc
        OriginalDisplayName = 0x3A13,  // original display name
        OriginalSentRepresentingName = 0x005D,  // original sent representing name
        OriginalSentRepresentingAddressType = 0x0068,  // original sent representing address type
        OriginalSentRepresentingEmailAddress = 0x0069,  // original sent representing e-mail address
        OriginalSenderName = 0x005A,  // original sender name
        OriginalSenderAddressType = 0x0066,  // original sender address type
        OriginalSenderEmailAddress = 0x0067,  // original sender e-mail address
        RtfInSync = 0x0E1F,  // RTF in sync
        BodyContentId = 0x1015,  // body content id
        BodyContentLocation = 0x1014,  // body content location
        AttachmentHidden = 0x7FFE,  // attachment hidden
        AttachContentId = 0x3712,  // attach content id
        AttachContentLocation = 0x3713,  // attach content location
        AttachMimeTag = 0x370E,  // attach mime tag
        TextAttachmentCharset = 0x371B,  // text attachment charset
        LastVerbExecuted = 0x1081,  // last verb executed
        LastVerbExecutionTime = 0x1082,  // last verb execution time
        IconIndex = 0x1080,  // icon index
        SentRepresentingName = 0x0042,  // sent representing name
        SentRepresentingAddressType = 0x0064,  // sent representing address type
        SentRepresentingEmailAddress = 0x0065,  // sent representing e-mail address
        SenderName = 0x0C1A,  // sender name
        SenderAddressType = 0x0C1E,  // sender address type
        SenderEmailAddress = 0x0C1F,  // sender e-mail address
        SenderSmtpAddress = 0x5D01,  // sender SMTP address
        DisplayName = 0x3001,  // display name
        AddressType = 0x3002,  // address type
        EmailAddress = 0x3003,  // e-mail address
        SmtpAddress = 0x39FE,  // SMTP address
        RenderingPosition = 0x370B,  // rendering position
        CreatorName = 0x3FF8,  // creator name
        MessageDeliveryTime = 0x0E06,  // message delivery time
        AttachLongFileName = 0x3707,  // attach long file name
        AttachLongPathName = 0x370D,  // attach long path name
        AttachFileName = 0x3704,  // attach file name
        AttachPathName = 0x3708,  // attach path name
        AttachTransportName = 0x370C,  // attach transport name
    }

    /// <summary>The value types of properties and attachment data: none, object, 8-bit and Unicode string, binary.</summary>
    internal enum MapiValueType
    {
        A,
        None,
        Object,
        String8,
        Unicode,
        Binary,
    }

    /// <summary>Whether a property is a tagged or a named one.</summary>
    internal enum MapiPropertyKind
    {
        Tagged,
        Named,
    }

    /// <summary>The kind of a property name: a number or a string.</summary>
    internal enum MapiNameKind
    {
        Number,
        String,
    }

    /// <summary>The recipient types: originator, To, Cc, Bcc.</summary>
    internal enum MapiRecipientType
    {
        Originator,
        To,
        Cc,
        Bcc,
    }

    /// <summary>The name of a named property.</summary>
    internal class MapiPropertyName
    {
        public MapiNameKind Kind;
    }

    /// <summary>One property: its id, type and value; a named property has its name.</summary>
    internal class MsgProperty
    {
        public int Id;
        public MapiPropertyKind Kind;
        public MapiPropertyName Name = new MapiPropertyName();
        public string FileName;
        public MapiValueType DataType;
        public object Value;
    }

    /// <summary>The properties of a message, attachment or recipient.</summary>
    internal class MsgPropertyCollection : IEnumerable<MsgProperty>
    {
        private readonly Dictionary<int, MsgProperty> properties = new Dictionary<int, MsgProperty>();

        public MsgProperty this[MapiPropertyId tag]
        {
            get { MsgProperty property; return properties.TryGetValue((int)tag, out property) ? property : null; }
        }

        internal void Add(MsgProperty property)
        {
            properties[property.Id] = property;
        }

        internal object Get(int id)
        {
            MsgProperty property;
            return properties.TryGetValue(id, out property) ? property.Value : null;
        }

        public T GetValue<T>(MapiPropertyId tag)
        {
            return GetValue<T>(tag, default(T));
        }

        public T GetValue<T>(MapiPropertyId tag, T defaultValue)
        {
            object value = Get((int)tag);
            return value is T ? (T)value : defaultValue;
        }

        /// <summary>The value of a named property with a string name.</summary>
        public T GetNamedValue<T>(string name)
        {
            foreach (MsgProperty property in properties.Values)
            {
                if (property.Kind == MapiPropertyKind.Named && string.Equals(property.FileName, name, StringComparison.OrdinalIgnoreCase) && property.Value is T)
                    return (T)property.Value;
            }
            return default(T);
        }

        public IEnumerator<MsgProperty> GetEnumerator()
        {
            return properties.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>The reader options of an .msg file.</summary>
    internal class MsgReaderOptions
    {
        public bool c_F5G;
        public bool c_G5G;
    }

    /// <summary>An attachment of an .msg file.</summary>
    internal class MsgAttachment
    {
        public MsgPropertyCollection Properties = new MsgPropertyCollection();
        /// <summary>The data: a byte array, or the embedded message.</summary>
        public object Data;
        internal MsgFile embedded;

        /// <summary>Whether the attachment is an embedded message (attach method 5).</summary>
        public bool IsEmbeddedMessage
        {
            get { return embedded != null; }
        }

        /// <summary>The type of the data.</summary>
        public MapiValueType DataType
        {
            get { return Data is byte[] ? MapiValueType.Binary : embedded != null ? MapiValueType.Object : MapiValueType.None; }
        }

        /// <summary>Whether the attachment is a picture.</summary>
        public bool IsPicture
        {
            get { string tag = Properties.GetValue<string>(MapiPropertyId.AttachMimeTag); return tag != null && tag.StartsWith("image/", StringComparison.OrdinalIgnoreCase); }
        }

        public MsgFile GetEmbeddedMessage()
        {
            return embedded;
        }

        /// <summary>Whether attachment content is an OLE-wrapped stream (a compound file), as RTF pictures are.</summary>
        public static bool IsOleStream(Stream content)
        {
            byte[] head = new byte[8];
            int read = 0, n;
            while (read < head.Length && (n = content.Read(head, read, head.Length - read)) > 0)
                read += n;
            return read == head.Length && BitConverter.ToInt64(head, 0) == -2226271756974174256L;
        }
    }

    /// <summary>A recipient of an .msg file.</summary>
    internal class MsgRecipient
    {
        public MsgPropertyCollection Properties = new MsgPropertyCollection();

        public string Address
        {
            get { return Properties.GetValue<string>(MapiPropertyId.SmtpAddress) ?? Properties.GetValue<string>(MapiPropertyId.EmailAddress); }
        }

        public string DisplayName
        {
            get { return Properties.GetValue<string>(MapiPropertyId.DisplayName); }
        }

        public MapiRecipientType RecipientType
        {
            get { return (MapiRecipientType)Properties.GetValue<int>((MapiPropertyId)0x0C15, 1); }
        }
    }

    /// <summary>
    /// The RTF body of a message: the HTML or plain text it encapsulates (\fromhtml1, \fromtext; [MS-OXRTFEX]) is taken
    /// out of it; RTF made in a word processor is not converted (GetHtml gives none then).
    /// </summary>
    internal class MsgRtfBody
    {
        private readonly string text;

        public MsgRtfBody(string text)
        {
            this.text = text ?? string.Empty;
        }

        /// <summary>Whether the RTF encapsulates HTML.</summary>
        public bool FromHtml
        {
            get { return text.IndexOf("\\fromhtml1", StringComparison.Ordinal) >= 0; }
        }

        /// <summary>Whether the RTF encapsulates plain text.</summary>
        internal bool FromText
        {
            get { return text.IndexOf("\\fromtext", StringComparison.Ordinal) >= 0; }
        }

        /// <summary>The encapsulated HTML.</summary>
        public string GetEncapsulatedHtml()
        {
            return Decapsulate();
        }

        /// <summary>HTML of the RTF body: the encapsulated HTML, or none.</summary>
        public string GetHtml()
        {
            return FromHtml ? Decapsulate() : null;
        }

        /// <summary>Whether the RTF holds more than the plain text it was made from: it is then kept as a file.</summary>
        public bool IsRichText
        {
            get { return !FromText; }
        }

        /// <summary>
        /// The encapsulated content: the contents of \*\htmltag groups, and the text outside them that \htmlrtf does
        /// not mark as RTF-only; other destinations (font and colour tables, \* groups) are passed over. \'hh bytes
        /// are read in the document's code page, \uN as Unicode, \par and \line as line breaks, \tab as a tab.
        /// </summary>
        internal string Decapsulate()
        {
            int codePage = 1252;
            int index = text.IndexOf("\\ansicpg", StringComparison.Ordinal);
            if (index >= 0)
            {
                int end = index + 8;
                while (end < text.Length && char.IsDigit(text[end]))
                    end++;
                int.TryParse(text.Substring(index + 8, end - index - 8), out codePage);
            }
            Encoding encoding = CharsetMap.GetEncoding(codePage);
            StringBuilder output = new StringBuilder();
            List<byte> bytes = new List<byte>();
            Stack<bool[]> groups = new Stack<bool[]>();
            bool skip = false, tag = false, suppress = false;
            int ucSkip = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch == '{')
                {
                    groups.Push(new[] { skip, tag, suppress });
                    // A destination group: \*\htmltag holds HTML, other \* groups and the tables are passed over.
                    if (text.IndexOf("{\\*\\htmltag", i, StringComparison.Ordinal) == i)
                        tag = true;
                    else if (text.IndexOf("{\\*", i, StringComparison.Ordinal) == i || text.IndexOf("{\\fonttbl", i, StringComparison.Ordinal) == i
                        || text.IndexOf("{\\colortbl", i, StringComparison.Ordinal) == i || text.IndexOf("{\\stylesheet", i, StringComparison.Ordinal) == i)
                        skip = true;
                    continue;
                }
                if (ch == '}')
                {
                    if (groups.Count > 0)
                    {
                        bool[] state = groups.Pop();
                        skip = state[0];
                        tag = state[1];
                        suppress = state[2];
                    }
                    continue;
                }
                if (ch == '\r' || ch == '\n')
                    continue;
                bool emit = !skip && (tag || !suppress);
                if (ch != '\\')
                {
                    if (ucSkip > 0)
                        ucSkip--;
                    else if (emit)
                        Flush(bytes, output, encoding).Append(ch);
                    continue;
                }
                if (i + 1 >= text.Length)
                    break;
                char next = text[i + 1];
                if (next == '\'' && i + 3 < text.Length)
                {
                    int value;
                    if (emit && int.TryParse(text.Substring(i + 2, 2), System.Globalization.NumberStyles.HexNumber, null, out value))
                        bytes.Add((byte)value);
                    i += 3;
                    continue;
                }
                if (!char.IsLetter(next))
                {
                    if (emit && (next == '\\' || next == '{' || next == '}'))
                        Flush(bytes, output, encoding).Append(next);
                    i++;
                    continue;
                }
                int start = i + 1, p = start;
                while (p < text.Length && char.IsLetter(text[p]))
                    p++;
                string word = text.Substring(start, p - start);
                int paramStart = p;
                if (p < text.Length && (text[p] == '-' || char.IsDigit(text[p])))
                {
                    p++;
                    while (p < text.Length && char.IsDigit(text[p]))
                        p++;
                }
                string parameter = text.Substring(paramStart, p - paramStart);
                if (p < text.Length && text[p] == ' ')
                    p++;
                i = p - 1;
                switch (word)
                {
                    case "htmlrtf":
                        suppress = parameter != "0";
                        break;
                    case "par":
                    case "line":
                        if (emit)
                            Flush(bytes, output, encoding).Append("\r\n");
                        break;
                    case "tab":
                        if (emit)
                            Flush(bytes, output, encoding).Append('\t');
                        break;
                    case "u":
                        int code;
                        if (emit && int.TryParse(parameter, out code))
                            Flush(bytes, output, encoding).Append((char)(code < 0 ? code + 65536 : code));
                        ucSkip = 1;
                        break;
                }
            }
            return Flush(bytes, output, encoding).ToString();
        }

        private static StringBuilder Flush(List<byte> bytes, StringBuilder output, Encoding encoding)
        {
            if (bytes.Count > 0)
            {
                output.Append(encoding.GetString(bytes.ToArray()));
                bytes.Clear();
            }
            return output;
        }
    }

    /// <summary>An .msg file read into its properties, recipients and attachments.</summary>
    internal class MsgFile
    {
        private const int Message = 0x0001;
        public MsgPropertyCollection Properties = new MsgPropertyCollection();
        public MsgReaderOptions Options = new MsgReaderOptions();
        public List<MsgAttachment> Attachments = new List<MsgAttachment>();
        public List<MsgRecipient> Recipients = new List<MsgRecipient>();
        public bool IsMsgFormat = true;
        private MsgRtfBody rtf;

        public void Load(Stream input)
        {
            using (OpenMcdf.RootStorage root = OpenMcdf.RootStorage.Open(input, OpenMcdf.StorageModeFlags.LeaveOpen))
                Read(root, null, 32);
        }

        private void Read(OpenMcdf.Storage storage, Dictionary<int, string> names, int headerSize)
        {
            if (names == null)
                names = ReadNames(storage);
            ReadProperties(storage, Properties, names, headerSize);
            foreach (OpenMcdf.EntryInfo entry in storage.EnumerateEntries())
            {
                if (entry.Name.StartsWith("__recip_version1.0_", StringComparison.Ordinal))
                {
                    MsgRecipient recipient = new MsgRecipient();
                    ReadProperties(storage.OpenStorage(entry.Name), recipient.Properties, names, 8);
                    Recipients.Add(recipient);
                }
                else if (entry.Name.StartsWith("__attach_version1.0_", StringComparison.Ordinal))
                {
                    OpenMcdf.Storage attachStorage = storage.OpenStorage(entry.Name);
                    MsgAttachment attachment = new MsgAttachment();
                    ReadProperties(attachStorage, attachment.Properties, names, 8);
                    attachment.Data = attachment.Properties.Get(0x3701) as byte[];
                    OpenMcdf.Storage embedded;
                    if (attachStorage.TryOpenStorage("__substg1.0_3701000D", out embedded) && attachment.Properties.GetValue<int>((MapiPropertyId)0x3705) == 5)
                    {
                        attachment.embedded = new MsgFile();
                        attachment.embedded.Read(embedded, names, 24);
                    }
                    Attachments.Add(attachment);
                }
            }
        }

        /// <summary>The names of the named properties (ids 0x8000 and up) with string names.</summary>
        private static Dictionary<int, string> ReadNames(OpenMcdf.Storage storage)
        {
            Dictionary<int, string> names = new Dictionary<int, string>();
            OpenMcdf.Storage nameStorage;
            if (!storage.TryOpenStorage("__nameid_version1.0", out nameStorage))
                return names;
            byte[] entries = ReadStream(nameStorage, "__substg1.0_00030102");
            byte[] strings = ReadStream(nameStorage, "__substg1.0_00040102");
            if (entries == null || strings == null)
                return names;
            for (int i = 0; i + 8 <= entries.Length; i += 8)
            {
                int nameOrOffset = BitConverter.ToInt32(entries, i);
                int kind = BitConverter.ToUInt16(entries, i + 4) & 1;
                int index = BitConverter.ToUInt16(entries, i + 6);
                if (kind == 1 && nameOrOffset + 4 <= strings.Length)
                {
                    int length = BitConverter.ToInt32(strings, nameOrOffset);
                    names[0x8000 + index] = Encoding.Unicode.GetString(strings, nameOrOffset + 4, Math.Min(length, strings.Length - nameOrOffset - 4));
                }
            }
            return names;
        }

        private static byte[] ReadStream(OpenMcdf.Storage storage, string name)
        {
            OpenMcdf.CfbStream stream;
            if (!storage.TryOpenStream(name, out stream))
                return null;
            using (stream)
            {
                MemoryStream data = new MemoryStream();
                stream.CopyTo(data);
                return data.ToArray();
            }
        }

        /// <summary>Reads the property stream: 16-byte entries (tag, flags, value or size) after the header; strings and
        /// binaries stand in their own streams.</summary>
        private static void ReadProperties(OpenMcdf.Storage storage, MsgPropertyCollection bag, Dictionary<int, string> names, int headerSize)
        {
            byte[] table = ReadStream(storage, "__properties_version1.0");
            if (table == null)
                return;
            for (int i = headerSize; i + 16 <= table.Length; i += 16)
            {
                int type = BitConverter.ToUInt16(table, i);
                int id = BitConverter.ToUInt16(table, i + 2);
                MsgProperty property = new MsgProperty();
                property.Id = id;
                string name;
                if (id >= 0x8000 && names.TryGetValue(id, out name))
                {
                    property.Kind = MapiPropertyKind.Named;
                    property.Name.Kind = MapiNameKind.String;
                    property.FileName = name;
                }
                string streamName = string.Format("__substg1.0_{0:X4}{1:X4}", id, type);
                switch (type)
                {
                    case 0x0002: property.Value = (int)BitConverter.ToInt16(table, i + 8); break;
                    case 0x0003: property.Value = BitConverter.ToInt32(table, i + 8); break;
                    case 0x000B: property.Value = BitConverter.ToInt16(table, i + 8) != 0; break;
                    case 0x0014: property.Value = BitConverter.ToInt64(table, i + 8); break;
                    case 0x0040: property.Value = DateTime.FromFileTimeUtc(BitConverter.ToInt64(table, i + 8)); break;
                    case 0x001E:
                        property.DataType = MapiValueType.String8;
                        byte[] ansi = ReadStream(storage, streamName);
                        property.Value = ansi == null ? null : Encoding.Default.GetString(ansi).TrimEnd('\0');
                        break;
                    case 0x001F:
                        property.DataType = MapiValueType.Unicode;
                        byte[] unicode = ReadStream(storage, streamName);
                        property.Value = unicode == null ? null : Encoding.Unicode.GetString(unicode).TrimEnd('\0');
                        break;
                    case 0x0102:
                        property.DataType = MapiValueType.Binary;
                        property.Value = ReadStream(storage, streamName);
                        break;
                    case 0x101F:
                        byte[] lengths = ReadStream(storage, streamName);
                        List<string> values = new List<string>();
                        for (int n = 0; lengths != null && n * 4 < lengths.Length; n++)
                        {
                            byte[] item = ReadStream(storage, string.Format("{0}-{1:X8}", streamName, n));
                            if (item != null)
                                values.Add(Encoding.Unicode.GetString(item).TrimEnd('\0'));
                        }
                        property.Value = values.ToArray();
                        break;
                    default:
                        continue;
                }
                bag.Add(property);
            }
        }

        /// <summary>The message class (IPM.Note, ...).</summary>
        public string MessageClass
        {
            get { return Properties.GetValue<string>((MapiPropertyId)0x001A) ?? "IPM.Note"; }
        }

        public string Subject
        {
            get { return Properties.GetValue<string>((MapiPropertyId)0x0037); }
        }

        /// <summary>The plain text body.</summary>
        public string TextBody
        {
            get { return Properties.GetValue<string>((MapiPropertyId)0x1000); }
        }

        /// <summary>The HTML body (a string or the bytes in the body's charset).</summary>
        public string HtmlBody
        {
            get
            {
                object html = Properties.Get(0x1013);
                byte[] bytes = html as byte[];
                return bytes != null ? GetBodyEncoding(false).GetString(bytes) : html as string;
            }
        }

        /// <summary>The RTF body, decompressed.</summary>
        public string RtfText
        {
            get
            {
                byte[] compressed = Properties.Get(0x1009) as byte[];
                if (compressed == null)
                    return null;
                return Encoding.GetEncoding(28591).GetString(CompressedRtf.Decode(new BinaryReader(new MemoryStream(compressed))));
            }
        }

        public MsgRtfBody RtfBody
        {
            get { return rtf ?? (rtf = new MsgRtfBody(RtfText ?? string.Empty)); }
        }

        /// <summary>The plain text encapsulated in the RTF body, or null.</summary>
        public string GetRtfEncapsulatedText()
        {
            return RtfText != null && RtfBody.FromText ? RtfBody.Decapsulate() : null;
        }

        /// <summary>The HTML encapsulated in the RTF body, or null.</summary>
        public string GetRtfEncapsulatedHtml()
        {
            return RtfText != null && RtfBody.FromHtml ? RtfBody.Decapsulate() : null;
        }

        /// <summary>The charset of the body: the Internet code page, else the message code page, else UTF-8.</summary>
        public Encoding GetBodyEncoding(bool forText)
        {
            int codePage = Properties.GetValue<int>((MapiPropertyId)0x3FDE, Properties.GetValue<int>((MapiPropertyId)0x3FFD, 65001));
            return CharsetMap.GetEncoding(codePage);
        }

        public string SenderAddress
        {
            get { return Properties.GetValue<string>(MapiPropertyId.SenderSmtpAddress) ?? Properties.GetValue<string>(MapiPropertyId.SenderEmailAddress); }
        }

        public string SenderName
        {
            get { return Properties.GetValue<string>(MapiPropertyId.SenderName); }
        }

        public string SentRepresentingAddress
        {
            get { return Properties.GetValue<string>((MapiPropertyId)0x5D02) ?? Properties.GetValue<string>(MapiPropertyId.SentRepresentingEmailAddress); }
        }

        public string SentRepresentingName
        {
            get { return Properties.GetValue<string>(MapiPropertyId.SentRepresentingName); }
        }

        /// <summary>The transport headers the message arrived with.</summary>
        public string TransportHeaders
        {
            get { return Properties.GetValue<string>((MapiPropertyId)0x007D); }
        }

        public DateTime? SubmitTime
        {
            get { object value = Properties.Get(0x0039); return value as DateTime?; }
        }

        public DateTime? DeliveryTime
        {
            get { object value = Properties.Get(0x0E06); return value as DateTime?; }
        }

        public string MessageId
        {
            get { return Properties.GetValue<string>((MapiPropertyId)0x1035); }
        }

        public MailPriority Priority
        {
            get
            {
                int priority = Properties.GetValue<int>((MapiPropertyId)0x0026);
                return priority > 0 ? MailPriority.High : priority < 0 ? MailPriority.Low : MailPriority.Normal;
            }
        }

        /// <summary>The importance: 0 low, 1 normal, 2 high.</summary>
        public int Importance
        {
            get { return Properties.GetValue<int>((MapiPropertyId)0x0017, 1); }
        }

        /// <summary>Whether the message was never sent (MSGFLAG_UNSENT).</summary>
        public bool IsUnsent
        {
            get { return (Properties.GetValue<int>((MapiPropertyId)0x0E07) & 8) != 0; }
        }
    }
}
