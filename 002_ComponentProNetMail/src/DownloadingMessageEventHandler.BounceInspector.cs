namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides data for the delegates that handle the DownloadingMessage
	/// event of the BounceInspector.
	/// </summary>
	/// <seealso cref="DownloadingMessageEventArgs"/>
	public delegate void DownloadingMessageEventHandler(object sender, DownloadingMessageEventArgs e);
}
