namespace ComponentPro.Net.Mail {
	/// <summary>
	/// State of file transfers/sends in an email client.
	/// </summary>
	/// <remarks>
	/// Return type of MailClient.TransferState property.
	/// </remarks>
	public enum MailClientTransferState {
		/// <summary>
		/// There is no transfer/send in progress.
		/// </summary>
		None,
		/// <summary>
		/// There is a download in progress.
		/// </summary>
		Downloading,
		/// <summary>
		/// There is an upload under way.
		/// </summary>
		Uploading,
		/// <summary>
		/// An email message is being sent to an SMTP server.
		/// </summary>
		Sending,
	}
}
