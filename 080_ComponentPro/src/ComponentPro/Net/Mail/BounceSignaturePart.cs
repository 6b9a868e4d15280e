using System;
using ComponentPro.Net.Mail;
using ComponentPro;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Specifies the message part that is evaluated by a certain signature.
	/// </summary>
	/// <seealso cref="BounceSignature"/>
	[Flags()]
	public enum BounceSignaturePart
	{

		/// <summary>
		/// The bounce is not identified by a particular part of the message.
		/// </summary>
		None = 0,


		/// <summary>
		/// The bounce is identified by examining <see cref="MailMessage.Subject"/> field.
		/// </summary>
		Subject = 1,


		/// <summary>
		/// The bounce is identified by examining <see cref="MailMessage.Body"/> field.
		/// </summary>
		Body = 2,


		/// <summary>
		/// The bounce is identified by examining html formatted body of the email, which gets converted to
		/// plain text for signature evaluation.
		/// </summary>
		BodyHtml = 4,


		/// <summary>
		/// The bounce is identified by examining <see cref="MailMessage.Headers"/> field.
		/// </summary>
		Headers = 8,


		/// <summary>
		/// The bounce is identified by examining <see cref="MailMessage.Attachments"/> field.
		/// </summary>
		AttachmentName = 32,


		/// <summary>
		/// The bounce is identified by examining <see cref="MailMessage.Attachments"/> field.
		/// </summary>
		AttachmentContent = 64

	} // enum BounceSignaturePart

} // namespace ComponentPro.Net.Mail
