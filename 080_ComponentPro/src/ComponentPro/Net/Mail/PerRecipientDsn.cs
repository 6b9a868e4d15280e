using System;
using ComponentPro.Net.Mail;

namespace ComponentPro.Net.Mail
{

	/// <summary>
	/// Represents per-recipient Delivery Status Notification (DSN) fields, also known as RFC822
	/// bounce fields.
	/// </summary>
	/// <seealso cref="DeliveryStatusNotification"/>
	/// <seealso cref="BounceResult"/>
	/// <example>This program demonstrates how to extract original message from an enclosed feedback report,
	/// and display Delivery Status Notification (DSN) fields for each recipient.
	/// <code lang="CS">
	///
	///static void Main(string[] args)
	///{
	///	BounceInspector bi = new BounceInspector();
	///	
	///	bi.ProcessingAttachment += new BounceInspector.ProcessingAttachmentEventHandler(BounceInspector_ProcessingAttachment);
	///
	///	BounceResult result = new BounceResult();
	///	bi.ProcessReport("feedbackReport.smtp.eml", result);
	///
	///}
	///
	///static void BounceInspector_ProcessingAttachment(object sender, ProcessingAttachmentEventArgs e)
	///{
	///	if (e.Attachment.ContentType.MediaType.Equals(MediaHeaderValue.ApplicationXFeedbackReport))
	///	{
	///		return;
	///	}
	///
	///
	///	if (e.Attachment.ContentType.CharSet.Equals("rfc822", StringComparison.CurrentCultureIgnoreCase))
	///	{
	///		e.IsDsnReport = false;
	///	    return;
	///	}
	///
	///	if (e.Attachment.Content is Message)
	///	{
	///		Message message = (Message)e.Attachment.Content;
	///
	///		Console.WriteLine("From: {0}",message.Headers.Get("From"));
	///		Console.WriteLine("To: {0}",message.Headers.Get("To"));
	///		Console.WriteLine("Subject: {0}",message.Headers.Get("Subject"));
	///		Console.WriteLine("Date: {0}",message.Headers.Get("Date"));
	///	}
	///}
	///
	/// </code>
	/// </example>
	public class PerRecipientDsn
	{

		/// <summary>
		/// Present in the per-recipient group of fields. The only values this field may assume are "failed", "delayed", "delivered", "relayed" or "expanded".
		/// </summary>
		public DeliveryStatusNotificationAction Action;


		/// <summary>
		/// Present in the per-recipient group of fields. This field contains the actual SMTP diagnostic code mentioned in RFC822 and significant to the MTA.
		/// </summary>
		public string DiagnosticCode;


		/// <summary>
		/// Present in the per-recipient group of fields. This field is always "SMTP".
		/// </summary>
		public string DiagnosticCodeType;


		/// <summary>
		/// Present in the per-recipient group of fields. The final recipients address.
		/// </summary>
		public string FinalRecipientAddress;


		/// <summary>
		/// Present in the per-recipient group of fields. Either the value of the recipient_DSN_fields OC-DSN-recipient or "rfc822". Unknown extension types should be treated as "unknown-type.func".
		/// </summary>
		public string FinalRecipientType;


		/// <summary>
		/// Present in the per-recipient group of fields. Indicates the date and time at which the message arrived MTA. 
		/// </summary>
		public string LastAttemptDate;


		/// <summary>
		/// Present in the per-recipient group of fields. The exact content of this field will depend on the mail transfer environment.
		/// </summary>
		public string OriginalRecipientAddress;


		/// <summary>
		/// Present in the per-recipient group of fields. The possible types for this field are "x400" and "rfc822". Unknown extension types should be treated as "unknown-type;orig-recip-encoded-addr".
		/// </summary>
		public string OriginalRecipientType;


		/// <summary>
		/// Present in the per-recipient group of fields. The exact content of this field will depend on the mail transfer environment.
		/// </summary>
		public string RemoteMtaName;


		/// <summary>
		/// Present in the per-recipient group of fields. Reserved for future functionality.
		/// </summary>
		public string RemoteMtaType;


		/// <summary>
		/// Present in the per-recipient group of fields.
		/// </summary>
		public string Status;


		/// <summary>
		/// Present in the per-recipient group of fields. The exact content of this field will depend on the mail transfer environment, but will only be present when action is not "delivered".
		/// </summary>
		public string WillRetryUntil;

		/// <summary>
		/// Internal values set by the component during classification; they are not part of the
		/// public DSN fields.
		/// </summary>
		internal int Flags;
		internal int HardCategory;


		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		public override string ToString()
		{
			// String concatenation turns a null address or diagnostic code into an empty string,
			// so this never throws.
			return FinalRecipientAddress + " - " + Action + " - " + DiagnosticCode;
		}

	} // class PerRecipientDsn

} // namespace ComponentPro.Net.Mail
