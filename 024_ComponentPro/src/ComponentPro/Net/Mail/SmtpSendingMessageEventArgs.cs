using ComponentPro;
using System.ComponentModel;
using System.IO;

namespace ComponentPro.Net.Mail
{
	public class SmtpSendingMessageEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Null unless the underlying stream can seek.
		/// </summary>
		public Stream Stream
		{
			get
			{
				if (_stream.CanSeek)
				{
					return _stream;
				}
				return null;
			}
		}

		internal SmtpSendingMessageEventArgs(AsyncOperation asyncOperation, c_UW message, Stream stream)
		: base(asyncOperation)
		{
			_message = message;
			_stream = stream;
		}

		private c_UW _message;

		private Stream _stream;
	}
}
