namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides data for the delegates that handle the Processing event of the BounceInspector.
	/// </summary>
	public delegate void ProcessingEventHandler(object sender, ProcessingEventArgs e);
}
