/*
 * Event data holding the message being sent and its stream; only a seekable stream is exposed to
 * handlers.
 */
using ComponentPro;
using System.ComponentModel;
using System.IO;

namespace ComponentPro.Net.Mail
{
	public class SmtpSendingMessageEventArgs : AsyncEventArgs
	{
		public Stream Stream
		{
			get
			{
				// A stream that cannot seek yields null here.
				if (_stream.CanSeek)
				{
					return _stream;
				}
				return null;
			}
		}

		internal SmtpSendingMessageEventArgs(AsyncOperation asyncOperation, MimeMessage message, Stream stream)
		: base(asyncOperation)
		{
			_message = message;
			_stream = stream;
		}

		private MimeMessage _message;

		private Stream _stream;
	}
}
