using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ComponentPro.Net.Mail.Headers;

// The parts of MailMessage that no part holds, written in the product's names from MailMessage (024), 023's
// AlternateView and 062's BounceInspector: the body and attachment model (AttachmentBase, Attachment, LinkedResource
// and their collections), the enums MailMessage names (MailFormat, MailPriority, ReplyBodyTransformation), the entity
// kinds (MailMessage's c_DX), MailException, the unparsable-header event and its handler, the stream Load reads after its look at the first bytes
// (c_AZ) and the uuencoded-block reader (c_DW).
namespace ComponentPro.Net.Mail
{
    /// <summary>A mail error (025 holds a copy in ImapSocket.cs, beside its own ImapSocket, which stays out of the build).</summary>
    public class MailException : Exception
    {
        public MailException() : base("Unspecified mail error.")
        {
        }

        public MailException(string message) : base(message)
        {
        }

        public MailException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    /// <summary>The file format a message is saved in.</summary>
    public enum MailFormat
    {
        Mime,
        OutlookMsg,
        OutlookTnef,
    }

    /// <summary>The priority of a message.</summary>
    public enum MailPriority
    {
        Normal,
        Low,
        High,
    }

    /// <summary>What CreateReply does with the original body.</summary>
    public enum ReplyBodyTransformation
    {
        None,
        KeepOriginal,
        Attachment,
    }

    /// <summary>What a MIME entity holds.</summary>
    public enum MimeEntityKind
    {
        Simple,
        Multipart,
        Message,
        Signed,
        Enveloped,
    }

    /// <summary>The handler of MimeEntity's and MailMessage's UnparsableHeader event (as 025's MimeUnparsableHeaderEventHandler.cs declares it;
    /// that file stays out of the build, its usings name namespaces that no part holds).</summary>
    public delegate void MimeUnparsableHeaderEventHandler(object sender, MimeUnparsableHeaderEventArgs e);

    /// <summary>A header line that could not be parsed and was passed over.</summary>
    public class MimeUnparsableHeaderEventArgs : EventArgs
    {
        private readonly string name;
        private readonly string value;
        private readonly Exception error;

        public MimeUnparsableHeaderEventArgs(string name, string value, Exception error)
        {
            this.name = name;
            this.value = value;
            this.error = error;
        }

        public string Name
        {
            get { return name; }
        }

        public string Value
        {
            get { return value; }
        }

        public Exception Error
        {
            get { return error; }
        }
    }

    /// <summary>A body view, attachment or linked resource: one MIME entity with its content.</summary>
    public abstract class AttachmentBase
    {
        private readonly MimeEntity entity;

        protected AttachmentBase()
        {
            entity = new MimeEntity();
        }

        /// <summary>
        /// Wraps a parsed entity. The top entity of a message is taken as a copy with only its content headers, so
        /// that the message headers are written once, by the message.
        /// </summary>
        internal AttachmentBase(MimeEntity entity)
        {
            if (entity is MimeMessage)
            {
                entity = entity.Clone();
                entity.Headers.RemoveAll(header => !header.Name.StartsWith("content-", StringComparison.OrdinalIgnoreCase));
            }
            this.entity = entity;
        }

        internal MimeEntity Entity
        {
            get { return entity; }
        }

        public ContentType ContentType
        {
            get { return entity.ContentType; }
        }

        public string MediaType
        {
            get { return entity.ContentType.MediaType; }
        }

        public MessageIdentifier ContentIdentifier
        {
            get { return entity.ContentId; }
            set { entity.ContentId = value; }
        }

        /// <summary>Where the content is referred to from (Content-Location), or null.</summary>
        public string ContentLocation
        {
            get { return entity.Headers.GetRaw("Content-Location"); }
            set { entity.Headers["Content-Location"] = value == null ? null : new Header("Content-Location", (object)value); }
        }

        public ContentDisposition ContentDisposition
        {
            get { return entity.ContentDisposition; }
        }

