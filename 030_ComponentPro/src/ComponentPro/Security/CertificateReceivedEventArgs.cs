using System;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

using ComponentPro.Security.Certificates;
using ComponentPro.Net;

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

        internal CertificateReceivedEventArgs(ComponentPro.Security.Certificates.X509Certificate cert, CertificateVerificationStatus verificationStatus, Int32 verificationError)
        {

            certificate = new X509Certificate2(cert.GetRawCertData());

            status = verificationStatus;

            errorCode = verificationError;
        }

        /// <summary>
        /// Gets X509 certificate sent from server.
        /// </summary>
        private X509Certificate2[] serverCertificates;

        /// <summary>
        /// The certificates the server sent, its own first (program 120 shows the first).
        /// </summary>
        public X509Certificate2[] ServerCertificates
        {
            get { return serverCertificates ?? new X509Certificate2[] { certificate }; }
            internal set { serverCertificates = value; }
        }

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
        /// <summary>The asynchronous operation during which the certificate arrived, if any (the mail clients raise the event on its context).</summary>
        public System.ComponentModel.AsyncOperation AsyncOp { get; internal set; }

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
    internal class CertificateReceivedValidator : ICertificateVerifier
    {
        private static readonly System.Collections.Hashtable acceptedCertificates = new System.Collections.Hashtable();
        private readonly object sender;
        private readonly CertificateReceivedEventHandler handler;

        internal CertificateReceivedValidator(object eventSender, CertificateReceivedEventHandler eventHandler)
        {
            sender = eventSender;
            handler = eventHandler;
        }

        public TlsCertificateAcceptance VerifyCertificate(TlsSocket session, String hostName, Pkcs7CertChain chain)
        {
            if (ComponentPro.Security.SecuritySettings.MediumTrust)
            {
                return TlsCertificateAcceptance.Accept;
            }

            ComponentPro.Security.Certificates.X509Certificate cert = chain[0];

            String key = hostName + ":" + Convert.ToBase64String(cert.GetCertHash());

            if (acceptedCertificates.Contains(key))
            {
                return TlsCertificateAcceptance.Accept;
            }

            if (session.Parameters.Owner == TlsSslOwner.Server)
            {
                hostName = null;
            }

            ValidationResult result = chain.Validate(hostName);

            CertificateReceivedEventArgs args = new CertificateReceivedEventArgs(cert, result.Status, 0);
            X509Certificate2[] received = new X509Certificate2[chain.Count];
            for (int i = 0; i < received.Length; i++)
                received[i] = new X509Certificate2(chain[i].GetRawCertData());
            args.ServerCertificates = received;

            if (result.Valid)
            {
                return TlsCertificateAcceptance.Accept;
            }

            if (handler != null)
            {
                handler(sender, args);

                if (args.AddToTrustedRoot)
                {
                    using (X509Store store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
                    {
                        store.Open(OpenFlags.ReadWrite);
                        store.Add(new X509Certificate2(chain[chain.Count - 1].GetRawCertData()));
                    }
                }

                if (args.Accept)
                {
                    acceptedCertificates[key] = true;
                    return TlsCertificateAcceptance.Accept;
                }
            }

            if ((result.Status & CertificateVerificationStatus.Expired) != 0)
            {
                return TlsCertificateAcceptance.Expired;
            }
            else if ((result.Status & CertificateVerificationStatus.Revoked) != 0)
            {
                return TlsCertificateAcceptance.Revoked;
            }
            else if ((result.Status & (CertificateVerificationStatus.RootNotTrusted | CertificateVerificationStatus.IncompleteChain | CertificateVerificationStatus.UnknownCA)) != 0)
            {
                return TlsCertificateAcceptance.UnknownAuthority;
            }
            else if ((result.Status & (CertificateVerificationStatus.UnknownError | CertificateVerificationStatus.Malformed)) != 0)
            {
                return TlsCertificateAcceptance.Other;
            }

            return TlsCertificateAcceptance.UnknownAuthority;
        }
    }
}
