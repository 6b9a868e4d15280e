namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Specifies the action performed for a recipient of the message.
	/// </summary>
	public enum DeliveryStatusNotificationAction
	{
		/// <summary>
		/// Message failed to be delivered to destination,
		/// </summary>
		Failed,

		/// <summary>
		/// Delivery delayed, no destination reached yet.
		/// </summary>
		Delayed,

		/// <summary>
		/// Message delivered to intermediate place, but not the destination.
		/// </summary>
		Delivered,

		/// <summary>
		/// Message forwarded to other mailbox.
		/// </summary>
		Relayed,

		/// <summary>
		/// Message is expanded to destination lists.
		/// </summary>
		Expanded
	}

	/// <summary>
	/// Represents a delivery status for a recipient. 
	/// Combines fields from both the Per-Message and Per-Recipient area of a DSN.
	/// </summary>
	public class PerRecipientDsn
	{
		/// <summary>		
		/// The recipient that this delivery status notification concerns. 
		/// Set to the first recipient in all In Reply To recipients that matches a value in FinalRecipientAddress. 
		/// If no recipient address matches, set to the first entry in the list of In Reply To recipients.
		/// Format value entered in RFC 822 format.
		/// </summary>
		public string FinalRecipientAddress;

		/// <summary>
		/// The type of the address specified in FinalRecipientAddress. 
		/// </summary>
		public string FinalRecipientType;

		/// <summary>
		/// The action performed by the Reporting MTA as a result of its attempt to deliver the message to this recipient address. 
		/// This field MUST be present for each recipient named in the DSN.
		/// </summary>		
		public DeliveryStatusNotificationAction Action;

		/// <summary>
		/// The Ddtaus code describing the result of the delivery attempt. 
		/// This field MUST be present for each recipient named in the DSN.
		/// </summary>
		public string Status;

		/// <summary>
		/// The original recipient address as specified by the sender of the message for which the DSN is being issued. 
		/// </summary>
		public string OriginalRecipientAddress;

		/// <summary>
		/// The type of the address specified in OriginalRecipientAddress. 
		/// </summary>
		public string OriginalRecipientType;


		/// <summary>
		/// Diagnostic code that gives more detail about the reason for the current state of the DSN (some other status instead of 'delayed' for same reason).
		/// In particular, at a minimum the Diagnostic Code field SHOULD include the actual S (ie, permanent/transient/success) value returned by the SMTP diagnostic. 
		/// Format value entered in RFC 822 format.
		/// </summary>
		public string DiagnosticCode;

		/// <summary>
		/// The type of the diagnostic code. 
		/// </summary>
		public string DiagnosticCodeType;

		/// <summary>
		/// Last-attempt-date field indicates the date and time that a DSN-sending MTA last attempted to deliver the message on the destination system.
		/// </summary>
		public string LastAttemptDate;

		/// <summary>
		/// The date and time before which the DSN-sending MTA will send another delivery status notification.
		/// </summary>
		public string WillRetryUntil;

		/// <summary>
		/// The name of the remote MTA (RemoteMTA-type field).
		/// </summary>
		public string RemoteMtaName;
		
		/// <summary>
		/// The type of the remote MTA name.
		/// </summary>
		public string RemoteMtaType;

		/// <summary>
		/// Start and end offsets of this recipient's block in the text it was read from. They are
		/// internal, so callers outside the assembly never see or set them.
		/// </summary>
		internal int BeginPos, EndPos;

		/// <summary>
		/// Returns the string representation of this object.
		/// </summary>
		/// <returns>The string representation of this object.</returns>
		public override string ToString() {
			// Null fields join as empty text, so a recipient with no address or diagnostic code
			// still prints, for example " - Failed - ". Action prints by its enum name, not as a
			// number.
			return FinalRecipientAddress + " - " + Action + " - " + DiagnosticCode;			
		}
	}
}
