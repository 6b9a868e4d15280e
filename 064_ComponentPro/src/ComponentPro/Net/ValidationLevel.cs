using ComponentPro.Net;

namespace ComponentPro.Net {
	/// <summary>
	/// Specifies the level of validation to be performed during email address validation.
	/// </summary>
	public enum ValidationLevel {
		/// <summary>
		/// Validation succeeded, and the email address is verified.
		/// </summary>
		Success,
		/// <summary>
		/// Operation Cancelled. Validation process skipped.
		/// </summary>
		Cancelled,
		/// <summary>
		/// Email address failed to pass syntax validation. Validation process skipped.
		/// </summary>
		Syntax,
		/// <summary>
		/// Email address has a match in one or more excluded/included lists.
		/// </summary>
		Lists,
		/// <summary>
		/// Email address failed to pass DNS MX resolution.
		/// </summary>
		MailExchangeRecords,
		/// <summary>
		/// The validation process failed to connect a valid SMTP interface.
		/// </summary>
		SmtpConnection,
		/// <summary>
		/// The email address is not valid since the remote server confirms that there
		/// is no such email address as the one specified.
		/// </summary>
		Mailbox,
		/// <summary>
		/// None of the validation levels are set for the process.
		/// </summary>
		Skipped
	}
}