        /// <summary>The file name of the content, or null.</summary>
        public string FileName
        {
            get { return entity.FileName; }
            set
            {
                ContentDisposition disposition = entity.ContentDisposition ?? new ContentDisposition("attachment");
                disposition.FileName = value;
                entity.ContentDisposition = disposition;
            }
        }

        /// <summary>A file name with the characters a file system refuses replaced (by '_', or the given one).</summary>
        public static string EncodeFileName(string fileName)
        {
            return EncodeFileName(fileName, '_');
        }

        public static string EncodeFileName(string fileName, char replacement)
        {
            StringBuilder name = new StringBuilder(fileName);
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] < ' ' || Array.IndexOf(Path.GetInvalidFileNameChars(), name[i]) >= 0 || "\\/:*?\"<>|".IndexOf(name[i]) >= 0)
                    name[i] = replacement;
            }
            return name.ToString();
        }

        /// <summary>Sets the content from a stream, with its file name and media type.</summary>
        public void SetContent(Stream content, string fileName, string mediaType)
        {
            if (entity.ReadOnly)
                throw new MailException("Cannot change read-only message.");
            entity.SetContent(content, fileName, mediaType);
            ResetIds();
        }

        /// <summary>The decoded content as text, in its charset.</summary>
        public string ContentString
        {
            get { return entity.EmbeddedMessage != null ? Encoding.UTF8.GetString(((MemoryStream)entity.EmbeddedMessage.GetContentStream()).ToArray()) : entity.GetText(); }
        }

        /// <summary>The decoded content (an attached message in its saved form).</summary>
        public Stream GetContentStream()
        {
            if (entity.EmbeddedMessage != null)
                return entity.EmbeddedMessage.GetContentStream();
            return new MemoryStream(entity.GetContent(), false);
        }

        /// <summary>Writes the decoded content to a file.</summary>
        public void Save(string fileName)
        {
            using (Stream content = GetContentStream())
            using (FileStream file = File.Create(fileName))
                content.CopyTo(file);
        }

        /// <summary>Sets text content of the media type: 7-bit text as us-ascii, other text as UTF-8.</summary>
        public void SetContent(string content, string mediaType)
        {
            bool ascii = true;
            foreach (char ch in content)
            {
                if (ch >= 128)
                {
                    ascii = false;
                    break;
                }
            }
            SetContent(content, mediaType, ascii ? Encoding.ASCII : Encoding.UTF8);
        }

        /// <summary>Sets text content of the media type in the charset.</summary>
        public void SetContent(string content, string mediaType, Encoding encoding)
        {
            if (entity.ReadOnly)
                throw new MailException("Cannot change read-only message.");
            entity.SetContent(encoding.GetBytes(content), mediaType, encoding.WebName);
            ResetIds();
        }

        /// <summary>A changed content gets no stale Content-ID.</summary>
        internal void ResetIds()
        {
            entity.ContentId = null;
        }

        /// <summary>The entity written into a saved message: a copy, so that saving leaves this one as it is.</summary>
        internal MimeEntity ToEntity()
        {
            return entity.Clone();
        }
    }

    /// <summary>An attached file or message.</summary>
    public class Attachment : AttachmentBase
    {
        public Attachment()
        {
        }

        public Attachment(string fileName)
        {
            Entity.SetContentFromFile(fileName, null, MimeTypes.FromFileName(fileName));
        }

        public Attachment(Stream content, string fileName)
        {
            Entity.SetContent(content, fileName, MimeTypes.FromFileName(fileName));
        }

        public Attachment(Stream content, string fileName, string mediaType)
        {
            Entity.SetContent(content, fileName, mediaType);
        }

        /// <summary>Attaches a message as message/rfc822.</summary>
        public Attachment(MailMessage message)
            : this(message, null, null)
        {
        }

        internal Attachment(MailMessage message, string fileName, AttachmentCollection owner)
        {
            MimeMessage embedded = message.GetMimeMessage();
            Entity.SetContent(new byte[0], "message/rfc822", null);
            Entity.TransferEncoding = TransferEncoding.SevenBit;
            Entity.EmbeddedMessage = embedded;
            ContentDisposition disposition = new ContentDisposition("attachment");
            disposition.FileName = fileName ?? ((message.Subject.Length == 0 ? "message" : message.Subject) + ".eml");
            Entity.ContentDisposition = disposition;
        }

        internal Attachment(MimeEntity entity, AttachmentCollection owner)
            : base(entity)
        {
        }

        /// <summary>Whether the file name is written in the entity's Content-Disposition.</summary>
        internal bool WritesFileName
        {
            get { return Entity.ContentDisposition != null && Entity.ContentDisposition.FileName != null; }
        }

        /// <summary>The attachment's name (its file name; empty when it has none, as BounceInspector reads it).</summary>
        public string Name
        {
            get { return FileName ?? string.Empty; }
        }
    }

    /// <summary>A resource the HTML body refers to by its Content-ID (multipart/related).</summary>
    public class LinkedResource : AttachmentBase
    {
        public LinkedResource()
        {
        }

        public LinkedResource(string fileName, string contentId)
        {
            Entity.SetContentFromFile(fileName, null, MimeTypes.FromFileName(fileName));
            Entity.ContentDisposition = null;
            ContentIdentifier = new MessageIdentifier(contentId);
        }

        internal LinkedResource(MimeEntity entity)
            : base(entity)
        {
        }
    }

    /// <summary>A list of views, attachments or resources, which may be read-only.</summary>
    public class AttachmentBaseCollection<T> : IEnumerable<T> where T : AttachmentBase
    {
        private readonly List<T> items = new List<T>();

        /// <summary>The list itself, for the message's own changes past the read-only state.</summary>
        internal List<T> Items
        {
            get { return items; }
        }

        /// <summary>Whether the list may not be changed (the message is signed, encrypted or kept unparsed).</summary>
        internal bool ReadOnly { get; set; }

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
        }

        private void CheckWritable()
        {
            if (ReadOnly)
                throw new MailException("Cannot change read-only message.");
        }

        public void Add(T item)
        {
            CheckWritable();
            items.Add(item);
        }

        public void Insert(int index, T item)
        {
            CheckWritable();
            items.Insert(index, item);
        }

        public void RemoveAt(int index)
        {
            CheckWritable();
            items.RemoveAt(index);
        }

        public bool Remove(T item)
        {
            CheckWritable();
            return items.Remove(item);
        }

        public void Clear()
        {
            CheckWritable();
            items.Clear();
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>A copy of the list with copies of its items' entities.</summary>
        internal TCollection CloneInto<TCollection>(TCollection copy, Func<MimeEntity, T> create) where TCollection : AttachmentBaseCollection<T>
        {
            foreach (T item in items)
                copy.items.Add(create(item.Entity.Clone()));
            return copy;
        }
    }

    /// <summary>The attachments of a message.</summary>
    public class AttachmentCollection : AttachmentBaseCollection<Attachment>
    {
        /// <summary>The message the attachments belong to.</summary>
        internal MailMessage Owner { get; set; }

        /// <summary>Attaches a file.</summary>
        public Attachment Add(string fileName)
        {
            Attachment attachment = new Attachment(fileName);
            Add(attachment);
            return attachment;
        }

        internal AttachmentCollection Clone()
        {
            AttachmentCollection copy = new AttachmentCollection();
            return CloneInto(copy, entity => new Attachment(entity, copy));
        }
    }

    /// <summary>The body views of a message (text/plain, text/html, ...).</summary>
    public class AlternateViewCollection : AttachmentBaseCollection<AlternateView>
    {
        internal AlternateViewCollection Clone()
        {
            return CloneInto(new AlternateViewCollection(), entity => new AlternateView(entity));
        }
    }

    /// <summary>The resources the HTML body refers to.</summary>
    public class LinkedResourceCollection : AttachmentBaseCollection<LinkedResource>
    {
        /// <summary>Adds a file that the HTML body refers to as "cid:" + contentId.</summary>
        public LinkedResource Add(string fileName, string contentId)
        {
            LinkedResource resource = new LinkedResource(fileName, contentId);
            Add(resource);
            return resource;
        }

        internal LinkedResourceCollection Clone()
        {
            return CloneInto(new LinkedResourceCollection(), entity => new LinkedResource(entity));
        }
    }

    /// <summary>The media type of an attached file by its extension.</summary>
    internal static class MimeTypes
    {
        public static string FromFileName(string fileName)
        {
            switch (Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant())
            {
                case ".txt": return "text/plain";
                case ".htm":
                case ".html": return "text/html";
                case ".xml": return "text/xml";
                case ".png": return "image/png";
                case ".gif": return "image/gif";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".pdf": return "application/pdf";
                case ".zip": return "application/zip";
                case ".eml": return "message/rfc822";
                default: return "application/octet-stream";
            }
        }
    }

    /// <summary>A stream that gives the bytes already read from another stream first, then the rest of it.</summary>
    internal class PrefixedStream : Stream
    {
        private readonly byte[] prefix;
        private readonly Stream inner;
        private readonly long prefixLength;
        private long position;

        public PrefixedStream(byte[] prefix, Stream inner, long prefixLength)
        {
            this.prefix = prefix;
            this.inner = inner;
            this.prefixLength = prefixLength;
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (position < prefixLength)
            {
                int read = (int)Math.Min(count, prefixLength - position);
                Array.Copy(prefix, position, buffer, offset, read);
                position += read;
                return read;
            }
            return inner.Read(buffer, offset, count);
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
    }

    /// <summary>Reads the uuencoded files ("begin MODE NAME" ... "end") of a text part into attachment entities.</summary>
    internal static class UuencodedContent
    {
        /// <summary>
        /// The files of the part's text; lenient also accepts lines whose length byte disagrees with the line, as
        /// some writers pad or cut them.
        /// </summary>
        public static MimeEntity[] ExtractParts(MimeEntity part, bool lenient)
        {
            List<MimeEntity> files = new List<MimeEntity>();
            string[] lines = Encoding.GetEncoding(28591).GetString(part.GetContent()).Replace("\r\n", "\n").Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                string[] begin = lines[i].Split(new char[] { ' ' }, 3);
                if (begin.Length < 3 || begin[0] != "begin" || begin[1].Length < 3 || begin[1].Trim('0', '1', '2', '3', '4', '5', '6', '7').Length > 0)
                    continue;
                MemoryStream data = new MemoryStream();
                bool ended = false;
                for (i++; i < lines.Length; i++)
                {
                    string line = lines[i];
                    if (line.TrimEnd() == "end")
                    {
                        ended = true;
                        break;
                    }
                    if (line.Length == 0)
                        continue;
                    int length = (line[0] - 32) & 63;
                    if (!lenient && (length + 2) / 3 * 4 + 1 > line.Length)
                        return new MimeEntity[0];
                    for (int j = 1, written = 0; written < length; j += 4)
                    {
                        int[] c = new int[4];
                        for (int k = 0; k < 4; k++)
                            c[k] = j + k < line.Length ? (line[j + k] - 32) & 63 : 0;
                        byte[] three = { (byte)(c[0] << 2 | c[1] >> 4), (byte)(c[1] << 4 | c[2] >> 2), (byte)(c[2] << 6 | c[3]) };
                        int n = Math.Min(3, length - written);
                        data.Write(three, 0, n);
                        written += n;
                    }
                }
                if (!ended)
                    break;
                MimeEntity file = new MimeEntity();
                string name = begin[2].Trim();
                file.SetContent(new MemoryStream(data.ToArray()), name, MimeTypes.FromFileName(name));
                files.Add(file);
            }
            return files.ToArray();
        }
    }
}
