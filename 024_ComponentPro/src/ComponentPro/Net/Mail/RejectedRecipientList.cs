/*
 * Records rejected recipients with their exception or server response. OnRecipientRejected can
 * serve as an event handler: it marks each rejection ignored before recording it. Recipients
 * returns an array copy of the list.
 */
using ComponentPro;
using System;
using System.Collections;

namespace ComponentPro.Net.Mail
{
	internal class RejectedRecipientList
	{
		public SmtpRejectedRecipient[] Recipients
		{
			get
			{
				return (SmtpRejectedRecipient[])_list.ToArray(typeof(SmtpRejectedRecipient));
			}
		}

		public void Add(string recipient, Exception ex)
		{
			_list.Add(new SmtpRejectedRecipient(recipient, ex));
		}

		public void OnRecipientRejected(object sender, SmtpRejectedRecipientEventArgs arg)
		{
			arg.Ignore = true;
			_list.Add(new SmtpRejectedRecipient(arg.Recipient, arg.Response));
		}

		private readonly ArrayList _list = new ArrayList();
	}
}
