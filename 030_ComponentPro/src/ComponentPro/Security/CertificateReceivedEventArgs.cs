using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

using ComponentPro.Security.Certificates;

namespace ComponentPro.Security
{
    /// <summary>
	/// CertificateReceivedEventArgs class. It carries the certificate received from the server and the result of its verification.
	/// </summary>  
    public class CertificateReceivedEventArgs
    {
        private readonly X509Certificate2 certificate;
        private readonly CertificateVerificationStatus status;
        private bool accept;
        private bool addToTrustedRoot;
        private readonly Int32 errorCode;

        internal CertificateReceivedEventArgs(c_XB cert, CertificateVerificationStatus verificationStatus, Int32 verificationError)
        {

            certificate = new X509Certificate2(cert.c_MDC());

            status = verificationStatus;

            errorCode = verificationError;
        }

        /// <summary>
        /// Gets X509 certificate sent from server.
        /// </summary>
        public X509Certificate2 ServerCertificate
        {
            get
            {
                return certificate;
            }
        }

        /// <summary>
        /// Gets the result of Verification.
        /// </summary>
        /// <returns>Result of Verification.</returns>
        public CertificateVerificationStatus Status
        {
            get
            {
                return status;
            }
        }

        /// <summary>
        /// True to accept the certificate; false otherwise.
        /// </summary>
        public Boolean Accept
        {
            get
            {
                return accept;
            }
            set
            {
                accept = value;
            }
        }

        /// <summary>
        /// Gets the error code of the certificate verification.
        /// </summary>
        public Int32 ErrorCode
        {
            get
            {
                return errorCode;
            }
        }

        /// <summary>
        /// Set true to add the root certificate of the received chain to the store of trusted root certificate authorities on the receiving computer
        /// and to accept the certificate.
        /// It normally is false.
        /// </summary>
        public Boolean AddToTrustedRoot
        {
            get
            {
                return addToTrustedRoot;
            }
            set
            {
                addToTrustedRoot = value;

                if (value)
                {
                    accept = true;
                }
            }
        }
    }

    /// <summary>
    /// Verifies the certificate chain received from the server and lets the application decide
    /// whether a certificate that failed verification is accepted.
    /// </summary>
    internal class CertificateReceivedValidator : c_SI
    {
        private static readonly System.Collections.Hashtable acceptedCertificates = new System.Collections.Hashtable();
        private readonly object sender;
        private readonly CertificateReceivedEventHandler handler;

        internal CertificateReceivedValidator(object eventSender, CertificateReceivedEventHandler eventHandler)
        {
            sender = eventSender;
            handler = eventHandler;
        }

        c_HK c_SI.c_WSD(c_UJ session, String hostName, c_CC chain)
        {
            if (ComponentPro.Security.SecuritySettings.MediumTrust)
            {
                return c_HK.A;
            }

            c_XB cert = chain[0];

            String key = Convert.ToBase64String(cert.c_YFC());

            if (acceptedCertificates.Contains(key))
            {
                return c_HK.A;
            }

            if (session.c_EYC.c_ATD == c_ZJ.B)
            {
                hostName = null;
            }

            c_KK result = chain.c_YIC(hostName, c_MK.A);

            CertificateReceivedEventArgs args = new CertificateReceivedEventArgs(cert, result.c_ARD, result.c_BTD);

            if (result.c_CRD)
            {
                return c_HK.A;
            }

            if (handler != null)
            {
                handler(sender, args);

                if (args.AddToTrustedRoot)
                {
                    c_OC store = new c_OC(c_SC.G);
                    c_XB root = chain[chain.c_HJC - 1];
                    store.c_TJC(root);
                }

                if (args.Accept)
                {
                    acceptedCertificates[key] = true;
                    return c_HK.A;
                }
            }

            if ((result.c_ARD & CertificateVerificationStatus.Expired) != 0)
            {
                return c_HK.F;
            }
            else if ((result.c_ARD & CertificateVerificationStatus.Revoked) != 0)
            {
                return c_HK.E;
            }
            else if ((result.c_ARD & (CertificateVerificationStatus.RootNotTrusted | CertificateVerificationStatus.IncompleteChain | CertificateVerificationStatus.UnknownCA)) != 0)
            {
                return c_HK.G;
            }
            else if ((result.c_ARD & (CertificateVerificationStatus.UnknownError | CertificateVerificationStatus.Malformed)) != 0)
            {
                return c_HK.H;
            }

            return c_HK.G;
        }
    }
}
