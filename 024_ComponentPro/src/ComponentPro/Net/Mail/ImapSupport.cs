using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ComponentPro.Net.Mail.Headers;

// The IMAP response and list parsers are internal: the unit's tests reach them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ComponentPro.Mail.Tests")]

// The IMAP helpers that no part holds, written in the product's names from 024's Imap (its obfuscated files call them
// c_EV, c_CV, c_DV, c_JV, ...), ImapResponse, ImapMessageSet, ImapMessage, ImapChannel.cs (the IMAP channel and list parser)
// and 101's Folder and ImapCriterion: the kinds of response a command waits for, the kinds of message set, the list
// markers of command arguments, the value helpers (ImapUtil: folder names in modified UTF-7, flags, numbers, dates,
// quoting), the async method ids, the session fields and checks Imap's files read, and the COMPRESS=DEFLATE filters
// of the channel (handed to SharpZipLib's deflater and inflater).
namespace ComponentPro.Net.Mail
{
    /// <summary>How a response is read: to the tagged completion, to a continuation request, only the untagged lines
    /// already waiting, or to either ending (Imap's c_EV A-D).</summary>
    internal enum ImapResponseKind
    {
        Tagged,
        Continuation,
        Untagged,
        TaggedOrContinuation,
    }

    /// <summary>What the numbers of a message set are (ImapMessageSet's c_CV A-C).</summary>
    internal enum ImapMessageSetType
    {
        All,
        SequenceNumbers,
        UniqueIds,
    }

    /// <summary>The socket client role of Imap (nothing is called through it).</summary>
    internal interface ISocketClient
    {
    }

    /// <summary>The async method host role of Imap (nothing is called through it).</summary>
    internal interface IAsyncMethodHost
    {
    }

    /// <summary>A downloaded message held in memory.</summary>
    internal class MessageDataStream : MemoryStream
    {
        public MessageDataStream(byte[] data)
            : base(data, false)
        {
        }
    }

    /// <summary>The parentheses around a list in a command's arguments (Imap's c_DV, ImapCriterion's BraceCharacter).</summary>
    internal sealed class ImapListMarker
    {
        public static readonly ImapListMarker Open = new ImapListMarker("(");
        public static readonly ImapListMarker Close = new ImapListMarker(")");

        private readonly string text;

        private ImapListMarker(string text)
        {
            this.text = text;
        }

        /// <summary>The parenthesis, as ImapCriterion's search text writes it.</summary>
        public override string ToString()
        {
            return text;
        }
    }

    /// <summary>The value helpers of the IMAP client (Imap's c_JV, 101's ImapUtil).</summary>
    internal static class ImapUtil
    {
        private static readonly string[] months = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };

        /// <summary>The 8-bit transparent encoding of protocol text.</summary>
        public static Encoding DefaultEncoding
        {
            get { return Encoding.GetEncoding(28591); }
        }

