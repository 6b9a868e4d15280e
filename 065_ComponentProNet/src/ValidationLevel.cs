namespace ComponentPro.Net
{
	/// <summary>
	/// Corresponds to the level of validation, to test an email. 
	/// </summary>
	public enum ValidationLevel : int
	{
		/// <summary>
		/// No validation occurred.
		/// </summary>
		Success = 0,
		/// <summary>
		/// Validation has been canceled.
		/// </summary>
		Cancelled = 1,
		/// <summary>
		/// Checking of the validity of email address syntax.
		/// </summary>
		Syntax = 2,
		/// <summary>
		/// Checking of only black and white lists. Recomended only when all subsequent levels of 
		/// validation have been exhausted, and you still need to achieve a reasonably deterministic 
		/// approximation to email validity.
		/// </summary>
		Lists = 3,
		/// <summary>
		/// Checking the domain of Mail Exchange record addresses for the existence.
		/// </summary>
		MailExchangeRecords = 4,
		/// <summary>
		/// Establishing connection to the SMTP server and returning SMTP server 
		/// status even if the server is busy or executing another validation request.
		/// </summary>
		SmtpConnection = 5,
		/// <summary>
		/// All previous plus checking Mailbox existence.
		/// </summary>
		Mailbox = 6,
		/// <summary>
		/// The email being validated was found in one of the supplied lists.
		/// </summary>
		Skipped = 7
	}
}
