using System;
using System.Security.Cryptography.X509Certificates;

namespace ComponentPro.Security.Certificates
{
    /// <summary>
    /// One chain element's verification status, kept both as 64-bit flags and as a 32-bit value,
    /// with a flag telling whether any status was reported.
    /// </summary>
    [Serializable]
    internal class CAPI_CHAIN_ELEMENT
    {
        private long elementStatus;
        private bool hasStatus;
        /// <summary>
        /// Dwords version of element status.
        /// </summary>
        private int dwordsElementStatus;

        /// <summary>
        /// Verification status of certificate in chain element.
        /// </summary>
        public CertificateVerificationStatus Status
        {
            // The stored bits are read as flags. For example, 0x21 reads as Expired |
            // RootNotTrusted.
            get { return (CertificateVerificationStatus)elementStatus; }
        }

        // Do we have status ?
        public bool HasStatus
        {
            get { return hasStatus; }
        }

        /// <summary>
        /// Dwords version of element status, if not enough then use Status property
        /// </summary>
        public int DwordsStatus
        {
            get { return dwordsElementStatus; }
        }

        internal CAPI_CHAIN_ELEMENT(bool hasStatus, long elementStatus, int dwordsStatus)
        {
            this.hasStatus = hasStatus;
            this.elementStatus = elementStatus;
            // The 32-bit status is stored as given and is not derived from elementStatus.
            this.dwordsElementStatus = dwordsStatus;
        }
    }
}