        public static int GetIntValue(string text, int defaultValue)
        {
            int value;
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static uint GetUintValue(string text, uint defaultValue)
        {
            uint value;
            return uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public static long GetLongValue(string text, long defaultValue)
        {
            long value;
            return long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        /// <summary>The system flags of a FLAGS list ("\Seen \Deleted ..."); other words mark Keywords.</summary>
        public static ImapMessageFlags ParseFlags(ImapList list)
        {
            ImapMessageFlags flags = ImapMessageFlags.None;
            for (int i = 0; i < list.Count; i++)
            {
                string flag = list.GetString(i);
                if (flag == null)
                    continue;
                switch (flag.ToUpperInvariant())
                {
                    case "\\SEEN": flags |= ImapMessageFlags.Seen; break;
                    case "\\ANSWERED": flags |= ImapMessageFlags.Answered; break;
                    case "\\FLAGGED": flags |= ImapMessageFlags.Flagged; break;
                    case "\\DELETED": flags |= ImapMessageFlags.Deleted; break;
                    case "\\DRAFT": flags |= ImapMessageFlags.Draft; break;
                    case "\\RECENT": flags |= ImapMessageFlags.Recent; break;
                    case "\\*": flags |= ImapMessageFlags.Keywords; break;
                    default:
                        if (!flag.StartsWith("\\", StringComparison.Ordinal))
                            flags |= ImapMessageFlags.Keywords;
                        break;
                }
            }
            return flags;
        }

        /// <summary>The keywords (flags without a backslash) of a FLAGS list.</summary>
        public static string[] ParseKeywords(ImapList list)
        {
            List<string> keywords = new List<string>();
            for (int i = 0; i < list.Count; i++)
            {
                string flag = list.GetString(i);
                if (flag != null && !flag.StartsWith("\\", StringComparison.Ordinal))
                    keywords.Add(flag);
            }
            return keywords.Count == 0 ? null : keywords.ToArray();
        }

        /// <summary>The flag list of a STORE or APPEND: "(\Seen \Flagged keyword)".</summary>
        public static StringBuilder FormatFlags(ImapMessageFlags flags, string[] keywords)
        {
            StringBuilder text = new StringBuilder("(");
            string[] names = { "\\Seen", "\\Answered", "\\Flagged", "\\Deleted", "\\Draft" };
            ImapMessageFlags[] values = { ImapMessageFlags.Seen, ImapMessageFlags.Answered, ImapMessageFlags.Flagged, ImapMessageFlags.Deleted, ImapMessageFlags.Draft };
            for (int i = 0; i < names.Length; i++)
            {
                if ((flags & values[i]) != 0)
                    text.Append(text.Length > 1 ? " " : "").Append(names[i]);
            }
            if (keywords != null)
            {
                foreach (string keyword in keywords)
                    text.Append(text.Length > 1 ? " " : "").Append(keyword);
            }
            return text.Append(')');
        }

        /// <summary>Throws when a keyword is empty or holds characters an IMAP atom may not hold.</summary>
        public static void ValidateKeyword(string[] keywords)
        {
            if (keywords == null)
                return;
            foreach (string keyword in keywords)
            {
                if (string.IsNullOrEmpty(keyword))
                    throw new ArgumentException("Keyword cannot be empty.", "keywords");
                foreach (char ch in keyword)
                {
                    if (ch <= ' ' || ch >= 127 || "(){%*\"\\]".IndexOf(ch) >= 0)
                        throw new ArgumentException("Keyword '" + keyword + "' contains an invalid character.", "keywords");
                }
            }
        }

        /// <summary>The date-time of an APPEND ("14-Dec-2026 10:00:00 +0100"); now when none is given.</summary>
        public static string FormatDate(MailDateTime date)
        {
            DateTimeOffset value = date == null ? DateTimeOffset.Now : new DateTimeOffset(date.OriginalTime, date.TimeZone);
            TimeSpan offset = value.Offset;
            return string.Format(CultureInfo.InvariantCulture, "{0:00}-{1}-{2:0000} {3:HH:mm:ss} {4}{5:00}{6:00}", value.Day, months[value.Month - 1],
                value.Year, value.DateTime, offset < TimeSpan.Zero ? "-" : "+", Math.Abs(offset.Hours), Math.Abs(offset.Minutes));
        }

        /// <summary>The trace text of literal data.</summary>
        public static string FormatLength(int length)
        {
            return string.Format(CultureInfo.InvariantCulture, "<{0} bytes of data>", length);
        }

        /// <summary>
        /// The text as a command argument: an atom as it is, other text quoted, or null when the text holds CR, LF, NUL
        /// or 8-bit characters (sent as a literal).
        /// </summary>
        public static string QuoteString(string text)
        {
            bool atom = text.Length > 0;
            foreach (char ch in text)
            {
                if (ch <= ' ' || ch >= 127 || "(){%*\"\\]".IndexOf(ch) >= 0)
                    atom = false;
            }
            if (atom)
                return text;
            StringBuilder quoted = new StringBuilder("\"");
            foreach (char ch in text)
            {
                if (ch == '\r' || ch == '\n' || ch == '\0' || ch >= 128)
                    return null;
                if (ch == '"' || ch == '\\')
                    quoted.Append('\\');
                quoted.Append(ch);
            }
            return quoted.Append('"').ToString();
        }

        /// <summary>The UIDs of a UID set ("4:6,9").</summary>
        public static uint[] ParseUidList(string text)
        {
            List<uint> uids = new List<uint>();
            foreach (string item in (text ?? string.Empty).Split(','))
            {
                string[] range = item.Split(':');
                uint first = GetUintValue(range[0], 0);
                uint last = range.Length > 1 ? GetUintValue(range[1], 0) : first;
                if (first == 0 || last == 0)
                    throw new ImapException("Unable to parse server response.", MailClientExceptionStatus.ParsingError);
                for (uint uid = Math.Min(first, last); uid <= Math.Max(first, last); uid++)
                    uids.Add(uid);
            }
            return uids.ToArray();
        }

        /// <summary>A folder name as the server writes it: modified UTF-7 (RFC 3501, 5.1.3) for non-ASCII text.</summary>
        public static string EncodeFolderName(string name)
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char ch = name[i];
                if (ch == '&')
                {
                    result.Append("&-");
                }
                else if (ch >= 0x20 && ch <= 0x7e)
                {
                    result.Append(ch);
                }
                else
                {
                    int start = i;
                    while (i < name.Length && (name[i] < 0x20 || name[i] > 0x7e))
                        i++;
                    string base64 = Convert.ToBase64String(Encoding.BigEndianUnicode.GetBytes(name.Substring(start, i - start)));
                    result.Append('&').Append(base64.TrimEnd('=').Replace('/', ',')).Append('-');
                    i--;
                }
            }
            return result.ToString();
        }

        /// <summary>A folder name for display: modified UTF-7 decoded.</summary>
        public static string NormalizeFolderName(string name)
        {
            if (name == null || name.IndexOf('&') < 0)
                return name;
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                int end;
                if (name[i] != '&' || (end = name.IndexOf('-', i + 1)) < 0)
                {
                    result.Append(name[i]);
                    continue;
                }
                string base64 = name.Substring(i + 1, end - i - 1).Replace(',', '/');
                if (base64.Length == 0)
                    result.Append('&');
                else
                    result.Append(Encoding.BigEndianUnicode.GetString(Convert.FromBase64String(base64.PadRight((base64.Length + 3) / 4 * 4, '='))));
                i = end;
            }
            return result.ToString();
        }
    }

    public partial class Imap
    {
        /// <summary>The ids of the methods the async forms run (InvokeAsyncMethod's switch; the numbers are those the
        /// async forms pass).</summary>
        private enum AsyncMethodId
        {
            DeleteMessage = 4,
            Idle = 5,
            SearchMessages = 7,
            ListMessages = 8,
            FolderExists = 9,
            ListFolders = 10,
            GetFolder = 11,
            CloseFolder = 13,
            SelectFolder = 14,
            ExecuteCommand = 15,
            Purge = 16,
            FlagMessage = 17,
            MoveMessage = 18,
            CopyMessage = 19,
            UploadMessageWithDate = 20,
            UploadMailMessage = 21,
            UploadMessageFromText = 22,
            UploadMessageFromStream = 23,
            UploadMessageFromFile = 24,
            DownloadMessageToStream = 25,
            DownloadMessageByUidToStream = 26,
            DownloadMessageToFile = 27,
            DownloadMessageByUidToFile = 28,
            GetMailMessage = 29,
            GetMailMessageByUid = 30,
            DownloadMessageHeaders = 31,
            DownloadMessageHeadersByUid = 32,
            DownloadMessagePart = 33,
            GetMessageInfo = 34,
            GetMessageInfoByUid = 35,
            Connect = 40,
            Disconnect,
            Authenticate,
            AuthenticateWithCredentials,
            UpgradeConnection,
            ReadResponse,
            SendCommand,
            DeleteFolder,
            ListFoldersExtended,
        }

        /// <summary>Set to end a running IDLE early.</summary>
        private bool idleStopRequested;
        /// <summary>The command and tag of a command sent by SendCommand and not yet read by ReadResponse.</summary>
        private string pendingCommand;
        private string pendingTag;
        /// <summary>The server refuses LOGIN (LOGINDISABLED).</summary>
        private bool loginDisabled;
        /// <summary>The connection is secured by TLS.</summary>
        private bool secured;
        /// <summary>The server's capability list as last read.</summary>
        private string capabilities;

        /// <summary>A client in a designer's component container (076's form creates it so).</summary>
        public Imap(System.ComponentModel.IContainer container)
            : this()
        {
            container.Add(this);
        }

        /// <summary>Throws once the client is disposed.</summary>
        private void ValidateState()
        {
            if (state == MailClientState.Disposed)
                throw new ObjectDisposedException(ComponentName);
        }

        /// <summary>Settings may not change while an operation runs.</summary>
        private void BlockDuringInvocation()
        {
            lock (_lockObject)
            {
                if (operationPending)
                    throw new ImapException("Another operation is pending.", MailClientExceptionStatus.NotFinished);
            }
        }

        /// <summary>After a setting changed: the capabilities read under the old settings no longer hold.</summary>
        private void UndefineStateVariables()
        {
            lock (_lockObject)
            {
                if (!connected)
                    featuresRetrieved = false;
            }
        }

        /// <summary>Asks the running operation (or IDLE) to stop.</summary>
        private void RequestCancel()
        {
            lock (_lockObject)
            {
                idleStopRequested = true;
                if (operationPending)
                    aborted = true;
            }
        }
    }
}

