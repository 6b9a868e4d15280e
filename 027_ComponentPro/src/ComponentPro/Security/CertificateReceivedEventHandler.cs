/*
 * Delegate type for handlers that receive the sender and a CertificateReceivedEventArgs.
 */
namespace ComponentPro.Security
{
	public delegate void CertificateReceivedEventHandler(object sender, CertificateReceivedEventArgs e);
}
