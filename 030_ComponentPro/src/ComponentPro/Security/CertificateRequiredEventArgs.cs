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

        internal c_XB ToInternalCertificate()
        {
            if (certificate == null)
            {
                return null;
            }
            else
            {
                byte[] rawData = certificate.GetRawCertData();
                c_XB cert = new c_XB(rawData);
                return cert;
            }
        }
    }

}
