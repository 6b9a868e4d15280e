namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Defines the content disposition type names.
	/// </summary>
	/// <nullable>No methods of this class return null value.</nullable>
	/// <threadsafety>All public static members are thread safe.</threadsafety>
	public sealed class DispositionTypeNames
	{
		/// <summary>
		/// Specifies that a file attachment.
		/// An attachment will be available in "Attachments" or
		/// in "Parts" section of <see cref="MailMessage.Sections"/> collection.
		/// </summary>
		/// <see cref="MailMessage.Attachments"/>
		/// <see cref="MailMessage.Parts"/>
		public const string Attachment = "attachment";

		/// <summary>
		/// Specifies that an attachment will be shown inline with plain/text or html text.
		/// </summary>
		public const string Inline = "inline";

		/// <summary>
		/// Prevents from instantiation.
		/// </summary>
		private DispositionTypeNames()
		{
		}
	}
}
