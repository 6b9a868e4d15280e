using System;
using System.ComponentModel;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides data about <see cref="SmtpClient.RejectedRecipient"/> event.
	/// </summary>
	[Serializable]
	public class SmtpRejectedRecipientEventArgs : AsyncEventArgs
	{
		string email;
		SmtpResponse response;
		bool ignore = false;

		/// <summary>
		/// Gets the email of recipient who was rejected by the SMTP server.
		/// </summary>
		public string Recipient
		{
			get
			{
				return email;
			}
		}

		/// <summary>
		/// Gets the response information sent from server.
		/// </summary>
		public SmtpResponse Response
		{
			get
			{
				return response;
			}
		}

		/// <summary>
		/// Gets or sets a boolean value indicating whether ignore the SMTP server error and continue to wait for more SMTP reponse.
		/// </summary>
		public bool Ignore
		{
			get
			{
				return ignore;
			}
			set
			{
				ignore = value;
			}
		}

        /// <summary>
        /// Only this assembly can create these; handlers can read the recipient and reply, and can
        /// change only Ignore.
        /// </summary>
        internal SmtpRejectedRecipientEventArgs(AsyncOperation asyncOp, string email, SmtpResponse response, bool ignore): base(asyncOp)
		{
			this.email = email;
            this.response = response;
			// The caller supplies the starting value, so the field's false initializer is always
			// overwritten here.
			this.ignore = ignore;

		}
	}
}
