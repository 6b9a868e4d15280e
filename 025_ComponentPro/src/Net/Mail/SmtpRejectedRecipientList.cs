using System;
using System.Collections;
using System.Collections.Generic;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Collects recipients rejected by the server.
	/// </summary>
	internal class SmtpRejectedRecipientList
	{
		public void Add(string recipient, Exception error)
		{
			_rejected.Add(new SmtpRejectedRecipient(recipient, error));
		}

		public void RejectedRecipient(object sender, SmtpRejectedRecipientEventArgs e)
		{
			// Marks the rejection as ignored and keeps the server response as the recorded error
			// for that recipient.
			e.Ignore = true;
			_rejected.Add(new SmtpRejectedRecipient(e.Recipient, e.Response));
		}

		/// <summary>
		/// Gets the rejected recipient List.
		/// </summary>
		/// <value>The list of rejected recipients.</value>
		public SmtpRejectedRecipient[] Rejected
		{
			// Builds a new array on each call; recipients added later do not appear in an earlier
			// result.
			get { return (SmtpRejectedRecipient[])_rejected.ToArray(typeof(SmtpRejectedRecipient)); }
		}

		private readonly ArrayList _rejected = new ArrayList();
	}
}
