/*
 * Filters each log call by level and by whether the writer is closed, formats each accepted call
 * into one text block and passes that block to the subclass's WriteMessage. Subclasses supply the
 * output and the closed state, and may release resources through Dispose(bool).
 */
using System;
using System.Globalization;
using System.Text;

namespace ComponentPro.Saml.Diagnostics
{
	/// <summary>
	/// The base of the log writers: it gates messages by level, formats them as one line each and hands the line to
	/// WriteMessage.
	/// </summary>
	public abstract class LogWriterBase : ILogWriter, IDisposable
	{
		private LogLevel _level = LogLevel.Info;

		public LogLevel Level
		{
			get { return _level; }
			set { _level = value; }
		}

		protected abstract bool IsClosed { get; }

		protected abstract void WriteMessage(string message);

		public void Write(LogLevel level, Type objectType, int objectId, string category, string message)
		{
			Write(level, objectType, objectId, category, message, null, 0, 0);
		}

		public void Write(LogLevel level, Type objectType, int objectId, string category, string message, byte[] buffer, int offset, int length)
		{
			// Drops a message whose level value is above the configured one. None is never
			// written, and nothing is formatted once the writer is closed.
			if (level > _level || level == LogLevel.None || IsClosed)
				return;

			StringBuilder sb = new StringBuilder();
			// Local time with the invariant culture, so the timestamp layout does not depend on
			// the machine's culture settings.
			sb.AppendFormat(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1}", DateTime.Now, level);
			if (objectType != null)
				sb.AppendFormat(CultureInfo.InvariantCulture, " {0}({1})", objectType.Name, objectId);
			if (!string.IsNullOrEmpty(category))
				sb.Append(" ").Append(category);
			sb.Append(": ").Append(message).Append("\r\n");
			if (buffer != null)
			{
				// Hex dump of length bytes starting at offset, 16 bytes per line, each byte as two
				// hex digits. Example: length 20 gives one line of 16 bytes and one of 4. Offset
				// plus length must stay inside the buffer, or indexing throws.
				for (int i = 0; i < length; i += 16)
				{
					sb.Append(' ', 2);
					for (int j = i; j < i + 16 && j < length; j++)
						sb.Append(buffer[offset + j].ToString("X2")).Append(' ');
					sb.Append("\r\n");
				}
			}
			WriteMessage(sb.ToString());
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
