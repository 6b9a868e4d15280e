namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Represents a category of a bounce message, such as Delayed, Inactive, Full, etc.
	/// </summary>
	/// <seealso cref="BounceCategoryDictionary"/>
	/// <example>This program demonstrates how to create a custom <c>BounceCategory</c> instance.
	/// <code lang="CS">
	///	using (BounceInspector bi = new BounceInspector())
	///	{
	///		BounceCategory bc = new BounceCategory(17, "My bounce category");
	///		bi.BounceCategories.Add(bc);
	///	}
	/// </code>
	///  <code lang="VB">
	///	Using bi As New BounceInspector()
	///		Dim bc As New BounceCategory(17, "My bounce category")
	///		bi.BounceCategories.Add(bc)
	///	End Using
	/// </code>
	/// </example>
	public class BounceCategory
	{

		/// <summary>
		/// (Could be either soft or hard) Mailbox could not be opened or accessed to deliver message,
		/// example: file not found, end of file reached, message couldn't be saved
		/// </summary>
		public const int Defer = 1;


		/// <summary>
		/// (Soft) Initial attempt failed but message has been queued for periodic retries,
		/// example: message queued, delivery appears delayed
		/// </summary>
		public const int Delayed = 2;


		/// <summary>
		/// (Blocked) Recipient account is disabled but could be reactivated
		/// </summary>
		public const int Inactive = 3;


		/// <summary>
		/// (Hard) Unable to perform or complete DNS lookup on domain name,
		/// example: the domain name is not registered
		/// </summary>
		public const int DnsUnknown = 4;


		/// <summary>
		/// (Hard) DNS configuration routing error, usually caused by misconfigured sendmail.cw file
		/// </summary>
		public const int DnsLoop = 5;


		/// <summary>
		/// (Hard) Message is too large to fit in the available free space on the recipient's mailbox,
		/// example: out of disk space, out of memory
		/// </summary>
		public const int Oversize = 6;


		/// <summary>
		/// (Hard) Recipient mailbox is full,
		/// example: message could not be saved
		/// </summary>
		public const int Full = 7;


		/// <summary>
		/// (Hard) Permanent rejection based on the identity of the sender,
		/// example: unpublished, restricted
		/// </summary>
		public const int RejectedUser = 8;


		/// <summary>
		/// (Hard) Permanent rejection based on the content of the message,
		/// message forbidden
		/// </summary>
		public const int RejectedContent = 9;


		/// <summary>
		/// (Hard) Permanent rejection based on the SMTP conversation state,
		/// example: conversation was terminated prematurely
		/// </summary>
		public const int RejectedCommand = 10;


		/// <summary>
		/// (Hard) Permanent failure due to internal sendmail error,
		/// example: unexpected NIS error
		/// </summary>
		public const int InternalError = 11;


		/// <summary>
		/// (Hard) Permanent rejection by anti-spam/anti-virus filter
		/// </summary>
		public const int AntiSpam = 12;


		/// <summary>
		/// (AutoReply) Responder such as vacation program or mailing-list response
		/// </summary>
		public const int AutoReply = 13;


		/// <summary>
		/// (Blocked) Recipient account is disabled but could be reactivated (similar to Inactive but much more generic)
		/// </summary>
		public const int Generic = 14;


		/// <summary>
		/// (Hard) Message contains non-Latin characters (such as Cyrillic)
		/// </summary>
		public const int LatinOnly = 15;


		/// <summary>
		/// (Hard) Non-existent recipient mailbox,
		/// example: unknown/invalid/disabled user
		/// </summary>
		public const int MailboxUnknown = 16;


		/// <summary>
		/// (Unknown) The bounce category cannot be identified.
		/// </summary>
		public const int Unknown = 17;


		/// <summary>
		/// Indicates unsubscribe confirmation email.
		/// </summary>
		public const int Unsubscribe = 18;


		/// <summary>
		/// Indicates automatic reply email to user who unsubscribed to this email or service.
		/// </summary>
		public const int Subscribe = 19;


		/// <summary>
		/// Sender verification. 'Please confirm' messages sent by recipient system.
		/// </summary>
		public const int Challenging = 20;


		/// <summary>
		/// Recipient system returns a 'not responding' error message.
		/// </summary>
		public const int NotResponding = 21;


		/// <summary>
		/// Hard, invalid email address returned by DMP recipient system.
		/// </summary>
		public const int EmailChanged = 22;


		/// <summary>
		/// Hard, general failures: authentication, general data receipt or invalid account.
		/// </summary>
		public const int GeneralFailure = 23;


		/// <summary>
		/// Hard, Unrouteable recipient email address.
		/// </summary>
		public const int Unrouteable = 24;


		/// <summary>
		/// Hard, Recipient systems deny relaying.
		/// </summary>
		public const int RelayingDenied = 25;

		/// <summary>
		/// Built-in category codes run from 1 to 25; a custom category should use a code that no
		/// entry in the target dictionary already holds.
		/// </summary>
		private int _code;
		private string _name;

		/// <summary>
		/// Creates a new <c>BounceCategory</c> object
		/// </summary>
		public BounceCategory(int code, string name)
		{
			_code = code;
			_name = name;
		} // constructor

		/// <summary>
		/// Gets or sets the bounce category code.
		/// </summary>
		public int Code
		{
			get { return _code; }
			set { _code = value; }
		} // Code

		/// <summary>
		/// Gets or sets the friendly name of this bounce category.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		} // Name

		/// <summary>
		/// For internal use only.
		/// </summary>
		/// <returns>A string that represents the current <see cref="BounceCategory"/>.</returns>
		public override string ToString()
		{
			// Returns the name, which may be null.
			return _name;
		}

	} // class BounceCategory

} // namespace ComponentPro.Net.Mail
