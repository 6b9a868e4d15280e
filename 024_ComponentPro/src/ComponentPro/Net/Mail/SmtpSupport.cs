using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

// The SMTP types that no part holds, written from their callers (024's Smtp, SmtpChannel, SmtpRejectedRecipient,
// SmtpSendOptions and 025's UnstructuredHeader): the reply SmtpResponse, the error SmtpException, the AUTH methods,
// the trace categories, the progress event args, the send-option flags SmtpSendFlags, and the header text helpers
// StringChecker, MailEncoding and MimeStringReader.
namespace ComponentPro.Net.Mail
{
    /// <summary>How an Smtp session authenticates; Auto picks the best method the server offers.</summary>
    public enum SmtpAuthenticationMethod
    {
        Auto,
        SaslPlain,
        SaslLogin,
        SaslCramMd5,
        SaslDigestMd5,
        OAuth20,
    }

    /// <summary>The categories of the SMTP client's log lines.</summary>
    internal enum TraceCategory
    {
        Info,
        Command,
        Response,
    }

    /// <summary>
    /// One SMTP reply: its code, the text of its lines without the codes, and the raw reply. The channel fills
    /// it in steps (Reset clears it, ParseFirstLine reads the first line, Complete the whole of a multi-line reply).
    /// </summary>
    public class SmtpResponse
    {
        private static readonly Regex EnhancedCode = new Regex(@"^([245])\.(\d{1,3})\.(\d{1,3})\s");
        private int code;
        private string rawResponse;
        private string description;
        private string enhancedStatusCode;

        internal SmtpResponse()
        {
        }

        /// <summary>A reply made by the client itself (e.g. for a recipient that failed with an exception).</summary>
        internal SmtpResponse(int code, string description, string rawResponse)
        {
            this.code = code;
            this.description = description;
            this.rawResponse = rawResponse;
        }

        public int Code
        {
            get { return code; }
        }

        /// <summary>The reply class: the first digit of the code (2 success, 3 more input, 4 and 5 failure).</summary>
        public int Group
        {
            get { return code / 100; }
        }

        public string RawResponse
        {
            get { return rawResponse; }
        }

        /// <summary>The reply text, lines joined by "\n", without the codes.</summary>
        public string Description
        {
            get { return description; }
        }

        /// <summary>The RFC 3463 status code ("5.1.1") when the server sends them, else null.</summary>
        public string EnhancedStatusCode
        {
            get { return enhancedStatusCode; }
        }

        internal void Reset()
        {
            code = 0;
            rawResponse = null;
            description = null;
            enhancedStatusCode = null;
        }

        internal void ParseFirstLine(string text, int firstLineEnd)
        {
            if (!int.TryParse(text.Substring(0, 3), NumberStyles.None, CultureInfo.InvariantCulture, out code) || code < 100)
                throw new SmtpException("Invalid response.", MailClientExceptionStatus.InvalidResponse);
            // A one-line reply is complete here; Complete completes a multi-line one.
            Complete(text, firstLineEnd);
        }

        internal void Complete(string text, int end)
        {
            rawResponse = text;
            description = SmtpResponseText.GetText(this).TrimEnd('\n');
        }

        /// <summary>Moves the enhanced status code from the start of the text into EnhancedStatusCode.</summary>
        internal void ParseEnhancedStatusCode()
        {
            Match match = EnhancedCode.Match(description ?? "");
            if (match.Success)
            {
                enhancedStatusCode = match.Value.Trim();
                description = description.Substring(match.Length);
            }
        }

        internal SmtpResponse Clone()
        {
            return (SmtpResponse)MemberwiseClone();
        }

        public override string ToString()
        {
            return code.ToString(CultureInfo.InvariantCulture) + " " + description;
        }
    }

    /// <summary>An SMTP error: its status, the server's reply when there is one, and the rejected recipients.</summary>
    public class SmtpException : NetworkException
    {
        private readonly MailClientExceptionStatus status;
        private readonly SmtpResponse response;
        private readonly SmtpRejectedRecipient[] rejected;

        public SmtpException(string message, MailClientExceptionStatus status) : this(message, null, status)
        {
        }

        public SmtpException(string message, Exception innerException, MailClientExceptionStatus status) : base(message, innerException)
        {
            this.status = status;
            base.Status = status == MailClientExceptionStatus.ConnectionClosed ? NetworkExceptionStatus.ConnectionClosed : NetworkExceptionStatus.OperationFailed;
        }

        internal SmtpException(string message, MailClientExceptionStatus status, SmtpRejectedRecipient[] rejected) : this(message, null, status)
        {
            this.rejected = rejected;
        }

        /// <summary>An error reply of the server.</summary>
        internal SmtpException(SmtpResponse response) : base(response.Description)
        {
            this.response = response;
            status = MailClientExceptionStatus.ProtocolError;
            base.Status = NetworkExceptionStatus.ProtocolError;
            ProtocolCode = response.Code.ToString(CultureInfo.InvariantCulture);
            ProtocolMessage = response.Description;
        }

        public new MailClientExceptionStatus Status
        {
            get { return status; }
        }

        public SmtpResponse Response
        {
            get { return response; }
        }

        public SmtpRejectedRecipient[] GetRejectedRecipients()
        {
            return rejected ?? new SmtpRejectedRecipient[0];
        }
    }

