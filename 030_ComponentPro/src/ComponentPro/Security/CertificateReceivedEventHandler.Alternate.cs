using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Security
{
    /// <summary>
	/// Represents the method that handles a received certificate.	
	/// </summary>
	public delegate void CertificateReceivedEventHandler(object sender,CertificateReceivedEventArgs e);
}
