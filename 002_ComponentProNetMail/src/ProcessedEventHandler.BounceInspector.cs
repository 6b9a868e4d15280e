namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides data for the delegates that handle the Processed event of the BounceInspector.
	/// </summary>
	public delegate void ProcessedEventHandler(object sender, ProcessedEventArgs e);
}
