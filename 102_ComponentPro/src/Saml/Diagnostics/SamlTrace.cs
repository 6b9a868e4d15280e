using System;
using System.Text;
using System.Web;
using System.Xml;

namespace ComponentPro.Saml.Diagnostics
{
    /// <summary>
    /// Provides a set of methods and properties that help you trace the flow of SAML requests when sending information to and receiving information from a trace listener.
    /// </summary>
    public static class SamlTrace
    {
        /// <summary>
        /// Gets or sets log level of the SAML component.
        /// </summary>
        /// <value>The log level.</value>
        public static LogLevel LogLevel
        {
            // With no writer configured, the level reads as None and nothing is logged.
            get
            {
                if (SamlSettings.LogWriter == null)
                    return LogLevel.None;

                return SamlSettings.LogWriter.Level;
            }
            set
            {
                // The level lives on the writer, so it cannot be set before a writer exists.
                if (SamlSettings.LogWriter == null)
                    throw new InvalidOperationException("SamlSettings.LogWriter object must be set.");

                SamlSettings.LogWriter.Level = value;
            }
        }

        /// <summary>
        /// Writes the specified message to the log if the level is less than or equal to <see cref="LogLevel"/>.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">An array of objects to write using format.</param>
        public static void Log(LogLevel level, string message, params object[] args)
        {
            // Write gracefully if the log writer is not set.
            // If an exception is thrown because of that, it will need if statements in all logging code.
            if (level > LogLevel  || SamlSettings.LogWriter == null)
                return;
            
            // A message is written only when its level is not above the configured one, comparing
            // enum values.
            SamlSettings.LogWriter.Write(level, null, 0, null, string.Format(message, args));
        }

        /// <summary>
        /// Writes the specified exception to the log if the log level is error or higher.
        /// </summary>
        /// <param name="ex">The exception.</param>
        /// <param name="message">The message.</param>
        /// <param name="args">An array of objects to write using format.</param>
        public static void Log(Exception ex, string message, params object[] args)
        {
            // Write gracefully if the log writer is not set.
            // If an exception is thrown because of that, it will need if statements in all logging code.
            if (LogLevel.Error > LogLevel || SamlSettings.LogWriter == null)
                return;

            // The exception's full ToString output, stack trace included, follows the message on
            // the next line.
            SamlSettings.LogWriter.Write(LogLevel.Error, null, 0, null, string.Format(message, args) + "\r\n  Error: " + ex);
        }

        /// <summary>
        /// Writes the specified HTTP request to the log if the level is less than or equal to <see cref="LogLevel"/>.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="httpRequest">The HTTP request.</param>
        public static void Log(LogLevel level, HttpRequest httpRequest)
        {
            // The level is checked before formatting so that the request is not read when the
            // message would be dropped.
            if (level > LogLevel || SamlSettings.LogWriter == null)
                return;
            Log(level, "{0}", HttpRequestToString(httpRequest));
        }

        /// <summary>
        /// Writes the specified HTTP request to the log if the level is less than or equal to <see cref="LogLevel"/>.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="httpRequest">The HTTP request.</param>
        public static void Log(LogLevel level, HttpRequestBase httpRequest)
        {
            if (level > LogLevel || SamlSettings.LogWriter == null)
                return;
            Log(level, "{0}", HttpRequestToString(httpRequest));
        }

        /// <summary>
        /// Writes the specified array of bytes to the log in the hexadecimal format if log level is verbose.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="message">The message.</param>
        /// <param name="bytes">The array of bytes.</param>
        public static void Log(LogLevel level, string message, byte[] bytes)
        {
            Log(level, message, bytes, bytes.Length);
        }

        /// <summary>
        /// Writes the specified array of bytes to the log in the hexadecimal format if log level is verbose.
        /// </summary>
        /// <param name="level">The level.</param>
        /// <param name="text">The text.</param>
        /// <param name="bytes">The array of bytes.</param>
        /// <param name="length">The number of bytes.</param>
        public static void Log(LogLevel level, string text, byte[] bytes, int length)
        {
            // The check always uses Verbose, whatever level is passed in. length must not be
            // greater than bytes.Length.
            if (LogLevel.Verbose > LogLevel || SamlSettings.LogWriter == null)
                return;
            var sb = new StringBuilder();
            sb.Append(text);
            // Each byte becomes a space and two lowercase hex digits, e.g. { 0x0A, 0xFF } gives
            // "text 0a ff".
            for (int i = 0; i < length; ++i)
                sb.AppendFormat(" {0:x2}", bytes[i]);
            Log(level, sb.ToString());
        }

        // Converts an HTTP request to a string.
        internal static string HttpRequestToString(HttpRequest request)
        {
            var sb = new StringBuilder();
            sb.AppendLine("HTTP request:");
            // First line looks like "POST /acs?x=1 HTTP/1.1"; ALL_RAW then adds the raw request
            // headers.
            sb.AppendFormat("{0} {1}{2} {3}", request.HttpMethod, request.Path, request.Url.Query,
                            request.ServerVariables["SERVER_PROTOCOL"]);
            sb.AppendLine();
            sb.Append(request.ServerVariables["ALL_RAW"]);
            if (request.ContentLength > 0)
            {
                var stream = request.InputStream;
                // The reader is not disposed, since that would also close the request's input
                // stream.
                var sr = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8);
                sb.AppendLine();
                sb.Append(sr.ReadToEnd());
                // Rewinding lets later code, such as form parsing or SAML decoding, read the body
                // again from the start.
                stream.Seek(0L, System.IO.SeekOrigin.Begin); // Seek to the beginning of the input stream.
            }

            return sb.ToString();
        }

        // Converts an HTTP request base to a string.
        internal static string HttpRequestToString(HttpRequestBase request)
        {
            var sb = new StringBuilder();
            sb.AppendLine("HTTP request:");
            sb.AppendFormat("{0} {1}{2} {3}", request.HttpMethod, request.Path, request.Url.Query,
                            request.ServerVariables["SERVER_PROTOCOL"]);
            sb.AppendLine();
            sb.Append(request.ServerVariables["ALL_RAW"]);
            if (request.ContentLength > 0)
            {
                var sr = new System.IO.StreamReader(request.InputStream, System.Text.Encoding.UTF8);
                sb.AppendLine();
                sb.Append(sr.ReadToEnd());
                request.InputStream.Seek(0L, System.IO.SeekOrigin.Begin); // Seek to the beginning of the input stream.
            }

            return sb.ToString();
        }

        /// <summary>
        /// Converts a document to a string properly indented.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>The resulting string.</returns>
        public static string XmlToString(XmlDocument document)
        {
            var sb = new StringBuilder();
            // No XML declaration, indented elements, and each attribute on its own line.
            var xws = new XmlWriterSettings {OmitXmlDeclaration = true, Indent = true, NewLineOnAttributes = true};
            using (var xw = XmlWriter.Create(sb, xws))
            {
                document.Save(xw);
            }

            return sb.ToString();
        }
    }
}
