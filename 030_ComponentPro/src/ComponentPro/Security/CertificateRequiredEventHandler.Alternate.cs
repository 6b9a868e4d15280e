using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Security
{
    /// <summary>
	/// Represents the method that handles a request for a certificate.
	/// </summary>
	public delegate void CertificateRequiredEventHandler(object sender,CertificateRequiredEventArgs e);
}
