using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using Microsoft.AspNetCore.Http;

namespace ComponentPro.Saml.Diagnostics
{
	/// <summary>
	/// Trace object.
	/// </summary>
	public static class SamlTrace
	{
		#region Static Propeties

		/// <summary>
		/// Gets/sets the output LogLevel.
		/// </summary>
		public static LogLevel LogLevel
		{
			get
			{
				// With no log writer configured the level reads as None, so every Log overload
				// below returns without writing.
				return SamlSettings.LogWriter==null?LogLevel.None:SamlSettings.LogWriter.Level;
			}
			set
			{
				// Setting a level has nowhere to be stored without a writer, so this throws
				// instead of silently discarding the value.
				if(SamlSettings.LogWriter==null)
					throw new InvalidOperationException("SamlSettings.LogWriter object must be set.");
				SamlSettings.LogWriter.Level=value;
			}
		}
		#endregion

		#region Static Methods

		/// <summary>
		/// Writes a message based on the specified level.
		/// </summary>
		/// <param name="level">The log level of the message to be written for processing.</param>
		/// <param name="message">The message to be written for processing.</param>
		/// <param name="args">The message arguments.</param>
		public static void Log(LogLevel level, string message, params object[] args)
		{
			// Levels are ordered so a higher value is more detailed; a message is dropped when it
			// is more detailed than the configured level.
			if(level>LogLevel || SamlSettings.LogWriter==null)
				return;

			// The message is always passed through string.Format, so literal braces in a message
			// with no arguments must still be doubled or Format throws.
			SamlSettings.LogWriter.Write(level,null,0,null,string.Format(message,args));
		}

		/// <summary>
		/// Logs an exception.
		/// </summary>
		/// <param name="ex">The exception to be logged.</param>
		/// <param name="message">The message to be written for processing.</param>
		/// <param name="args">The message arguments.</param>
		public static void Log(Exception ex, string message, params object[] args)
		{
			// Exceptions are written at Error level, so they are suppressed only when the
			// configured level is below Error.
			if(LogLevel.Error>LogLevel || SamlSettings.LogWriter==null)
				return;

			// The exception's ToString output, including its stack trace, is appended on its own
			// indented line.
			SamlSettings.LogWriter.Write(LogLevel.Error,null,0,null,string.Format(message,args)+"\r\n  Error: "+ex);
		}

		/// <summary>
		/// Logs an HTTP request.
		/// </summary>
		/// <param name="level">The log level of the message to be written for processing.</param>
		/// <param name="httpRequest">The HTTP request to be logged.</param>
		public static void Log(LogLevel level, HttpRequest httpRequest)
		{
			if(level>LogLevel || SamlSettings.LogWriter==null)
				return;

			// The request text is passed as a format argument, not as the format string, so braces
			// in headers or body cannot break string.Format.
			Log(level,"{0}",GetRequestText(httpRequest));
		}

		/// <summary>
		/// Writes a message based on the specified level.
		/// </summary>
		/// <param name="level">The log level of the message to be written for processing.</param>
		/// <param name="message">The message to be written for processing.</param>
		/// <param name="bytes">The byte array to be written for processing.</param>
		public static void Log(LogLevel level, string message, byte[] bytes)
		{
			// A null array throws here before any level check is made.
			Log(level,message,bytes,bytes.Length);
		}

		/// <summary>
		/// Writes a message based on the specified level.
		/// </summary>
		/// <param name="level">The log level of the message to be written for processing.</param>
		/// <param name="text">The text message to be written for processing.</param>
		/// <param name="bytes">The byte array to be written for processing.</param>
		/// <param name="length">The length of the byte array.</param>
		public static void Log(LogLevel level, string text, byte[] bytes, int length)
		{
			// Byte dumps are gated on Verbose regardless of the level passed in, so a dump asked
			// for at Info is still dropped unless Verbose is on.
			if(LogLevel.Verbose > LogLevel || SamlSettings.LogWriter==null)
				return;

			var sb=new StringBuilder();
			sb.Append(text);
			for(var i=0;i<length;i++)
			{
				// Each byte becomes a space and two lowercase hex digits; for example bytes 0x0A
				// 0xFF give " 0a ff".
				sb.AppendFormat(" {0:x2}",bytes[i]);
			}
			Log(level,sb.ToString());
		}

		/// <summary>
		/// Formats an HTTP request as text.
		/// </summary>
		/// <param name="httpRequest">The HTTP request to be formatted.</param>
		/// <returns>A string containing the request line, headers and body.</returns>
		internal static string GetRequestText(HttpRequest httpRequest)
		{
			var sb=new StringBuilder();
			sb.AppendLine("HTTP request:");
			sb.AppendFormat("{0} {1}{2} {3}",httpRequest.Method,httpRequest.Path,httpRequest.QueryString,httpRequest.Scheme);
			sb.AppendLine();
			sb.Append(httpRequest.Headers);
			// The body is read only when a positive Content-Length is present, so chunked bodies
			// with no length are not dumped.
			if(httpRequest.ContentLength>0)
			{
				httpRequest.EnableBuffering();
				var stm=httpRequest.Body;
				// The reader is not disposed because disposing it would close the request body
				// that later handlers still need.
				var tr=new StreamReader(stm,Encoding.UTF8);
				sb.AppendLine();
				sb.Append(tr.ReadToEndAsync().GetAwaiter().GetResult());
				// Rewinding lets the rest of the pipeline read the body again; this needs a
				// seekable body stream or Seek throws.
				stm.Seek(0,SeekOrigin.Begin);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Converts an XML document to a text string.
		/// </summary>
		/// <param name="document">The XML document to be converted.</param>
		/// <returns>A string containing the formatted XML.</returns>
		public static string XmlToString(XmlDocument document)
		{
			var sb=new StringBuilder();

			var settings=new XmlWriterSettings();
			// NewLineOnAttributes puts each attribute on its own line, which keeps long SAML
			// elements readable in logs.
			settings.OmitXmlDeclaration=true;
			settings.Indent=true;
			settings.NewLineOnAttributes=true;

			using(var writer=XmlWriter.Create(sb,settings))
			{
				document.Save(writer);
			}

			return sb.ToString();
		}
		#endregion
	}
}
