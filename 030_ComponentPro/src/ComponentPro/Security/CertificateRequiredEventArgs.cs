/*
 * Carries the client certificate that a handler chooses when the server asks for one, and converts
 * it into the library's internal certificate type. The handler sets Certificate, and the caller
 * then reads ToInternalCertificate to get what to send.
 */
using System.Security.Cryptography.X509Certificates;

using ComponentPro.Security.Certificates;

namespace ComponentPro.Security
{
    /// <summary>
    ///  The class containes the content to be passed to the CertificateRequired event.
    ///  CertificateRequired event should set the client certificate to be sent to the server 
    ///  to the CertificateRequiredEventArgs instance.  
    /// </summary>
    public class CertificateRequiredEventArgs
    {
        private X509Certificate2 certificate;


        /// <summary>
        /// Create a CertificateRequiredEventArgs instance.
        /// </summary>
        /// <param name="cert">Client certificate to be set.</param>
        public CertificateRequiredEventArgs(X509Certificate2 cert)
        {
            certificate = cert;
        }

        /// <summary>
        /// Get or set a X509 certificate that should be sent to a server. CertificateRequired event should set this property. 
        /// </summary>
        public X509Certificate2 Certificate
        {
            get
            {
                return certificate;
            }
            set
            {
                certificate = value;
            }
        }

        /// <summary>The client certificates to send, as the FTP client's handlers set them.</summary>
        public X509Certificate2Collection Certificates { get; set; }

        /// <summary>The asynchronous operation during which the server asked for the certificate, if any.</summary>
        public System.ComponentModel.AsyncOperation AsyncOp { get; internal set; }

        /// <summary>
        /// The conversion goes through the raw encoded bytes. It returns null when no certificate
        /// was set, which lets the caller fall back to other sources. Only Certificate is
        /// converted; the Certificates collection is not read here.
        /// </summary>
        internal ComponentPro.Security.Certificates.X509Certificate ToInternalCertificate()
        {
            if (certificate == null)
            {
                return null;
            }
            else
            {
                byte[] rawData = certificate.GetRawCertData();
                ComponentPro.Security.Certificates.X509Certificate cert = new ComponentPro.Security.Certificates.X509Certificate(rawData);
                return cert;
            }
        }
    }

}