    /// <summary>The progress of a message being sent: the bytes sent of the total, and the block just sent.</summary>
    public class SmtpProgressEventArgs : AsyncEventArgs
    {
        private readonly MailClientTransferState state;
        private readonly long bytesSent;
        private readonly long total;
        private readonly byte[] buffer;
        private readonly int offset;
        private readonly int count;

        internal SmtpProgressEventArgs(AsyncOperation asyncOp, MailClientTransferState state, long bytesSent, byte[] buffer, int offset, int count, long total)
            : base(asyncOp)
        {
            this.state = state;
            this.bytesSent = bytesSent;
            this.buffer = buffer;
            this.offset = offset;
            this.count = count;
            this.total = total;
        }

        public MailClientTransferState State
        {
            get { return state; }
        }

        public long BytesTransferred
        {
            get { return bytesSent; }
        }

        public long TotalBytes
        {
            get { return total; }
        }

        public int BytesSinceLastEvent
        {
            get { return count; }
        }

        /// <summary>A copy of the block just sent.</summary>
        public byte[] GetBlock()
        {
            byte[] block = new byte[count];
            if (buffer != null)
                Array.Copy(buffer, offset, block, 0, count);
            return block;
        }
    }

    /// <summary>Checks and folds unstructured header text.</summary>
    internal static class StringChecker
    {
        /// <summary>Throws when the text holds control characters other than folded line breaks.</summary>
        public static void ThrowIfNotPrintableOrFolded(string text, string paramName, bool allowNonAscii)
        {
            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                if (ch == '\r' && i + 2 < text.Length && text[i + 1] == '\n' && (text[i + 2] == ' ' || text[i + 2] == '\t'))
                {
                    i++;
                    continue;
                }
                if ((ch < 32 && ch != '\t') || ch == 127 || (!allowNonAscii && ch > 127))
                    throw new ArgumentException("The text holds characters not allowed in a header.", paramName);
            }
        }

        /// <summary>Joins folded lines: each line break and the whitespace after it become one space.</summary>
        public static string FoldLines(string text)
        {
            return Regex.Replace(text, "\r?\n[ \t]+", " ");
        }
    }

    /// <summary>Writes header text.</summary>
    internal static class MailEncoding
    {
        /// <summary>Writes unstructured text, in encoded words where it is not ASCII.</summary>
        public static void SaveUnencodedUnstructuredText(TextWriter writer, string text, bool unstructured, bool forceQuoted, int maxLineLength)
        {
            Headers.HeaderEncoder.Encode(writer, text, unstructured, forceQuoted, maxLineLength);
        }
    }

    /// <summary>Reads one header field of a MIME source: MimeHeaderFieldBody is the text after its colon.</summary>
    internal class MimeStringReader
    {
        private readonly string field;

        public MimeStringReader(string field)
        {
            this.field = field;
        }

        public string MimeHeaderFieldBody
        {
            get
            {
                int colon = field.IndexOf(':');
                return colon < 0 ? field : field.Substring(colon + 1);
            }
        }
    }
}

namespace ComponentPro.Net.Mail
{
    /// <summary>End points of host names and address lists (written from Smtp's MX lookup).</summary>
    internal static class NetworkHelper
    {
        /// <summary>The end point of an IP address literal, or null for a host name.</summary>
        public static System.Net.IPEndPoint GetEndPoint(string host, int port)
        {
            return NetworkHelpers.GetEndPoint(host, port);
        }

        public static System.Net.IPEndPoint GetEndPoint(System.Net.IPHostEntry entry, int port)
        {
            return entry.AddressList.Length == 0 ? null : new System.Net.IPEndPoint(entry.AddressList[0], port);
        }
    }

    /// <summary>The system's DNS servers, as the Dns unit's client reads them.</summary>
    internal static class DnsSettings
    {
        public static string[] GetDnsServers()
        {
            return ComponentPro.Net.DnsClient.GetLocalDnsServers().ToArray();
        }
    }

    /// <summary>Mail exchanger lookup, handed to the Dns unit's client.</summary>
    internal static class MxResolver
    {
        public static string[] Query(System.Net.IPAddress dnsServer, string domain, int timeout)
        {
            return new ComponentPro.Net.DnsClient(dnsServer).LookupMailExchange(domain, timeout);
        }
    }

    /// <summary>Presents a fixed client certificate chain in the TLS handshake (Smtp's static Send).</summary>
    internal class StaticCertificateProvider : IClientCertificateSelector
    {
        private readonly Pkcs7CertChain chain = new Pkcs7CertChain();

        public static StaticCertificateProvider Create(System.Security.Cryptography.X509Certificates.X509Certificate2Collection certificates)
        {
            StaticCertificateProvider provider = new StaticCertificateProvider();
            foreach (System.Security.Cryptography.X509Certificates.X509Certificate2 certificate in certificates)
                provider.chain.Add(new ComponentPro.Security.Certificates.X509Certificate(certificate));
            return provider;
        }

        public Pkcs7CertChain SelectCertificate(TlsSocket session, byte[][] issuers)
        {
            return chain;
        }
    }
}

/// <summary>The flags of SmtpSendOptions (written from its calls): AllowNullSender and SendWithNoBuffer are two of its boolean options.</summary>
[Flags]
internal enum SmtpSendFlags
{
    A = 1,
    AllowNullSender = 2,
    SendWithNoBuffer = 4,
}