/// <summary>The state of a COMPRESS=DEFLATE filter: output waiting (OutputReady) or input needed (NeedsInput).</summary>
internal enum DeflateFilterState
{
    NeedsInput,
    OutputReady,
}

/// <summary>How a filter takes its input: inflate what arrived (Inflate), or deflate and flush a command (DeflateFlush).</summary>
internal enum DeflateFilterMode
{
    Inflate,
    DeflateFlush,
}

/// <summary>The deflating (outgoing) filter of COMPRESS=DEFLATE (RFC 4978): raw deflate, flushed per write.</summary>
internal class DeflatingFilter
{
    private readonly ICSharpCode.SharpZipLib.Zip.Compression.Deflater deflater = new ICSharpCode.SharpZipLib.Zip.Compression.Deflater(6, true);
    private readonly MemoryStream output = new MemoryStream();
    private int readPosition;

    public DeflateFilterState State
    {
        get { return readPosition < output.Length ? DeflateFilterState.OutputReady : DeflateFilterState.NeedsInput; }
    }

    public void Input(byte[] data, int offset, int count, DeflateFilterMode mode)
    {
        output.SetLength(0);
        readPosition = 0;
        deflater.SetInput(data, offset, count);
        deflater.Flush();
        byte[] buffer = new byte[4096];
        int produced;
        while ((produced = deflater.Deflate(buffer)) > 0)
            output.Write(buffer, 0, produced);
    }

