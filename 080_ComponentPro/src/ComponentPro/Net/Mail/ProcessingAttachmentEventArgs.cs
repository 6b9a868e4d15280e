using System.ComponentModel;
using ComponentPro;
using ComponentPro.Net.Mail;

namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides data for <see cref="BounceInspector">BounceInspector</see>.
	/// </summary>
	public class ProcessingAttachmentEventArgs : AsyncEventArgs
	{

		private Attachment _attachment;
		/// <summary>
		/// Defaults to false until a handler or the component sets it.
		/// </summary>
		private bool _isDsnReport;

		internal ProcessingAttachmentEventArgs(AsyncOperation operation, Attachment attachment)
			: base(operation)
		{
			_attachment = attachment;
		} // constructor

		/// <summary>
		/// Gets or sets the attachment object which is being processed.
		/// </summary>
		/// <remarks>It will be available after the operation is completed or throw an exception.</remarks>
		public Attachment Attachment
		{
			get { return _attachment; }
			set { _attachment = value; }
		} // MailMessage

		/// <summary>
		/// Gets or sets a boolean value which indicates if the current attachment object
		/// is a delivery status notification.
		/// </summary>
		public bool IsDsnReport
		{
			get { return _isDsnReport; }
			set { _isDsnReport = value; }
		} // IsDsnReport

	} // class ProcessingAttachmentEventArgs

} // namespace ComponentPro.Net.Mail
