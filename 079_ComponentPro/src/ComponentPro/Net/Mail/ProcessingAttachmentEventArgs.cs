using ComponentPro;

namespace ComponentPro.Net.Mail {
		/// <summary>
		/// Contains arguments when ProcessingAttachment event is fired.
		/// </summary>
		public class ProcessingAttachmentEventArgs : AsyncEventArgs {
			/// <summary>
			/// The handler may swap in a different attachment through the setter, and the stored
			/// reference is whatever was set last.
			/// </summary>
			private Attachment attachment;
			/// <summary>
			/// Starts false, so an attachment is only treated as a DSN report when a handler sets
			/// this flag.
			/// </summary>
			private bool isDsnReport;

			/// <summary>
			/// Internal so that only the component raises this event; the operation links the
			/// arguments to the asynchronous run that produced them.
			/// </summary>
			internal ProcessingAttachmentEventArgs(ComponentPro.AsyncOperation operation, Attachment attachment)
				: base(operation) {
				this.attachment = attachment;
			}

			/// <summary>
			/// Gets or sets the attachment being processed.
			/// </summary>
			public Attachment Attachment {
				get {
					return this.attachment;
				}
				set {
					this.attachment = value;
				}
			}

			/// <summary>
			/// Gets or sets a value indicating whether the attachment being processed is a DSN report.
			/// </summary>
			public bool IsDsnReport {
				get {
					return this.isDsnReport;
				}
				set {
					this.isDsnReport = value;
				}
			}
		}
}