    public int Read(byte[] buffer, int offset, int count)
    {
        int n = (int)Math.Min(count, output.Length - readPosition);
        Array.Copy(output.GetBuffer(), readPosition, buffer, offset, n);
        readPosition += n;
        return n;
    }
}

/// <summary>The inflating (incoming) filter of COMPRESS=DEFLATE.</summary>
internal class InflatingFilter
{
    private readonly ICSharpCode.SharpZipLib.Zip.Compression.Inflater inflater = new ICSharpCode.SharpZipLib.Zip.Compression.Inflater(true);
    private readonly byte[] pending = new byte[16384];
    private int pendingCount;
    private int pendingOffset;

    public DeflateFilterState State
    {
        get
        {
            if (pendingOffset < pendingCount)
                return DeflateFilterState.OutputReady;
            pendingCount = inflater.IsNeedingInput ? 0 : inflater.Inflate(pending);
            pendingOffset = 0;
            return pendingCount > 0 ? DeflateFilterState.OutputReady : DeflateFilterState.NeedsInput;
        }
    }

    public void Input(byte[] data, int offset, int count, DeflateFilterMode mode)
    {
        byte[] copy = new byte[count];
        Array.Copy(data, offset, copy, 0, count);
        inflater.SetInput(copy);
    }

    public int Read(byte[] buffer, int offset, int count)
    {
        int n = Math.Min(count, pendingCount - pendingOffset);
        Array.Copy(pending, pendingOffset, buffer, offset, n);
        pendingOffset += n;
        return n;
    }

    public void Release()
    {
    }
}
