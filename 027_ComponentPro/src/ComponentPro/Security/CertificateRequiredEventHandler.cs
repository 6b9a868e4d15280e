/*
 * Delegate type for handlers that receive the sender and a CertificateRequiredEventArgs.
 */
namespace ComponentPro.Security
{
	public delegate void CertificateRequiredEventHandler(object sender, CertificateRequiredEventArgs e);
}
