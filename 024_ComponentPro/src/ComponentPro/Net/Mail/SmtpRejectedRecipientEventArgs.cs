/*
 * Event data for one recipient the server rejected, carrying the address and the server response,
 * with a settable Ignore flag set first by the constructor.
 */
using ComponentPro;
using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
	public class SmtpRejectedRecipientEventArgs : AsyncEventArgs
	{
		public string Recipient
		{
			get
			{
				return _recipient;
			}
		}

		public SmtpResponse Response
		{
			get
			{
				return _response;
			}
		}

		/// <summary>
		/// RejectedRecipientList.OnRecipientRejected sets this to true before recording the
		/// recipient.
		/// </summary>
		public bool Ignore
		{
			get
			{
				return _ignore;
			}
			set
			{
				_ignore = value;
			}
		}

		internal SmtpRejectedRecipientEventArgs(AsyncOperation asyncOperation, string recipient, SmtpResponse response, bool ignore)
		: base(asyncOperation)
		{
			_recipient = recipient;
			_response = response;
			_ignore = ignore;
		}

		private string _recipient;

		private SmtpResponse _response;

		private bool _ignore;
	}
}
