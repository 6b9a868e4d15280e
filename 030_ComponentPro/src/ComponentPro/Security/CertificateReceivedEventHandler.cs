namespace ComponentPro.Security 
{
	/// <summary>
	/// Represent a method that will handle the event when client verifies the certificate received from the server and asks whether the certificate should be accepted.  
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="e">A CertificateReceivedEventArgs that contains the information about Certificate.</param>  
	public delegate void CertificateReceivedEventHandler(object sender, CertificateReceivedEventArgs e);

}
