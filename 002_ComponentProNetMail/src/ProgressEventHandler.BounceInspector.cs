using System;
namespace ComponentPro.Net.Mail
{
	/// <summary>
	/// Provides data for the delegates that handle the Progress event of the BounceInspector.
	/// </summary>
	public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);
}
