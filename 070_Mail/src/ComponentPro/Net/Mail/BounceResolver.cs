using System;
using System.ComponentModel;
using System.Net.Sockets;
using ComponentPro;
using ComponentPro.IO;

namespace ComponentPro.Net.Mail {
/// <summary>
/// Holds the per-recipient fields of a Delivery Status Notification.
/// </summary>
public class PerRecipientDsn {
	/// <summary>
	/// "Action".
	/// </summary>
	public DeliveryStatusNotificationAction Action;
	/// <summary>
	/// "Diagnostic-Code".
	/// </summary>
	public string DiagnosticCode;
	/// <summary>
	/// "Diagnostic-Code-Type".
	/// </summary>
	public string DiagnosticCodeType;
	/// <summary>
	/// "Final-Recipient-Address".
	/// </summary>
	public string FinalRecipientAddress;
	/// <summary>
	/// "Final-Recipient-Type".
	/// </summary>
	public string FinalRecipientType;
	/// <summary>
	/// "Last-Attempt-Date".
	/// </summary>
	public string LastAttemptDate;
	/// <summary>
	/// "Original-Recipient-Address".
	/// </summary>
	public string OriginalRecipientAddress;
	/// <summary>
	/// "Original-Recipient-Type".
	/// </summary>
	public string OriginalRecipientType;
	/// <summary>
	/// "Remote-MTA-Name".
	/// </summary>
	public string RemoteMtaName;
	/// <summary>
	/// "Remote-MTA-Type".
	/// </summary>
	public string RemoteMtaType;
	/// <summary>
	/// "Status".
	/// </summary>
	public string Status;
	/// <summary>
	/// "Will-Retry-Until".
	/// </summary>
	public string WillRetryUntil;
	/// <summary>
	/// Internal span markers for this recipient's block; nothing shown reads or sets them, so any
	/// meaning beyond that is not fixed here.
	/// </summary>
	internal int begin;
	internal int end;

	/// <summary>
	/// Returns a string that describes this PerRecipientDsn.
	/// </summary>
	public override string ToString() {
		// String concatenation turns null fields into empty text, so a partly parsed record still
		// prints without throwing.
		return this.FinalRecipientAddress + " - " + this.Action +
			" - " + this.DiagnosticCode;
	}
}

/// <summary>
/// Provides data for the event raised when a mail bounce inspector component processes an attachment. 
/// </summary>
public class ProcessingAttachmentEventArgs : AsyncEventArgs {

	/// <summary>
	/// The AsyncOperation goes to the base class; the attachment may be null here and is stored as
	/// given.
	/// </summary>
	internal ProcessingAttachmentEventArgs(AsyncOperation op, Attachment a) : base(op) {
		this.attachment = a;
	}

	Attachment attachment;
	/// <summary>
	/// Defaults to false, so an attachment counts as a DSN report only when a handler sets this.
	/// </summary>
	bool isDsnReport;

	/// <summary>
	/// Gets or sets the Attachment object.
	/// </summary>
	public Attachment Attachment { 
		get { return attachment; }
		// The setter lets a handler swap the attachment being processed; no null check is made.
		set { attachment = value; }
	}
	/// <summary>
	/// Gets or sets whether the attachment is a Delivery Status Notification report as defined by RFC 3464.
	/// </summary>
	public bool IsDsnReport { 
		get { return isDsnReport; }
		set { isDsnReport = value; }
	}
}

}//ComponentPro.Net.Mail
